/*
 * Declares the Windows CE platform calls that the rest of the program uses, from coredll, cidll,
 * sms.dll and phone.dll, with the constants, flag enums and layout types their arguments need. The
 * class holds no state. Each caller allocates, passes and releases the native resources itself, so
 * pairs such as LocalAlloc with LocalFree, GetDC with ReleaseDC, CreateCompatibleDC with DeleteDC
 * and SmsOpen with SmsClose are kept by the callers. Handles are loosely typed: registry keys
 * travel as UInt32 or Int32 and cursors as Int32.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

//
//
// P/Invokes
//
//

namespace Zentevo.Tools.PDA
{
    /// <summary>
    /// The class is internal and has no instance members, so it serves only to group the imports
    /// and constants.
    /// </summary>
    class NativeMethods
    {

        //
        // constants
        //

        internal const int SHGFI_ICON = 0x000000100;     // get icon
        /// <summary>
        /// The large icon is the zero value, so SHGFI_ICON alone already asks for it;
        /// SHGFI_SMALLICON is ORed in to get the small one instead.
        /// </summary>
        internal const int SHGFI_LARGEICON = 0x000000000;     // get large icon
        internal const int SHGFI_SMALLICON = 0x000000001;     // get small icon

        internal const int GMEM_FIXED = 0x0000;
        internal const int LMEM_MOVEABLE = 0x0002;
        internal const int LMEM_ZEROINIT = 0x0040;
        /// <summary>
        /// GMEM_FIXED is zero, so LPTR here carries only the zero-fill bit and equals
        /// LMEM_ZEROINIT. Phone relies on that zero fill for the string terminator it does not
        /// copy.
        /// </summary>
        internal const int LPTR = 0x0040;

        /// <summary>
        /// Error codes to compare with the value that GetLastError returns.
        /// </summary>
        internal const int ERROR_NOT_SUPPORTED = 50;
        internal const int ERROR_INSUFFICIENT_BUFFER = 122;

        /// <summary>
        /// Registry value types. QRegistry.RegistryKey reads REG_DWORD and both string types, but
        /// writes only REG_DWORD and REG_SZ.
        /// </summary>
        internal const int REG_SZ = 1;
        internal const int REG_EXPAND_SZ = 2;
        internal const int REG_DWORD = 4;

        /// <summary>
        /// Values for the iUsage argument of CreateDIBSection: the color table holds either RGB
        /// values or palette indices.
        /// </summary>
        internal const int DIB_RGB_COLORS = 0;
        internal const int DIB_PAL_COLORS = 1;

        /// <summary>
        /// Indices for GetStockObject; stock objects are not passed to DeleteObject.
        /// </summary>
        internal const int WHITE_BRUSH = 0;

        internal const int DEFAULT_PALETTE = 15;

        /// <summary>
        /// Message number sent to an edit control with SendMessage to switch its input mode.
        /// </summary>
        internal const int EM_SETINPUTMODE = 0x00DE;

        /// <summary>
        /// Passed to LoadCursor together with a zero first argument to load the system wait cursor.
        /// </summary>
        internal const int IDC_WAIT = 32514;

        /// <summary>
        /// BI_RGB goes into BITMAPINFOHEADER.biCompression for an uncompressed bitmap.
        /// </summary>
        internal enum BIConstants
        {
            BI_RGB = 0
        }

        /// <summary>
        /// Reads the calling thread's last error code.
        /// </summary>
        [DllImport("coredll", EntryPoint = "GetLastError")]
        internal extern static Int32 GetLastError();

        /// <summary>
        /// Returns the attribute bits, or -1 (all bits set) when the file does not exist or cannot
        /// be reached.
        /// </summary>
        [DllImport("coredll", EntryPoint = "GetFileAttributes")]
        internal extern static Int32 GetFileAttributes(String filename);

        /// <summary>
        /// The buffer is a byte array that the caller sizes for the chosen action.
        /// </summary>
        [DllImport("coredll", EntryPoint = "SystemParametersInfo")]
        internal extern static Boolean SystemParametersInfo(Int32 action, Int32 size, Byte[] buffer, Int32 mode);

        [DllImport("coredll", EntryPoint = "GetSystemMetrics")]
        internal extern static Int32 GetSystemMetrics(Int32 index);

        /// <summary>
        /// The path is written into the StringBuilder, so it needs enough capacity before the call.
        /// A nonzero result means success.
        /// </summary>
        [DllImport("coredll", EntryPoint = "SHGetSpecialFolderPath")]
        internal extern static Int32 SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, Int32 nFolder, Int32 fCreate);

        /// <summary>
        /// psfi is a byte array laid out as the native file-info structure, and cbFileInfo is its
        /// length. With SHGFI_ICON, the icon handle written into it has to be released with
        /// DestroyIcon.
        /// </summary>
        [DllImport("coredll", EntryPoint = "SHGetFileInfo")]
        internal extern static UInt32 SHGetFileInfo(string pszPath, UInt32 dwFileAttributes, byte[] psfi, UInt32 cbFileInfo, UInt32 uFlags);

        /// <summary>
        /// Phone allocates its call strings here with LPTR and releases them with LocalFree once
        /// the call returns. A zero result means the allocation failed.
        /// </summary>
        [DllImport("coredll.dll")]
        internal extern static IntPtr LocalAlloc(uint uFlags, uint Bytes);

        [DllImport("coredll.dll")]
        internal extern static IntPtr LocalFree(IntPtr hMem);

        /// <summary>
        /// Plays a sound named by the string. SetLastError keeps the error code available after a
        /// zero result.
        /// </summary>
        [DllImport("coredll", EntryPoint = "PlaySound", SetLastError = true)]
        internal extern static int WcePlaySound(string szSound, IntPtr hMod, int flags);

        /// <summary>
        /// Same PlaySound entry point as WcePlaySound, but takes the sound as pinned bytes in
        /// memory instead of a name.
        /// </summary>
        [DllImport("coredll", EntryPoint = "PlaySound", SetLastError = true)]
        internal extern static int WcePlaySoundBytes(IntPtr szSound, IntPtr hMod, int flags);

        /// <summary>
        /// The last argument is marshalled as any type, so a class with sequential layout such as
        /// ProcessInfo can receive the process and thread handles, or null when they are not wanted.
        /// </summary>
        [DllImport("coredll", EntryPoint = "CreateProcess")]
        internal extern static Boolean CreateProcess(String pszImageName, String pszCmdLine, IntPtr psaProcess, IntPtr psaThread, Int32 fInheritHandles, Int32 fdwCreate, IntPtr pvEnvironment, IntPtr pszCurDir, IntPtr psiStartInfo, [In, Out, MarshalAs(UnmanagedType.AsAny)] Object pi);

        /// <summary>
        /// The output buffer receives the data for the control code, such as IOCTL_HAL_GET_DEVICEID
        /// below. lpBytesReturned receives the number of bytes written.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "KernelIoControl", SetLastError = true)]
        internal static extern bool KernelIoControl(int dwIoControlCode, IntPtr lpInBuf, int nInBufSize, byte[] lpOutBuf, int nOutBufSize, ref int lpBytesReturned);

        [DllImport("cidll.dll")]
        internal extern static int CICCrryyppttooDisplayCIInfo();

        [DllImport("cidll.dll")]
        internal extern static int CICCrryyppttooDisplayFileInfo(String filename);

        [DllImport("cidll.dll")]
        internal extern static int CICCrryyppttooFile(String password, Boolean decrypt, String file);

        [DllImport("cidll.dll")]
        internal extern static int CICCrryyppttooFileEx(String password, Boolean decrypt, String file, Int32 mode);

        /// <summary>
        /// hKey is UInt32 so it can hold the predefined roots such as 0x80000001. The opened handle
        /// comes back as Int32 and is cast for later calls.
        /// </summary>
        [DllImport("coredll", EntryPoint = "RegOpenKeyExW")]
        internal extern static int RegOpenKeyExW(UInt32 hKey, String lpSubKey, Int32 ulOptions, Int32 samDesired, ref Int32 phkResult);

        /// <summary>
        /// The subkey is a Char array that QRegistry ends with two NUL characters itself. The
        /// security attributes are passed as a reference to a zero Int32.
        /// </summary>
        [DllImport("coredll", EntryPoint = "RegCreateKeyExW")]
        internal extern static int RegCreateKeyExW(UInt32 hKey, Char[] lpSubKey, Int32 lpReserved, String lpClass, Int32 dwOptions, Int32 samDesired, ref Int32 lpSecurityAttributes, ref Int32 phkResult, ref Int32 lpdwDisposition);

        /// <summary>
        /// QRegistry calls this first with a null lpData to learn the size in lpcbData, then again
        /// with a buffer of that size.
        /// </summary>
        [DllImport("coredll", EntryPoint = "RegQueryValueExW")]
        internal extern static Int32 RegQueryValueExW(UInt32 hKey, String lpValueName, Int32 lpReserved, ref Int32 lpType, Byte[] lpData, ref Int32 lpcbData);

        /// <summary>
        /// lpcbData is the byte length of lpData, not a character count.
        /// </summary>
        [DllImport("coredll", EntryPoint = "RegSetValueExW")]
        internal extern static int RegSetValueExW(UInt32 hKey, String lpValueName, Int32 lpReserved, Int32 lpType, Byte[] lpData, Int32 lpcbData);

        [DllImport("coredll", EntryPoint = "RegCloseKey")]
        internal extern static int RegCloseKey(UInt32 hKey);

        [DllImport("coredll", EntryPoint = "GetDesktopWindow")]
        internal extern static IntPtr GetDesktopWindow();

        [DllImport("coredll", EntryPoint = "GetCapture", SetLastError = true)]
        internal extern static IntPtr GetCapture();

        [DllImport("coredll", EntryPoint = "GetWindow", SetLastError = true)]
        internal extern static IntPtr GetWindow(IntPtr hWnd, int nCmd);

        /// <summary>
        /// rect receives the native rectangle as four 32-bit values (left, top, right, bottom), so
        /// it needs 16 bytes.
        /// </summary>
        [DllImport("coredll", EntryPoint = "GetWindowRect")]
        internal extern static Boolean GetWindowRect(IntPtr hwnd, byte[] rect);

        [DllImport("coredll", EntryPoint = "SetWindowLongW")]
        internal extern static Int32 SetWindowLongW(IntPtr hWnd, Int32 nIndex, Int32 dwNewLong);

        [DllImport("coredll", EntryPoint = "GetWindowLongW")]
        internal extern static Int32 GetWindowLongW(IntPtr hWnd, Int32 nIndex);

        [DllImport("coredll", EntryPoint = "SendMessage", SetLastError = true)]
        internal extern static IntPtr SendMessage(IntPtr hWnd, Int32 msg, Int32 wParam, Int32 lParam);

        [DllImport("coredll", EntryPoint = "SetForegroundWindow")]
        internal extern static Boolean SetForegroundWindow(IntPtr hwnd);

        [DllImport("coredll", EntryPoint = "GetFocus")]
        internal extern static IntPtr GetFocus();

        /// <summary>
        /// Pass 0 as the first argument together with IDC_WAIT to get the system cursor.
        /// </summary>
        [DllImport("coredll", EntryPoint = "LoadCursor")]
        internal extern static Int32 LoadCursor(Int32 zeroValue, Int32 cursorID);

        /// <summary>
        /// Returns the previous cursor handle, which can be passed back to restore that cursor.
        /// </summary>
        [DllImport("coredll", EntryPoint = "SetCursor")]
        internal extern static Int32 SetCursor(Int32 cursorHandle);

        [DllImport("coredll", EntryPoint = "SipShowIM")]
        internal extern static Boolean SipShowIM(Int32 flags);

        /// <summary>
        /// Each of the two arrays receives up to iconCount handles, and each handle returned has to
        /// be freed with DestroyIcon.
        /// </summary>
        [DllImport("coredll", EntryPoint = "ExtractIconEx")]
        internal extern static Int32 ExtractIconEx(String file, Int32 index, IntPtr[] iconLarge, IntPtr[] iconSmall, Int32 iconCount);

        [DllImport("coredll", EntryPoint="DestroyIcon")]
	    internal extern static Boolean DestroyIcon(IntPtr handle);

        /// <summary>
        /// hbrFlickerFreeDraw is an Int32 so that 0 can be passed to draw straight onto hdc.
        /// </summary>
        [DllImport("coredll", EntryPoint = "DrawIconEx")]
        internal extern static Boolean DrawIconEx(IntPtr hdc, Int32 xLeft, Int32 yTop, IntPtr hIcon,
 Int32 cxWidth, Int32 cyWidth, UInt32 istepIfAniCur, Int32 hbrFlickerFreeDraw, DI_Flags diFlags);

        /// <summary>
        /// DI_NORMAL is 0x0003, mask and image together, which draws the icon with its
        /// transparency.
        /// </summary>
        internal enum DI_Flags : int
        {
            DI_MASK = 0x0001,
            DI_IMAGE = 0x0002,
            DI_NORMAL = DI_MASK | DI_IMAGE
        }

        /// <summary>
        /// pbmi is a class, so it is marshalled by reference. ppvBits receives the pixel memory,
        /// which belongs to the returned bitmap and is released with it by DeleteObject.
        /// </summary>
        [DllImport("coredll", EntryPoint="CreateDIBSection")]
	    internal extern static IntPtr CreateDIBSection(IntPtr hdc, BITMAPINFOHEADER pbmi, UInt32 iUsage,
		    out IntPtr ppvBits, IntPtr hSection, UInt32 dwOffset);

        /// <summary>
        /// biPlanes and biBitCount share biPlanesAndBitcount: planes go in the low 16 bits and the
        /// bit count in the high 16. For example, 1 plane at 24 bits is (24 &lt;&lt; 16) | 1 =
        /// 0x00180001. The ten 4-byte fields give a biSize of 40.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class BITMAPINFOHEADER
	    {
		    public UInt32  biSize;
		    public Int32   biWidth;
		    public Int32   biHeight;
		    public UInt32  biPlanesAndBitcount;
		    public UInt32  biCompression;
		    public UInt32  biSizeImage;
		    public Int32   biXPelsPerMeter;
		    public Int32   biYPelsPerMeter;
		    public UInt32 biClrUsed = 0;
		    public UInt32 biClrImportant = 0;
	    }

        /// <summary>
        /// Each palette entry is one Int32 in lppe, so lppe needs room for nEntries values. The
        /// result is the number of entries copied.
        /// </summary>
        [DllImport("coredll", EntryPoint = "GetPaletteEntries")]
	    internal extern static UInt32 GetPaletteEntries(IntPtr hpal, UInt32 iStartIndex, UInt32 nEntries,
		    Int32[] lppe);

        /// <summary>
        /// A DC from CreateCompatibleDC is freed with DeleteDC; one from GetDC is freed with
        /// ReleaseDC.
        /// </summary>
        [DllImport("coredll", EntryPoint = "CreateCompatibleDC")]
	    internal extern static IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("coredll", EntryPoint = "GetDC")]
	    internal extern static IntPtr GetDC(IntPtr hWindow);

        [DllImport("coredll", EntryPoint = "DeleteDC")]
	    internal extern static Boolean DeleteDC(IntPtr hDC);

        [DllImport("coredll", EntryPoint="ReleaseDC")]
	    internal extern static Boolean ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("coredll", EntryPoint="GetStockObject")]
	    internal extern static IntPtr GetStockObject(Int32 fnObject);

        /// <summary>
        /// Returns the object that was previously selected. That object is selected back before the
        /// new object is passed to DeleteObject.
        /// </summary>
        [DllImport("coredll", EntryPoint="SelectObject")]
	    internal extern static IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("coredll", EntryPoint="DeleteObject")]
	    internal extern static Boolean DeleteObject(IntPtr hGdiObj);


        /// <summary>
        /// Flags for the mode argument of SmsOpen.
        /// </summary>
        internal enum SmsMode
        {
            Receive = 0x0001,
            Send = 0x0002
        }

        internal enum SmsDataEncoding
        {
            Optimal = 0x00000000,
            GSM = 0x00000001,
            UCS2 = 0x00000002
        }

        /// <summary>
        /// handle receives the SMS handle that SmsSendMessage uses and SmsClose releases. A zero
        /// result is success.
        /// </summary>
        [DllImport("sms.dll", EntryPoint = "SmsOpen")]
        internal extern static Int32 SmsOpen(string protocol, SmsMode mode, ref Int32 handle, IntPtr availableEvent);

        /// <summary>
        /// Addresses, validity period and provider data go as byte arrays laid out as the native
        /// structures, with each size given in bytes. messageID receives the id of the queued
        /// message.
        /// </summary>
        [DllImport("sms.dll", EntryPoint = "SmsSendMessage")]
        internal extern static Int32 SmsSendMessage(Int32 handle, Byte[] smscAddress, Byte[] destinationAddress,
        Byte[] validityPeriod, Byte[] data, Int32 dataSize, Byte[] providerSpecificData,
        Int32 providerSpecificDataSize, SmsDataEncoding dataEncoding,
        Int32 options, out Int32 messageID);

        [DllImport("sms.dll", EntryPoint = "SmsClose")]
        internal extern static Int32 SmsClose(Int32 handle);


        /// <summary>
        /// The struct is passed by reference, so the strings its pointers refer to must stay
        /// allocated until the call returns.
        /// </summary>
        [DllImport("phone.dll", EntryPoint = "PhoneMakeCall", SetLastError = true)]
        internal extern static Int32 PhoneMakeCall(ref MakeCallInfo ppmci);

        internal enum CallFlags
        {
            Default = 1,
            PromptBeforeCalling = 2
        }

        /// <summary>
        /// Strings are IntPtr fields, so the caller supplies unmanaged UTF-16 copies, as Phone
        /// does, and frees them after the call.
        /// </summary>
        internal struct MakeCallInfo
        {
            public Int32 cbSize; // fixed to 24 bytes
            public CallFlags dwFlags;
            public IntPtr pszDestAddress;
            public IntPtr pszAppName;
            public IntPtr pszCalledParty;
            public IntPtr pszComment;

        }

        //
        // Clipboard
        //

        [DllImport("coredll", EntryPoint="OpenClipboard")]
        internal extern static bool OpenClipboard(IntPtr hWndNewOwner);

        /// <summary>
        /// Closes a clipboard opened with OpenClipboard; other windows cannot open it in between.
        /// </summary>
        [DllImport("coredll", EntryPoint="CloseClipboard")]
        internal extern static bool CloseClipboard();

        [DllImport("coredll", EntryPoint="EmptyClipboard")]
        internal extern static bool EmptyClipboard();

        [DllImport("coredll", EntryPoint="IsClipboardFormatAvailable")]
        internal extern static bool IsClipboardFormatAvailable(int uFormat);

        [DllImport("coredll", EntryPoint="GetClipboardData")]
        internal extern static IntPtr GetClipboardData(int uFormat);

        /// <summary>
        /// On success the clipboard takes ownership of hMem, so the caller does not free it.
        /// </summary>
        [DllImport("coredll", EntryPoint="SetClipboardData")]
        internal extern static IntPtr SetClipboardData(int uFormat, IntPtr hMem);

        /// <summary>
        /// These are static fields rather than constants. Static initializers run in textual order,
        /// so these are set before IOCTL_HAL_GET_DEVICEID reads them.
        /// </summary>
        internal static int METHOD_BUFFERED      = 0;
        internal static int FILE_ANY_ACCESS      = 0;
        internal static int FILE_DEVICE_HAL      = 0x101;

        /// <summary>
        /// Packs device type, access, function and method: (0x101 &lt;&lt; 16) | (0 &lt;&lt; 14) |
        /// (21 &lt;&lt; 2) | 0 = 0x01010054, which is the code passed to KernelIoControl.
        /// </summary>
        internal static int IOCTL_HAL_GET_DEVICEID = ((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14) | ((21) << 2) | (METHOD_BUFFERED);  

    }

}
