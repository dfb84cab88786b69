/*
 * Tests for the UI helpers: the text clipboard, edit and context menus, dialog titles, text box
 * and list view tweaks, form geometry, orientation, scrolling forms and the input panel. Most
 * tests show a form with Device.ShowForm, add controls, pump messages with Application.DoEvents
 * and then check sizes, positions, focus or menu states. Some switch the platform with
 * Device.Settings, and some read window state through coredll calls. Menu popups are raised
 * through reflection, so enabled states are updated as if the menu had opened.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;
using Zentevo.Tools.PDA;

namespace Zentevo.Tools.Tests
{
    public class ClipboardTests
    {
        [Fact]
        public void PutGetIsTextAndClear()
        {
            TextClipboard.Clear();
            Assert.False(TextClipboard.IsText());
            Assert.Equal("", TextClipboard.Get());
            TextClipboard.Put("Grüße 日本");
            Assert.True(TextClipboard.IsText());
            Assert.Equal("Grüße 日本", TextClipboard.Get());
            // Putting an empty string leaves the earlier text in place; only Clear empties the
            // clipboard.
            TextClipboard.Put("");
            Assert.Equal("Grüße 日本", TextClipboard.Get());
            TextClipboard.Clear();
            Assert.Equal("", TextClipboard.Get());
        }
    }

    public class MenuTests
    {
        /// <summary>
        /// Calls the protected OnPopup through reflection, because the menus set their enabled
        /// states on popup.
        /// </summary>
        static void Popup(Menu menu)
        {
            menu.GetType().GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// The boxes are placed one above the other and the button has a name so tests can focus
        /// it; DoEvents lets the controls be created before focus is set.
        /// </summary>
        static Form FormWithTwoBoxes(out TextBox first, out TextBox second)
        {
            Form form = Device.ShowForm();
            first = new TextBox { Text = "hello world", Top = 10 };
            second = new TextBox { Text = "", Top = 40 };
            form.Controls.Add(first);
            form.Controls.Add(second);
            form.Controls.Add(new Button { Top = 70, Name = "button" });
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void EditMenuEnablesAndActsOnTheFocusedBox()
        {
            TextBox first, second;
            using (Form form = FormWithTwoBoxes(out first, out second))
            using (EditMenu menu = new EditMenu(form))
            {
                MenuItem edit = menu.MenuItem;
                // Writes one digit per item in menu order, 1 for enabled, e.g. "11011" with the
                // separator counted as an item.
                Func<string> enabled = () => string.Concat(edit.MenuItems.Cast<MenuItem>().Select(m => m.Enabled ? "1" : "0"));
                TextClipboard.Clear();
                first.Focus();
                Popup(edit);
                Assert.Equal("11011", enabled()); // cut, copy, paste, separator, select all
                // A read-only box turns off only cut; copy and select all stay on.
                first.ReadOnly = true;
                Popup(edit);
                Assert.Equal("01011", enabled());
                first.ReadOnly = false;

                first.Select(0, 5);
                edit.MenuItems[0].PerformClick(); // cut
                Assert.Equal(" world", first.Text);
                Assert.Equal("hello", TextClipboard.Get());
                second.Focus();
                Popup(edit);
                // The empty second box has nothing to copy or select, and paste is on because the
                // cut left "hello" on the clipboard.
                Assert.Equal("00110", enabled());
                edit.MenuItems[2].PerformClick(); // paste
                Assert.Equal("hello", second.Text);
                edit.MenuItems[4].PerformClick(); // select all
                Assert.Equal("hello", second.SelectedText);
                second.Select(1, 2);
                edit.MenuItems[1].PerformClick(); // copy
                Assert.Equal("el", TextClipboard.Get());

                form.Controls["button"].Focus();
                Popup(edit);
                // With a button focused every command is off, and clicking paste leaves the first
                // box untouched.
                Assert.Equal("00010", enabled());
                edit.MenuItems[2].PerformClick();
                Assert.Equal(" world", first.Text);
            }
        }

        [Fact]
        public void TextBoxMenuActsOnTheFocusedBox()
        {
            TextBox first, second;
            using (Form form = FormWithTwoBoxes(out first, out second))
            {
                TextBoxMenu.Init(form);
                ContextMenu menu = TextBoxMenu.ContextMenu;
                Assert.Equal(new[] { "Cut", "Copy", "Paste", "Delete", "-", "Select All" }, menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
                TextClipboard.Clear();
                first.Focus();
                Popup(menu);
                // Indexes 0, 1, 2, 3 and 5 skip the separator; paste is off because the clipboard
                // was just cleared.
                Assert.Equal(new[] { true, true, false, true, true }, new[] { 0, 1, 2, 3, 5 }.Select(i => menu.MenuItems[i].Enabled));
                menu.MenuItems[5].PerformClick(); // select all
                menu.MenuItems[1].PerformClick(); // copy
                Assert.Equal("hello world", TextClipboard.Get());
                // Select(5, 6) covers " world", so delete leaves "hello"; the cut of the first
                // character then puts "h" on the clipboard.
                first.Select(5, 6);
                menu.MenuItems[3].PerformClick(); // delete
                Assert.Equal("hello", first.Text);
                first.Select(0, 1);
                menu.MenuItems[0].PerformClick(); // cut
                Assert.Equal("ello", first.Text);
                second.Focus();
                // Paste runs on the focused box with no popup first, so the clicked command finds
                // its target itself.
                menu.MenuItems[2].PerformClick(); // paste
                Assert.Equal("h", second.Text);
                form.Controls["button"].Focus();
                Popup(menu);
                // With no text box focused every command is off.
                Assert.All(menu.MenuItems.Cast<MenuItem>().Where(m => m.Text != "-"), m => Assert.False(m.Enabled));
            }
        }
    }

    public class DialogTests
    {
        /// <summary>
        /// Calls shown once the dialog is on screen, so the test can read the titles while it is
        /// open; the OK button's DialogResult closes it.
        /// </summary>
        static Form OkDialog(Action shown)
        {
            Form dialog = new Form { Text = "Dialog" };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            dialog.Controls.Add(ok);
            dialog.Shown += (s, e) => shown();
            return dialog;
        }

        [Fact]
        public void OnPocketPCTheTopLevelTitleIsClearedWhileTheDialogIsOpen()
        {
            // Resets the device settings to their defaults before the parent form is shown.
            Device.Settings();
            using (Form parent = Device.ShowForm())
            {
                Panel panel = new Panel();
                parent.Controls.Add(panel);
                string titleWhileOpen = null, dialogTitle = null;
                Form dialog = null;
                dialog = OkDialog(() => { titleWhileOpen = parent.Text; dialogTitle = dialog.Text; });
                DialogResult result = DialogResult.None;
                // The dialog is passed a panel, not a form; the title checks show that the
                // top-level form above the panel is used.
                Device.Answering(() => result = Dialog.Show(panel, dialog), "OK");
                Assert.Equal(DialogResult.OK, result);
                // While the dialog is open the parent's title is empty and the dialog carries the
                // parent's "Host"; the parent gets it back after the dialog closes.
                Assert.Equal("", titleWhileOpen);
                Assert.Equal("Host", dialogTitle);
                Assert.Equal("Host", parent.Text);
                // The test only requires that Activate returns, both for a form and for null.
                Dialog.Activate(parent);
                Dialog.Activate(null);
            }
        }

        [Fact]
        public void ElsewhereTheDialogShowsTheParentsTitle()
        {
            // Under this platform name the parent keeps its title while the dialog is open.
            Device.Settings(platform: "SmartPhone");
            using (Form parent = Device.ShowForm())
            {
                string titleWhileOpen = null, dialogTitle = null;
                Form dialog = null;
                dialog = OkDialog(() => { titleWhileOpen = parent.Text; dialogTitle = dialog.Text; });
                DialogResult result = DialogResult.None;
                Device.Answering(() => result = Dialog.Show(parent, dialog), "OK");
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal("Host", titleWhileOpen);
                Assert.Equal("Host", dialogTitle);
            }
            // Restores the default settings so later tests do not run under this platform name.
            Device.Settings();
        }
    }

    public class ControlUtilityTests
    {
        /// <summary>
        /// Direct coredll calls read the focused window's state, so the asserts do not depend on
        /// the wrappers under test.
        /// </summary>
        [DllImport("coredll")] static extern IntPtr GetFocus();
        [DllImport("coredll")] static extern int GetWindowLongW(IntPtr hwnd, int index);
        [DllImport("coredll")] static extern IntPtr SendMessage(IntPtr hwnd, int msg, int wparam, int lparam);

        [Fact]
        public void InputModePasswordCharAndCursor()
        {
            using (Form form = Device.ShowForm())
            {
                TextBox box = new TextBox { Text = "secret" };
                form.Controls.Add(box);
                Application.DoEvents();
                // The box has focus after DoEvents, so GetFocus returns its window and the message
                // reads back the mode just set.
                ControlUtility.SetInputMode(box, InputMode.Numeric);
                Assert.Equal((int)InputMode.Numeric, (int)SendMessage(GetFocus(), 0x00DD, 0, 0)); // EM_GETINPUTMODE
                // Setting the password character keeps the box focused and enabled.
                ControlUtility.SetPasswordChar(box, '*');
                Assert.Equal('*', box.PasswordChar);
                Assert.True(box.Focused);
                Assert.True(box.Enabled);
                // Six is the length of "secret": the caret goes after the last character with
                // nothing selected.
                ControlUtility.SetCursorToEnd(box);
                Assert.Equal(6, box.SelectionStart);
                Assert.Equal(0, box.SelectionLength);
            }
        }

        [Fact]
        public void ListViewStyleBits()
        {
            using (Form form = Device.ShowForm())
            {
                ListView list = new ListView();
                form.Controls.Add(list);
                // Bit 0x4 of the window long at -16 is set when multi-select is turned off and
                // cleared when it is turned on.
                ListViewHelp4Everett.ListViewMultiSelect(list, false);
                Assert.Equal(0x4, GetWindowLongW(GetFocus(), -16) & 0x4);
                ListViewHelp4Everett.ListViewMultiSelect(list, true);
                Assert.Equal(0, GetWindowLongW(GetFocus(), -16) & 0x4);
                ListViewHelp4Everett.ListViewGrid(list, true);
                // The grid setting shows in the lowest bit of the value returned by message 4151.
                Assert.Equal(1, (int)SendMessage(GetFocus(), 4151, 0, 0) & 1);
                ListViewHelp4Everett.ListViewGrid(list, false);
                Assert.Equal(0, (int)SendMessage(GetFocus(), 4151, 0, 0) & 1);
            }
        }
    }

    public class FormUtilityTests
    {
        [Fact]
        public void ScrollBarAndBaseRectangle()
        {
            using (Form form = Device.ShowForm(240, 320))
            {
                VScrollBar bar = new VScrollBar { Width = 20 };
                Rectangle rect = new Rectangle(0, 10, 200, 100);
                Device.Settings(platform: "CEPC Platform");
                // rect ends at 200, so the bar's right edge is placed at 201; under this platform
                // the width becomes 13, so x = 201 - 13 = 188, and the height is rect.Height + 1 =
                // 101.
                FormUtility.CalculateVerticalScrollBar(rect, ref bar);
                Assert.Equal(new Rectangle(188, 10, 13, 101), bar.Bounds);
                // With no menu the base rectangle is the whole form, one pixel short on each axis.
                Assert.Equal(new Rectangle(0, 0, form.Width - 1, form.Height - 1), FormUtility.CalculateBaseRect(form));
                form.Menu = new MainMenu();
                form.Menu.MenuItems.Add("File");
                int menu = SystemInformation.MenuHeight;
                // With a menu under this platform, the menu height is taken off the top and twice
                // the menu height plus 2 off the height, and the width shrinks by 3.
                Assert.Equal(new Rectangle(0, menu, form.Width - 3, form.Height - 2 - 2 * menu), FormUtility.CalculateBaseRect(form));
                Device.Settings();
                // Under the default platform the menu makes no difference to the base rectangle.
                Assert.Equal(new Rectangle(0, 0, form.Width - 1, form.Height - 1), FormUtility.CalculateBaseRect(form));
                bar.Width = 20;
                FormUtility.CalculateVerticalScrollBar(rect, ref bar);
                // Under the default platform the width of 20 is kept, so x = 201 - 20 = 181.
                Assert.Equal(new Rectangle(181, 10, 20, 101), bar.Bounds);
            }
        }

        [Fact]
        public void FocusedControlAndOrientation()
        {
            using (Form form = Device.ShowForm())
            {
                TextBox box = new TextBox();
                form.Controls.Add(new Button());
                form.Controls.Add(box);
                // With no active control GetFocusedControl gives null, not the first control.
                form.ActiveControl = null;
                Assert.Null(FormUtility.GetFocusedControl(form));
                box.Focus();
                Assert.Same(box, FormUtility.GetFocusedControl(form));
            }
            Size screen = Screen.PrimaryScreen.Bounds.Size;
            // A square screen counts as SquareScreen, taller than wide as Portrait, anything else
            // as Landscape.
            FormUtility.Orientation expected = screen.Width == screen.Height ? FormUtility.Orientation.SquareScreen
                : screen.Height > screen.Width ? FormUtility.Orientation.Portrait : FormUtility.Orientation.Landscape;
            Assert.Equal(expected, FormUtility.GetOrientation());
        }

        [Fact]
        public void OrientationHelperPlacesControlsForTheCurrentOrientationOnce()
        {
            // The expected sizes below depend on a landscape screen.
            Assert.Equal(FormUtility.Orientation.Landscape, FormUtility.GetOrientation());
            using (Form form = Device.ShowForm())
            {
                Button sized = new Button { Bounds = new Rectangle(1, 2, 30, 40) };
                Button moved = new Button { Bounds = new Rectangle(5, 6, 70, 80) };
                Button stretched = new Button { Bounds = new Rectangle(7, 8, 10, 10) };
                form.Controls.AddRange(new Control[] { sized, moved, stretched });
                OrientationHelper helper = new OrientationHelper();
                helper.Add(sized, 100, 110, 120, 130);
                helper.Add(moved, 200, 210);
                // Adding the stretched control sets its width at once from the screen height,
                // keeping its 7-pixel left margin on the right as well.
                helper.Add(form, stretched);
                Size screen = Screen.PrimaryScreen.Bounds.Size;
                Assert.Equal(screen.Height - 14, stretched.Width);

                // Running the placement for the current landscape orientation sets sized's bounds
                // in full, moves moved and keeps its size, and stretches stretched to screen width
                // - 14.
                helper.ResizeAndMoveControls();
                Assert.Equal(new Rectangle(100, 110, 120, 130), sized.Bounds);
                Assert.Equal(new Rectangle(200, 210, 70, 80), moved.Bounds);
                Assert.Equal(new Rectangle(7, 8, screen.Width - 14, 10), stretched.Bounds);
                sized.Location = new Point(0, 0);
                // A second call leaves the hand-moved control where it is, so the placement for an
                // orientation runs only once.
                helper.ResizeAndMoveControls();
                Assert.Equal(new Point(0, 0), sized.Location);
            }
        }
    }

    public class ScrollingTests
    {
        /// <summary>
        /// Adds 30 rows of a label and a text box, 60 controls in all, to a panel much taller than
        /// the screen.
        /// </summary>
        static Panel Rows(Form form)
        {
            Panel panel = new Panel { Height = 2000 };
            for (int i = 0; i < 30; i++)
            {
                panel.Controls.Add(new Label { Text = "Label " + i });
                panel.Controls.Add(new TextBox());
            }
            form.Controls.Add(panel);
            return panel;
        }

        /// <summary>
        /// Looks at the text boxes from the second row on (odd indexes from 3) and returns the
        /// first one below the working area, or -1.
        /// </summary>
        static int RowBelowTheScreen(Panel panel)
        {
            int limit = Screen.PrimaryScreen.WorkingArea.Height;
            for (int i = 3; i < panel.Controls.Count; i += 2)
                if (panel.Controls[i].Top > limit) return i;
            return -1;
        }

        [Fact]
        public void HelperLaysOutRowsAndScrollsOneStepToAFocusedBox()
        {
            using (Form form = Device.ShowForm())
            {
                Panel panel = Rows(form);
                VScrollBar bar = new VScrollBar();
                form.Controls.Add(bar);
                ScrollableFormHelper helper = new ScrollableFormHelper(form, panel, bar);
                int reported = -1;
                helper.ScrollPositionChanged += p => reported = p;
                // The helper stacks all 60 controls 22 pixels apart from y = 2, so each label and
                // box row takes 44 pixels.
                Assert.Equal(Enumerable.Range(0, 60).Select(i => 2 + 22 * i), panel.Controls.Cast<Control>().Select(c => c.Top));
                Assert.Equal(26, bar.Maximum);
                Application.DoEvents();

                // Focusing a box below the screen scrolls one step: bar value 1, reported position
                // 1, and the panel moves up one row to -44.
                panel.Controls[RowBelowTheScreen(panel)].Focus();
                Application.DoEvents();
                Assert.Equal(1, bar.Value);
                Assert.Equal(1, reported);
                Assert.Equal(-44, panel.Top);
                // Focusing the last box scrolls to the bar's maximum of 26.
                panel.Controls[59].Focus();
                Application.DoEvents();
                Assert.Equal(26, reported);
                // Focusing the first box scrolls back to 0 and puts the panel back at top 0.
                panel.Controls[1].Focus();
                Application.DoEvents();
                Assert.Equal(0, reported);
                Assert.Equal(0, panel.Top);
            }
        }

        [Fact]
        public void ScrollableFormScrollsOneStepToAFocusedBox()
        {
            using (Form form = Device.ShowForm())
            {
                Panel panel = Rows(form);
                VScrollBar bar = new VScrollBar();
                form.Controls.Add(bar);
                // Passes a spacing of 20 and a maximum of 10; the constructor lays out the panel
                // and sets up the bar.
                new ScrollableForm(panel, bar, 20, 10);
                Assert.Equal(Enumerable.Range(0, 60).Select(i => 2 + 20 * i), panel.Controls.Cast<Control>().Select(c => c.Top));
                Assert.Equal(10, bar.Maximum);
                Application.DoEvents();
                panel.Controls[RowBelowTheScreen(panel)].Focus();
                Application.DoEvents();
                Assert.Equal(1, bar.Value);
                // One step here is a 40-pixel row (two controls of 20).
                Assert.Equal(-40, panel.Top);
            }
        }
    }

    public class InputPanelTests
    {
        [Fact]
        public void ShowAndHideTheInputPanel()
        {
            string log = Device.NewLog();
            // Each call logs one line, in call order.
            InputPanel.Show();
            InputPanel.Hide();
            Assert.Equal(new[] { "sip show", "sip hide" }, Device.ReadLog(log));
        }

        [Fact]
        public void ApplySetsHeightOrTopFromThePanelsBoundsAndBack()
        {
            Button tall = new Button { Top = 10, Height = 300 };
            Button low = new Button { Top = 250, Height = 20 };
            // The test needs an input panel 80 pixels high for the numbers below.
            int panel = new Microsoft.WindowsCE.Forms.InputPanel().Bounds.Height;
            Assert.Equal(80, panel);
            InputPanelInfo[] infos = { new InputPanelInfo(tall, InputPanelAction.AdjustHeight), new InputPanelInfo(low, InputPanelAction.MoveY) };
            InputPanelHelper helper = new InputPanelHelper(infos);
            helper.Apply(true);
            // AdjustHeight takes the panel's height off the control's height (300 - 80 = 220) and
            // MoveY takes it off the top (250 - 80 = 170); the other property stays as it was.
            Assert.Equal(new[] { 10, 220, 170, 20 }, new[] { tall.Top, tall.Height, low.Top, low.Height });
            // Apply(false) puts back the height and top saved before the panel was shown.
            helper.Apply(false);
            Assert.Equal(new[] { 10, 300, 250, 20 }, new[] { tall.Top, tall.Height, low.Top, low.Height });
            // InputPanelTool gives the same results for the same infos, and starts from the values
            // just restored.
            InputPanelTool tool = new InputPanelTool(infos);
            tool.Apply(true);
            Assert.Equal(new[] { 220, 170 }, new[] { tall.Height, low.Top });
            tool.Apply(false);
            Assert.Equal(new[] { 300, 250 }, new[] { tall.Height, low.Top });
        }
    }
}
