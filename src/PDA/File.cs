/*
 * Static file-system helpers. Rename, move and copy share one routine that reports failure as a
 * false return, with an optional message box. Other helpers split paths on backslashes and dots,
 * check whether a path lies under the flash store folder named in the registry, and test the
 * in-ROM attribute.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
	public class File
	{
		private const uint FILE_ATTRIBUTE_INROM = 0x40;

		public static bool Rename(string oldname, string newname, bool showerror, string errorcaption)
		{
			return RenameOrMoveOrCopy(false, oldname, newname, showerror, errorcaption);
		}

		public static bool Move(string oldname, string newname, bool showerror, string errorcaption)
		{
			return RenameOrMoveOrCopy(false, oldname, newname, showerror, errorcaption);
		}

		public static bool Copy(string source, string destination, bool showerror, string errorcaption)
		{
			return RenameOrMoveOrCopy(true, source, destination, showerror, errorcaption);
		}

		/// <summary>
		/// Rename and Move both arrive here with copy false, so they behave the same; folders can
		/// only be moved, and copying a file never overwrites an existing destination.
		/// </summary>
		private static bool RenameOrMoveOrCopy(bool copy, string oldname, string newname, bool showerror, string errorcaption)
		{
			try
			{
				if(Directory.IsDirectory(oldname))
				{
					System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(oldname);
					if(copy)
						throw new Exception("Copying folder not supported!");
					else
						d.MoveTo(newname);
				}
				else
				{
					System.IO.FileInfo fi = new System.IO.FileInfo(oldname);
					if(copy)
						fi.CopyTo(newname, false);
					else
						fi.MoveTo(newname);
				}
			}
			catch(Exception e)
			{
				if(showerror)
					MessageBox.Show(e.Message, errorcaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

				return false;
			}

			return true;
		}

		public static string GetNameWithoutPath(string pathandname)
		{
			if(-1 == pathandname.IndexOf('\\'))
				return pathandname;
			else
			{
				// Example: "\Windows\a.txt" yields "a.txt", and a path ending in a backslash
				// yields an empty string.
				string[] s = pathandname.Split(new char [] {'\\'});
				return s[s.Length - 1];
			}
		}

		public static string GetExtension(string filename)
		{
			// The last dot wins, so "a.tar.gz" gives "gz", and a name with no dot gives an empty
			// string.
			int i = filename.LastIndexOf('.');
			if(i < 0)
				return string.Empty;
			else
				return filename.Substring(i + 1);
		}

		public static bool DeviceSpecificFileStore(string pathandname)
		{
			string dsfs = "\\" + GetDeviceSpecificFileStoreName();
			// When the registry value is missing the name is empty and the prefix is a lone
			// backslash, which every rooted path would match, so false is returned instead.
			if("\\" == dsfs)
				return false;
			else
				return pathandname.StartsWith(dsfs);
		}

		public static string GetDeviceSpecificFileStoreName()
		{
			string dsfs = string.Empty;
			QRegistry r = new QRegistry();
			r.Mode = QRegistry.QMode.Read;
			r.Location = QRegistry.QLocation.HKLMRoot;
			r.Section = "Drivers\\BuiltIn\\FlshDrv";
			r.Transfer("FolderName", ref dsfs, string.Empty);

			return dsfs;
		}

		public static bool IsROM(string pathandname)
		{
			// The file attributes are tested for the in-ROM bit (0x40); -1 means they could not be read.
			int attributes = NativeMethods.GetFileAttributes(pathandname);
			return -1 != attributes && 0 != (attributes & FILE_ATTRIBUTE_INROM);
		}
	}
}
