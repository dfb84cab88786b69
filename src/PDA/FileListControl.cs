/*
 * Adds the file operations a host calls on the directory listing: opening an entry, moving up,
 * refreshing, deleting, copying or cutting, pasting files or shortcuts, renaming and creating
 * directories. Most Do methods act on the selection and on CurrentDirectory from the base class,
 * and several pick a multi- or single-selection variant by MultiSelect. Clipboard data is a string
 * of full paths. It is kept in _internalClipboardStore or on TextClipboard, depending on
 * InternalClipboard. The _cutOperation flag, set when copying, decides whether a later file paste
 * moves or copies. After a change the list is either rebuilt through CurrentDirectory or
 * FillListView, or patched in place with InsertItem, Items.RemoveAt or DoRefreshSelected.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Ccrryystt = Zentevo.Tools.CCrryyppttoo.CCrryyppttoo;

namespace Zentevo.Tools.PDA
{
	/// <summary>
	/// FileListControl.
	/// This is the extended version of the list control. It implements all neccessary methods
	/// to perform file oprerations. All methods are called via the outside, so that they are decoupled
	/// from the UI elements (listview...) so that the host app may call the method in other codepaths.
	/// </summary>
	/// 
	 
	[CLSCompliant(false)]
	public class FileListControl : FileListControlAlpha
	{
		/// <summary>
		/// Both constructors only forward to the base, which builds the columns and lists the root
		/// directory.
		/// </summary>
		public FileListControl (Control parent, int left ,int top, int width, int height) : base (parent, left, top, width, height)
		{}

		public FileListControl (Control parent, int left ,int top, int width, int height, StatusBar statusBar, ComboBox comboBox, string captionTextPlaceHolder)
			: base (parent, left, top, width, height, statusBar, comboBox, captionTextPlaceHolder)
		{}

		/// <summary>
		/// Shows a message box and returns false when the path does not exist or
		/// Ccrryystt.IsEncrypted reports it, so DoItemAction opens neither. The existence test
		/// comes first, so the encryption test only sees existing files.
		/// </summary>
		private static bool CanExecuteItem (string item)
		{
			if (!System.IO.File.Exists (item))
			{
				ExclamationMessage ("File not found.");
				return false;
			}
			else if (Ccrryystt.IsEncrypted (item))
			{
				ExclamationMessage ("File is encrypted.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// A directory becomes the new CurrentDirectory, a .lnk file is resolved to its target, and
		/// any other file goes to Zentevo4CF.OpenFileItem. With itemfullpath true, item is a bare
		/// name joined to CurrentDirectory; otherwise it is used as given. Any exception ends as a
		/// message box instead of propagating.
		/// </summary>
		public void DoItemAction (string item, bool itemfullpath)
		{
			if (item == String.Empty) return;

			try
			{
				string itemToExec = (itemfullpath) ? Directory.AdjustPath (CurrentDirectory + "\\" + item) : item;

				DirectoryInfo dirInfo = new DirectoryInfo (itemToExec);
				// Assigning CurrentDirectory runs the base setter, which updates history and
				// caption and reloads the list.
				if (dirInfo.Exists) CurrentDirectory = Directory.ChangeTo (CurrentDirectory, item);
				else
				{
					if (!CanExecuteItem (itemToExec)) return;

					FileInfo fi = new FileInfo (itemToExec);
					// The extension test uses ToUpper, so a.LNK and a.lnk both count as shortcuts.
					// For plain files the result of OpenFileItem is not checked; only shortcut
					// targets report a zero result as an error.
					if (fi.Extension.ToUpper () != ".LNK") Zentevo4CF.OpenFileItem (itemToExec);
					else
					{
						string target = Shortcut.GetTarget (itemToExec);
						// A shortcut that points to a directory navigates there instead of opening
						// it; the target path is assigned as returned.
						if (Directory.IsDirectory (target)) CurrentDirectory = target;
						else if (Zentevo4CF.OpenFileItem (target) == 0) ExclamationMessage ("Execution error.");
					}
				}
			}
			catch (Exception exp)
			{
				ExclamationMessage (exp.Message);
			}
		}

		public void DoChDirUp ()
		{
			// The root, written as a single backslash, has no parent, so going up from it does
			// nothing.
			if (CurrentDirectory == @"\") return;

			try
			{
				CurrentDirectory = Directory.ChangeTo (CurrentDirectory, "..");
			}
			catch (Exception exp)
			{
				ExclamationMessage (exp.Message);
			}
		}
		
		public void DoRefreshAll ()
		{
			// Assigning the property to itself runs the setter, which calls AdjustCombo,
			// SetCaptionText and FillListView, so the whole list is read from disk again.
			CurrentDirectory = CurrentDirectory;
		}

		public void DoRefreshSelected ()
		{
			// Performs a reload of informational data
			// on the selected listview entries.
			// Use DoRefreshAll if you have changed file lists, and not simply attribs.
			// (This method will to a listview update after dis- or encrypting a file)

			int selcnt = SelectedIndices.Count;
			string fname = String.Empty;
			// At the root dir is empty, so joining with a backslash gives \a.txt rather than
			// \\a.txt.
			string dir = (CurrentDirectory == @"\") ? String.Empty : CurrentDirectory;
			try
			{
				for (int i = 0; i < selcnt; i++)
				{
					// Columns after the name are addressed by position. With the attribute column
					// shown, 1 is attributes, 2 size and 3 modified; without it, 1 is size and 2
					// modified.
					int idx = 1; /* Start at index one (avoid name column) */
					ListViewItem item = Items[SelectedIndices[i]];
					fname = dir + "\\" + item.Text;
					FileInfo fi = new FileInfo (fname);
					FileIconList.Indicators indi = FileIconList.Indicators.None;
					// Rows added by InsertItem carry only the name sub-item, so writing the size
					// or date columns would index past the end; they are skipped. Names that are
					// not existing files, directories included, are skipped too, because
					// FileInfo.Exists is false for them.
					if (!fi.Exists || item.SubItems.Count == 1) continue;
					
					// The encryption test runs only for files over 80 bytes, the same limit the
					// base uses when filling the list, so the + flag and the icon indicator come
					// out the same on both paths.
					bool fileisencrypted = (fi.Length > 80) ? Zentevo.Tools.CCrryyppttoo.CCrryyppttoo.IsEncrypted (fname) : false;

					if (ShowAttrColumn)
					{
						string attributes = String.Empty;
						attributes += ((fi.Attributes & FileAttributes.ReadOnly) != 0) ? "r" : String.Empty;
						attributes += ((fi.Attributes & FileAttributes.Hidden) != 0) ? "h" : String.Empty;
						attributes += ((fi.Attributes & FileAttributes.Archive) != 0) ? "a" : String.Empty;
						attributes += ((fi.Attributes & FileAttributes.System) != 0) ? "s" : String.Empty;
						attributes += (fileisencrypted) ? "+" : String.Empty; // encrypted
						item.SubItems[idx++].Text = attributes;
					}

					if (fileisencrypted) indi |= FileIconList.Indicators.CCrryyppttoo;
					if (_iconList != null) item.ImageIndex = _iconList.IndexOf (fi, indi);
					item.SubItems[idx++].Text = fi.Length.ToString("n0");
					item.SubItems[idx].Text = fi.LastWriteTime.ToShortDateString() + " " + fi.LastWriteTime.ToShortTimeString();
				}
			}
			catch (Exception exp)
			{
				// An exception stops the loop at the current entry; fname names the file being
				// processed when it happened.
				ExclamationMessage (fname + ": " + exp.Message);
			}

			SetStatusbarSummaryText ();

		}

		public void DoResetClipboard ()
		{
			// Clears both stores, whatever InternalClipboard says.
			_internalClipboardStore = String.Empty;
			TextClipboard.Clear ();
		}

		public void DoDeleteAction ()
		{
			if (MultiSelect) DoDeleteActionMs ();
			else DoDeleteActionSs ();
		}

		private void DoDeleteActionMs ()
		{
			int selcnt = SelectedIndices.Count;
			// A single selection goes to the single-item path, so its own prompt and its in-place
			// list removal apply.
			if (selcnt==0) return;

			if (selcnt==1) DoDeleteActionSs ();
			else
			{

				DialogResult action = MessageBox.Show ("Really delete " + selcnt.ToString () + " files?",
					"Confirm Delete", MessageBoxButtons.YesNo,
					MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (action == DialogResult.No) return;

				string fname = String.Empty;
				string dir = (CurrentDirectory == @"\") ? String.Empty : CurrentDirectory;

				try
				{
					// Directories here are deleted recursively without the extra prompt the
					// single-item path shows. The first failure skips the remaining entries, and
					// FillListView afterwards rebuilds the list from disk so it shows what was
					// actually removed.
					for (int i = 0; i < selcnt; i++)
					{
						fname = dir + "\\" + Items[SelectedIndices[i]].Text;
					
						if (!Directory.IsDirectory (fname)) System.IO.File.Delete (fname);
						else
						{
							DirectoryInfo di = new DirectoryInfo (fname);
							di.Delete (true);
						}
					}
				}
				catch (Exception exp)
				{
					ExclamationMessage (fname + ": " + exp.Message);
				}

				FillListView ();
			}
		}

		private void DoDeleteActionSs ()
		{
			// CurrentItem is empty unless exactly one item is selected.
			if (CurrentItem == String.Empty) return;

			DialogResult action = MessageBox.Show ("Really delete " + CurrentItem + "?",
				"Confirm Delete", MessageBoxButtons.YesNo,
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

			if (action == DialogResult.Yes)
			{

				try
				{
					// Don't be paranoid here; the user has already said:
					// Go ahead and kill it; For Directories just ask to kill
					// subdirectories and files therin
					if (!Directory.IsDirectory (CurrentItem))  System.IO.File.Delete (CurrentItem);

					else
					{
						DirectoryInfo di = new DirectoryInfo (CurrentItem);
						DialogResult r = MessageBox.Show ("Delete subdirectories and files?", "Delete Directory",
							MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

						if (r == DialogResult.Cancel) return;

						// Yes deletes recursively. No asks for a non-recursive delete, which
						// throws for a non-empty directory and ends in the catch as a message.
						di.Delete (r == DialogResult.Yes);
					}

					// The list is patched rather than reloaded. CurrentSelectedItemIndex returns
					// the first row whose text matches the selected name, so the selection must
					// still be in place here.
					int idx = CurrentSelectedItemIndex;
					Items.RemoveAt (idx);	// Manuely adjust listview items...
					SetStatusbarText (String.Empty);
					this.Refresh ();
				}
				catch (Exception exp)
				{
					ExclamationMessage (exp.Message);
				}
			}
		}

		// For cut/paste operations
		public enum CopyPasteOperationEnum {Copy, Cut};
		/// <summary>
		/// Set by DoCopyToClipboard and read by the file pastes; it stays in effect for any number
		/// of pastes until the next copy or cut.
		/// </summary>
		private bool _cutOperation = false;

		public void DoCopyToClipboard (CopyPasteOperationEnum operation)
		{
			_cutOperation = operation == CopyPasteOperationEnum.Cut;

			if (MultiSelect) DoCopyToClipboardMs ();
			else DoCopyToClipboardSs ();
		}


		private void DoCopyToClipboardMs ()
		{
			string data = String.Empty;
			int selcnt = SelectedIndices.Count;
			string dir = (CurrentDirectory == @"\") ? String.Empty : CurrentDirectory;

			for (int i = 0; i < selcnt; i++)
			{
				// Each selected entry becomes a full path followed by CRLF, e.g.
				// \Temp\a.txt\r\n\Temp\b.txt\r\n; the paste methods split on these line breaks.
				data += dir + "\\" + Items[SelectedIndices[i]].Text;
				data += "\r\n";
			}

			if (InternalClipboard) _internalClipboardStore = data;
			else TextClipboard.Put (data);
		}

		private void DoCopyToClipboardSs ()
		{
			// CurrentItem is empty unless exactly one item is selected, and in that case an empty
			// string is stored.
			if (InternalClipboard) _internalClipboardStore = CurrentItem;
			else TextClipboard.Put (CurrentItem);
		}

		public void DoPasteShortcut ()
		{
			string data = (InternalClipboard) ? _internalClipboardStore : TextClipboard.Get();
			if (data == null || data == String.Empty) return;
			// Splitting on both characters leaves an empty string between each \r and \n, and the
			// loop skips these.
			string[] names = data.Split ('\r', '\n');
			string lnk;

			foreach (string name in names)
			{
				if (name == String.Empty) continue;

				lnk = "Shortcut to " + File.GetNameWithoutPath (name) + ".lnk";
				// Only shortcuts that were created are added, at the top of the list as name-only
				// rows without size or date.
				if (Shortcut.CreateShortcut (name, Directory.AdjustPath(CurrentDirectory + "\\" + lnk)))
					InsertItem (lnk, false);
			}
		}

		public void DoPasteFileOrDirectory ()
		{
			// The wait cursor covers either paste variant, and the status text they set is cleared
			// afterwards.
			WaitCursor.Show();
			if (MultiSelect) DoPasteFileOrDirectoryMs ();
			else DoPasteFileOrDirectorySs ();
			WaitCursor.Hide();
			
			SetStatusbarText (String.Empty);
		}

		/// <summary>
		/// Pastes one path into CurrentDirectory and returns false on any failure, which lets the
		/// multi-selection loop prompt. The same-name test ignores case. A cut into the source
		/// directory is refused, while a copy there gets the prefix Copy of, e.g. \Temp\a.txt
		/// becomes \Temp\Copy of a.txt. showerr is passed on to File.Move or File.Copy together
		/// with a dialog title.
		/// </summary>
		private bool DoPasteFileOrDirectory (string name, bool showerr)
		{
			string newname = CurrentDirectory + "\\" + File.GetNameWithoutPath (name);
			newname = Directory.AdjustPath (newname);

			bool samename = newname.ToUpper() == name.ToUpper();

			if (_cutOperation)
			{
				// Move
				if (samename)
				{
					ExclamationMessage ("Source and destination are the same!");
					return false;
				}

				// InsertItem gets the full path and strips it down to the name.
				if (File.Move (name, newname, showerr, "Cut/Paste Error")) InsertItem (newname, true);
				else return false;
			}
			else
			{
				// Copy
				if (samename)
					newname = Directory.AdjustPath (CurrentDirectory + "\\" + "Copy of " + File.GetNameWithoutPath(newname));

				if (File.Copy (name, newname, showerr, "Copy/Paste Error")) InsertItem (newname, true);
				else return false;
			}

			return true;
		}

		private void DoPasteFileOrDirectorySs ()
		{
			// The whole clipboard string is treated as one path, which is the form
			// DoCopyToClipboardSs stores.
			string data = (InternalClipboard) ? _internalClipboardStore : TextClipboard.Get();
			if (data != null && data != String.Empty)
			{
				SetStatusbarText ("Paste '" + File.GetNameWithoutPath (data) + "'...");

				DoPasteFileOrDirectory (data, true);
			}
		}

		private void DoPasteFileOrDirectoryMs ()
		{
			string data = (InternalClipboard) ? _internalClipboardStore : TextClipboard.Get();
			if (data == null || data == String.Empty) return;
			// Normalising CRLF and trimming trailing newlines avoids an empty last name;
			// \a\r\n\b\r\n yields exactly \a and \b.
			data = data.Replace ("\r\n", "\n");
			data = data.TrimEnd ('\n');
			string[] names = data.Split ('\n');

			bool showerr = true;
			bool cancel;

			int act = 0;
			foreach (string name in names)
			{
				string status = String.Format ("Paste ({0}/{1}) '{2}'...", ++act, names.Length, File.GetNameWithoutPath (name));
				SetStatusbarText (status);

				// A failed paste prompts only while showerr is true. Yes goes on; No goes on and
				// passes showerr false to later pastes, so their errors stay silent; Cancel stops
				// and leaves the remaining names unpasted.
				cancel = !DoPasteFileOrDirectory (name, showerr);

				if (cancel && showerr)
				{
					DialogResult ask =MessageBox.Show ("There was an error with '" + File.GetNameWithoutPath (name) + "'.\r\n" +
						"Yes = Ignore\r\nNo = Ignore and continue without further warnings\r\n" +
						"Cancel = Stop pasting file(s)", "Paste Operation", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information);

					if (ask == DialogResult.Cancel) return;
					else if (ask == DialogResult.No) showerr = false;
				}
				
			}
		}


		public void DoRenameAction ()
		{
			// Renaming needs exactly one selected item, and the dialog starts with its current
			// name.
			string oldName = CurrentListViewItem;
			if (oldName == String.Empty) return;

			string newName = oldName;
			DialogResult result = Zentevo4CF.ShowInputDialog ("Rename", "New name:", "&OK", "&Cancel", ref newName,
				Zentevo4CF.InputDlgStyleEnum.FitToScreen | Zentevo4CF.InputDlgStyleEnum.ButtonsAlignVertivally |
				Zentevo4CF.InputDlgStyleEnum.EditBoxRightJustfied);

			if (result == DialogResult.OK)
			{
				// The row text changes only after File.Rename reports success.
				// CurrentSelectedItemIndex still finds the row by its old text, because the row
				// has not been renamed yet.
				if (File.Rename (CurrentItem, Directory.AdjustPath (CurrentDirectory + "\\" + newName), true, "Rename failed"))
				{
					int idx = CurrentSelectedItemIndex;
					Items[idx].Text = newName;
					SetStatusbarSummaryText ();
					// Reloads attributes, size, date and icon of the renamed row under its new
					// name.
					DoRefreshSelected ();
				}
			}
		}

		public void DoNewDirectoryAction ()
		{
			string name = String.Empty;
			DialogResult result = Zentevo4CF.ShowInputDialog ("Create directory", "Name:", "&OK", "&Cancel", ref name,
				Zentevo4CF.InputDlgStyleEnum.FitToScreen | Zentevo4CF.InputDlgStyleEnum.ButtonsAlignVertivally |
				Zentevo4CF.InputDlgStyleEnum.EditBoxRightJustfied);

			if (result == DialogResult.OK)
			{
				// The directory is created below CurrentDirectory and shown at the top of the list
				// as a name-only row. A failure shows a message and leaves the list unchanged.
				DirectoryInfo di = new DirectoryInfo (CurrentDirectory);
				try
				{
					di.CreateSubdirectory (name);
					InsertItem (name, false);
				}
				catch (Exception exp)
				{
					ExclamationMessage (exp.Message);
				}
			}
		}
	}
}
