/*
 * Reads and writes Unicode text on the native clipboard. Put, Get and Clear each open the
 * clipboard, act and close it, while IsText only asks whether the Unicode text format is present.
 */
using System;
using System.Runtime.InteropServices;

namespace Zentevo.Tools.PDA
{
	public class TextClipboard
	{
		private const int UnicodeText	= 13;

		private static IntPtr StringToHGlobalUni(string s)
		{
			// Returns a global memory pointer the Unicode String

			if (s == null || s==String.Empty) 
				return IntPtr.Zero;

			// Room for the UTF-16 text plus a two-byte terminator; for "hi" that is 6 bytes, of
			// which the copy below fills 4.
			int nBytes	= 2 * (s.Length + 1);
			IntPtr ip	= NativeMethods.LocalAlloc(NativeMethods.LPTR, (uint) nBytes);
			
			byte[] bytes = System.Text.Encoding.Unicode.GetBytes(s);
			Marshal.Copy(bytes, 0, ip, nBytes-2);

			return ip;
		}

		public static void Put(string text)
		{
			if (NativeMethods.OpenClipboard(IntPtr.Zero))
			{
				IntPtr ip = StringToHGlobalUni(text);
				// Null or empty text leaves the clipboard unchanged, since it is closed before
				// being emptied.
				if (ip == IntPtr.Zero)
				{
					NativeMethods.CloseClipboard();
					return;
				}

				NativeMethods.EmptyClipboard();
				// On success the clipboard owns the memory; only a failed hand-over leaves it to
				// be freed here.
				if (NativeMethods.SetClipboardData(UnicodeText, ip) == IntPtr.Zero)
					NativeMethods.LocalFree(ip);
				NativeMethods.CloseClipboard();
			}
		}
		public static void Clear()
		{
			if (NativeMethods.OpenClipboard(IntPtr.Zero))
			{
				NativeMethods.EmptyClipboard();
				NativeMethods.CloseClipboard();
			}
		}
		public static string Get()
		{
			if (NativeMethods.OpenClipboard(IntPtr.Zero))
			{
				IntPtr ip = NativeMethods.GetClipboardData(UnicodeText);
				if (ip == IntPtr.Zero)
				{
					NativeMethods.CloseClipboard();
					return string.Empty;
				}

				string s = Marshal.PtrToStringUni(ip);
				NativeMethods.CloseClipboard();
				return s;
			}
			else
				return string.Empty;
		}
		public static bool IsText()
		{
			return NativeMethods.IsClipboardFormatAvailable(UnicodeText);
		}
	}
}
