/*
 * Exercises the CCrryyppttoo file-encryption class (aliased Crypt) against real files in fresh
 * folders from Device.NewFolder. The tests cover detecting the encrypted marker, round trips
 * through Encrypt and Decrypt, and distinct nonzero codes for each refusal. They also cover
 * keeping the write time in CCM_KEEPFILETIME mode, the version and file-info displays that write
 * to Device's log, and the attribute sort that puts encrypted files last. Encrypt and Decrypt
 * rewrite the file in place and return 0 on success, so each test encrypts before it decrypts.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zentevo.Tools.PDA;
using Crypt = Zentevo.Tools.CCrryyppttoo.CCrryyppttoo;

namespace Zentevo.Tools.Tests
{
    public class CCrryyppttooTests
    {
        [Fact]
        public void IsEncryptedOnlyForTheMarkerInALargeFile()
        {
            string folder = Device.NewFolder();
            // Detection needs both the marker at offset 0 and more than 80 bytes. The 81 marked
            // bytes count as encrypted, the same bytes cut to 80 do not, and 200 bytes without the
            // marker do not either.
            byte[] marked = new byte[81];
            BitConverter.GetBytes(0x48465243).CopyTo(marked, 0);
            System.IO.File.WriteAllBytes(folder + @"\marked", marked);
            System.IO.File.WriteAllBytes(folder + @"\small", marked.Take(80).ToArray());
            System.IO.File.WriteAllBytes(folder + @"\plain", new byte[200]);
            Assert.True(Crypt.IsEncrypted(folder + @"\marked"));
            Assert.True(new Crypt(folder + @"\marked").IsEncrypted());
            Assert.False(Crypt.IsEncrypted(folder + @"\small"));
            Assert.False(Crypt.IsEncrypted(folder + @"\plain"));
            // A missing file is reported as not encrypted instead of making the call fail.
            Assert.False(new Crypt(folder + @"\missing").IsEncrypted());
        }

        [Fact]
        public void EncryptThenDecryptRoundTrips()
        {
            string folder = Device.NewFolder();
            byte[] binary = new byte[5000];
            new Random(1).NextBytes(binary);
            // Three contents are covered: an empty file, short text ending in CRLF, and 5000
            // random bytes from seed 1 so every run sees the same data. Each gets its own file
            // named by its length, e.g. f0, f11 and f5000.
            foreach (byte[] content in new[] { new byte[0], System.Text.Encoding.UTF8.GetBytes("some text\r\n"), binary })
            {
                string file = folder + @"\f" + content.Length;
                System.IO.File.WriteAllBytes(file, content);
                Crypt c = new Crypt(file);
                Assert.Equal(0, c.Encrypt("secret"));
                Assert.True(c.IsEncrypted());
                byte[] encrypted = System.IO.File.ReadAllBytes(file);
                // Even the empty file grows past 80 bytes after encryption. For content over 100
                // bytes, the bytes from offset 96 on must not equal the plain content.
                Assert.True(encrypted.Length > 80);
                if (content.Length > 100) Assert.False(encrypted.Skip(96).SequenceEqual(content));
                // A wrong password must fail with a nonzero code and leave the encrypted file
                // byte-for-byte unchanged.
                Assert.NotEqual(0, c.Decrypt("wrong"));
                Assert.Equal(encrypted, System.IO.File.ReadAllBytes(file));
                Assert.Equal(0, c.Decrypt("secret"));
                Assert.Equal(content, System.IO.File.ReadAllBytes(file));
            }
        }

        [Fact]
        public void RefusalsHaveDistinctCodes()
        {
            string file = Device.Write(Device.NewFolder() + @"\f.txt", "text");
            Crypt c = new Crypt(file);
            // The order of calls produces the four refusals: decrypting a plain file, encrypting
            // an already encrypted one, and decrypting with the wrong password; the missing file
            // supplies the fourth.
            int notEncrypted = c.Decrypt("pw");
            Assert.Equal(0, c.Encrypt("pw"));
            int alreadyEncrypted = c.Encrypt("pw");
            int wrongPassword = c.Decrypt("other");
            int missing = new Crypt(file + ".missing").Encrypt("pw");
            int[] codes = { notEncrypted, alreadyEncrypted, wrongPassword, missing };
            Assert.DoesNotContain(0, codes);
            // All four codes must be nonzero and pairwise different, so a caller can tell the
            // refusals apart.
            Assert.Equal(4, codes.Distinct().Count());
            Assert.Equal(0, c.Decrypt("pw"));
            Assert.Equal("text", System.IO.File.ReadAllText(file));
        }

        [Fact]
        public void KeepFileTimeModeKeepsTheModificationTime()
        {
            string file = Device.Write(Device.NewFolder() + @"\f.txt", "text");
            // A fixed write time set before encrypting lets both Encrypt and Decrypt be checked
            // for leaving it unchanged.
            DateTime time = new DateTime(2005, 6, 7, 8, 9, 10);
            System.IO.File.SetLastWriteTime(file, time);
            Crypt c = new Crypt(file, Crypt.CCM_KEEPFILETIME);
            Assert.Equal(0, c.Encrypt("pw"));
            Assert.Equal(time, System.IO.File.GetLastWriteTime(file));
            Assert.Equal(0, c.Decrypt("pw"));
            Assert.Equal(time, System.IO.File.GetLastWriteTime(file));
            // This object built without the mode is thrown away, and the next Encrypt still goes
            // through c. That shows the mode belongs to the object that was constructed with it.
            new Crypt(file);
            Assert.Equal(0, c.Encrypt("pw"));
            Assert.Equal(time, System.IO.File.GetLastWriteTime(file));
        }

        [Fact]
        public void IntegrationVersionAndFileInfoAreShown()
        {
            string log = Device.NewLog();
            string file = Device.Write(Device.NewFolder() + @"\f.txt", "text");
            // The returned 100 matches the log's 1.00, i.e. the version is given in hundredths.
            Assert.Equal(100, Crypt.DisplayIntegrationVersion());
            Assert.Equal(0, Crypt.DisplayFileInfo(file));
            new Crypt(file).Encrypt("pw");
            Assert.Equal(0, Crypt.DisplayFileInfo(file));
            Assert.NotEqual(0, Crypt.DisplayFileInfo(file + ".missing"));
            // The log must hold exactly three lines, so the failing call on the missing file
            // writes nothing. The 4-byte text is reported at 100 bytes once encrypted.
            Assert.Equal(new[] { "integration version 1.00 (stand-in)", "fileinfo " + file + " plain 4 bytes", "fileinfo " + file + " encrypted 100 bytes" },
                Device.ReadLog(log));
        }

        [Fact]
        public void SortingByAttributesPutsEncryptedFilesLast()
        {
            string folder = Device.NewFolder();
            Device.Write(folder + @"\a.txt", new string('a', 200));
            Device.Write(folder + @"\b.txt", new string('b', 200));
            Device.Write(folder + @"\c.txt", new string('c', 200));
            new Crypt(folder + @"\a.txt").Encrypt("pw");
            // Sorting by name first puts a.txt at index 0, so only the attribute sort can move it
            // to the last of the three places.
            FileSystemInfo[] files = new DirectoryInfo(folder).GetFileSystemInfos().OrderBy(f => f.Name).ToArray();
            ListViewSort.Sort(ref files, SortModeEnum.ByAttributes);
            Assert.Equal("a.txt", files[2].Name);
        }
    }
}
