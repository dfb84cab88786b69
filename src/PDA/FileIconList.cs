/*
 * Fills a pair of image lists, small and large, with shell icons for files and folders, with
 * shortcut or CCrryyppttoo indicator icons laid over them, and returns each icon's index. IndexOf
 * is the entry point: it builds a cache key from the extension and indicators and returns the
 * cached index on a hit. On a miss it adds one icon to each list, so both lists share the same
 * index. _iconcount holds the next free index, and the indicator handles are loaded in Init and
 * destroyed before each reload and in the finalizer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using Microsoft.Win32;

namespace Zentevo.Tools.PDA
{
	public class FileIconList
	{
		public enum Indicators{None = 0, Shortcut = 1, StorageCard = 2, CCrryyppttoo = 4}

		private ImageList _imageList16x16 = null;
		private ImageList _imageList32x32 = null;
		private string _lasterrortext = string.Empty;
		private int _errorcount = 0;
		private int _iconcount = 0;
		private IntPtr _shortcutIndicator16x16 = IntPtr.Zero;
		private IntPtr _shortcutIndicator32x32 = IntPtr.Zero;
		private IntPtr _ccrryyppttooIndicator16x16 = IntPtr.Zero;
		private IntPtr _ccrryyppttooIndicator32x32 = IntPtr.Zero;
		private Hashtable _hashTable = new Hashtable();
		/// <summary>
		/// SHGetFileInfo writes into this one buffer on every call in AddFileIcon, so each result
		/// is read before the next call.
		/// </summary>
		private byte[] _shGetFileInfoBuffer = new byte[692];

		public FileIconList(ImageList smallimageList, ImageList largeimageList)
		{
			_imageList16x16 = smallimageList;
			_imageList32x32 = largeimageList;
			Init();
		}

		private void Init()
		{
			_imageList16x16.Images.Clear();
			_imageList32x32.Images.Clear();
			// Only the large list's size is set here; the small list keeps the size the caller
			// gave it.
			_imageList32x32.ImageSize = new System.Drawing.Size(32, 32);
			LoadIndicators();
			_hashTable.Clear();
		}

		~FileIconList()
		{
			DestroyIndicators();
		}

		/// <summary>
		/// Clears both image lists and the cache and restarts numbering at zero, so indices
		/// returned earlier no longer apply.
		/// </summary>
		public void Recycle()
		{
			_lasterrortext = string.Empty;
			_errorcount = 0;
			_iconcount = 0;
			Init();
		}

		public void DumpCache(string filename)
		{
			using(StreamWriter sw = new StreamWriter(filename, false, Encoding.Default))
			{
				IDictionaryEnumerator e = _hashTable.GetEnumerator();
				int i = 0;
				while(e.MoveNext())
				{
					DictionaryEntry d = (DictionaryEntry)e.Current;
					// Each line reads like "000: Ftxt = 0" and is numbered in the hashtable's
					// enumeration order.
					sw.WriteLine(string.Format("{0}: {1} = {2}", i.ToString("d3"), d.Key, d.Value));
					i++;
				}
			}
		}

		public string LastErrorText
		{
			get{return _lasterrortext;}
		}

		public int ErrorCount
		{
			get{return _errorcount;}
		}

		public int IconCount
		{
			get{return _iconcount;}
		}

		private static void DestroyIconHandles(ref IntPtr iconHandle16x16, ref IntPtr iconHandle32x32)
		{
			if(IntPtr.Zero != iconHandle16x16)
			{
				NativeMethods.DestroyIcon(iconHandle16x16);
				iconHandle16x16 = IntPtr.Zero;
			}

			if(IntPtr.Zero != iconHandle32x32)
			{
				NativeMethods.DestroyIcon(iconHandle32x32);
				iconHandle32x32 = IntPtr.Zero;
			}
		}

		private void DestroyIndicators()
		{
			DestroyIconHandles(ref _shortcutIndicator16x16, ref _shortcutIndicator32x32);
			DestroyIconHandles(ref _ccrryyppttooIndicator16x16, ref _ccrryyppttooIndicator32x32);
		}

		private void LoadIndicators()
		{
			DestroyIndicators();
			_shortcutIndicator16x16 = Zentevo4CF.LoadIndicatorIconShortcut(false);
			_shortcutIndicator32x32 = Zentevo4CF.LoadIndicatorIconShortcut(true);
			_ccrryyppttooIndicator16x16 = Zentevo4CF.LoadIndicatorIconCCrryyppttoo(false);
			_ccrryyppttooIndicator32x32 = Zentevo4CF.LoadIndicatorIconCCrryyppttoo(true);
		}

		/// <summary>
		/// Only the Shortcut and CCrryyppttoo flags yield handles, always in that order, and
		/// StorageCard adds nothing. Example: Shortcut|CCrryyppttoo gives two-element arrays, and
		/// None gives empty ones.
		/// </summary>
		private void GetIndicatorIconHandles(Indicators indicators, out IntPtr[] handles16x16, out IntPtr[] handles32x32)
		{
			ArrayList handles16 = new ArrayList();
			ArrayList handles32 = new ArrayList();

			if(0 != (indicators & Indicators.Shortcut))
			{
				handles16.Add(_shortcutIndicator16x16);
				handles32.Add(_shortcutIndicator32x32);
			}

			if(0 != (indicators & Indicators.CCrryyppttoo))
			{
				handles16.Add(_ccrryyppttooIndicator16x16);
				handles32.Add(_ccrryyppttooIndicator32x32);
			}

			handles16x16 = new IntPtr[handles16.Count];
			handles32x32 = new IntPtr[handles32.Count];

			for(int i = 0; i < handles16x16.Length; i++)
			{
				handles16x16[i] = (IntPtr)handles16[i];
				handles32x32[i] = (IntPtr)handles32[i];
			}
		}

		/// <summary>
		/// Any exception, whether from loading the folder icon or from building the overlaid icon,
		/// becomes a false return.
		/// </summary>
		private bool AddFolderIcon(Indicators indicators)
		{
			try
			{
				IntPtr[] handles16x16, handles32x32;
				GetIndicatorIconHandles(indicators, out handles16x16, out handles32x32);

				IntPtr iconHandle = Zentevo4CF.LoadStandardIconFolder(false);
				Icon icon = new Icon(new MemoryStream(HICON2Icon.GetIcon(iconHandle, false, handles16x16)));
				NativeMethods.DestroyIcon(iconHandle);

				iconHandle = Zentevo4CF.LoadStandardIconFolder(true);
				Icon largeicon = new Icon(new MemoryStream(HICON2Icon.GetIcon(iconHandle, true, handles32x32)));
				NativeMethods.DestroyIcon(iconHandle);

				_imageList16x16.Images.Add(icon);
				_imageList32x32.Images.Add(largeicon);
			}
			catch
			{
				return false;
			}

			return true;
		}
		
		private bool AddFileIcon(string filename, Indicators indicators)
		{
			IntPtr[] handles16x16, handles32x32;
			GetIndicatorIconHandles(indicators, out handles16x16, out handles32x32);
			
			int errorCount = 0;

			// A failure at either size returns false; the icon that the other size added is then
			// taken back, so the two image lists stay in step.
			if(0 == NativeMethods.SHGetFileInfo(filename, 0, _shGetFileInfoBuffer, (uint)_shGetFileInfoBuffer.Length, (uint)(NativeMethods.SHGFI_ICON | NativeMethods.SHGFI_SMALLICON)))
				errorCount++;
			else
			{
				// The icon handle is read as a 32-bit value from the buffer's first four bytes,
				// and it is destroyed once its overlaid copy is built.
				IntPtr iconHandle = new IntPtr(BitConverter.ToInt32(_shGetFileInfoBuffer, 0));
				Icon icon = new Icon(new MemoryStream(HICON2Icon.GetIcon(iconHandle, false, handles16x16)));
				NativeMethods.DestroyIcon(iconHandle);
				_imageList16x16.Images.Add(icon);
			}

			if(0 == NativeMethods.SHGetFileInfo(filename, 0, _shGetFileInfoBuffer, (uint)_shGetFileInfoBuffer.Length, (uint)NativeMethods.SHGFI_ICON))
				errorCount++;
			else
			{
				IntPtr iconHandle = new IntPtr(BitConverter.ToInt32(_shGetFileInfoBuffer, 0));
				Icon icon = new Icon(new MemoryStream(HICON2Icon.GetIcon(iconHandle, true, handles32x32)));
				NativeMethods.DestroyIcon(iconHandle);
				_imageList32x32.Images.Add(icon);
			}

			if(1 == errorCount)
			{
				// After one failure the list that just grew is the longer one, so its last icon is
				// removed.
				ImageList added = (_imageList16x16.Images.Count > _imageList32x32.Images.Count)? _imageList16x16 : _imageList32x32;
				added.Images.RemoveAt(added.Images.Count - 1);
			}

			return (0 == errorCount);
		}
		
		public int IndexOf(FileSystemInfo fileSystemInfo, Indicators indicators)
		{
			string fileInformation = GetFileInformation(ref fileSystemInfo, ref indicators);
			string hashKey = GenerateHashKey(fileInformation, fileSystemInfo, indicators);

			if(_hashTable.ContainsKey(hashKey))
				return (int)_hashTable[hashKey];
			else
			{
				bool succeeded;
				if(fileSystemInfo is DirectoryInfo)
					succeeded = AddFolderIcon(indicators);
				else
					succeeded = AddFileIcon(fileSystemInfo.FullName, indicators);

				// A failure caches nothing and returns -1, so the next call tries the same key
				// again. After a success the new index equals _iconcount, because each list grew
				// by exactly one.
				if(succeeded)
				{
					int icon = _iconcount;
					_hashTable.Add(hashKey, icon);
					_iconcount++;
					return icon;
				}
				else
					return -1;
			}
		}

		// .?!path
		// .D - Directory
		// .d - Directory, Shortcut
		// .F - File
		// .f - File, Shortcut
		// .E - File, CCrryyppttoo
		// .e - File, CCrryyppttoo, Shortcut
		private static string GenerateHashKey(string fileInformation, FileSystemInfo fileSystemInfo, Indicators indicators)
		{
			// The info string always starts with the extension's dot, and overwriting that dot
			// with the type letter gives keys such as "Ftxt" for a plain .txt file or "dlnk!\My
			// Documents" for a shortcut to a folder.
			StringBuilder sb = new StringBuilder(fileInformation);
			char c;
			if(fileSystemInfo is DirectoryInfo)
				c = (0 != (indicators & Indicators.Shortcut))? 'd' : 'D';
			else if(0 != (indicators & Indicators.Shortcut))
				c = (0 != (indicators & Indicators.CCrryyppttoo))? 'e' : 'f';
			else
				c = (0 != (indicators & Indicators.CCrryyppttoo))? 'E' : 'F';
			sb[0] = c;
			
			return sb.ToString();
		}

		private string GetFileInformation(ref FileSystemInfo fileSystemInfo, ref Indicators indicators)
		{
			// Lowercasing lets "A.TXT" and "b.txt" share one key, and a name with no extension
			// becomes ".".
			string info = fileSystemInfo.Extension.ToLower();
			
			if(info == string.Empty)
				info = ".";
			
			if(info == ".lnk")
			{
				// A shortcut is keyed by its target. When the target exists, fileSystemInfo is
				// switched to it through the ref parameter, so the caller picks a folder or file
				// icon by the target; the Shortcut flag is added either way.
				string target = Shortcut.GetTarget(fileSystemInfo.FullName);
				System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(target);
				if(dirInfo.Exists)
					fileSystemInfo = dirInfo;
				else
				{
					System.IO.FileInfo fileInfo = new System.IO.FileInfo(target);
					if(fileInfo.Exists)
						fileSystemInfo = fileInfo;
				}
				
				indicators |= Indicators.Shortcut;
				info += "!" + target;
			}

			// The full path gives each program its own cached icon instead of one shared by all
			// .exe files. A resolved .lnk never matches here, because its info begins with ".lnk".
			if(info == ".exe")
				info += "!" + fileSystemInfo.FullName;

			return info;
		}
	}
}
