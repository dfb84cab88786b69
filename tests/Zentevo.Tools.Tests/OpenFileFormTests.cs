/*
 * Tests for SmpOpenFileForm that open the dialog modally and drive it from a timer tick. Each tick
 * reads the dialog's private combo boxes and list view through reflection. The tests check how the
 * dialog lists folders and files and filters by type, what FileName holds after OK or Cancel, how
 * a missing start folder is handled, and that a malformed Filter is rejected. The tests build
 * their folders on the fly with Device helpers, so they need no fixed files on disk.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zentevo.Tools.PDA;

namespace Zentevo.Tools.Tests
{
    public class OpenFileFormTests
    {
        /// <summary>
        /// Reads a private instance field by name through reflection, so a test can reach the
        /// dialog's controls; a renamed field makes GetField return null and the call throw.
        /// </summary>
        static T Field<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Creates the subfolders and files out of alphabetical order (b before a, 2.txt before
        /// 1.txt), so the expected lists can only match if the dialog sorts them; x.doc is there to
        /// be hidden by the *.txt filter.
        /// </summary>
        static string Folder()
        {
            string folder = Device.NewFolder();
            System.IO.Directory.CreateDirectory(folder + @"\b");
            System.IO.Directory.CreateDirectory(folder + @"\a");
            foreach (string f in new[] { @"\a\2.txt", @"\a\1.txt", @"\a\x.doc", @"\b\3.txt" })
                Device.Write(folder + f, "x");
            return folder;
        }

        /// <summary>Shows the dialog modally; step runs on a timer while it is open.</summary>
        static DialogResult ShowDialog(SmpOpenFileForm form, Func<SmpOpenFileForm, bool> step)
        {
            // ShowDialog blocks in its own message loop, so test steps can only run from a timer
            // that ticks inside that loop; each tick runs step while the form is visible, until
            // step returns true.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) => { if (form.Visible && step(form)) timer.Stop(); };
            timer.Start();
            // The finally stops the timer even when ShowDialog throws, so no tick fires after the
            // dialog is gone.
            try { return form.ShowDialog(); }
            finally { timer.Stop(); }
        }

        [Fact]
        public void BrowsesFoldersAndTypesAndAnswersOKWithTheFullPath()
        {
            string folder = Folder();
            SmpOpenFileForm form = new SmpOpenFileForm { InitialDirectory = folder, Filter = "Text (*.txt)|*.txt|All files (*.*)|*.*", FilterIndex = 1 };
            var seen = new System.Collections.Generic.List<string>();
            // Counts ticks so the step can do one stage per tick: stage 0 checks and edits, and
            // later ticks finish the dialog.
            int n = 0;
            DialogResult result = ShowDialog(form, f =>
            {
                ComboBox folders = Field<ComboBox>(f, "FolderComboBox"), types = Field<ComboBox>(f, "TypeComboBox");
                ListView files = Field<ListView>(f, "FilesListView");
                // Writes the folder items, type items and file names as one comparable string,
                // e.g. "a,b|Text (*.txt),All files (*.*)|1.txt,2.txt".
                Func<string> state = () => string.Join(",", folders.Items.Cast<string>()) + "|" + string.Join(",", types.Items.Cast<string>())
                    + "|" + string.Join(",", files.Items.Cast<ListViewItem>().Select(i => i.Text));
                switch (n++)
                {
                    case 0:
                        Assert.Equal("Open", f.Text);
                        Assert.Equal(new System.Drawing.Size(240, 268), f.ClientSize);
                        seen.Add(state());
                        // Switching to the second type (*.*) is expected to add x.doc to the list
                        // at once, without reopening the dialog.
                        types.SelectedIndex = 1;
                        seen.Add(state());
                        // The folder is changed before the type is set back to *.txt, so the third
                        // snapshot shows folder b under the txt filter: just 3.txt.
                        folders.SelectedIndex = 1;
                        types.SelectedIndex = 0;
                        seen.Add(state());
                        f.Menu.MenuItems[0].PerformClick(); // OK with nothing selected
                        // Returning false keeps the timer running, so the next tick can check that
                        // OK with no selection left the dialog open.
                        return false;
                    default:
                        Assert.True(f.Visible);
                        // The list now shows folder b, so item 0 is 3.txt, and OK with it selected
                        // closes the dialog.
                        files.Items[0].Selected = true;
                        f.Menu.MenuItems[0].PerformClick();
                        return true;
                }
            });
            // The folder list holds the subfolders of InitialDirectory (a, b), not the folder
            // itself, and it starts on a.
            Assert.Equal(new[] { "a,b|Text (*.txt),All files (*.*)|1.txt,2.txt", "a,b|Text (*.txt),All files (*.*)|1.txt,2.txt,x.doc", "a,b|Text (*.txt),All files (*.*)|3.txt" }, seen);
            Assert.Equal(DialogResult.OK, result);
            // FileName joins the parts with forward slashes, even though the test built the paths
            // with backslashes.
            Assert.Equal(folder + "/b/3.txt", form.FileName);
        }

        [Fact]
        public void AFolderWithoutSubfoldersListsItsOwnFiles()
        {
            // With no subfolders, the dialog lists the files of InitialDirectory itself, so 1.txt
            // is item 0.
            string folder = Device.NewFolder();
            Device.Write(folder + @"\1.txt", "x");
            SmpOpenFileForm form = new SmpOpenFileForm { InitialDirectory = folder };
            DialogResult result = ShowDialog(form, f =>
            {
                Field<ListView>(f, "FilesListView").Items[0].Selected = true;
                f.Menu.MenuItems[0].PerformClick();
                return true;
            });
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(folder + "/1.txt", form.FileName);
        }

        [Fact]
        public void CancelAndTheRootFallback()
        {
            // A start folder that does not exist falls back to the root: InitialDirectory becomes
            // "\" and the folder list shows the root's subfolders.
            SmpOpenFileForm form = new SmpOpenFileForm { InitialDirectory = @"\no\such\folder" };
            string first = null;
            DialogResult result = ShowDialog(form, f =>
            {
                first = (string)Field<ComboBox>(f, "FolderComboBox").Items[0];
                // The second menu item is Cancel, which leaves FileName null.
                f.Menu.MenuItems[1].PerformClick();
                return true;
            });
            Assert.Equal(DialogResult.Cancel, result);
            Assert.Null(form.FileName);
            Assert.Equal(@"\", form.InitialDirectory);
            // Both sides drop their leading slash, so the first folder item is compared by name
            // with the directories under "/".
            Assert.Contains(first.TrimStart('/'), System.IO.Directory.GetDirectories("/").Select(d => d.Substring(1)));
        }

        [Fact]
        public void AFilterWithAnOddNumberOfPartsThrows()
        {
            // A filter needs description|pattern pairs; three parts leave the last description
            // without a pattern, and the form refuses this when it loads.
            SmpOpenFileForm form = new SmpOpenFileForm { InitialDirectory = Folder(), Filter = "Text|*.txt|All" };
            // Mono's message loop hands an exception of OnLoad to ThreadException
            Exception thrown = null;
            System.Threading.ThreadExceptionEventHandler handler = (s, e) => thrown = e.Exception;
            Application.ThreadException += handler;
            // The exception may reach ThreadException or come out of ShowDialog, so both paths are
            // caught; the step cancels the dialog in case it opens anyway.
            try { ShowDialog(form, f => { f.DialogResult = DialogResult.Cancel; return true; }); }
            catch (Exception e) { thrown = thrown ?? e; }
            finally { Application.ThreadException -= handler; }
            Assert.Equal("Invalid Filter: Text|*.txt|All", thrown.Message);
        }
    }
}
