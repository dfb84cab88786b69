/*
 * Starts a process through CreateProcess, either with every argument passed through or with only
 * an image name and a command line.
 */
using System;
using System.Runtime.InteropServices;

namespace Zentevo.Tools.PDA
{
	/// <summary>
	/// Sequential layout lets CreateProcess fill the handles and ids in place. The handles it
	/// returns are not closed by this code.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public sealed class ProcessInfo
    {
        public IntPtr hProcess = IntPtr.Zero;
        public IntPtr hThread = IntPtr.Zero;
        public int dwProcessID = 0; 
        public int dwThreadID = 0;
    }
    
	public class Process
	{
		public static bool Create(string imageName, string commandLine, IntPtr process, IntPtr thread, int inheritHandles, 
            int create, IntPtr environment, IntPtr currentDirectory, IntPtr startInformation, ProcessInfo processInformation)
        {
            return NativeMethods.CreateProcess(imageName, commandLine, process, thread, inheritHandles, 
                create, environment, currentDirectory, startInformation, processInformation);
        }

		/// <summary>
		/// Passes null for the process information, so no handles come back to the caller.
		/// </summary>
		public static bool Create(string imageName, string commandLine)
        {
            return NativeMethods.CreateProcess(imageName, commandLine, IntPtr.Zero, IntPtr.Zero, 0, 
                0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, null);
        }
    }
}
