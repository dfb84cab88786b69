/*
 * Provides one shared context menu with Cut, Copy, Paste, Delete and Select All for text boxes.
 * Init stores a parent control. Every item works on the control FormUtility.GetFocusedControl
 * returns for that parent, and only if it is a TextBox. The menu is built once when the static
 * fields initialize, and its Popup handler enables items according to the focused box's state.
 */
using System;
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
	public class TextBoxMenu
	{
		public static void Init(Control parent)
		{
			s_Parent = parent;
		}
		public static ContextMenu ContextMenu
		{
			get { return s_ContextMenu; }
		}

		private static Control s_Parent = null;

		/// <summary>
		/// Static fields initialize in declaration order, so s_Parent is set first. The menu item
		/// fields have no initializers, so the items created here are not overwritten afterward.
		/// </summary>
		private static ContextMenu s_ContextMenu = CreateContextMenuOnce();

		private static MenuItem s_MenuItemCut;
		private static MenuItem s_MenuItemCopy;
		private static MenuItem s_MenuItemPaste;
		private static MenuItem s_MenuItemDelete;
		private static MenuItem s_MenuItemSelectAll;

		private static TextBox GetTextBox()
		{
			// Before Init, or when the focused control is not a TextBox, this returns null and
			// every handler does nothing.
			if (s_Parent != null)
			{
				Control ctrl = FormUtility.GetFocusedControl(s_Parent);
				if (ctrl != null)
				{
					TextBox tb = ctrl as TextBox;
					if (tb != null)
						return tb;
				}
			}
			return null;
		}

		private static ContextMenu CreateContextMenuOnce()
		{
			// During the static initializer s_ContextMenu is still null, so the menu is built;
			// later calls return the same instance.
			if (s_ContextMenu != null)
				return s_ContextMenu;

			s_ContextMenu = new ContextMenu();

			s_MenuItemCut = new MenuItem();
			s_MenuItemCut.Text = "Cut";
			s_MenuItemCut.Click += new EventHandler(MenuItemCut_Click);

			s_MenuItemCopy = new MenuItem();
			s_MenuItemCopy.Text = "Copy";
			s_MenuItemCopy.Click += new EventHandler(MenuItemCopy_Click);

			s_MenuItemPaste = new MenuItem();
			s_MenuItemPaste.Text = "Paste";
			s_MenuItemPaste.Click += new EventHandler(MenuItemPaste_Click);

			s_MenuItemDelete = new MenuItem();
			s_MenuItemDelete.Text = "Delete";
			s_MenuItemDelete.Click += new EventHandler(MenuItemDelete_Click);

			MenuItem menuItemHyphen = new MenuItem();
			// A "-" caption makes this item a separator line.
			menuItemHyphen.Text = "-";

			s_MenuItemSelectAll = new MenuItem();
			s_MenuItemSelectAll.Text = "Select All";
			s_MenuItemSelectAll.Click += new EventHandler(MenuItemSelectAll_Click);

			s_ContextMenu.MenuItems.Add(s_MenuItemCut);
			s_ContextMenu.MenuItems.Add(s_MenuItemCopy);
			s_ContextMenu.MenuItems.Add(s_MenuItemPaste);
			s_ContextMenu.MenuItems.Add(s_MenuItemDelete);
			s_ContextMenu.MenuItems.Add(menuItemHyphen);
			s_ContextMenu.MenuItems.Add(s_MenuItemSelectAll);

			s_ContextMenu.Popup += new EventHandler(ContextMenu_Popup);

			return s_ContextMenu;
		}

		private static void MenuItemCut_Click(object sender, EventArgs e)
		{
			TextBox tb = GetTextBox();
			if (tb != null)
			{
				// The selection is copied to the clipboard before it is cleared, so Cut keeps the
				// removed text.
				TextClipboard.Put(tb.SelectedText);
				tb.SelectedText = string.Empty;
			}
		}

		private static void MenuItemCopy_Click(object sender, EventArgs e)
		{
			TextBox tb = GetTextBox();
			if (tb != null)
				TextClipboard.Put(tb.SelectedText);
		}

		private static void MenuItemPaste_Click(object sender, EventArgs e)
		{
			TextBox tb = GetTextBox();
			if (tb != null)
				tb.SelectedText = TextClipboard.Get();
		}

		private static void MenuItemDelete_Click(object sender, EventArgs e)
		{
			TextBox tb = GetTextBox();
			if (tb != null)
				tb.SelectedText = string.Empty;
		}

		private static void MenuItemSelectAll_Click(object sender, EventArgs e)
		{
			TextBox tb = GetTextBox();
			if (tb != null)
			{
				tb.SelectionStart = 0;
				tb.SelectionLength = tb.Text.Length;
			}
		}

		private static void ContextMenu_Popup(object sender, EventArgs e)
		{
			TextBox tb = GetTextBox();
			if (tb == null)
			{
				s_MenuItemCut.Enabled = s_MenuItemCopy.Enabled = s_MenuItemPaste.Enabled = s_MenuItemDelete.Enabled = s_MenuItemSelectAll.Enabled = false;
			}
			else
			{
				int textLength = tb.Text.Length;
				// Example: a read-only box holding "abc" enables only Copy and Select All. Paste
				// also needs clipboard text and an editable box.
				bool isTextNotReadOnlyAndNotEmpty = (textLength > 0) && !tb.ReadOnly;
				s_MenuItemCut.Enabled = isTextNotReadOnlyAndNotEmpty;
				s_MenuItemCopy.Enabled = (textLength > 0);
				s_MenuItemPaste.Enabled = TextClipboard.IsText() && !tb.ReadOnly;
				s_MenuItemDelete.Enabled = isTextNotReadOnlyAndNotEmpty;
				s_MenuItemSelectAll.Enabled = (textLength > 0);
			}
		}

	}
}
