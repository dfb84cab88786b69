/*
 * Builds a standard Edit submenu (Cut, Copy, Paste, separator, Select All) for a form and runs
 * those commands on the text box on that form that has focus. The caller attaches MenuItem to its
 * own menu. Each time the submenu opens, the Popup handler enables or disables items from the
 * focused text box's state, and the click handlers move text between that box and TextClipboard.
 * Dispose unhooks every handler and empties the submenu, and a second call does nothing.
 */
using System;
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
	public class EditMenu : IDisposable
	{
		private Form _form;
		private MenuItem _menuItemEdit = new MenuItem();
		private MenuItem _menuItemEditCut = new MenuItem();
		private MenuItem _menuItemEditCopy = new MenuItem();
		private MenuItem _menuItemEditPaste = new MenuItem();
		private MenuItem _menuItemSeparator = new MenuItem();
		private MenuItem _menuItemEditSelectAll = new MenuItem();
		private bool _disposed = false;

		public EditMenu(Form form)
		{
			_form = form;
			_menuItemEdit.MenuItems.Add(_menuItemEditCut);
			_menuItemEdit.MenuItems.Add(_menuItemEditCopy);
			_menuItemEdit.MenuItems.Add(_menuItemEditPaste);
			_menuItemEdit.MenuItems.Add(_menuItemSeparator);
			_menuItemEdit.MenuItems.Add(_menuItemEditSelectAll);
			_menuItemEdit.Popup += new EventHandler(_menuItemEdit_Popup);
			_menuItemEditCut.Click += new EventHandler(_menuItemEditCut_Click);
			_menuItemEditCopy.Click += new EventHandler(_menuItemEditCopy_Click);
			_menuItemEditPaste.Click += new EventHandler(_menuItemEditPaste_Click);
			_menuItemEditSelectAll.Click += new EventHandler(_menuItemEditSelectAll_Click);
			
			SetStandardEnglishText();
		}

		private void SetStandardEnglishText()
		{
			_menuItemEdit.Text = "&Edit";
			_menuItemEditCut.Text = "C&ut";
			_menuItemEditCopy.Text = "&Copy";
			_menuItemEditPaste.Text = "&Paste";
			_menuItemSeparator.Text = "-";
			_menuItemEditSelectAll.Text = "&Select All";
		}

		public void Dispose()
		{
			if(_disposed)
				return;

			_menuItemEdit.Popup -= new EventHandler(_menuItemEdit_Popup);
			_menuItemEditCut.Click -= new EventHandler(_menuItemEditCut_Click);
			_menuItemEditCopy.Click -= new EventHandler(_menuItemEditCopy_Click);
			_menuItemEditPaste.Click -= new EventHandler(_menuItemEditPaste_Click);
			_menuItemEditSelectAll.Click -= new EventHandler(_menuItemEditSelectAll_Click);
			_menuItemEdit.MenuItems.Clear();

			_disposed = true;
		}

		/// <summary>
		/// Only the form's direct child controls are searched. The first focused one is returned if
		/// it is a TextBox and null otherwise, so a focused control of any other kind disables
		/// every item.
		/// </summary>
		private TextBox FocusedTextBox
		{
			get
			{
				foreach(Control c in _form.Controls)
					if(c.Focused)
						return c as TextBox;
						
				return null;
			}
		}

		public MenuItem MenuItem
		{
			get{return _menuItemEdit;}
		}

		private void _menuItemEdit_Popup(object sender, EventArgs e)
		{
			TextBox textBox = FocusedTextBox;
			// Example: a focused, enabled, editable box holding "abc" enables Cut, Copy and Select
			// All, and enables Paste only when TextClipboard.IsText() is true; a read-only box
			// keeps Copy and Select All but loses Cut and Paste.
			_menuItemEditCut.Enabled = (null != textBox && 0 < textBox.Text.Length && textBox.Enabled && !textBox.ReadOnly);
			_menuItemEditCopy.Enabled = (null != textBox && 0 < textBox.Text.Length);
			_menuItemEditPaste.Enabled = (null != textBox && TextClipboard.IsText() && textBox.Enabled && !textBox.ReadOnly);
			_menuItemEditSelectAll.Enabled = (null != textBox && 0 < textBox.Text.Length);
		}

		private void _menuItemEditCut_Click(object sender, EventArgs e)
		{
			TextBox textBox = FocusedTextBox;
			if(null != textBox)
			{
				TextClipboard.Put(textBox.SelectedText);
				// Assigning an empty string to SelectedText removes the text just copied, which
				// completes the cut; ScrollToCaret keeps the caret in view afterwards.
				textBox.SelectedText = string.Empty;
				textBox.ScrollToCaret();
			}			
		}

		private void _menuItemEditCopy_Click(object sender, EventArgs e)
		{
			TextBox textBox = FocusedTextBox;
			if(null != textBox)
				TextClipboard.Put(textBox.SelectedText);
		}

		private void _menuItemEditPaste_Click(object sender, EventArgs e)
		{
			TextBox textBox = FocusedTextBox;
			if(null != textBox)
			{
				// The clipboard text replaces the current selection, or is inserted at the caret
				// when nothing is selected.
				textBox.SelectedText = TextClipboard.Get();
				textBox.ScrollToCaret();
			}			
		}

		private void _menuItemEditSelectAll_Click(object sender, EventArgs e)
		{
			TextBox textBox = FocusedTextBox;
			if(null != textBox)
			{
				textBox.SelectionStart = 0;
				textBox.SelectionLength = textBox.Text.Length;
			}			
		}
	}
}
