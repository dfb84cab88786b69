/*
 * Shows a file-open dialog with a subfolder list, a file-type list and a list of matching files.
 * On load the two combo boxes are filled. The file list is then built from the selected subfolder
 * of InitialDirectory and the pattern of the selected filter, and changing either combo box
 * rebuilds it. Choosing OK with exactly one file selected stores its full path in FileName and
 * closes with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
	public class SmpOpenFileForm : Form
	{
		private System.Windows.Forms.MainMenu MainMenu;
		private System.Windows.Forms.MenuItem OkMenuItem;
		private System.Windows.Forms.MenuItem CancelMenuItem;
		private System.Windows.Forms.ComboBox FolderComboBox;
		private System.Windows.Forms.ComboBox TypeComboBox;
		private System.Windows.Forms.ListView FilesListView;
		private System.Windows.Forms.ColumnHeader FileNameColumnHeader;

		private string _initialDirectory = SpecialFolder.GetPath(SpecialFolderType.Personal);
		private string _filter = "All files (*.*)|*.*";
		private int _filterIndex = 1;

		private string _fileName = null;

		public SmpOpenFileForm()
		{
			InitializeComponent();
			FolderComboBox.Width = this.Width;
			TypeComboBox.Width = this.Width;
			FilesListView.Width = this.Width;
			// Grows the list view so its bottom meets the form's: with form height 268, top 60 and
			// height 100, it gains 108 and ends at 208.
			FilesListView.Height += this.Height - FilesListView.Height - FilesListView.Top;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Filling happens before the handlers are attached, so setting SelectedIndex here does
			// not rebuild the list. Both combo boxes are filled before the file list because
			// GetCurrentDirectory and GetCurrentFilter read their selections.
			FillDirectoriesComboBox();
			FillTypeComboBox();
			FillFilesListView();
			FolderComboBox.SelectedValueChanged += new System.EventHandler(FolderComboBox_SelectedValueChanged);
			TypeComboBox.SelectedValueChanged += new System.EventHandler(TypeComboBox_SelectedValueChanged);
			FilesListView.KeyUp += new KeyEventHandler(FilesListView_KeyUp);

			FilesListView.Focus();
		}

		#region Properties

		public string InitialDirectory
		{
			get { return _initialDirectory; }
			set { _initialDirectory = value; }
		}
		
		public string Filter
		{
			get { return _filter; }
			set { _filter = value; }
		}

		public int FilterIndex
		{
			get { return _filterIndex; }
			set { _filterIndex = value; }
		}
	
		public string FileName
		{
			get { return _fileName; }
		}

		#endregion

		#region InitializeForm

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SmpOpenFileForm));
			this.MainMenu = new System.Windows.Forms.MainMenu();
			this.OkMenuItem = new System.Windows.Forms.MenuItem();
			this.CancelMenuItem = new System.Windows.Forms.MenuItem();
			this.FolderComboBox = new System.Windows.Forms.ComboBox();
			this.TypeComboBox = new System.Windows.Forms.ComboBox();
			this.FilesListView = new System.Windows.Forms.ListView();
			this.FileNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			// 
			// MainMenu
			// 
			this.MainMenu.MenuItems.Add(this.OkMenuItem);
			this.MainMenu.MenuItems.Add(this.CancelMenuItem);
			// 
			// OkMenuItem
			// 
			this.OkMenuItem.Enabled = ((bool)(resources.GetObject("OkMenuItem.Enabled")));
			this.OkMenuItem.Text = resources.GetString("OkMenuItem.Text");
			this.OkMenuItem.Click += new System.EventHandler(this.OkMenuItem_Click);
			// 
			// CancelMenuItem
			// 
			this.CancelMenuItem.Enabled = ((bool)(resources.GetObject("CancelMenuItem.Enabled")));
			this.CancelMenuItem.Text = resources.GetString("CancelMenuItem.Text");
			this.CancelMenuItem.Click += new System.EventHandler(this.CancelMenuItem_Click);
			// 
			// FolderComboBox
			// 
			this.FolderComboBox.Enabled = ((bool)(resources.GetObject("FolderComboBox.Enabled")));
			this.FolderComboBox.Font = ((System.Drawing.Font)(resources.GetObject("FolderComboBox.Font")));
			this.FolderComboBox.Location = ((System.Drawing.Point)(resources.GetObject("FolderComboBox.Location")));
			this.FolderComboBox.Size = ((System.Drawing.Size)(resources.GetObject("FolderComboBox.Size")));
			this.FolderComboBox.Text = resources.GetString("FolderComboBox.Text");
			this.FolderComboBox.Visible = ((bool)(resources.GetObject("FolderComboBox.Visible")));
			// 
			// TypeComboBox
			// 
			this.TypeComboBox.Enabled = ((bool)(resources.GetObject("TypeComboBox.Enabled")));
			this.TypeComboBox.Font = ((System.Drawing.Font)(resources.GetObject("TypeComboBox.Font")));
			this.TypeComboBox.Location = ((System.Drawing.Point)(resources.GetObject("TypeComboBox.Location")));
			this.TypeComboBox.Size = ((System.Drawing.Size)(resources.GetObject("TypeComboBox.Size")));
			this.TypeComboBox.Text = resources.GetString("TypeComboBox.Text");
			this.TypeComboBox.Visible = ((bool)(resources.GetObject("TypeComboBox.Visible")));
			// 
			// FilesListView
			// 
			this.FilesListView.Columns.Add(this.FileNameColumnHeader);
			this.FilesListView.Enabled = ((bool)(resources.GetObject("FilesListView.Enabled")));
			this.FilesListView.Location = ((System.Drawing.Point)(resources.GetObject("FilesListView.Location")));
			this.FilesListView.Size = ((System.Drawing.Size)(resources.GetObject("FilesListView.Size")));
			this.FilesListView.Text = resources.GetString("FilesListView.Text");
			this.FilesListView.View = System.Windows.Forms.View.Details;
			this.FilesListView.Visible = ((bool)(resources.GetObject("FilesListView.Visible")));
			// 
			// FileNameColumnHeader
			// 
			this.FileNameColumnHeader.Text = resources.GetString("FileNameColumnHeader.Text");
			this.FileNameColumnHeader.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("FileNameColumnHeader.TextAlign")));
			this.FileNameColumnHeader.Width = ((int)(resources.GetObject("FileNameColumnHeader.Width")));
			// 
			// this
			// 
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.FolderComboBox);
			this.Controls.Add(this.TypeComboBox);
			this.Controls.Add(this.FilesListView);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Menu = this.MainMenu;
			this.Text = resources.GetString("$this.Text");
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
		}
		#endregion

		#region private methods

		private void FillDirectoriesComboBox()
		{
			// A missing start folder falls back to the device root, and later calls then use the
			// root too.
			if (!System.IO.Directory.Exists(_initialDirectory))
				_initialDirectory = @"\";
			string[] directories = System.IO.Directory.GetDirectories(_initialDirectory);
			Array.Sort(directories);
			foreach (String directory in directories)
			{
				// Keeps only the subfolder name, whichever separator the path has.
				string menuText = System.IO.Path.GetFileName(directory);
				FolderComboBox.Items.Add(menuText);
			}
			// Without subfolders nothing is selected, and the initial directory's own files are listed.
			if (FolderComboBox.Items.Count > 0)
				FolderComboBox.SelectedIndex = 0;
		}

		private void FillTypeComboBox()
		{
			// Filter holds display and pattern pairs: "Text (*.txt)|*.txt|All (*.*)|*.*" splits
			// into four parts, listing parts 0 and 2; an odd count is rejected.
			string[] filters = _filter.Split('|');
			if ((filters.Length % 2) != 0)
				throw new Exception(string.Format("Invalid Filter: {0}", _filter));
			for (int i = 0; i < filters.Length; i += 2)
				TypeComboBox.Items.Add(filters[i]);
			// FilterIndex is one-based, so 1 selects the first pair.
			TypeComboBox.SelectedIndex = _filterIndex - 1;
		}

		private void FillFilesListView()
		{
			FilesListView.Items.Clear();
			String[] filenames = System.IO.Directory.GetFiles(
				GetCurrentDirectory(), GetCurrentFilter());
			Array.Sort(filenames);
			foreach (string filename in filenames)
			{
				System.IO.FileInfo file = new System.IO.FileInfo(filename);
				FilesListView.Items.Add(new ListViewItem(file.Name));
			}
		}

		private string GetCurrentDirectory()
		{
			if (FolderComboBox.SelectedItem == null)
				return _initialDirectory;
			return System.IO.Path.Combine(
				_initialDirectory, FolderComboBox.SelectedItem.ToString());
		}

		private string GetCurrentFilter()
		{
			// Selected entry n maps to pattern part 2n+1, so entry 1 in the example above gives
			// "*.*".
			return _filter.Split('|')[TypeComboBox.SelectedIndex * 2 + 1];
		}

		private string GetCurrentFile()
		{
			// Returns null unless exactly one file is selected.
			int filenameIndex = (FilesListView.SelectedIndices.Count == 1) ?
				FilesListView.SelectedIndices[0] : -1;
			return (filenameIndex != -1) ?
				FilesListView.Items[filenameIndex].Text : null;
		}

		#endregion

		#region Event Handling

		private void FolderComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			FillFilesListView();
		}

		private void TypeComboBox_SelectedValueChanged(object sender, System.EventArgs e)
		{
			FillFilesListView();
		}

		private void OkMenuItem_Click(object sender, System.EventArgs e)
		{
			string filename = GetCurrentFile();
			// With nothing selected, the dialog stays open and FileName keeps its value.
			if (filename != null)
			{
				_fileName = System.IO.Path.Combine(GetCurrentDirectory(), filename);
				DialogResult = DialogResult.OK;
			}
		}

		private void CancelMenuItem_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
		#endregion

		#region Move control focus up and down
		/// <summary>
		/// Counts Up presses on the first item and Down presses on the last. Focus leaves the list
		/// on every second press, and other keys do not reset the count.
		/// </summary>
		int firstItemClickCount = 0;
		int lastItemClickCount = 0;
		private void FilesListView_KeyUp(object sender, KeyEventArgs e)
		{
			// An empty list has no focused item, so any key sends focus to the folder combo box.
			if (FilesListView.FocusedItem == null)
			{
				FolderComboBox.Focus();
				return;
			}
			if (e.KeyCode == Keys.Left)
			{
				FolderComboBox.Focus();
				return;
			}
			if (e.KeyCode == Keys.Right)
			{
				TypeComboBox.Focus();
				return;
			}
			if (e.KeyCode == Keys.Up && FilesListView.FocusedItem.Index == 0)
			{
				firstItemClickCount++;
				if (firstItemClickCount == 2)
				{
					firstItemClickCount = 0;
					TypeComboBox.Focus();
				}
				return;
			}
			if (e.KeyCode == Keys.Down && FilesListView.FocusedItem.Index == FilesListView.Items.Count - 1)
			{
				lastItemClickCount++;
				if (lastItemClickCount == 2)
				{
					lastItemClickCount = 0;
					FolderComboBox.Focus();
				}
				return;
			}
		} 
		#endregion
	}
}
