/*
 * Checks the device queries: platform name and type from the device's name, special folder paths,
 * ROM and flash file-store checks, the five-drive list with card states, and storage folders from
 * the registry. It also checks the device ID with its file workaround and the shortcut file
 * formats. Device.Import writes registry keys and values that later calls read, and
 * Device.Settings sets the platform name and the ID. Statics such as DeviceID.EnableWorkaround and
 * DeviceID.DeviceIDFileName are set inside a test and put back at its end, because later tests
 * read the same statics.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zentevo.Tools.PDA;
using File = Zentevo.Tools.PDA.File;

namespace Zentevo.Tools.Tests
{
    public class PlatformTests
    {
        [Fact]
        public void PlatformFromTheDevicesName()
        {
            Device.Settings();
            // The default settings report PocketPC. "CEPC Platform" maps to WindowsCENet, and an
            // unrecognized name keeps its text while the type becomes Unknown.
            Assert.Equal("PocketPC", Core.PlatformName);
            Assert.Equal(PlatformType.PocketPC, Core.Platform);
            Device.Settings(platform: "SmartPhone");
            Assert.Equal(PlatformType.SmartPhone, Core.Platform);
            Device.Settings(platform: "CEPC Platform");
            Assert.Equal(PlatformType.WindowsCENet, Core.Platform);
            Device.Settings(platform: "Gadget");
            Assert.Equal("Gadget", Core.PlatformName);
            Assert.Equal(PlatformType.Unknown, Core.Platform);
            // more than 15 characters leave no room for the terminator in the buffer
            Device.Settings(platform: "AVeryLongPlatformName");
            Assert.Equal("Unknown", Core.PlatformName);
            Device.Settings();
        }

        [Fact]
        public void PlatformCheckPassesOrThrows()
        {
            Device.Settings();
            // PlatformCheck returns normally when the current platform is in the list and throws
            // InvalidProgramException when it is not.
            Core.PlatformCheck(new[] { PlatformType.SmartPhone, PlatformType.PocketPC });
            Assert.Throws<InvalidProgramException>(() => Core.PlatformCheck(new[] { PlatformType.SmartPhone }));
        }

        [Fact]
        public void SpecialFoldersAndTheHelpFile()
        {
            Assert.Equal(@"\Windows\Desktop", SpecialFolder.GetPath(SpecialFolderType.Desktop));
            Assert.Equal(@"\Windows\Start Menu\Programs", SpecialFolder.GetPath(SpecialFolderType.ProgramsMenu));
            Assert.Equal(@"\My Documents", SpecialFolder.GetPath(SpecialFolderType.Personal));
            Assert.Equal(@"\Windows\Favorites", SpecialFolder.GetPath(SpecialFolderType.Favorites));
            Assert.Equal(@"\Windows\StartUp", SpecialFolder.GetPath(SpecialFolderType.Startup));
            Assert.Equal(@"\Windows\Start Menu", SpecialFolder.GetPath(SpecialFolderType.StartMenu));
            Assert.Equal(@"\Windows\Fonts", SpecialFolder.GetPath(SpecialFolderType.Fonts));
            Assert.Equal(@"\Windows", SpecialFolder.GetPath(SpecialFolderType.Windows));
            Assert.Equal(@"\Program Files", SpecialFolder.GetPath(SpecialFolderType.ProgramFiles));
            // A folder type with no mapping falls back to the root.
            Assert.Equal(@"\", SpecialFolder.GetPath((SpecialFolderType)0x99));
            // The help file name is resolved under the \Windows folder.
            Assert.Equal(Path.Combine(@"\Windows", "app.htm"), new Help("app.htm").FullQualifiedHelpFileName);
        }

        [Fact]
        public void RomAndTheDeviceSpecificFileStore()
        {
            string folder = Device.NewFolder();
            Assert.False(File.IsROM(Device.Write(folder + @"\f.txt", "x")));
            // An empty FolderName gives an empty store name, and then no path counts as inside the
            // store, not even one under \Flash.
            Device.Import(@"[HKEY_LOCAL_MACHINE\Drivers\BuiltIn\FlshDrv]", "\"FolderName\"=\"\"");
            Assert.Equal("", File.GetDeviceSpecificFileStoreName());
            Assert.False(File.DeviceSpecificFileStore(@"\Flash\x"));
            Device.Import(@"[HKEY_LOCAL_MACHINE\Drivers\BuiltIn\FlshDrv]", "\"FolderName\"=\"Flash Disk\"");
            Assert.Equal("Flash Disk", File.GetDeviceSpecificFileStoreName());
            // With a store name set, a path counts only when it lies under a backslash followed by
            // that name.
            Assert.True(File.DeviceSpecificFileStore(@"\Flash Disk\a.txt"));
            Assert.False(File.DeviceSpecificFileStore(@"\Windows\a.txt"));
        }
    }

    public class DriveTests
    {
        /// <summary>
        /// Writes the flash, CF and SD folder values that Drive.Init and StorageFolder read. Each
        /// test calls it with three empty strings at its end to clear them.
        /// </summary>
        static void Folders(string flash, string cf, string sd)
        {
            Device.Import(@"[HKEY_LOCAL_MACHINE\Drivers\BuiltIn\FlshDrv]", "\"FolderName\"=\"" + flash + "\"",
                @"[HKEY_LOCAL_MACHINE\Drivers\PCMCIA\ATADisk]", "\"Folder\"=\"" + cf + "\"",
                @"[HKEY_LOCAL_MACHINE\Drivers\SDMMC]", "\"Folder\"=\"" + sd + "\"");
        }

        /// <summary>
        /// Fills a new collection through Drive.Init and returns the drives in the collection's
        /// order.
        /// </summary>
        static Drive[] Init()
        {
            DriveCollection drives = new DriveCollection();
            Drive.Init(drives);
            return drives.Cast<Drive>().ToArray();
        }

        [Fact]
        public void FiveDrivesWithTheCardsStates()
        {
            Folders("", "", "");
            Drive[] drives = Init();
            // There are always five drives in this order. With no folders set, the three card
            // drives are marked "not available".
            Assert.Equal(new[] { "Programs (RAM)", "Data (RAM)", "Flash drive (not available)", "CF Card (not available)", "SD Card (not available)" },
                drives.Select(d => d.FriendlyName));
            foreach (Drive ram in drives.Take(2))
            {
                // The two RAM drives report positive size and use, free space of at least zero and
                // a percentage between 0 and 100.
                Assert.True(ram.Size > 0 && ram.Used > 0 && ram.Free >= 0);
                Assert.InRange(ram.UsedPercent, 0, 100);
            }
            Assert.False(drives[3].Available || drives[3].Inserted);

            string card = Device.NewFolder();
            // Flash and CF get folders that do not exist and SD gets an existing one. A folder
            // that is set but missing counts as available yet not inserted with size 0; an
            // existing folder counts as inserted.
            Folders(card + @"\flash", card + @"\missing", card);
            drives = Init();
            // Once a folder is set, the flash drive is named after that folder, while the CF and
            // SD drives keep fixed names.
            Assert.Equal(card + @"\flash (not inserted)", drives[2].FriendlyName);
            Assert.Equal("CF Card (not inserted)", drives[3].FriendlyName);
            Assert.True(drives[3].Available);
            Assert.False(drives[3].Inserted);
            Assert.Equal(0, drives[3].Size);
            Assert.Equal("SD Card", drives[4].FriendlyName);
            Assert.True(drives[4].Available && drives[4].Inserted);
            string path = card.Replace('\\', '/');
            // The expected size is that of the volume holding the folder: the longest drive name
            // that starts the path, written with forward slashes.
            DriveInfo mount = DriveInfo.GetDrives().Where(d => path.StartsWith(d.Name)).OrderBy(d => d.Name.Length).Last();
            Assert.Equal(mount.TotalSize, drives[4].Size);
            // UsedPercent is 100 * Used / Size truncated, e.g. 37.9 percent is shown as 37.
            Assert.Equal((int)(100 * drives[4].Used / drives[4].Size), drives[4].UsedPercent);
            Folders("", "", "");
        }

        [Fact]
        public void StorageFoldersFromTheRegistry()
        {
            // The values come back exactly as stored, including "Flash" with no leading backslash.
            Folders("Flash", @"\CF", @"\SD Card");
            Assert.Equal(@"\CF", StorageFolder.CompactFlashFolder());
            Assert.Equal(@"\SD Card", StorageFolder.SecureDigitalFolder());
            Assert.Equal("Flash", StorageFolder.FlashDriveFolder());
            // no folder of this machine's root is a mounted card
            Assert.Empty(StorageFolder.GetStorageCardNames());
            Folders("", "", "");
        }

        [Fact]
        public void DisposeDisposesTheDrivesOnce()
        {
            DriveCollection drives = new DriveCollection();
            Drive.Init(drives);
            // Dispose may be called twice, and a non-drive item added afterwards must not make the
            // third call throw.
            drives.Dispose();
            drives.Dispose();
            drives.Add("not a drive");
            drives.Dispose();
        }
    }

    public class DeviceIDTests
    {
        /// <summary>
        /// The 32 hex digits make 16 bytes. The first 10 are the preset part and the last 6 the
        /// platform part, each shown as two-digit hex joined by spaces.
        /// </summary>
        const string Id = "00112233445566778899aabbccddeeff";

        /// <summary>
        /// Points DeviceIDFileName at a fresh temp path and deletes the file there, so the test
        /// starts without an ID file.
        /// </summary>
        static string IdFile()
        {
            string file = Path.GetTempFileName();
            System.IO.File.Delete(file);
            DeviceID.DeviceIDFileName = file;
            return file;
        }

        [Fact]
        public void TheIDFromTheDevice()
        {
            string file = IdFile();
            Device.Settings(id: Id);
            DeviceID.EnableWorkaround = false;
            DeviceID id = new DeviceID();
            Assert.Equal("00 11 22 33 44 55 66 77 88 99 aa bb cc dd ee ff", id.GetID());
            Assert.Equal("00 11 22 33 44 55 66 77 88 99", id.GetPresetID());
            Assert.Equal("aa bb cc dd ee ff", id.GetPlatformID());
            Assert.Equal(DeviceID.InformationEnum.OK, id.Information);
            DeviceID.EnableWorkaround = true;
            // When the device supplies the ID, enabling the workaround still reports OK and writes
            // no file.
            Assert.Equal(DeviceID.InformationEnum.OK, new DeviceID().Information);
            Assert.False(System.IO.File.Exists(file));
            Device.Settings();
        }

        [Fact]
        public void WithoutTheCallTheWorkaroundFileIsCreatedAndRead()
        {
            string file = IdFile();
            // "none" makes the device's ID call fail, so with the workaround on, an ID is
            // generated into a 16-byte file and read back from it.
            Device.Settings(id: "none");
            DeviceID.EnableWorkaround = true;
            DeviceID id = new DeviceID();
            Assert.Equal(DeviceID.InformationEnum.FromFile, id.Information);
            byte[] bytes = System.IO.File.ReadAllBytes(file);
            Assert.Equal(16, bytes.Length);
            // The bytes at offsets 0, 1, 4 and 13 are fixed, and the preset ID is the first 10
            // bytes of the file in hex.
            Assert.Equal(new byte[] { (byte)'L', 0 }, bytes.Take(2));
            Assert.Equal(0xF0, bytes[4]);
            Assert.Equal(0xEF, bytes[13]);
            Assert.Equal(string.Join(" ", bytes.Take(10).Select(b => b.ToString("x2"))), id.GetPresetID());

            // an existing file wins over the device's call
            Device.Settings(id: Id);
            Assert.Equal(id.GetID(), new DeviceID().GetID());
            Assert.Equal(DeviceID.InformationEnum.FromFile, new DeviceID().Information);
            Device.Settings();
        }

        [Fact]
        public void ADamagedFileOrNoCallWithoutTheWorkaroundThrow()
        {
            string file = IdFile();
            // A file of the right length but unusable content makes GetID throw with the message
            // "Invalid device ID".
            System.IO.File.WriteAllBytes(file, new byte[16]);
            DeviceID.EnableWorkaround = true;
            Assert.Equal("Invalid device ID", Assert.Throws<Exception>(() => new DeviceID().GetID()).Message);
            Device.Settings(id: "none");
            DeviceID.EnableWorkaround = false;
            // With no ID from the device and the workaround off, GetID throws
            // NotSupportedException.
            Assert.Throws<NotSupportedException>(() => new DeviceID().GetID());
            DeviceID.EnableWorkaround = true;
            Device.Settings();
        }

        [Fact]
        public void DisplayIDShowsTheID()
        {
            IdFile();
            Device.Settings(id: Id);
            // DisplayID shows one box holding the spaced ID, answered with OK.
            string[] boxes = Device.Answering(() => new DeviceID().DisplayID(), "OK");
            Assert.Equal(new[] { "Device ID: 00 11 22 33 44 55 66 77 88 99 aa bb cc dd ee ff" }, boxes);
            Device.Settings();
        }
    }

    public class ShortcutTests
    {
        [Fact]
        public void CreateThenGetTargetDropsArguments()
        {
            string lnk = Device.NewFolder() + @"\app.lnk";
            // Arguments may follow the target after '?'. The file holds the quoted target prefixed
            // by its unquoted length and '#', here 21 for "\Windows\app.exe?-run".
            Assert.True(Shortcut.CreateShortcut(@"\Windows\app.exe?-run", lnk));
            Assert.Equal("21#\"\\Windows\\app.exe?-run\"", System.IO.File.ReadAllText(lnk));
            // GetTarget drops the quotes and everything from the '?' on.
            Assert.Equal(@"\Windows\app.exe", Shortcut.GetTarget(lnk));
            // Creating a shortcut inside a folder that does not exist returns false.
            Assert.False(Shortcut.CreateShortcut(@"\x", @"\no\such\folder\x.lnk"));
        }

        [Fact]
        public void UrlShortcutsAndNamedTargets()
        {
            string folder = Device.NewFolder();
            Device.Write(folder + @"\site.url", "[InternetShortcut]\r\nURL=http://example.org/\r\n");
            Assert.Equal("http://example.org/", Shortcut.GetTargetURL(folder + @"\site.url"));
            Device.Write(folder + @"\none.url", "[InternetShortcut]\r\n\r\nURL=http://example.org/\r\n");
            // A blank line between the section header and URL= makes GetTargetURL return an empty
            // string.
            Assert.Equal("", Shortcut.GetTargetURL(folder + @"\none.url"));

            // A target starting with ':' is looked up as a key under Shell\Rai, whose value "1"
            // gives the program. A name with no such key comes back as written.
            Device.Import(@"[HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Shell\Rai\:MSOUTLOOK]", "\"1\"=\"\\\\Windows\\\\outlook.exe\"");
            Device.Write(folder + @"\mail.lnk", "10#\":MSOUTLOOK\"");
            Assert.Equal(@"\Windows\outlook.exe", Shortcut.GetTarget(folder + @"\mail.lnk"));
            Device.Write(folder + @"\other.lnk", "8#\":UNKNOWN\"");
            Assert.Equal(":UNKNOWN", Shortcut.GetTarget(folder + @"\other.lnk"));
        }
    }
}
