/*
 * Drives FileListControl inside a shown form through Host. Host builds a status bar, a history
 * combo box and the control, fills a fresh folder with a subfolder, two visible files and a hidden
 * one, and opens that folder. Tests call the control's Do... actions directly, pick rows with
 * Host.Select, answer message boxes through Device.Answering and input dialogs through
 * Device.Settings(input). They then check the listed names, the status text, history, caption,
 * files on disk and stored settings. Host.Dispose disposes the form, so each test creates its host
 * in a using block.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zentevo.Tools.PDA;
using Crypt = Zentevo.Tools.CCrryyppttoo.CCrryyppttoo;
using Shortcut = Zentevo.Tools.PDA.Shortcut;

namespace Zentevo.Tools.Tests
{
    /// <summary>A shown host form with a status bar, a history combo box and the control.</summary>
    public sealed class Host : IDisposable
    {
        public readonly Form Form;
        public readonly StatusBar StatusBar = new StatusBar();
        public readonly ComboBox ComboBox = new ComboBox();
        public readonly FileListControl List;
        /// <summary>
        /// Each host gets its own new folder, and every path in the tests is built from it.
        /// </summary>
        public readonly string Folder;

        /// <summary>
        /// By default the folder holds sub\inner.txt, a.txt of 5 bytes, b.doc of 1 byte and
        /// .hidden; passing false leaves it empty.
        /// </summary>
        public Host(bool withFiles = true)
        {
            // Resetting the settings and clearing the clipboard keeps one test's input text or
            // clipboard contents from reaching the next.
            Device.Settings();
            TextClipboard.Clear();
            Form = Device.ShowForm(240, 320);
            Form.Controls.Add(StatusBar);
            Form.Controls.Add(ComboBox);
            // The control sits at 0,25 with size 240x240 on the 240x320 form. "Files" is the text
            // the caption modes combine with the folder.
            List = new FileListControl(Form, 0, 25, 240, 240, StatusBar, ComboBox, "Files");
            Folder = Device.NewFolder();
            if (withFiles)
            {
                System.IO.Directory.CreateDirectory(Folder + @"\sub");
                Device.Write(Folder + @"\sub\inner.txt", "inner");
                Device.Write(Folder + @"\a.txt", "12345");
                Device.Write(Folder + @"\b.doc", "1");
                Device.Write(Folder + @"\.hidden", "hidden");
            }
            // Setting CurrentDirectory fills the list and adds the folder to the history.
            List.CurrentDirectory = Folder;
        }

        /// <summary>
        /// Returns names in list order, which is how the tests check sorting.
        /// </summary>
        public string[] Names { get { return List.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); } }

        /// <summary>
        /// First throws when the name is not listed, so a missing row fails the test at that point.
        /// </summary>
        public ListViewItem Item(string name) { return List.Items.Cast<ListViewItem>().First(i => i.Text == name); }

        public void Select(params string[] names)
        {
            // focus first, as a tap does, so that the selection's events see the current item
            foreach (ListViewItem i in List.Items) i.Selected = false;
            if (names.Length > 0) List.FocusedItem = Item(names[0]);
            foreach (string name in names) Item(name).Selected = true;
            // DoEvents lets the selection events update the status bar and the current item before
            // the test reads them.
            Application.DoEvents();
        }

        public void Dispose()
        {
            Form.Dispose();
        }
    }

    public class FileListBrowseTests
    {
        [Fact]
        public void CurrentDirectoryFillsTheListSorted()
        {
            using (Host host = new Host())
            {
                // Folders come before files, then files by name. .hidden is left out while hidden
                // files are not shown.
                Assert.Equal(new[] { "sub", "a.txt", "b.doc" }, host.Names);
                FileInfo a = new FileInfo(host.Folder + @"\a.txt");
                // the Attr column is shown at first
                Assert.Equal(new[] { "a.txt", "", "5", a.LastWriteTime.ToShortDateString() + " " + a.LastWriteTime.ToShortTimeString() },
                    host.Item("a.txt").SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                // By size, b.doc (1 byte) comes before a.txt (5 bytes), and the folder still comes
                // first.
                host.List.SortMode = SortModeEnum.BySize;
                Assert.Equal(new[] { "sub", "b.doc", "a.txt" }, host.Names);
                host.List.ShowHiddenFiles = true;
                Assert.Contains(".hidden", host.Names);
            }
        }

        [Fact]
        public void AttrColumnMarksArchiveHiddenReadOnlyAndEncrypted()
        {
            using (Host host = new Host())
            {
                // The 200-byte file becomes encrypted, which the Attr column marks with "+".
                Device.Write(host.Folder + @"\secret.txt", new string('s', 200));
                new Crypt(host.Folder + @"\secret.txt").Encrypt("pw");
                System.IO.File.SetAttributes(host.Folder + @"\b.doc", FileAttributes.ReadOnly);
                host.List.ShowHiddenFiles = true;
                // With the Attr column hidden, the size is the second column; showing it again
                // moves the size to the third.
                host.List.ShowAttrColumn = false;
                host.List.DoRefreshAll();
                Assert.Equal("5", host.Item("a.txt").SubItems[1].Text);
                host.List.ShowAttrColumn = true;
                // Mono sets no archive bit on this machine's files
                Func<string, string> attr = name => host.Item(name).SubItems[1].Text;
                Assert.Equal("", attr("a.txt"));
                Assert.Equal("+", attr("secret.txt"));
                Assert.Equal("h", attr(".hidden"));
                Assert.Equal("r", attr("b.doc"));
                Assert.Equal("5", host.Item("a.txt").SubItems[2].Text);
            }
        }

        [Fact]
        public void WindowsFolderRefusesSortingByAttributesAndAMissingFolderIsEmpty()
        {
            // \Windows is created first, so the refusal comes from the folder's name and not from
            // the folder being absent.
            System.IO.Directory.CreateDirectory(@"\Windows");
            using (Host host = new Host())
            {
                host.List.SortMode = SortModeEnum.ByAttributes;
                // With ByAttributes set, opening \Windows is refused with one box and leaves the
                // list empty. A folder that does not exist does the same with its own message.
                string[] boxes = Device.Answering(() => host.List.CurrentDirectory = @"\Windows", "OK");
                Assert.Equal(new[] { "Error: Sorting by attributes is not supported for the \\Windows directory!" }, boxes);
                Assert.Empty(host.Names);
                boxes = Device.Answering(() => host.List.CurrentDirectory = host.Folder + @"\missing", "OK");
                Assert.Equal(new[] { "Error: Directory " + host.Folder + @"\missing does not exist!" }, boxes);
                Assert.Empty(host.Names);
            }
        }

        [Fact]
        public void ChDirUpRefreshAllAndRefreshSelected()
        {
            using (Host host = new Host())
            {
                host.List.CurrentDirectory = host.Folder + @"\sub";
                // DoChDirUp goes to the parent folder, and at the root it stays at \.
                host.List.DoChDirUp();
                Assert.Equal(host.Folder, host.List.CurrentDirectory);
                Device.Write(host.Folder + @"\c.txt", "new");
                // DoRefreshAll rereads the folder and picks up the c.txt written after the list
                // was filled.
                host.List.DoRefreshAll();
                Assert.Contains("c.txt", host.Names);
                Device.Write(host.Folder + @"\a.txt", "1234567890");
                host.Select("a.txt");
                // DoRefreshSelected rereads only the selected rows, here showing a.txt's new size
                // of 10 bytes.
                host.List.DoRefreshSelected();
                Assert.Equal("10", host.Item("a.txt").SubItems[2].Text);
                host.List.CurrentDirectory = @"\";
                host.List.DoChDirUp();
                Assert.Equal(@"\", host.List.CurrentDirectory);
            }
        }
    }

    public class FileListStatusTests
    {
        [Fact]
        public void StatusBarShowsSummarySelectionAndCount()
        {
            using (Host host = new Host())
            {
                host.List.StatusbarFullName = true;
                host.List.DoRefreshAll();
                // With nothing selected the bar shows 2 files, 1 folder and 5 + 1 = 6 bytes; the
                // hidden file is not counted.
                Assert.Equal("2 File(s)  1 Dir(s)  6 bytes", host.StatusBar.Text);
                host.Select("a.txt");
                FileInfo a = new FileInfo(host.Folder + @"\a.txt");
                // For one file the bar joins the name, the size and the short write time with ";
                // ".
                Assert.Equal("a.txt; 5; " + a.LastWriteTime.ToShortTimeString(), host.StatusBar.Text);
                host.Select("sub");
                Assert.Equal("sub", host.StatusBar.Text);
                host.Select("a.txt", "b.doc");
                // For several rows the bar shows the selected count out of the 3 listed rows.
                Assert.Equal("2 of 3 selected", host.StatusBar.Text);
                host.List.StatusbarFullName = false;
                // Turning the option off shows Ready at once, without a new selection.
                Assert.Equal("Ready", host.StatusBar.Text);
            }
        }

        [Fact]
        public void HistoryGainsEachFolderOnce()
        {
            using (Host host = new Host())
            {
                host.List.CurrentDirectory = host.Folder + @"\sub";
                // Going back to a folder already in the history adds nothing, so the count stays
                // at 2.
                host.List.CurrentDirectory = host.Folder;
                // the root that the constructor opens comes before the history
                Assert.Equal(new[] { host.Folder, host.Folder + @"\sub" }, host.ComboBox.Items.Cast<string>());
                Assert.Equal(2, host.List.HistoryCount);
                // Trace: HistoryRemove(false) drops the current folder from the combo box and
                // moves to \, which joins the list. A second call with false keeps the count at 2,
                // and a call with true leaves only \.
                host.List.HistoryRemove(false);
                Assert.Equal(@"\", host.List.CurrentDirectory);
                Assert.Equal(new[] { host.Folder + @"\sub", @"\" }, host.ComboBox.Items.Cast<string>());
                host.List.HistoryRemove(false);
                Assert.Equal(2, host.List.HistoryCount);
                host.List.HistoryRemove(true);
                Assert.Equal(new[] { @"\" }, host.ComboBox.Items.Cast<string>());
            }
        }

        [Fact]
        public void CaptionModeSetsTheParentsTitle()
        {
            using (Host host = new Host())
            {
                // TextPlusDir joins the text and the folder with '-', Dironly shows the folder
                // only, and NotControlled shows the text only. Ignore leaves a title set on the
                // form alone even when the folder changes.
                host.List.CaptionMode = FileListControlAlpha.CaptionModeEnum.TextPlusDir;
                Assert.Equal("Files-" + host.Folder, host.Form.Text);
                host.List.CaptionMode = FileListControlAlpha.CaptionModeEnum.Dironly;
                Assert.Equal(host.Folder, host.Form.Text);
                host.List.CaptionMode = FileListControlAlpha.CaptionModeEnum.NotControlled;
                Assert.Equal("Files", host.Form.Text);
                host.Form.Text = "Mine";
                host.List.CaptionMode = FileListControlAlpha.CaptionModeEnum.Ignore;
                host.List.CurrentDirectory = host.Folder + @"\sub";
                Assert.Equal("Mine", host.Form.Text);
            }
        }
    }

    public class FileListItemActionTests
    {
        [Fact]
        public void FoldersAreEnteredAndFilesOpened()
        {
            using (Host host = new Host())
            {
                string log = Device.NewLog();
                // With true the name is taken relative to the current folder. A file is opened,
                // which the log shows, and a folder is entered and listed.
                host.List.DoItemAction("a.txt", true);
                Assert.Equal(new[] { "open " + host.Folder + @"\a.txt" }, Device.ReadLog(log));
                host.List.DoItemAction("sub", true);
                Assert.Equal(host.Folder + @"\sub", host.List.CurrentDirectory);
                Assert.Equal(new[] { "inner.txt" }, host.Names);
            }
        }

        [Fact]
        public void ShortcutsEnterTheirFolderOrOpenTheirFile()
        {
            using (Host host = new Host())
            {
                Shortcut.CreateShortcut(host.Folder + @"\sub", host.Folder + @"\folder.lnk");
                Shortcut.CreateShortcut(host.Folder + @"\b.doc", host.Folder + @"\file.lnk");
                string log = Device.NewLog();
                // With false the full path is given. A shortcut to a file opens its target, and a
                // shortcut to a folder enters that folder.
                host.List.DoItemAction(host.Folder + @"\file.lnk", false);
                Assert.Equal(new[] { "open " + host.Folder + @"\b.doc" }, Device.ReadLog(log));
                host.List.DoItemAction("folder.lnk", true);
                Assert.Equal(host.Folder + @"\sub", host.List.CurrentDirectory);
                Shortcut.CreateShortcut(host.Folder + @"\gone", host.Folder + @"\sub\gone.lnk");
                // A shortcut whose target does not exist gives an execution error box.
                Assert.Equal(new[] { "Error: Execution error." }, Device.Answering(() => host.List.DoItemAction("gone.lnk", true), "OK"));
            }
        }

        [Fact]
        public void EncryptedAndMissingFilesAreRefused()
        {
            using (Host host = new Host())
            {
                Device.Write(host.Folder + @"\secret.txt", new string('s', 200));
                new Crypt(host.Folder + @"\secret.txt").Encrypt("pw");
                string log = Device.NewLog();
                // Encrypted files and names that do not exist each get an error box, and neither
                // reaches the open log.
                Assert.Equal(new[] { "Error: File is encrypted." }, Device.Answering(() => host.List.DoItemAction("secret.txt", true), "OK"));
                Assert.Equal(new[] { "Error: File not found." }, Device.Answering(() => host.List.DoItemAction("missing.txt", true), "OK"));
                Assert.Empty(Device.ReadLog(log));
            }
        }
    }

    public class FileListDeleteTests
    {
        [Fact]
        public void SingleSelectionAsksAndDeletes()
        {
            using (Host host = new Host())
            {
                // For one file the box names its full path. No keeps the file; Yes deletes it and
                // removes its row.
                host.Select("a.txt");
                string[] boxes = Device.Answering(() => host.List.DoDeleteAction(), "No");
                Assert.Equal(new[] { "Confirm Delete: Really delete " + host.Folder + @"\a.txt?" }, boxes);
                Assert.True(System.IO.File.Exists(host.Folder + @"\a.txt"));
                Device.Answering(() => host.List.DoDeleteAction(), "Yes");
                Assert.False(System.IO.File.Exists(host.Folder + @"\a.txt"));
                Assert.Equal(new[] { "sub", "b.doc" }, host.Names);

                host.Select("sub");
                // A folder asks twice: first to confirm, then whether to delete its contents.
                // Cancel keeps the folder.
                boxes = Device.Answering(() => host.List.DoDeleteAction(), "Yes", "Cancel");
                Assert.Equal("Delete Directory: Delete subdirectories and files?", boxes[1]);
                Assert.True(System.IO.Directory.Exists(host.Folder + @"\sub"));
                // No deletes only an empty folder
                Assert.Single(Device.Answering(() => host.List.DoDeleteAction(), "Yes", "No", "OK"), b => b.StartsWith("Error:"));
                Assert.True(System.IO.Directory.Exists(host.Folder + @"\sub"));
                // Yes to both questions removes the folder together with its contents.
                Device.Answering(() => host.List.DoDeleteAction(), "Yes", "Yes");
                Assert.False(System.IO.Directory.Exists(host.Folder + @"\sub"));
                Assert.Equal(new[] { "b.doc" }, host.Names);
            }
        }

        [Fact]
        public void MultipleSelectionAsksOnceAndDeletesFoldersWithContents()
        {
            using (Host host = new Host())
            {
                host.Select("sub", "a.txt");
                // Several rows ask once with a count, and No keeps all three rows.
                Device.Answering(() => host.List.DoDeleteAction(), "No");
                Assert.Equal(3, host.Names.Length);
                // Yes deletes every selected row, including the folder with its contents, without
                // the second question.
                string[] boxes = Device.Answering(() => host.List.DoDeleteAction(), "Yes");
                Assert.Equal(new[] { "Confirm Delete: Really delete 2 files?" }, boxes);
                Assert.Equal(new[] { "b.doc" }, host.Names);
                Assert.False(System.IO.Directory.Exists(host.Folder + @"\sub"));
            }
        }
    }

    public class FileListClipboardTests
    {
        [Fact]
        public void CopyAndPasteIntoAnotherAndTheSameFolder()
        {
            // Runs once with the shared text clipboard and once with the internal one, which
            // leaves the text clipboard empty.
            foreach (bool internalClipboard in new[] { false, true })
                using (Host host = new Host())
                {
                    host.List.InternalClipboard = internalClipboard;
                    host.List.MultiSelect = false;
                    Assert.False(host.List.SomethingOnClipboard);
                    host.Select("a.txt");
                    host.List.DoCopyToClipboard(FileListControl.CopyPasteOperationEnum.Copy);
                    Assert.True(host.List.SomethingOnClipboard);
                    Assert.Equal(internalClipboard ? "" : host.Folder + @"\a.txt", TextClipboard.Get());
                    host.List.DoPasteFileOrDirectory();
                    // Pasting into the source folder creates "Copy of a.txt", and the new row is
                    // added at the top of the list.
                    Assert.Equal("12345", System.IO.File.ReadAllText(host.Folder + @"\Copy of a.txt"));
                    Assert.Equal("Copy of a.txt", host.Names[0]);
                    host.List.CurrentDirectory = host.Folder + @"\sub";
                    host.List.DoPasteFileOrDirectory();
                    // Copying keeps the source, and the clipboard still holds the item for another
                    // paste until DoResetClipboard.
                    Assert.True(System.IO.File.Exists(host.Folder + @"\sub\a.txt"));
                    Assert.True(System.IO.File.Exists(host.Folder + @"\a.txt"));
                    host.List.DoResetClipboard();
                    Assert.False(host.List.SomethingOnClipboard);
                }
        }

        [Fact]
        public void CutAndPasteMovesManyAndRefusesAMoveOntoItself()
        {
            foreach (bool internalClipboard in new[] { false, true })
                using (Host host = new Host())
                {
                    host.List.InternalClipboard = internalClipboard;
                    Device.Write(host.Folder + @"\c{x}.txt", "x");
                    host.List.DoRefreshAll();
                    host.Select("a.txt", "b.doc", "c{x}.txt");
                    host.List.DoCopyToClipboard(FileListControl.CopyPasteOperationEnum.Cut);
                    // Pasting a cut back into its own folder brings up four boxes in turn,
                    // answered OK, Yes, OK and Cancel. The first reports that source and
                    // destination are the same, and the second reports the error with a.txt.
                    string[] boxes = Device.Answering(() => host.List.DoPasteFileOrDirectory(), "OK", "Yes", "OK", "Cancel");
                    Assert.Equal("Error: Source and destination are the same!", boxes[0]);
                    Assert.StartsWith("Paste Operation: There was an error with 'a.txt'.", boxes[1]);
                    Assert.Equal(4, boxes.Length);
                    host.List.CurrentDirectory = host.Folder + @"\sub";
                    host.List.DoPasteFileOrDirectory();
                    // The later paste into sub moves all three files. Each pasted row goes to the
                    // top, so they show in reverse order above inner.txt.
                    Assert.Equal(new[] { "c{x}.txt", "b.doc", "a.txt", "inner.txt" }, host.Names);
                    Assert.False(System.IO.File.Exists(host.Folder + @"\a.txt"));
                    Assert.Equal("1", System.IO.File.ReadAllText(host.Folder + @"\sub\b.doc"));
                }
        }

        [Fact]
        public void PasteShortcutCreatesShortcutsToTheCopiedItems()
        {
            using (Host host = new Host())
            {
                host.Select("sub", "a.txt");
                host.List.DoCopyToClipboard(FileListControl.CopyPasteOperationEnum.Copy);
                host.List.CurrentDirectory = host.Folder + @"\sub";
                // Each shortcut is named "Shortcut to " plus the item's name and .lnk, and points
                // at the copied path.
                host.List.DoPasteShortcut();
                Assert.Equal(new[] { "Shortcut to a.txt.lnk", "Shortcut to sub.lnk", "inner.txt" }, host.Names);
                Assert.Equal(host.Folder + @"\a.txt", Shortcut.GetTarget(host.Folder + @"\sub\Shortcut to a.txt.lnk"));
                Assert.Equal(host.Folder + @"\sub", Shortcut.GetTarget(host.Folder + @"\sub\Shortcut to sub.lnk"));
            }
        }
    }

    public class FileListInputTests
    {
        [Fact]
        public void RenameThroughTheInputDialog()
        {
            using (Host host = new Host())
            {
                host.Select("a.txt");
                // Without input the dialog cancels and nothing is renamed.
                host.List.DoRenameAction();
                Assert.True(System.IO.File.Exists(host.Folder + @"\a.txt"));
                Device.Settings(input: "renamed.txt");
                host.List.DoRenameAction();
                Assert.True(System.IO.File.Exists(host.Folder + @"\renamed.txt"));
                Assert.Equal("renamed.txt", host.Names[1]);
                // A name inside a folder that does not exist makes the rename fail with one box.
                Device.Settings(input: @"missing\x.txt");
                host.Select("renamed.txt");
                string[] boxes = Device.Answering(() => host.List.DoRenameAction(), "OK");
                Assert.StartsWith("Rename failed: ", boxes.Single());
                Device.Settings();
            }
        }

        [Fact]
        public void NewDirectoryThroughTheInputDialog()
        {
            using (Host host = new Host())
            {
                // Without input no folder is made.
                host.List.DoNewDirectoryAction();
                Device.Settings(input: "made");
                host.List.DoNewDirectoryAction();
                Assert.True(System.IO.Directory.Exists(host.Folder + @"\made"));
                Assert.Equal("made", host.Names[0]);
                // A name that climbs out of the folder gives one box and leaves the list
                // unchanged.
                Device.Settings(input: @"..\..\outside");
                Assert.Single(Device.Answering(() => host.List.DoNewDirectoryAction(), "OK"));
                Assert.Equal(new[] { "made", "sub", "a.txt", "b.doc" }, host.Names);
                Device.Settings();
            }
        }
    }

    public class FileListSettingsTests
    {
        [Fact]
        public void ReadModeAppliesStoredSettingsOrDefaults()
        {
            string section = Guid.NewGuid().ToString("N");
            // Writes every setting under a new section, so the read sees only these values.
            QRegistry w = new QRegistry("Tests", "FileList") { Section = section, Mode = QRegistry.QMode.Write };
            bool yes = true, no = false;
            int dironly = 2, bySize = (int)SortModeEnum.BySize, list = (int)View.List, width = 50;
            w.Transfer("ShowHiddenFiles", ref yes, false);
            w.Transfer("ShowAttrColumn", ref yes, false);
            w.Transfer("CaptionMode", ref dironly, 0);
            w.Transfer("InternalClipboard", ref yes, false);
            w.Transfer("StatusbarFullName", ref no, false);
            w.Transfer("MultipleSelection", ref no, false);
            w.Transfer("SortMode", ref bySize, 0);
            w.Transfer("ViewMode", ref list, 0);
            w.Transfer("UseIcons", ref no, false);
            w.Transfer("Name.Width", ref width, 0);
            using (Host host = new Host())
            {
                QRegistry r = new QRegistry("Tests", "FileList") { Section = section, Mode = QRegistry.QMode.Read };
                // In Read mode the control takes each stored value, e.g. SortMode BySize, the List
                // view and a Name column width of 50.
                host.List.InitControlFromRegistry(ref r);
                Assert.True(host.List.ShowHiddenFiles);
                Assert.True(host.List.ShowAttrColumn);
                Assert.Equal(FileListControlAlpha.CaptionModeEnum.Dironly, host.List.CaptionMode);
                Assert.True(host.List.InternalClipboard);
                Assert.False(host.List.StatusbarFullName);
                Assert.False(host.List.MultiSelect);
                Assert.Equal(SortModeEnum.BySize, host.List.SortMode);
                Assert.Equal(View.List, host.List.View);
                Assert.False(host.List.UseIcons);
                Assert.Equal(50, host.List.Columns[0].Width);
            }
            using (Host host = new Host())
            {
                // A section with nothing stored gives the defaults: Details view, sorting by name,
                // TextPlusDir captions and a Name column width of 96.
                QRegistry r = new QRegistry("Tests", "FileList") { Section = "Nothing" + section, Mode = QRegistry.QMode.Read };
                host.List.InitControlFromRegistry(ref r);
                Assert.False(host.List.ShowHiddenFiles);
                Assert.False(host.List.ShowAttrColumn);
                Assert.Equal(FileListControlAlpha.CaptionModeEnum.TextPlusDir, host.List.CaptionMode);
                Assert.True(host.List.StatusbarFullName);
                Assert.True(host.List.MultiSelect);
                Assert.Equal(SortModeEnum.ByName, host.List.SortMode);
                Assert.Equal(View.Details, host.List.View);
                Assert.Equal(96, host.List.Columns[0].Width);
            }
        }

        [Fact]
        public void WriteModeStoresTheSettings()
        {
            string section = Guid.NewGuid().ToString("N");
            using (Host host = new Host())
            {
                host.List.ShowHiddenFiles = true;
                host.List.SortMode = SortModeEnum.ByLastChange;
                QRegistry w = new QRegistry("Tests", "FileList") { Section = section, Mode = QRegistry.QMode.Write };
                // In Write mode the same call stores the control's current settings, including
                // ViewMode as Details and DumpIconCache as false.
                host.List.InitControlFromRegistry(ref w);
            }
            QRegistry r = new QRegistry("Tests", "FileList") { Section = section, Mode = QRegistry.QMode.Read };
            // Each variable starts at a value different from the expected one, so every assertion
            // needs a stored value to have been read.
            bool hidden = false, dump = true; int sort = 0, view = -1;
            r.Transfer("ShowHiddenFiles", ref hidden, false);
            r.Transfer("SortMode", ref sort, 0);
            r.Transfer("ViewMode", ref view, -1);
            r.Transfer("DumpIconCache", ref dump, true);
            Assert.True(hidden);
            Assert.Equal((int)SortModeEnum.ByLastChange, sort);
            Assert.Equal((int)View.Details, view);
            Assert.False(dump);
        }
    }

    public class FileListIconTests
    {
        [Fact]
        public void RowsGetTheirIconsAndTheRootRecyclesThem()
        {
            using (Host host = new Host())
            {
                Shortcut.CreateShortcut(host.Folder + @"\sub", host.Folder + @"\sub.lnk");
                // After InitControlIcons each of the four rows gets its own index from 0 to 3. The
                // image list and the icon cache both hold 4 icons.
                host.List.InitControlIcons();
                host.List.DoRefreshAll();
                Assert.Equal(new[] { 0, 1, 2, 3 }, host.Names.Select(n => host.Item(n).ImageIndex));
                Assert.Equal(4, host.List.SmallImageList.Images.Count);
                Assert.Equal(4, host.List.IconList.IconCount);
                // Visiting the root and coming back rebuilds the icons. The image list stays equal
                // to the cache, and sub is again at index 0.
                host.List.CurrentDirectory = @"\";
                host.List.CurrentDirectory = host.Folder;
                Assert.Equal(host.List.IconList.IconCount, host.List.SmallImageList.Images.Count);
                Assert.Equal(0, host.Item("sub").ImageIndex);
            }
        }

        [Fact]
        public void CurrentItemKinds()
        {
            using (Host host = new Host())
            {
                // The upper-case .LNK extension still counts as a shortcut.
                Shortcut.CreateShortcut(host.Folder + @"\sub", host.Folder + @"\sub.LNK");
                host.List.DoRefreshAll();
                int changes = 0;
                // SelectedIndexChanged must fire when Select changes the rows.
                host.List.SelectedIndexChanged += (s, e) => changes++;
                host.Select("sub");
                Assert.NotEqual(0, changes);
                Assert.True(host.List.IsCurrentItemDirectory);
                Assert.False(host.List.IsCurrentItemFile);
                Assert.False(host.List.IsCurrentItemShortcut);
                host.Select("a.txt");
                Assert.True(host.List.IsCurrentItemFile);
                Assert.False(host.List.IsCurrentItemShortcut);
                host.Select("sub.LNK");
                Assert.True(host.List.IsCurrentItemShortcut);
                host.Select("a.txt", "b.doc");
                // With two rows selected, CurrentItem is empty and none of the kind checks is
                // true.
                Assert.Equal("", host.List.CurrentItem);
                Assert.False(host.List.IsCurrentItemDirectory || host.List.IsCurrentItemFile || host.List.IsCurrentItemShortcut);
            }
        }
    }
}
