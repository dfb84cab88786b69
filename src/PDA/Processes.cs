using System;
using System.Runtime.InteropServices;

using Microsoft.Win32;

namespace Zentevo.Tools.PDA
{
	/// <summary>
	/// Manage Process porting
	/// </summary>
	public class Processes
	{
		#region win32 calls
		/// <summary>
		/// The last argument is marshalled as any type, so process information comes back only in
		/// an object of a class with sequential layout, or not at all for null.
		/// </summary>
		[DllImport("coredll")]
		public static extern bool CreateProcess(string pszImageName, string pszCmdLine, IntPtr psaProcess, IntPtr psaThread, int fInheritHandles, int fdwCreate, IntPtr pvEnvironment, IntPtr pszCurDir, IntPtr psiStartInfo, [In, Out, MarshalAs(UnmanagedType.AsAny)] object pi);
		#endregion // win32 calls
	}
}
