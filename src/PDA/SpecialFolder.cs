/*
 * Resolves a special folder path through the native shell call into a 255-character buffer,
 * returning the root \ when the call reports failure.
 */
using System;
using System.Text;

namespace Zentevo.Tools.PDA
{
	using Convert = System.Convert;

	#region SpecialFolder
	public sealed class SpecialFolder
	{
		private SpecialFolder()
		{
		}

		public static string GetPath(SpecialFolderType folderType)
		{
			StringBuilder sb = new StringBuilder(255);
			bool retVal = Convert.ToBoolean(NativeMethods.SHGetSpecialFolderPath(IntPtr.Zero, sb, (int) folderType, 0));
			return retVal ? sb.ToString() : @"\";
		}
	}
	#endregion
}
