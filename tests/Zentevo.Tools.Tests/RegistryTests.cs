/*
 * Tests for QRegistry's Transfer, which writes the given value in Write mode and in Read mode
 * fills the ref argument from the stored value or from the default. The tests cover every location
 * and value type, defaults for missing keys, and many writes in a row. They also cover
 * ImportFromFile, driven through Device.Import, which parses .reg-style lines into keys and
 * rejects lines, value types and root keys it does not support.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using Xunit;
using Zentevo.Tools.PDA;

namespace Zentevo.Tools.Tests
{
    public class RegistryTests
    {
        [Fact]
        public void WrittenValuesReadBackInEveryLocation()
        {
            // Runs the full round trip once for each QLocation value, so every root the enum
            // offers is tested.
            foreach (QRegistry.QLocation location in Enum.GetValues(typeof(QRegistry.QLocation)))
            {
                // A fresh section name for each location and run keeps values left over from
                // earlier runs from being read back.
                string section = "Test" + Guid.NewGuid().ToString("N");
                QRegistry w = new QRegistry("Maker", "App") { Location = location, Section = section, Mode = QRegistry.QMode.Write };
                string s = "text Ω"; int i = 42; bool b = true; Color c = Color.FromArgb(1, 2, 3); string[] list = { "a", "b" };
                // In Write mode the default argument is not what is stored; the reader below
                // passes other defaults, so a read that fell back to its default would fail the
                // asserts.
                w.Transfer("S", ref s, "");
                w.Transfer("I", ref i, 0);
                w.Transfer("B", ref b, false);
                w.Transfer("C", ref c, Color.Black);
                w.Transfer("L", ref list, new string[0]);

                // A second instance with the same maker, app and section reads from the store, not
                // from anything the writer instance kept.
                QRegistry r = new QRegistry("Maker", "App") { Location = location, Section = section, Mode = QRegistry.QMode.Read };
                string s2 = null; int i2 = 0; bool b2 = false; Color c2 = Color.Empty; string[] list2 = null;
                r.Transfer("S", ref s2, "default");
                r.Transfer("I", ref i2, -1);
                r.Transfer("B", ref b2, false);
                r.Transfer("C", ref c2, Color.White);
                r.Transfer("L", ref list2, new[] { "x" });
                Assert.Equal("text Ω", s2);
                Assert.Equal(42, i2);
                Assert.True(b2);
                Assert.Equal(Color.FromArgb(1, 2, 3), c2);
                Assert.Equal(new[] { "a", "b" }, list2);
            }
        }

        [Fact]
        public void MissingKeysAndValuesReadTheirDefaults()
        {
            // Nothing is ever written under this maker and app, so every read falls back to its
            // default.
            QRegistry r = new QRegistry("Nobody", "Nothing") { Section = "Missing", Mode = QRegistry.QMode.Read };
            string s = "old"; int i = 1; string[] list = null;
            // The default replaces the caller's old value ("old" becomes "default"), so Read mode
            // always assigns the ref argument.
            r.Transfer("S", ref s, "default");
            r.Transfer("I", ref i, 7);
            r.Transfer("L", ref list, new[] { "x", "y" });
            Assert.Equal("default", s);
            Assert.Equal(7, i);
            Assert.Equal(new[] { "x", "y" }, list);

            // No Section is set, so the values go straight under the maker and app key.
            QRegistry w = new QRegistry("Nobody", "Something") { Mode = QRegistry.QMode.Write };
            // each write closes its handles: more writes than the stand-in's 1024 handles
            for (int one = 0; one < 1100; one++)
                w.Transfer("One", ref one, 0);
            // The last loop pass writes 1099, so reading "One" back proves every write of the loop
            // was stored; "Other" was never written and gives its default 9.
            r = new QRegistry("Nobody", "Something") { Mode = QRegistry.QMode.Read };
            r.Transfer("Other", ref i, 9);
            Assert.Equal(9, i);
            r.Transfer("One", ref i, 0);
            Assert.Equal(1099, i);
        }

        [Fact]
        public void ImportFromFileWritesItsValues()
        {
            // Comment and blank lines are skipped; dword:0000000a is hex and reads as 10; in the
            // quoted string \\ becomes \ and \" becomes "; @ names the key's default value.
            Device.Import("; a comment", "",
                @"[HKEY_LOCAL_MACHINE\Software\Importer\Test]",
                "\"Count\"=dword:0000000a",
                "\"Path\"=\"C:\\\\dir\\\\file with \\\"quotes\\\"\"",
                "@=\"default value\"",
                @"[HKEY_CURRENT_USER\Importer]",
                "\"Name\"=\"user\"");
            // Created without maker or app, so Section is a full path under the chosen root.
            QRegistry r = new QRegistry { Location = QRegistry.QLocation.HKLMRoot, Section = @"Software\Importer\Test", Mode = QRegistry.QMode.Read };
            int count = 0; string path = null, def = null, name = null;
            r.Transfer("Count", ref count, 0);
            r.Transfer("Path", ref path, "");
            // An empty value name reads the value written with @.
            r.Transfer("", ref def, "");
            Assert.Equal(10, count);
            Assert.Equal("C:\\dir\\file with \"quotes\"", path);
            Assert.Equal("default value", def);
            // Transfer without setting Mode reads here, since the test expects the imported value.
            new QRegistry { Location = QRegistry.QLocation.HKCURoot, Section = "Importer" }.Transfer("Name", ref name, "");
            Assert.Equal("user", name);
        }

        [Fact]
        public void ImportRefusesOtherLinesAndMissingFiles()
        {
            // An unquoted value name is refused, and the message quotes the whole line.
            Exception e = Assert.Throws<Exception>(() => Device.Import(@"[HKEY_CURRENT_USER\X]", "Name=value"));
            Assert.Equal("Invalid registry file content: 'Name=value'", e.Message);
            // Only the value types used above are supported; hex: is named in the message.
            e = Assert.Throws<Exception>(() => Device.Import(@"[HKEY_CURRENT_USER\X]", "\"Name\"=hex:01"));
            Assert.Equal("Unsupported type of value: 'hex:01'", e.Message);
            // An unknown root key is refused, and the message quotes just the root name.
            e = Assert.Throws<Exception>(() => Device.Import(@"[HKEY_NOWHERE\X]", "\"A\"=\"b\""));
            Assert.Equal("Invalid registry file content: 'HKEY_NOWHERE'", e.Message);
            Assert.Throws<Exception>(() => QRegistry.ImportFromFile(@"\no\such.reg"));
        }
    }
}
