/*
 * Shows a directory's entries in a detail-view ListView with name, optional attribute, size and
 * modified columns, and holds the shared state and helpers the file operations use. Assigning
 * CurrentDirectory is the central path. It updates the history combo box and the parent's caption,
 * then rebuilds the rows through FillListView and __FillListView. These read the directory, sort
 * it with ListViewSort and count files, directories and bytes into _directorySummary. That summary
 * and the selection feed the optional status bar through SetStatusbarSummaryText. Several display
 * properties reload the list when set, and InitControlFromRegistry applies them while the control
 * is hidden, so those reloads return at once.
 */
using System;
using System.Windows.Forms;
using System.IO;


namespace Zentevo.Tools.PDA
{
	using Convert = System.Convert;

	/// <summary>
	/// Base file list control.
	/// </summary>
	[CLSCompliant(false)]
	public class FileListControlAlpha : ListView
	{
		protected ColumnHeader _columnName;
		protected ColumnHeader _columnAttr;
		protected ColumnHeader _columnSize;
		protected ColumnHeader _columnModified;

		/// <summary>
		/// _statusBar, _comboBox and _iconList are optional, and each use in this code checks for
		/// null first.
		/// </summary>
		protected StatusBar _statusBar = null;
		protected ComboBox _comboBox = null;
		protected FileIconList _iconList = null;
		/// <summary>
		/// Counts for the status summary. They are reset on each listing of an existing directory
		/// and leave out skipped hidden or system entries and rows later added by InsertItem.
		/// </summary>
		protected struct DirectorySummary
		{
			public long allfilesizes;
			public int numberFiles;
			public int numberDirectories;
		}
		protected DirectorySummary _directorySummary;

		private string _currentDirectory;
		private string _captionTextPlaceHolder = string.Empty;
		private bool _statusbarFullName = false;
		private bool _dumpIconCache = false;
		/// <summary>
		/// Holds the paths of the last copy or cut when InternalClipboard is true; it is protected
		/// so the derived operations can read and write it.
		/// </summary>
		protected string _internalClipboardStore = string.Empty;
		private bool _inCurrentDirectorySetAccessor = false;


		/// <summary>
		/// The list is hidden while parent and columns are set up and shown again before
		/// CurrentDirectory is assigned, because FillListView does nothing while Visible is false.
		/// </summary>
		public FileListControlAlpha (Control parent, int left ,int top, int width, int height)
		{
			/*
			 * - Die Sache ist (aus irgendeinen Grund, den ich bis heute 25.07.2003
			 * nicht zu ergruenden vermochte) dass eine Listview im PPC, wenn sie
			 * im Konstruktor erstellt wird, keine Columnheader anzeigt. Wenn man das
			 * Control, nachdem es erstell wurde, von unsichtbar auf sichtbar setzt,
			 * funktioniert das. Die fg. Workaround ist also deponiert...
			 */
			
			Visible = false;

			Parent = parent;

			InitControl (left, top, width, height);

			Visible = true;
			
			CurrentDirectory = "\\";
		}

		/// <summary>
		/// The status bar, combo box and caption text are assigned after the chained constructor
		/// has already listed the root, so that first listing neither records history nor writes
		/// status text.
		/// </summary>
		public FileListControlAlpha (Control parent, int left ,int top, int width, int height, StatusBar statusBar, ComboBox comboBox, string captionTextPlaceHolder) : this (parent, left ,top, width, height)
		{
			_statusBar = statusBar;
			_comboBox = comboBox;
			_captionTextPlaceHolder = captionTextPlaceHolder;
		}

		/// <summary>
		/// True only while the CurrentDirectory setter runs, which includes AdjustCombo changing
		/// the combo text, so code reached from inside the setter can tell.
		/// </summary>
		public bool InCurrentDirectorySetAccessor { get { return _inCurrentDirectorySetAccessor; } }
		public string CurrentDirectory
		{
			get { return _currentDirectory; }
			// History and caption are updated before the reload. Assigning the current value again
			// is how DoRefreshAll and ShowAttrColumn force a reload.
			set
			{
				_inCurrentDirectorySetAccessor = true;

				_currentDirectory = value;
				AdjustCombo ();
				SetCaptionText ();
				FillListView ();

				_inCurrentDirectorySetAccessor = false;
			}
		}

		private bool _showHiddenFiles = false;
		public bool ShowHiddenFiles
		{
			get { return _showHiddenFiles; }
			set
			{
				_showHiddenFiles = value;
				SetCaptionText ();
				FillListView ();
			}
		}

		public bool ShowAttrColumn
		{
			// Whether the attribute column is shown is simply whether its header is in Columns.
			get { return Columns.Contains (_columnAttr); }
			set
			{
				// Removing the column does not reload. Re-adding builds a fresh header that
				// carries over only the text, inserts it after the name column and reloads, so
				// every row gains an attribute sub-item in the matching position.
				if (!value && ShowAttrColumn) Columns.Remove (_columnAttr);
				else if (value && !ShowAttrColumn)
				{
					string text = _columnAttr.Text;
					_columnAttr = new ColumnHeader();
					_columnAttr.Text = text;
					Columns.Insert (1, _columnAttr);
					
					CurrentDirectory = CurrentDirectory; // reload
				}
			}
		}

		private SortModeEnum _sortmode = SortModeEnum.ByName;
		public SortModeEnum SortMode
		{
			get { return _sortmode; }
			set
			{
				// The mode is applied inside __FillListView through ListViewSort, and the setter
				// reloads at once.
				_sortmode = value;
				FillListView ();
			}
		}

		public enum CaptionModeEnum {NotControlled = 0, TextPlusDir, Dironly, Ignore}
		/// <summary>
		/// With Ignore as the default, the caption is left alone until a mode is set;
		/// InitControlFromRegistry falls back to TextPlusDir.
		/// </summary>
		private CaptionModeEnum _captionMode = CaptionModeEnum.Ignore;
		public CaptionModeEnum CaptionMode
		{
			get { return _captionMode; }
			set
			{
				_captionMode = value;
				SetCaptionText ();
			}
		}

		private bool _internalClipboard = false;
		public bool InternalClipboard
		{
			get { return _internalClipboard; }
			set { _internalClipboard = value; }
		}
		public bool SomethingOnClipboard
		{
			get
			{
				// Looks only at the store InternalClipboard selects; the other one is ignored.
				if (_internalClipboard) return _internalClipboardStore != String.Empty;
				else return TextClipboard.Get() != String.Empty;
			}
		}

		public bool StatusbarFullName
		{
			get { return _statusbarFullName;}
			set
			{
				_statusbarFullName = value;
				// With full-name mode off, SetStatusbarSummaryText returns without writing, so
				// Ready stays in the status bar.
				if (!_statusbarFullName && _statusBar != null) _statusBar.Text = "Ready";
			}
		}

		public int HistoryCount
		{
			get { return (_comboBox != null) ? _comboBox.Items.Count : 0; }
		}

		private bool _quickwindowsDir = true;
		public bool QuickWindowsDirectory
		{
			get { return  _quickwindowsDir; }
			set { _quickwindowsDir = value; }
		}


		private bool _useIcons = true;
		public bool UseIcons
		{
			get { return _useIcons; }
			set { _useIcons = value; }
		}

		public FileIconList IconList
		{
			get { return _iconList; }
			set { _iconList = value;}
		}

		public string CurrentListViewItem
		{
			get
			{
				try
				{
					// A name comes back only for exactly one selection, taken from FocusedItem.
					// Any other count, a missing focused item or an exception gives an empty
					// string, which callers treat as no current item.
					if (SelectedIndices.Count != 1) return String.Empty;
					return (FocusedItem != null) ? FocusedItem.Text : String.Empty;
				}
				catch
				{
					return String.Empty;
				}
			}
		}

		public string CurrentItem
		{
			get
			{
				// Joins the selected name to CurrentDirectory and passes it through
				// Directory.AdjustPath; empty when there is no single selection.
				if (CurrentListViewItem == String.Empty) return String.Empty;
				else return Directory.AdjustPath (CurrentDirectory + "\\" + CurrentListViewItem);
			}
		}

		public int CurrentSelectedItemIndex
		{
			get
			{
				string itemText = CurrentListViewItem;
				// Matches by text and returns the first hit. It gives -1 when nothing matches,
				// e.g. with no single selection and no row whose text is empty.
				for (int i = 0; i < Items.Count; i++)
					if (Items[i].Text == itemText) return i;
				return -1;
			}
		}

		public bool IsCurrentItemDirectory
		{
			get
			{
				// With no single selection there is no current item: it is neither folder, file
				// nor shortcut.
				if (CurrentItem == String.Empty) return false;
				DirectoryInfo di = new DirectoryInfo (CurrentItem);
				return di.Exists;
			}
		}
		public bool IsCurrentItemFile
		{
			get { return CurrentItem != String.Empty && !IsCurrentItemDirectory; }
		}
		public bool IsCurrentItemShortcut
		{
			get
			{
				if (!IsCurrentItemFile) return false;
				else
				{
					FileInfo fi = new FileInfo (CurrentItem);
					// Only files get this far, since IsCurrentItemFile is checked first, and the
					// .LNK comparison ignores case.
					return (fi.Extension.ToUpper () == ".LNK");
				}
			}
		}

		private bool _multiSelect = true;
		public bool MultiSelect
		{
			get { return _multiSelect; }
			set
			{
				// ListViewHelp4Everett.ListViewMultiSelect applies the setting to this list before
				// the field records it.
				ListViewHelp4Everett.ListViewMultiSelect (this, value);
				_multiSelect = value;
			}
		}

		/// <summary>
		/// Creates the four headers, names them and adds them in the order name, attr, size,
		/// modified, then places and sizes the list.
		/// </summary>
		private void InitControl (int left, int top, int width, int height)
		{
			_columnName = new ColumnHeader ();
			_columnAttr = new ColumnHeader ();
			_columnSize = new ColumnHeader ();
			_columnModified = new ColumnHeader ();

			SetColumnNames ("Name", "Attr", "Size", "Modified");

			Columns.Add (_columnName);
			Columns.Add (_columnAttr);
			Columns.Add (_columnSize);
			Columns.Add (_columnModified);

			Location = new System.Drawing.Point(left, top);
			Size = new System.Drawing.Size (width, height);
			View = System.Windows.Forms.View.Details;
			BringToFront();
			
			// Column Width
			int w = Width;
			// Splits the control width 40/30/30 among name, size and modified with integer
			// division, e.g. 240 pixels give 96, 72 and 72. The attribute column's width is not
			// set here.
			_columnName.Width = w * 40 / 100;
			_columnSize.Width = w * 30 / 100;
			_columnModified.Width = w * 30 / 100;

			FullRowSelect = true;
		}

		/// <summary>
		/// Passes each setting to r.Transfer by reference with a default, then applies the
		/// resulting value through its property or field. The control stays hidden throughout, so
		/// the FillListView calls made by ShowHiddenFiles and ShowAttrColumn return at once.
		/// Showing it again at the end does not itself list the directory again.
		/// </summary>
		public void InitControlFromRegistry (ref Zentevo.Tools.PDA.QRegistry r)
		{
			// Init control:
			Visible = false;

			// Dump only at key generation
			if (r.Mode == Zentevo.Tools.PDA.QRegistry.QMode.Write) r.Transfer ("DumpIconCache", ref _dumpIconCache, false);
			bool fullrowselect = FullRowSelect;
			r.Transfer ("FullRowSelect", ref fullrowselect, true);
			FullRowSelect = fullrowselect;

			bool showhidden = ShowHiddenFiles;
			r.Transfer ("ShowHiddenFiles", ref showhidden, false);
			ShowHiddenFiles = showhidden;

			bool showAttrCol = ShowAttrColumn;
			r.Transfer ("ShowAttrColumn", ref showAttrCol, false);
			ShowAttrColumn = showAttrCol;

			int cmode = Convert.ToInt32 (CaptionMode);
			r.Transfer ("CaptionMode", ref cmode, Convert.ToInt32 (CaptionModeEnum.TextPlusDir));
			CaptionMode = (CaptionModeEnum) cmode;

			bool internalclipboard = InternalClipboard;
			r.Transfer ("InternalClipboard", ref internalclipboard, false);
			InternalClipboard = internalclipboard;
			
			// statusbar
			bool fullnameStatus = StatusbarFullName;
			r.Transfer ("StatusbarFullName", ref fullnameStatus, true);
			StatusbarFullName = fullnameStatus;

			// Select multiple
			bool multi = MultiSelect;
			r.Transfer ("MultipleSelection", ref multi, true);
			MultiSelect = multi;

			// Windows: View
			bool qwdir = QuickWindowsDirectory;
			r.Transfer ("QuickWindowsDir", ref qwdir, true);
			QuickWindowsDirectory = qwdir;

			// listview sort
			int sort = Convert.ToInt32 (_sortmode);
			r.Transfer ("SortMode", ref sort, Convert.ToInt32(SortModeEnum.ByName));
			// The field is set directly rather than through SortMode, so no reload runs here.
			_sortmode = (SortModeEnum) sort;

			// listview view
			int view = Convert.ToInt32 (View);
			r.Transfer ("ViewMode", ref view, Convert.ToInt32(View.Details));
			View = (View) view;

			// Columns ...
			bool useicons = UseIcons;
			r.Transfer ("UseIcons", ref useicons, true);
			UseIcons = useicons;


			// Column Width
			int w = Width;
			
			int wd1 = _columnName.Width;
			r.Transfer ("Name.Width", ref wd1, (w * 40 / 100));
			_columnName.Width = wd1;

			int wd2 = _columnAttr.Width;
			// The attribute column width is stored under the key Name.Attr with a default of 15.
			r.Transfer ("Name.Attr", ref wd2, 15);
			_columnAttr.Width = wd2;

			int wd3 = _columnSize.Width;
			r.Transfer ("Size.Width", ref wd3, (w * 30 / 100));
			_columnSize.Width = wd3;

			int wd4 = _columnModified.Width;
			r.Transfer ("Modified.Width", ref wd4, (w * 30 / 100));
			_columnModified.Width = wd4;
			
			// Done
			Visible = true;
		}

		protected static void ExclamationMessage (string message)
		{
			MessageBox.Show (message, "Error", MessageBoxButtons.OK,
				MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
		}

		public void InitControlIcons ()
		{
			// Image lists and the FileIconList are created only when UseIcons is true, so UseIcons
			// must be settled first, for example by InitControlFromRegistry. Otherwise _iconList
			// stays null and rows get no image index.
			if (!_useIcons) return;

			SmallImageList = new ImageList();
			LargeImageList = new ImageList();

			_iconList = new FileIconList (SmallImageList, LargeImageList);
		}

		private bool _recycleIcons = true;
		public bool RecycleIcons
		{
			get { return _recycleIcons; }
			set { _recycleIcons = value; }
		}
		public void DoRecycleIcons ()
		{
			// __FillListView calls this each time the root is listed; it does nothing without an
			// icon list or when RecycleIcons is false.
			if (_iconList != null && _recycleIcons)
				_iconList.Recycle();
		}

		protected void FillListView ()
		{
			// Returns at once while the control is hidden; this is how the constructor and
			// InitControlFromRegistry avoid early reloads.
			if (!Visible) return;

			string oldText = String.Empty;

			try
			{
				WaitCursor.Show();
			
				if (_statusBar != null)
				{
					oldText = _statusBar.Text;
					_statusBar.Text = _currentDirectory + "...";
					_statusBar.Refresh();
				}

				Visible = false;
				__FillListView (_currentDirectory);
			}
			finally
			{
				WaitCursor.Hide();
				Visible = true;

				if (_statusBar != null) _statusBar.Text = oldText;

				SetStatusbarSummaryText();
			}
		}

		private void __FillListView (string directory)
		{

			try
			{
				// An empty directory string is treated as the root.
				if (directory == String.Empty) directory = "\\";				

				DirectoryInfo dirInfo = new DirectoryInfo (directory);
				if (!dirInfo.Exists)
				{
					ExclamationMessage ("Directory " + directory + " does not exist!");
					// A missing directory clears the rows but keeps the previous
					// _directorySummary, which is only reset further down.
					Items.Clear();
					return;
				}

				if (directory == @"\")
					DoRecycleIcons ();

				bool useAttr = Columns.Contains (_columnAttr);

				// This will tell whether its a directory \windows
				bool windowsDir = directory.ToUpper () == @"\WINDOWS";
				// \Windows is matched without regard to case. There encryption tests are skipped,
				// and with QuickWindowsDirectory, entries with the System attribute are left out
				// as well.
				bool allowchanges = !windowsDir;
				bool qwdir = windowsDir && QuickWindowsDirectory;

				// Data structure for generating the status summary line
				_directorySummary = new DirectorySummary();

				// erase content:
				Items.Clear();
				
				if (windowsDir && _sortmode == SortModeEnum.ByAttributes)
				{
					// Attribute sort is refused for \Windows, and the list stays empty after the
					// message.
					ExclamationMessage ("Sorting by attributes is not supported for the \\Windows directory!");
					return;
				}
					

				// fill data
				FileSystemInfo[] files = dirInfo.GetFileSystemInfos();
				ListViewSort.Sort (ref files, _sortmode);

				foreach (FileSystemInfo fsi in files)
				{
					// Skipped entries are not counted in the summary.
					if (!_showHiddenFiles && (fsi.Attributes & FileAttributes.Hidden) != 0)
					{
						continue;
					}

					if (qwdir && (fsi.Attributes & FileAttributes.System) != 0)
					{
						continue;
					}
					
					string time = fsi.LastWriteTime.ToShortDateString() + " " + fsi.LastWriteTime.ToShortTimeString();
					string size = string.Empty;
					long filesize = 0;
					
					FileInfo fi = fsi as FileInfo;
					
					FileIconList.Indicators i = FileIconList.Indicators.None;

					if (fi != null)
					{
						filesize = fi.Length;
						size = filesize.ToString ("n0");
					}
					// Only files over 80 bytes are tested, and directories keep filesize 0, so
					// they never are.
					bool fileisencrypted = (allowchanges && filesize > 80) ? Zentevo.Tools.CCrryyppttoo.CCrryyppttoo.IsEncrypted (fsi.FullName) : false;
					if (fileisencrypted) i |= FileIconList.Indicators.CCrryyppttoo;

					ListViewItem lvi;

					// Rows have three or four sub-items to match the current column set;
					// directories get an empty size.
					if (!useAttr)
					{
						string [] row = new string [] {fsi.Name, size, time};
						lvi = new ListViewItem (row);
					}
					else
					{
						string attributes = string.Empty;
						attributes += ((fsi.Attributes & FileAttributes.ReadOnly) != 0) ? "r" : string.Empty;
						attributes += ((fsi.Attributes & FileAttributes.Hidden) != 0) ? "h" : string.Empty;
						attributes += ((fsi.Attributes & FileAttributes.Archive) != 0) ? "a" : string.Empty;
						attributes += ((fsi.Attributes & FileAttributes.System) != 0) ? "s" : string.Empty;
						
						attributes += (fileisencrypted) ? "+" : string.Empty;

						string [] row = new string [] {fsi.Name, attributes, size, time};
						lvi = new ListViewItem (row);
					}

					if (_iconList != null)
					    lvi.ImageIndex = _iconList.IndexOf (fsi, i);

					Items.Add (lvi);
					
					// gather directory summary information
					if (fi == null) _directorySummary.numberDirectories++;
					else
					{
						_directorySummary.allfilesizes += filesize;
						_directorySummary.numberFiles++;
					}
				}
				
			}
			catch (Exception exp)
			{
				// A failure shows a message and keeps whatever rows were already added.
				ExclamationMessage (exp.Message);
			}

			
			// dump statistic helper, enabled at key creation
			if (_dumpIconCache && _iconList != null)
				_iconList.DumpCache ("\\FileIconList.txt");

		}

		public void InsertItem (string name, bool fullqualified)
		{
			// Adds a name-only row at the top, unsorted, without attributes, size or icon and
			// without counting it in _directorySummary; with fullqualified true the path is
			// stripped first.
			string iname = (fullqualified) ? File.GetNameWithoutPath(name) : name;

			ListViewItem lvi = new ListViewItem (iname);
			this.Items.Insert (0, lvi);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			// Every selection change refreshes the status text.
			SetStatusbarSummaryText();
		}

		protected void SetStatusbarSummaryText ()
		{
			// Writes nothing unless full-name mode is on and a status bar exists.
			if (!_statusbarFullName || _statusBar == null) return;

			// If we have a single item selected, it might me interesting
			// to see at least a little more of its stats (othwise the
			// dir summary text is shown).
			
			string item = CurrentItem;
			// A single selected file shows name; size; time of last write (time only, no date), a
			// single directory shows just its name, and a path that is neither shows ?.
			if (item != String.Empty)
				if (System.IO.File.Exists (item))
				{
					FileInfo fi = new FileInfo (item);
					_statusBar.Text = CurrentListViewItem + "; " +
						fi.Length.ToString("n0") + "; " + fi.LastWriteTime.ToShortTimeString();
				}
				else if (System.IO.Directory.Exists (item))
					_statusBar.Text = CurrentListViewItem;
				else
					_statusBar.Text = "?";
			else if (SelectedIndices.Count > 1)
				_statusBar.Text = string.Format ("{0} of {1} selected", SelectedIndices.Count,
					_directorySummary.numberFiles + _directorySummary.numberDirectories);
			else
				_statusBar.Text = string.Format ("{0} File(s)  {1} Dir(s)  {2}",
					_directorySummary.numberFiles, _directorySummary.numberDirectories, StringSizeInfo.B (_directorySummary.allfilesizes));
		}

		protected void SetStatusbarText (string text)
		{
			if (_statusBar != null)
			{
				// Refresh repaints at once, so progress text appears while a long operation keeps
				// the UI thread busy.
				_statusBar.Text = text;
				_statusBar.Refresh();
			}

		}
		
		/// <summary>
		/// Only sets the header texts; InitControl creates the headers before calling this.
		/// </summary>
		public void SetColumnNames (string name, string attr, string size, string modified)
		{
			_columnName.Text = name;
			_columnAttr.Text = attr;
			_columnSize.Text = size;
			_columnModified.Text = modified;
		}
		
		private void SetCaptionText ()
		{
			// With TextPlusDir, placeholder Files and directory \Temp, the parent caption becomes
			// Files-\Temp; Ignore leaves the caption as it is.
			if (CaptionMode == CaptionModeEnum.Dironly) Parent.Text = CurrentDirectory;
			else if (CaptionMode == CaptionModeEnum.TextPlusDir) Parent.Text = _captionTextPlaceHolder + "-" + CurrentDirectory;
			else if (CaptionMode == CaptionModeEnum.NotControlled)	Parent.Text = _captionTextPlaceHolder;
			else if (CaptionMode == CaptionModeEnum.Ignore) return;
		}

		public void HistoryRemove (bool all)
		{
			if (_comboBox == null) return;

			// With all true the history is cleared and the list goes back to the root, which
			// AdjustCombo then adds as the only entry. Otherwise the entry matching the combo text
			// is removed, unless it is the root, and the list goes back to the root.
			if (all)
			{
				_comboBox.Items.Clear();
				CurrentDirectory = "\\";
			}
			else
			{
				if (_comboBox.Text != "\\")
				{
					_comboBox.Items.RemoveAt (_comboBox.Items.IndexOf (_comboBox.Text));
					CurrentDirectory = "\\";
				}
			}
		}

		private void AdjustCombo ()
		{
			if (_comboBox == null) return;
			// Each directory enters the history only once, and it is then shown as the combo text.
			if (!_comboBox.Items.Contains (_currentDirectory)) _comboBox.Items.Add (_currentDirectory);
			_comboBox.Text = _currentDirectory;
		}

	}
}
