/*
 * Places a phone call through PhoneMakeCall. It copies the number and the optional party name into
 * zero-filled local memory for the call, then frees both once the call returns.
 */
using System;
using System.Runtime.InteropServices;

namespace Zentevo.Tools.PDA
{
	public class Phone
	{
		#region Full Call

		public static int SimpleCall(string phoneNumber, bool prompt, string calledParty)
		{
            NativeMethods.MakeCallInfo makeCallInfo = new NativeMethods.MakeCallInfo();
            // 24 is 4 + 4 for the two 32-bit fields plus 4 × 4 for the pointers on a 32-bit
            // device.
            makeCallInfo.cbSize = 24;
            makeCallInfo.pszDestAddress = StringToHGlobalUni(phoneNumber);
            makeCallInfo.pszCalledParty = (calledParty != null) ? StringToHGlobalUni(calledParty) : IntPtr.Zero;
            makeCallInfo.dwFlags = prompt ? NativeMethods.CallFlags.PromptBeforeCalling : NativeMethods.CallFlags.Default;
            makeCallInfo.pszAppName = IntPtr.Zero;
            makeCallInfo.pszComment = IntPtr.Zero;

            int result = NativeMethods.PhoneMakeCall(ref makeCallInfo);
            if(makeCallInfo.pszDestAddress != IntPtr.Zero) FreeHGlobal(makeCallInfo.pszDestAddress);
            if(makeCallInfo.pszCalledParty != IntPtr.Zero) FreeHGlobal(makeCallInfo.pszCalledParty);
            return result;
        }

        private static IntPtr StringToHGlobalUni(string s)
        {
            if(s == null) return IntPtr.Zero;

            Int32 cb = (s.Length + 1) * 2; // +1 for NULL terminator
            // LPTR zero-fills the block and only the characters are copied, so the last two bytes
            // stay zero: "123" gives a cb of 8 with 6 bytes copied.
            IntPtr pRet = NativeMethods.LocalAlloc(NativeMethods.LPTR, (uint)cb);
            byte[] array = System.Text.Encoding.Unicode.GetBytes(s);
            Marshal.Copy(array, 0, pRet, array.Length);
            return pRet;
        }

        private static void FreeHGlobal(IntPtr hMem)
        {
            NativeMethods.LocalFree(hMem);
        }

        #endregion
    }
}
