/*
 * Tests for the tools helpers: path and file operations, text trimming and escaping, size strings,
 * string arrays, directory walking, list-control items, progress-bar drawing, file-list sorting,
 * system version lookup and a deferred init tool. Tests that touch the disk get their own folder
 * from Device.NewFolder and fill it with Device.Write, so no test depends on files another test
 * left behind. Only TextTests sets a culture, because its number formats depend on it.
 * Device.Answering and Device.ShowForm supply the message-box and form plumbing that the UI tests
 * need.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zentevo.Drawing.PDA;
using Zentevo.Tools.PDA;
using File = Zentevo.Tools.PDA.File;
using Directory = Zentevo.Tools.Directory;
using Convert = Zentevo.Tools.Convert;

namespace Zentevo.Tools.Tests
{
    /// <summary>
    /// Covers the static helpers in Directory and File, which work on backslash-separated paths.
    /// </summary>
    public class PathTests
    {
        [Fact]
        public void ChangeToEntersLeavesAndStopsAtTheRoot()
        {
            // A doubled separator in the start path collapses, so entering test3 gives a path with
            // single backslashes.
            Assert.Equal(@"\test1\test2\test3", Directory.ChangeTo(@"\test1\\test2", "test3"));
            // '..' drops the last segment, whether or not the path ends with a separator.
            Assert.Equal(@"\test1", Directory.ChangeTo(@"\test1\test2", ".."));
            Assert.Equal(@"\test1", Directory.ChangeTo(@"\test1\test2\", ".."));
            // Leaving the top segment gives the root, and '..' at the root stays at the root.
            Assert.Equal(@"\", Directory.ChangeTo(@"\test1", ".."));
            Assert.Equal(@"\", Directory.ChangeTo(@"\", ".."));
        }

        [Fact]
        public void AdjustPathCombineAndIsDirectory()
        {
            // AdjustPath turns forward slashes into backslashes, collapses repeated separators and
            // drops the trailing one, so the root alone becomes empty.
            Assert.Equal(@"\a\b", Directory.AdjustPath(@"\\a///b\"));
            Assert.Equal("", Directory.AdjustPath(@"\"));
            Assert.Equal("ftp://host/dir/", Directory.Combine("ftp:\\", "host", "/dir"));
            string folder = Device.NewFolder();
            Assert.True(Directory.IsDirectory(folder));
            // Device.Write returns the written path, so this checks that a plain file is not
            // reported as a folder.
            Assert.False(Directory.IsDirectory(Device.Write(folder + @"\f.txt", "x")));
        }

        [Fact]
        public void NameAndExtension()
        {
            Assert.Equal("c.txt", File.GetNameWithoutPath(@"\a\b\c.txt"));
            Assert.Equal("c.txt", File.GetNameWithoutPath("c.txt"));
            // Everything after the last backslash is kept: a name without one comes back whole,
            // and a trailing backslash gives an empty name.
            Assert.Equal("", File.GetNameWithoutPath(@"\a\"));
            // Only the part after the last dot counts as the extension, without the dot, and a
            // name with no dot has none.
            Assert.Equal("gz", File.GetExtension("a.tar.gz"));
            Assert.Equal("", File.GetExtension("README"));
        }

        [Fact]
        public void RenameMoveAndCopyFilesAndFolders()
        {
            string folder = Device.NewFolder();
            Device.Write(folder + @"\a.txt", "A");
            System.IO.Directory.CreateDirectory(folder + @"\sub");
            // With the flag false a failure only returns false; the text is the message that the
            // next test shows on failure.
            Assert.True(File.Rename(folder + @"\a.txt", folder + @"\b.txt", false, "x"));
            Assert.True(File.Copy(folder + @"\b.txt", folder + @"\sub\c.txt", false, "x"));
            // Move works on folders too and carries the copied c.txt into moved.
            Assert.True(File.Move(folder + @"\sub", folder + @"\moved", false, "x"));
            Assert.Equal("A", System.IO.File.ReadAllText(folder + @"\moved\c.txt"));
            // b.txt is still there, so Copy did not remove its source.
            Assert.True(System.IO.File.Exists(folder + @"\b.txt"));
            // a copy onto an existing file and the copy of a folder fail
            Assert.False(File.Copy(folder + @"\b.txt", folder + @"\moved\c.txt", false, "x"));
            Assert.False(File.Copy(folder + @"\moved", folder + @"\copy", false, "x"));
        }

        [Fact]
        public void AFailureWithShowErrorShowsTheMessage()
        {
            string folder = Device.NewFolder();
            bool result = true;
            // Copying a folder with the flag true fails and shows exactly one box, answered with
            // OK, whose text holds both the caller's message and the reason.
            string[] boxes = Device.Answering(() => result = File.Copy(folder, folder + "2", true, "Copy error"), "OK");
            Assert.False(result);
            Assert.Single(boxes);
            Assert.Contains("Copy error", boxes[0]);
            Assert.Contains("Copying folder not supported!", boxes[0]);
        }
    }

    public class TextTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test here runs with the invariant
        /// culture, which gives the comma thousands separator and dot decimal that the size checks
        /// expect.
        /// </summary>
        public TextTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void CutWithAndWithoutTheMark()
        {
            // With the mark, length minus one characters are kept and '~' is added, so 4 gives
            // 'abc~'; without it, the first 4 characters are kept.
            Assert.Equal("abc~", StringUtility.Cut("abcdef", 4, true));
            Assert.Equal("abcd", StringUtility.Cut("abcdef", 4));
            // A length of 1 leaves room only for the mark, and 0 gives an empty string.
            Assert.Equal("~", StringUtility.Cut("abcdef", 1, true));
            Assert.Equal("", StringUtility.Cut("abcdef", 0, true));
            // A string within the limit comes back unchanged, with no mark.
            Assert.Equal("abc", StringUtility.Cut("abc", 4, true));
            Assert.Throws<ArgumentOutOfRangeException>(() => StringUtility.Cut("abc", -1, false));
        }

        [Fact]
        public void MaxTextLengthAndCSharpStrings()
        {
            // Three characters are reserved for '...', so 6 keeps 'abc'; at 2 only two dots fit.
            Assert.Equal("abc...", StringUtility.MaxTextLength("abcdefgh", 6));
            Assert.Equal("..", StringUtility.MaxTextLength("abcdefgh", 2));
            Assert.Equal("abc", StringUtility.MaxTextLength("abc", 3));
            // Backslash escapes written as text (t, backslash, quote, n) become the characters
            // they stand for.
            Assert.Equal("a\tb\\c\"\n", StringUtility.ConvertToCSharpString("a\\tb\\\\c\\\"\\n"));
            // The input is backslash, backslash, quote, backslash, backslash, t; each doubled
            // backslash collapses to one and is used up as a pair, so the quote and t after them
            // stay literal.
            Assert.Equal("\\\"\\t", StringUtility.ConvertToCSharpString("\\\\\"\\\\t"));
            Assert.True(StringUtility.IsNullOrEmpty(null));
        }

        [Fact]
        public void SizesInMegabytesKilobytesAndBytes()
        {
            // 1572864 bytes divided by 1024 twice is 1.5, printed with two decimals.
            Assert.Equal("1.50 MB", StringSizeInfo.MB2(1572864));
            Assert.Equal("0 KB", StringSizeInfo.KB(0));
            // Sizes are whole kilobytes with a minimum of 1 for any non-zero size: 10 bytes and
            // 2047 bytes both give 1 KB, and only zero gives 0 KB.
            Assert.Equal("1 KB", StringSizeInfo.KB(10));
            Assert.Equal("1 KB", StringSizeInfo.KB(2047));
            // 2048 times 1024 bytes is 2048 KB, grouped by the culture's thousands separator.
            Assert.Equal("2,048 KB", StringSizeInfo.KB(2048 * 1024));
            // A single byte uses the singular unit.
            Assert.Equal("1 byte", StringSizeInfo.B(1));
            Assert.Equal("1,234 bytes", StringSizeInfo.B(1234));
        }

        [Fact]
        public void StringArrays()
        {
            // Null gives an empty array rather than null, and a non-string element throws
            // InvalidCastException instead of being converted.
            Assert.Empty(Convert.ToStringArray(null));
            Assert.Equal(new[] { "a", "b" }, Convert.ToStringArray(new ArrayList { "a", "b" }));
            Assert.Throws<InvalidCastException>(() => Convert.ToStringArray(new ArrayList { 1 }));
        }

        [Fact]
        public void ProductVersionAndInformationName43()
        {
            QuadaDor q = new QuadaDor();
            Assert.Equal("4.3.0.0", q.GetProductVersion());
            // The information text must begin with the name, the full version, the major.minor
            // pair in parentheses and the RELEASE label.
            Assert.StartsWith("QuadaDor 4.3.0.0 (4.3) RELEASE Build", q.GetProductInformation());
        }
    }

    /// <summary>
    /// DirectoryRunner walks a folder tree and passes each file that matches the pattern to the
    /// callback.
    /// </summary>
    public class DirectoryRunnerTests
    {
        [Fact]
        public void FilesBeforeSubfoldersByPatternSkippingHidden()
        {
            string root = Device.NewFolder();
            foreach (string d in new[] { @"\b", @"\b\c", @"\.hidden" })
                System.IO.Directory.CreateDirectory(root + d);
            foreach (string f in new[] { @"\a.txt", @"\a.log", @"\.h.txt", @"\b\b.txt", @"\b\c\c.txt", @"\.hidden\x.txt" })
                Device.Write(root + f, "x");

            var all = new List<string>();
            // With the short constructor, the dot-prefixed file and the file inside the
            // dot-prefixed folder are visited, while a.log is left out by the pattern.
            new DirectoryRunner(root, "*.txt", f => all.Add(Path.GetFileName(f))).RunFiles();
            Assert.Equal(new[] { ".h.txt", "a.txt", "x.txt", "b.txt", "c.txt" }, Sorted(all));
            // A folder's own files come before those of its subfolders, at every level.
            Assert.True(all.IndexOf("b.txt") < all.IndexOf("c.txt"));
            Assert.True(all.IndexOf("a.txt") < all.IndexOf("b.txt"));

            var visible = new List<string>();
            // With both flags true, the dot-prefixed names and everything under the dot-prefixed
            // folder are left out, and the order is root, then b, then c.
            new DirectoryRunner(root, "*.txt", f => visible.Add(Path.GetFileName(f)), true, true).RunFiles();
            Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, visible);
        }

        /// <summary>
        /// Builds the order to compare against: an ordinal sort puts .h.txt first (a dot sorts
        /// before letters), then a, b and c, and x.txt goes back in at index 2. If x.txt was never
        /// visited, the raw list is returned, which cannot match.
        /// </summary>
        static string[] Sorted(List<string> list)
        {
            var l = new List<string>(list);
            int i = l.IndexOf("x.txt");
            // subfolders are visited in the file system's order: only the files of one folder
            // come before its subfolders
            l.Remove("x.txt");
            l.Sort(StringComparer.Ordinal);
            l.Insert(2, "x.txt");
            return i < 0 ? list.ToArray() : l.ToArray();
        }
    }

    /// <summary>
    /// UiItem pairs an integer ID with a Name and finds and selects such items in combo and list
    /// boxes.
    /// </summary>
    public class UiItemTests
    {
        [Fact]
        public void ItemsInAComboBoxAndAListBox()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(7, "seven");
            table.Rows.Add(9, "nine");
            // One item is made per row from the ID and Name columns; passing false adds a leading
            // item with ID -1, giving -1, 7, 9 instead of 7, 9.
            UiItem[] mandatory = UiItem.GetItems(table.Select());
            UiItem[] optional = UiItem.GetItems(table.Select(), false);
            Assert.Equal(new[] { 7, 9 }, Array.ConvertAll(mandatory, i => i.ID));
            Assert.Equal(new[] { -1, 7, 9 }, Array.ConvertAll(optional, i => i.ID));
            Assert.Equal("nine", new UiItem(table.Rows[1]).Name);

            var combo = new ComboBox();
            var list = new ListBox();
            combo.Items.AddRange(optional);
            list.Items.AddRange(mandatory);
            // Items match by ID alone, so ID 9 with another name is found at index 2 of the combo,
            // after the -1 entry.
            Assert.Equal(2, UiItem.IndexOf(combo, new UiItem(9, "other name")));
            // A null item is never found.
            Assert.Equal(-1, UiItem.IndexOf(list, null));
            Assert.True(UiItem.Contains(list, mandatory[0]));
            Assert.False(UiItem.Contains(combo, new UiItem(3, "")));

            // SelectItem accepts either an item or a bare ID.
            Assert.True(UiItem.SelectItem(combo, optional[1]));
            Assert.Equal(1, combo.SelectedIndex);
            Assert.True(UiItem.SelectItem(list, 9));
            // The item stored in the list is selected, not the argument.
            Assert.Same(mandatory[1], list.SelectedItem);
            // A selection that finds nothing returns false and also clears the previous selection
            // to -1.
            Assert.False(UiItem.SelectItem(combo, 42));
            Assert.Equal(-1, combo.SelectedIndex);
            Assert.False(UiItem.SelectItem(list, new UiItem(42, "")));
        }
    }

    public class SimpleGraphicsTests
    {
        /// <summary>
        /// Draws a 100 by 10 bar into a wider bitmap cleared to white, so pixels past the bar's
        /// edge stay white.
        /// </summary>
        static Bitmap Draw(int percent)
        {
            var bmp = new Bitmap(110, 20);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                SimpleGraphics.DrawProgressBar(g, Pens.Black, Brushes.Red, Brushes.Blue, new Rectangle(0, 0, 100, 10), percent);
            }
            return bmp;
        }

        /// <summary>
        /// Counts red bar pixels along row 5, the bar's vertical middle.
        /// </summary>
        static int BarWidth(Bitmap bmp)
        {
            int w = 0;
            for (int x = 0; x < bmp.Width; x++)
                if (bmp.GetPixel(x, 5).ToArgb() == Color.Red.ToArgb()) w++;
            return w;
        }

        [Fact]
        public void BorderBackgroundAndBarClamped()
        {
            Bitmap half = Draw(50);
            // The outline is at both x = 0 and x = 100, so the border spans width plus one pixel.
            Assert.Equal(Color.Black.ToArgb(), half.GetPixel(0, 5).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), half.GetPixel(100, 5).ToArgb());
            // The part of the bar not covered by the fill shows the blue background brush.
            Assert.Equal(Color.Blue.ToArgb(), half.GetPixel(90, 5).ToArgb());
            // The fill is the inner width of 97 pixels times the percentage, truncated: 50 gives
            // 48.
            Assert.Equal(48, BarWidth(half));
            // Percentages are clamped: below zero draws no fill, and above 100 fills the full 97
            // pixels.
            Assert.Equal(0, BarWidth(Draw(-5)));
            Assert.Equal(97, BarWidth(Draw(150)));
        }
    }

    public class ListViewSortTests
    {
        [Fact]
        public void SortsByNameSizeAndLastChangeOrLeavesTheOrder()
        {
            string folder = Device.NewFolder();
            Device.Write(folder + @"\b.txt", "1234");
            Device.Write(folder + @"\a.txt", "123456");
            Device.Write(folder + @"\c.txt", "1");
            System.IO.Directory.CreateDirectory(folder + @"\d");
            System.IO.File.SetLastWriteTime(folder + @"\b.txt", new DateTime(2001, 1, 1));
            System.IO.File.SetLastWriteTime(folder + @"\a.txt", new DateTime(2003, 1, 1));
            System.IO.File.SetLastWriteTime(folder + @"\c.txt", new DateTime(2002, 1, 1));

            // Each call rereads the folder and first orders it by reverse ordinal name, so any
            // other order must come from ListViewSort.
            Func<SortModeEnum, string> sorted = mode =>
            {
                FileSystemInfo[] files = new DirectoryInfo(folder).GetFileSystemInfos();
                Array.Sort(files, (x, y) => string.CompareOrdinal(y.Name, x.Name));
                ListViewSort.Sort(ref files, mode);
                return string.Join(",", Array.ConvertAll(files, f => f.Name));
            };
            // Folders come first in every mode; files by name are in ascending order.
            Assert.Equal("d,a.txt,b.txt,c.txt", sorted(SortModeEnum.ByName));
            // By size in ascending order: c.txt has 1 byte, b.txt 4 and a.txt 6.
            Assert.Equal("d,c.txt,b.txt,a.txt", sorted(SortModeEnum.BySize));
            // Oldest change first; the folder's entry is removed because its own time is never
            // set.
            Assert.Equal("b.txt,c.txt,a.txt", sorted(SortModeEnum.ByLastChange).Replace("d,", ""));
            // NotSorted keeps the reverse order from before the call.
            Assert.Equal("d,c.txt,b.txt,a.txt", sorted(SortModeEnum.NotSorted));
        }
    }

    public class CoreVersionTests
    {
        [Fact]
        public void KnownAndUnknownVersions()
        {
            // A major and minor version pair is looked up in a table of known systems, which gives
            // the enum value, display name and codename.
            Core wm6 = new Core(5, 2);
            Assert.Equal(OperatingSystemName.MicrosoftWindowsMobile6, wm6.OperatingSystem);
            Assert.Equal("Microsoft Windows Mobile 6.0", wm6.Name);
            Assert.Equal("Crossbow", wm6.Codename);
            // A pair not in the table gives Unknown for all three values.
            Core unknown = new Core(9, 9);
            Assert.Equal(OperatingSystemName.Unknown, unknown.OperatingSystem);
            Assert.Equal("Unknown", unknown.Name);
            Assert.Equal("Unknown", unknown.Codename);
        }

        [Fact]
        public void CompactFrameworkReleases()
        {
            Assert.Equal("3.5 RTM", Core.GetCompactFrameworkReleaseInformation("3.5.7283.0"));
            Assert.Equal("November 19, 2007", Core.GetCompactFrameworkReleaseDate("3.5.7283.0"));
            // For an unknown release string, the information is empty but the date is the text
            // 'Unknown'.
            Assert.Equal("", Core.GetCompactFrameworkReleaseInformation("9.9.9.9"));
            Assert.Equal("Unknown", Core.GetCompactFrameworkReleaseDate("9.9.9.9"));
        }
    }

    public class InitializeToolTests
    {
        [Fact]
        public void RunsTheInitFunctionOnceAfterTheFormShows()
        {
            using (Form form = Device.ShowForm())
            {
                int calls = 0;
                bool visible = false;
                // The callback records how often it ran and whether the form was already visible
                // at that moment.
                InitializeTool tool = new InitializeTool(() => { calls++; visible = form.Visible; });
                // The work is not done in the constructor; it waits for the message loop.
                Assert.False(tool.Completed);
                // Messages are pumped for up to five seconds until the tool reports completion,
                // and a few rounds more give any second call time to show up.
                DateTime end = DateTime.Now.AddSeconds(5);
                while (DateTime.Now < end && !tool.Completed) Application.DoEvents();
                for (int i = 0; i < 5; i++) { Thread.Sleep(60); Application.DoEvents(); }
                Assert.True(tool.Completed);
                Assert.Equal(1, calls);
                Assert.True(visible);
            }
        }
    }
}
