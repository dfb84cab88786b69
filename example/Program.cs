using System;
using System.Windows.Forms;
using Zentevo.Tools.PDA;

namespace Zentevo.Tools.Example
{
	/// <summary>
	/// Hosts a FileListControl on a form with a status bar and a history combo box, and opens the
	/// folder given on the command line (the root when none).
	/// </summary>
	public class Program
	{
		private Form _form;
		private ComboBox _comboBox;
		private FileListControl _fileList;
		private string _startDirectory;

		private Program (string startDirectory)
		{
			_startDirectory = startDirectory;

			_form = new Form ();
			_form.Text = "Files";
			_form.ClientSize = new System.Drawing.Size (240, 268);

			StatusBar statusBar = new StatusBar ();
			_comboBox = new ComboBox ();
			_comboBox.Dock = DockStyle.Top;
			_form.Controls.Add (_comboBox);
			_form.Controls.Add (statusBar);

			int top = _comboBox.Height;
			int height = _form.ClientSize.Height - top - statusBar.Height;
			_fileList = new FileListControl (_form, 0, top, _form.ClientSize.Width, height, statusBar, _comboBox, "Files");
			_fileList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_fileList.InitControlIcons ();

			_comboBox.SelectedIndexChanged += new EventHandler (ComboBox_SelectedIndexChanged);
			_fileList.ItemActivate += new EventHandler (FileList_ItemActivate);
			_form.Shown += new EventHandler (Form_Shown);
		}

		private void Form_Shown (object sender, EventArgs e)
		{
			_fileList.CurrentDirectory = _startDirectory;
		}

		private void ComboBox_SelectedIndexChanged (object sender, EventArgs e)
		{
			// The control itself updates the combo box while it changes folders.
			if (!_fileList.InCurrentDirectorySetAccessor)
				_fileList.CurrentDirectory = _comboBox.Text;
		}

		private void FileList_ItemActivate (object sender, EventArgs e)
		{
			_fileList.DoItemAction (_fileList.CurrentListViewItem, true);
		}

		[STAThread]
		public static void Main (string[] args)
		{
			Program program = new Program ((args.Length > 0) ? args[0] : "\\");
			Application.Run (program._form);
		}
	}
}
