/*
 * Checks icon building from native icon handles and the icon lists that give each kind of file
 * system entry an image index. HICON2Icon.GetIcon turns a handle, a size flag and optional overlay
 * handles into icon file bytes, which the tests load back and sample pixel by pixel. Two
 * FileIconList classes with the same interface are tested against one prepared folder: each new
 * kind of entry adds one image to both the small and large ImageList and gets the next index,
 * repeats reuse the cached index, DumpCache writes the cache, and Recycle empties it so numbering
 * starts again.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Zentevo.Tools.PDA;

namespace Zentevo.Tools.Tests
{
    public class IconTests
    {
        /// <summary>
        /// Loads icon bytes, checks the icon is square at the expected size and returns it as a
        /// bitmap for pixel checks.
        /// </summary>
        static Bitmap Pixels(byte[] ico, int size)
        {
            Icon icon = new Icon(new MemoryStream(ico));
            Assert.Equal(new Size(size, size), icon.Size);
            return icon.ToBitmap();
        }

        [Fact]
        public void GetIconDrawsTheBaseIconAndTheOpaquePartsOfOverlays()
        {
            Color yellow = Color.FromArgb(255, 255, 0), white = Color.FromArgb(255, 255, 255), red = Color.FromArgb(255, 0, 0);
            IntPtr folder = Zentevo4CF.LoadStandardIconFolder(true);
            // The plain folder is yellow at its body and fully transparent outside it.
            Bitmap plain = Pixels(HICON2Icon.GetIcon(folder, true, null), 32);
            Assert.Equal(yellow.ToArgb(), plain.GetPixel(10, 15).ToArgb());
            Assert.Equal(0, plain.GetPixel(20, 1).A); // outside the folder
            Assert.Equal(0, plain.GetPixel(5, 30).A);

            IntPtr[] overlays = { Zentevo4CF.LoadIndicatorIconShortcut(true), Zentevo4CF.LoadIndicatorIconCCrryyppttoo(true) };
            // Overlays are laid over the base icon, and only their opaque pixels count: the body
            // stays yellow, the shortcut mark whitens the lower left even where the folder was
            // transparent, the other overlay adds red at the top right, and (15,1) stays
            // transparent.
            Bitmap marked = Pixels(HICON2Icon.GetIcon(folder, true, overlays), 32);
            Assert.Equal(yellow.ToArgb(), marked.GetPixel(10, 15).ToArgb());
            Assert.Equal(white.ToArgb(), marked.GetPixel(5, 25).ToArgb()); // shortcut mark over the folder
            Assert.Equal(white.ToArgb(), marked.GetPixel(5, 30).ToArgb()); // and where the folder is transparent
            Assert.Equal(red.ToArgb(), marked.GetPixel(26, 1).ToArgb());
            Assert.Equal(0, marked.GetPixel(15, 1).A);

            IntPtr small = Zentevo4CF.LoadStandardIconFolder(false);
            // The small size flag gives a 16 by 16 icon.
            Assert.Equal(yellow.ToArgb(), Pixels(HICON2Icon.GetIcon(small, false, null), 16).GetPixel(5, 8).ToArgb());
            // Each remaining loader must give a usable icon.
            foreach (IntPtr h in new[] { Zentevo4CF.LoadStandardIconEmpty(false), Zentevo4CF.LoadStandardIconRAM(true),
                Zentevo4CF.LoadStandardIconUnknown(true), Zentevo4CF.LoadIndicatorIconStorageCard(false) })
                Assert.NotNull(HICON2Icon.GetIcon(h, h == small, null));
        }

        /// <summary>
        /// Fills a new folder with a subfolder, two text files whose extensions differ only in
        /// case, a document, two executables, a file without an extension and a shortcut to the
        /// document. The folder comes back through both the out parameter and the return value.
        /// </summary>
        static string Files(out string folder)
        {
            folder = Device.NewFolder();
            System.IO.Directory.CreateDirectory(folder + @"\sub");
            foreach (string f in new[] { "a.txt", "b.TXT", "c.doc", "x.exe", "y.exe", "plain" })
                Device.Write(folder + "\\" + f, "content");
            Zentevo.Tools.PDA.Shortcut.CreateShortcut(folder + @"\c.doc", folder + @"\doc.lnk");
            return folder;
        }

        [Fact]
        public void FileIconListIndexesByKind()
        {
            string folder;
            Files(out folder);
            ImageList small = new ImageList(), large = new ImageList();
            FileIconList list = new FileIconList(small, large);
            // Existing folders are passed as DirectoryInfo and everything else as FileInfo, so a
            // missing name arrives as a file.
            Func<string, FileIconList.Indicators, int> index = (name, i) =>
                list.IndexOf(System.IO.Directory.Exists(folder + "\\" + name) ? (FileSystemInfo)new DirectoryInfo(folder + "\\" + name) : new FileInfo(folder + "\\" + name), i);
            FileIconList.Indicators none = FileIconList.Indicators.None;

            // Indexes are given in order of first request: all folders share one, extensions
            // compare without case so b.TXT reuses a.txt's, each executable gets its own, and a
            // repeat returns the cached index.
            Assert.Equal(0, index("sub", none));
            Assert.Equal(1, index("a.txt", none));
            Assert.Equal(1, index("b.TXT", none));
            Assert.Equal(2, index("c.doc", none));
            Assert.Equal(3, index("x.exe", none));
            Assert.Equal(4, index("y.exe", none));
            Assert.Equal(3, index("x.exe", none));
            // The shortcut gets its own entry, and the same document with the indicator flag is a
            // separate entry from the plain one.
            Assert.Equal(5, index("doc.lnk", none));
            Assert.Equal(6, index("c.doc", FileIconList.Indicators.CCrryyppttoo));
            Assert.Equal(7, index("plain", none));
            Assert.Equal(0, index("sub", none));
            // A missing file gives -1 and adds no entry, so asking again still gives -1 and the
            // count stays at 8.
            Assert.Equal(-1, index("missing.bin", none));
            Assert.Equal(-1, index("missing.bin", none));
            // Every new index adds exactly one image to each list, at 16 by 16 and 32 by 32.
            Assert.Equal(8, list.IconCount);
            Assert.Equal(8, small.Images.Count);
            Assert.Equal(8, large.Images.Count);
            Assert.Equal(new Size(16, 16), small.ImageSize);
            Assert.Equal(new Size(32, 32), large.ImageSize);

            // the shortcut shows its target's icon with the shortcut mark
            Bitmap doc = (Bitmap)large.Images[2], lnk = (Bitmap)large.Images[5];
            Assert.Equal(doc.GetPixel(16, 10).ToArgb(), lnk.GetPixel(16, 10).ToArgb());
            Assert.NotEqual(doc.GetPixel(5, 25).ToArgb(), lnk.GetPixel(5, 25).ToArgb());
            // The text and document entries use different images.
            Assert.NotEqual(((Bitmap)large.Images[1]).GetPixel(16, 10).ToArgb(), doc.GetPixel(16, 10).ToArgb());

            string dump = Path.GetTempFileName();
            // One line per cache entry, ending in ': key = index'. Folders use the key D, files F
            // plus the extension, the indicator variant E plus the extension, and shortcuts f, the
            // extension, '!' and the target path.
            list.DumpCache(dump);
            string[] lines = System.IO.File.ReadAllLines(dump);
            Assert.Equal(8, lines.Length);
            Assert.Contains(lines, l => l.EndsWith(": D = 0"));
            Assert.Contains(lines, l => l.EndsWith(": Ftxt = 1"));
            Assert.Contains(lines, l => l.EndsWith(": Edoc = 6"));
            Assert.Contains(lines, l => l.Contains(": flnk!" + folder + @"\c.doc = 5"));

            // Recycle clears the cache and both image lists, so the next request, c.doc, starts
            // again at 0.
            list.Recycle();
            Assert.Equal(0, list.IconCount);
            Assert.Empty(small.Images);
            Assert.Empty(large.Images);
            Assert.Equal(0, index("c.doc", none));
        }

        [Fact]
        public void TheOtherFileIconListIndexesByKind()
        {
            string folder;
            Files(out folder);
            ImageList small = new ImageList(), large = new ImageList();
            // The second FileIconList gives indexes the same way; here the document is only
            // requested with the indicator flag, so six entries result.
            Zentevo.Tools.FileIconList list = new Zentevo.Tools.FileIconList(small, large);
            Func<FileSystemInfo, Zentevo.Tools.FileIconList.Indicators, int> index = list.IndexOf;
            var none = Zentevo.Tools.FileIconList.Indicators.None;
            Assert.Equal(0, index(new DirectoryInfo(folder + @"\sub"), none));
            Assert.Equal(1, index(new FileInfo(folder + @"\a.txt"), none));
            Assert.Equal(1, index(new FileInfo(folder + @"\b.TXT"), none));
            Assert.Equal(2, index(new FileInfo(folder + @"\x.exe"), none));
            Assert.Equal(3, index(new FileInfo(folder + @"\y.exe"), none));
            Assert.Equal(4, index(new FileInfo(folder + @"\doc.lnk"), none));
            Assert.Equal(5, index(new FileInfo(folder + @"\c.doc"), Zentevo.Tools.FileIconList.Indicators.CCrryyppttoo));
            Assert.Equal(-1, index(new FileInfo(folder + @"\missing"), none));
            Assert.Equal(6, list.IconCount);
            Assert.Equal(6, small.Images.Count);
            Assert.Equal(6, large.Images.Count);
            string dump = Path.GetTempFileName();
            list.DumpCache(dump);
            Assert.Equal(6, System.IO.File.ReadAllLines(dump).Length);
            list.Recycle();
            Assert.Equal(0, list.IconCount);
            Assert.Empty(large.Images);
        }
    }
}
