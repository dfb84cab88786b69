/*
 * Maps files and folders to indexes in a pair of caller-owned image lists, one of 16x16 and one of
 * 32x32 icons. Each icon is cached under a key built from the item's extension and its overlay
 * flags. IndexOf resolves shortcuts and builds the key through GetFileInformation and
 * GenerateHashKey, and returns the cached index on a hit. On a miss it extracts the shell or
 * folder icon, merges the requested overlay icons into it through HICON2Icon, and appends one
 * image to each list. Overlay handles are loaded by each Init and released by DestroyIndicators,
 * which the finalizer also calls.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using Zentevo.Tools.PDA;

namespace Zentevo.Tools
{
	/// <summary>
	/// Contains a list of file Icons related to supplied FileInfo or DirectoryInfo objects
	/// </summary>
	public class FileIconList
	{
		private const int SHGFI_ICON = 0x00000100;
		private const int SHGFI_LARGEICON = 0x00000000;
		private const int SHGFI_SMALLICON = 0x00000001;

		private string _lasterrortext = string.Empty;

		private int _errorcount = 0;
		/// <summary>
		/// Index handed out to the next new icon; it matches each list's image count only because
		/// every successful add appends exactly one image to both lists.
		/// </summary>
		private int _iconcount = 0;

		private ImageList _imageList16x16;
		private ImageList _imageList32x32;

		// These hold corresponding icons for overlay indicators, keep around until _imageList is destroyed
		IntPtr _shortcutIndicator16x16 = IntPtr.Zero;
		IntPtr _shortcutIndicator32x32 = IntPtr.Zero;

		IntPtr _ccrryyppttooIndicator16x16 = IntPtr.Zero;
		IntPtr _ccrryyppttooIndicator32x32 = IntPtr.Zero;

		/// <summary>
		/// Maps key strings such as "Ftxt" to boxed int image indexes.
		/// </summary>
		Hashtable _hashTable = new Hashtable();
		/// <summary>
		/// Shared output buffer for every SHGetFileInfo call, so each call overwrites the previous
		/// result.
		/// </summary>
		byte[] _shGetFileInfoBuffer = new byte[692];

		[DllImport("coredll")]
		private static extern int ExtractIconEx(string file, int index, IntPtr[] iconLarge, IntPtr[] iconSmall, int iconCount);
		
		[DllImport("coredll")]
		private static extern bool DestroyIcon(IntPtr handle);

		[DllImport("coredll")]
		private static extern uint SHGetFileInfo(string pszPath, uint dwFileAttributes, byte[] psfi, uint cbFileInfo, uint uFlags);

		/// <summary>
		/// Ctor
		/// </summary>
		public FileIconList(ImageList smallimageList, ImageList largeimageList)
		{
			_imageList16x16 = smallimageList;
			_imageList32x32 = largeimageList;
			
			Init();
		}

		private void Init()
		{
			// Clear image lists
			_imageList16x16.Images.Clear();
			_imageList32x32.Images.Clear();
			// Only the large list's size is set here; the small list keeps whatever size the
			// caller gave it.
			_imageList32x32.ImageSize = new Size(32, 32);
			
			LoadIndicators();
			
			_hashTable.Clear();
		}

		/// <summary>
		/// Icon handles are native resources the garbage collector does not free, so the finalizer
		/// releases the overlay handles.
		/// </summary>
		~FileIconList()
		{
			DestroyIndicators();
		}

		/// <summary>
		/// Reset to new after disposing as prof helper
		/// </summary>
		public void Recycle()
		{
			_lasterrortext = string.Empty;
			_errorcount = 0;
			_iconcount = 0;
			
			Init();
		}

		public string LastErrorText
		{
			get
			{
				return _lasterrortext;
			}
		}

		public int ErrorCount
		{
			get
			{
				return _errorcount;
			}
		}

		public int IconCount
		{
			get
			{
				return _iconcount;
			}
		}

		/// <summary>
		/// The handles are passed by ref so the fields are zeroed after release, making a later
		/// call on the same fields do nothing.
		/// </summary>
		private static void DestroyIconHandles(ref IntPtr iconHandle16x16, ref IntPtr iconHandle32x32)
		{
			if (iconHandle16x16 != IntPtr.Zero)
			{
				DestroyIcon(iconHandle16x16);

				iconHandle16x16 = IntPtr.Zero;
			}

			if (iconHandle32x32 != IntPtr.Zero)
			{
				DestroyIcon(iconHandle32x32);

				iconHandle32x32 = IntPtr.Zero;
			}
		}

		private void DestroyIndicators()
		{
			DestroyIconHandles(ref _shortcutIndicator16x16, ref _shortcutIndicator32x32);
			DestroyIconHandles(ref _ccrryyppttooIndicator16x16, ref _ccrryyppttooIndicator32x32);
		}

		/// <summary>
		/// Releasing any earlier set first means a second Init through Recycle does not leave the
		/// previous handles behind.
		/// </summary>
		private void LoadIndicators()
		{
			DestroyIndicators();

			// Load indicators as icons
			_shortcutIndicator16x16 = PDA.Zentevo4CF.LoadIndicatorIconShortcut(false);
			_shortcutIndicator32x32 = PDA.Zentevo4CF.LoadIndicatorIconShortcut(true);

			// Load dummy indicators as icons ;-)
			_ccrryyppttooIndicator16x16 = PDA.Zentevo4CF.LoadIndicatorIconCCrryyppttoo(false);
			_ccrryyppttooIndicator32x32 = PDA.Zentevo4CF.LoadIndicatorIconCCrryyppttoo(true);
		}

		// DEV: Only needed for device debugging
		private void DebugBox(string text)
		{
			MessageBox.Show(text);
		}

		/// <summary>
		/// Collects the loaded overlay handles for the set flags, Shortcut first and then
		/// CCrryyppttoo; StorageCard adds none. For Shortcut|CCrryyppttoo both arrays get two
		/// entries, and for None both are empty. The handles stay owned by this class, so callers
		/// must not destroy them.
		/// </summary>
		private void GetIndicatorIconHandles(Indicators indicators, out IntPtr[] handles16x16, out IntPtr[] handles32x32)
		{
			ArrayList icon16x16List = new ArrayList();
			ArrayList icon32x32List = new ArrayList();

			if ((indicators & Indicators.Shortcut) != 0)
			{
				icon16x16List.Add(_shortcutIndicator16x16);
				icon32x32List.Add(_shortcutIndicator32x32);
			}

			if ((indicators & Indicators.CCrryyppttoo) != 0)
			{
				icon16x16List.Add(_ccrryyppttooIndicator16x16);
				icon32x32List.Add(_ccrryyppttooIndicator32x32);
			}

			handles16x16 = new IntPtr[icon16x16List.Count];
			handles32x32 = new IntPtr[icon32x32List.Count];

			for (int i = 0; i < handles16x16.Length; i++)
			{
				handles16x16[i] = (IntPtr) icon16x16List[i];
				handles32x32[i] = (IntPtr) icon32x32List[i];
			}
		}

		/// <summary>
		/// Builds both folder images from the standard folder icon with the overlays merged in; any
		/// exception makes it return false, and IndexOf then returns -1.
		/// </summary>
		private bool AddFolderIcon(Indicators indicators)
		{
			// adding a folder
			try
			{
				IntPtr[] iconIndicatorHandles16x16;
				IntPtr[] iconIndicatorHandles32x32;

				GetIndicatorIconHandles(indicators, out iconIndicatorHandles16x16, out iconIndicatorHandles32x32);

				IntPtr original16x16IconHandle = PDA.Zentevo4CF.LoadStandardIconFolder(false);
				Icon icon16x16 = new Icon( new MemoryStream( PDA.HICON2Icon.GetIcon(original16x16IconHandle, false, iconIndicatorHandles16x16) ) );

				// GetIcon's byte result has already been read into the Icon, so the source handle
				// can be released at once; overlay handles are kept because they are reused.
				DestroyIcon(original16x16IconHandle);

				IntPtr original32x32IconHandle = PDA.Zentevo4CF.LoadStandardIconFolder(true);
				Icon icon32x32 = new Icon( new MemoryStream( PDA.HICON2Icon.GetIcon(original32x32IconHandle, true, iconIndicatorHandles32x32) ) );

				DestroyIcon(original32x32IconHandle);
				
				_imageList16x16.Images.Add(icon16x16);
				_imageList32x32.Images.Add(icon32x32);
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true only when SHGetFileInfo gave both sizes; a false return leaves both lists
		/// as they were.
		/// </summary>
		private bool AddFileIcon(string filename, Indicators indicators)
		{
			// adding a file
			IntPtr[] iconIndicatorHandles16x16;
			IntPtr[] iconIndicatorHandles32x32;

			GetIndicatorIconHandles(indicators, out iconIndicatorHandles16x16, out iconIndicatorHandles32x32);

			int errorCount = 0;

			// Get Icon for "fileName"
			if (SHGetFileInfo(filename, 0, _shGetFileInfoBuffer, (uint) _shGetFileInfoBuffer.Length, SHGFI_ICON | SHGFI_SMALLICON) == 0)
			{
				errorCount++;
			}
			else
			{
              // The icon handle is the first field of the returned structure, read here as a
              // 32-bit value.
              IntPtr icon16 = new IntPtr(BitConverter.ToInt32(_shGetFileInfoBuffer, 0));
              Icon icon16x16 = new Icon(new MemoryStream(PDA.HICON2Icon.GetIcon(icon16, false, iconIndicatorHandles16x16)));
				
				DestroyIcon(icon16);

				_imageList16x16.Images.Add(icon16x16);
			}

			if (SHGetFileInfo(filename, 0, _shGetFileInfoBuffer, (uint) _shGetFileInfoBuffer.Length, SHGFI_ICON | SHGFI_LARGEICON) == 0)
			{
				errorCount++;
			}
			else
			{
              IntPtr icon32 = new IntPtr(BitConverter.ToInt32(_shGetFileInfoBuffer, 0));
              Icon icon32x32 = new Icon(new MemoryStream(PDA.HICON2Icon.GetIcon(icon32, true, iconIndicatorHandles32x32)));

				DestroyIcon(icon32);

				_imageList32x32.Images.Add(icon32x32);
			}

			// When only one size worked, its icon is taken back, so the two image lists stay in step.
			if (errorCount == 1)
			{
				// The longer list is the one that got the extra image; after 5 icons, a small-only
				// success leaves counts of 6 and 5, so the small list's last entry is removed.
				ImageList added = (_imageList16x16.Images.Count > _imageList32x32.Images.Count) ? _imageList16x16 : _imageList32x32;
				added.Images.RemoveAt(added.Images.Count - 1);
			}

			return (errorCount == 0);
		}

		/// <summary>
		/// Returns the index of the associated icon(s) in the internal cache
		/// Adds a non-existant icon handle if neccessary
		/// </summary>
		/// <param name="fileSystemInfo">FileInfo or DirectoryInfo object</param>
		/// <returns>Integer to access an icon, -1 if associated file does not exist</returns>
		public int IndexOf(System.IO.FileSystemInfo fileSystemInfo, Indicators indicators)
		{			
			// May replace fileSystemInfo with a shortcut's target and add the Shortcut flag, so
			// the folder-or-file choice below and the key both follow the target.
			string fileInformation = GetFileInformation(ref fileSystemInfo, ref indicators);
			string hashKey = GenerateHashKey(fileInformation, fileSystemInfo, indicators);

			if (_hashTable.ContainsKey(hashKey))
			{
				// File type already cached as an icon image
				return (int)_hashTable[hashKey];
			}
			else
			{
				bool iconExtracted;

				if (fileSystemInfo is DirectoryInfo)
				{
					iconExtracted = AddFolderIcon(indicators);
				}
				else
				{
					iconExtracted = AddFileIcon(fileSystemInfo.FullName, indicators);
				}

				if (iconExtracted)
				{
					// The new image sits at the end of both lists, whose length before the add
					// equals _iconcount.
					int resultIndex = _iconcount;
					
					_hashTable.Add(hashKey, resultIndex);

					_iconcount++;

					return resultIndex;
				}
				else
				{
					// Nothing is cached on failure, so the same item is tried again on the next
					// call.
					return -1;
				}
			}
		}

		/// <summary>
		/// Write cache details to supplied filename using simple table layout using file extensions and Hashtable index
		/// </summary>
		/// <param name="filename">The file to write to</param>
		public void DumpCache(string filename)
		{
          using (var output = new StreamWriter(filename, false, Encoding.Default))
          {
            var enumerator = _hashTable.GetEnumerator();

            // The leading number counts lines in hash table enumeration order; the icon index is
            // the value after "=", as in "000: Ftxt = 3".
            int index = 0;

            while (enumerator.MoveNext())
            {
              System.Collections.DictionaryEntry pair = (System.Collections.DictionaryEntry)enumerator.Current;

              output.WriteLine(string.Format("{0:d3}: {1} = {2}", index, pair.Key, pair.Value));
              index++;
            }
          }
		}

		/// <summary>
		/// Swaps the extension's leading dot for a letter that encodes the item kind and its
		/// overlays. D and d mark directories and F, f, E and e mark files; the letter is lower
		/// case when Shortcut is set, and a file's letter is E or e when CCrryyppttoo is set. A
		/// plain ".txt" file gives "Ftxt", and a shortcut to \Windows gives "dlnk!\Windows".
		/// StorageCard, and CCrryyppttoo on directories, leave the key unchanged.
		/// </summary>
		private static string GenerateHashKey(string fileInformation, FileSystemInfo fileSystemInfo, Indicators indicators)
		{
			StringBuilder hashKey = new StringBuilder(fileInformation);

			char prefix;

			if (fileSystemInfo is DirectoryInfo)
			{
				if ((indicators & Indicators.Shortcut) != 0)
				{
					prefix = 'd';
				}
				else
				{
					prefix = 'D';
				}
			}
			else
			{
				if ((indicators & Indicators.Shortcut) != 0)
				{
					if ((indicators & Indicators.CCrryyppttoo) != 0)
					{
						prefix = 'e';
					}
					else
					{
						prefix = 'f';
					}
				}
				else
				{
					if ((indicators & Indicators.CCrryyppttoo) != 0)
					{
						prefix = 'E';
					}
					else
					{
						prefix = 'F';
					}
				}
			}

			// GetFileInformation's result always starts with a dot, so position 0 exists and only
			// the dot is replaced.
			hashKey[0] = prefix;

			return hashKey.ToString();
		}

		private string GetFileInformation(ref FileSystemInfo fileSystemInfo, ref Indicators indicators)
		{
			// Lower-casing makes ".TXT" and ".txt" share one cache entry.
			string extension = fileSystemInfo.Extension.ToLower();

			if (extension == string.Empty)
			{
				// A lone dot gives files without an extension a key of their own and keeps a first
				// character for the prefix.
				extension = ".";
			}

			// Enumerate special file extensions
			if (extension == ".lnk")
			{
				// The target path is appended to the key below, so each distinct target gets its
				// own entry.
				string target = PDA.Shortcut.GetTarget(fileSystemInfo.FullName);

				DirectoryInfo directoryInfo = new DirectoryInfo(target);

				if (directoryInfo.Exists)
				{
					// Through the ref parameter the caller now works with the target; if neither a
					// folder nor a file exists there, the .lnk itself stays.
					fileSystemInfo = directoryInfo;
				}
				else
				{
					FileInfo fileInfo = new FileInfo(target);

					if (fileInfo.Exists)
					{
						fileSystemInfo = fileInfo;
					}
				}

				// Shortcuts are typical shell behaviour
				indicators |= Indicators.Shortcut;

				extension += "!" + target;
			}

			// A shortcut's extension already carries "!" and its target by this point, so only a
			// direct .exe reaches this branch.
			if (extension == ".exe")
			{
				// Executables deserve own icon per instance (.exe!filename)
				extension += "!" + fileSystemInfo.FullName;
			}

			return extension;
		}

		public enum Indicators
		{
			None		 = 0,
			Shortcut     = 1,
			StorageCard  = 2,
			CCrryyppttoo = 4
		}
	}
}
