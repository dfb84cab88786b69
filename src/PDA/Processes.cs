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
		/// The last argument is an object, so any process information comes back only if the
		/// marshalled type supports it.
		/// </summary>
		[DllImport("coredll")]
		public static extern bool CreateProcess(string pszImageName, string pszCmdLine, IntPtr psaProcess, IntPtr psaThread, int fInheritHandles, int fdwCreate, IntPtr pvEnvironment, IntPtr pszCurDir, IntPtr psiStartInfo, object pi);
		#endregion // win32 calls
	}
}
