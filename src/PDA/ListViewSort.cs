/* Generic listview helper class */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections;

namespace Zentevo.Tools.PDA
{
	public class ListViewSort
	{
		public static void Sort (ref FileSystemInfo[] fsi, SortModeEnum sortmode)
		{
			IComparer dc = null;

			// NotSorted leaves the order from GetFileSystemInfos. A value that matches none of
			// the branches also leaves it unsorted.
			if (sortmode == SortModeEnum.NotSorted) return;
			else if (sortmode == SortModeEnum.ByName) dc = new NameComparer ();
			else if (sortmode == SortModeEnum.BySize) dc = new SizeComparer ();
			else if (sortmode == SortModeEnum.ByLastChange) dc = new LastChangeComparer ();
			else if (sortmode == SortModeEnum.ByAttributes) dc = new AttributeComparer ();

			if (dc != null) Array.Sort (fsi, 0, fsi.Length, dc);
		}
	}
}
