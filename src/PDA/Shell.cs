/*
 * Declares the coredll ShellExecuteEx entry and the sequentially laid out class that carries its
 * arguments in and results back out.
 */
namespace Zentevo.Tools.PDA
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Execute shell command
	/// </summary>
	public class Shell
	{
		[DllImport("coredll")]
		public static extern bool ShellExecuteEx([In, Out] SHELLEXECUTEINFO execInfo);

		[StructLayoutAttribute(LayoutKind.Sequential)]
		public class SHELLEXECUTEINFO
		{
			/// <summary>
			/// The native call expects size to hold the byte size of this class, so callers set it
			/// before calling; it starts at zero.
			/// </summary>
			public int size = 0;
			public int mask = 0;
			public IntPtr wnd = IntPtr.Zero;
			public string verb = null;
			public string file = null;
			public string parameters = "";
			public string directory = "";
			public int show = 1;
			public IntPtr instApp = IntPtr.Zero;
			public IntPtr idlist = IntPtr.Zero;
			public string classname = null;
			public IntPtr keyClass = IntPtr.Zero;
			public int hotKey = 0;
			public IntPtr icon = IntPtr.Zero;
			public IntPtr process = IntPtr.Zero;
		}
	}
}
