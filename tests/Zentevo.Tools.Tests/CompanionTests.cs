/*
 * Covers the companion calls of Zentevo4CF and related classes: the input dialog, opening files
 * and starting programs, and finding a shown form by its title. It also covers error boxes
 * answered with their default button, the last error, help shown through PegHelp or the browser,
 * and the old Clipboard class sharing text with TextClipboard. Device.Settings sets what those
 * calls get back (typed input, platform, ID), and Device.NewLog starts a log whose lines are
 * compared. Each test calls Settings with no arguments before it ends, so the next test starts
 * from the defaults.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Zentevo.Tools.PDA;
using Help = Zentevo.Tools.PDA.Help;

namespace Zentevo.Tools.Tests
{
    public class CompanionTests
    {
        [Fact]
        public void InputDialogHandsBackTheTypedTextOrCancels()
        {
            string log = Device.NewLog();
            // With input set, the dialog answers OK and writes the typed text into the ref
            // argument. No temporary file may be left under \Windows afterwards.
            Device.Settings(input: "new name");
            string value = "old";
            Assert.Equal(DialogResult.OK, Zentevo4CF.ShowInputDialog("Rename", "New name:", "&OK", "&Cancel", ref value, Zentevo4CF.InputDlgStyleEnum.MandatoryValue));
            Assert.Equal("new name", value);
            Assert.False(System.IO.File.Exists(@"\Windows\Zentevo4cf.tmp"));
            // Clearing the settings removes the input, so the next dialog cancels and value must
            // keep the text from before.
            Device.Settings();
            Assert.Equal(DialogResult.Cancel, Zentevo4CF.ShowInputDialog("Rename", "New name:", "&OK", "&Cancel", ref value, Zentevo4CF.InputDlgStyleEnum.None));
            Assert.Equal("new name", value);
            // The first log line records the starting value "old" and the MandatoryValue style
            // written as 0x1.
            Assert.Equal("input \"Rename\" \"New name:\" [&OK] [&Cancel] \"old\" styles=0x1", Device.ReadLog(log)[0]);
        }

        [Fact]
        public void OpenFilesAndStartPrograms()
        {
            string log = Device.NewLog();
            string file = Device.Write(Device.NewFolder() + @"\a.txt", "x");
            // OpenFileItem returns 1 for an existing file and 0 for a missing one, and only the
            // existing file reaches the log. OpenApplication logs the program and its arguments
            // joined by one space.
            Assert.Equal(1, Zentevo4CF.OpenFileItem(file));
            Assert.Equal(0, Zentevo4CF.OpenFileItem(file + ".missing"));
            Assert.NotEqual(0, Zentevo4CF.OpenApplication("app.exe", "-x"));
            Assert.Equal(new[] { "open " + file, "start app.exe -x" }, Device.ReadLog(log));
        }

        [Fact]
        public void CheckInstanceRunningFindsAShownForm()
        {
            string title = "Instance " + Guid.NewGuid().ToString("N");
            Assert.False(Instance.CheckInstanceRunning(title));
            using (Form form = Device.ShowForm())
            {
                form.Text = title;
                // DoEvents lets the new title take effect before the lookup. Once the form is
                // disposed, the same title must no longer be found.
                Application.DoEvents();
                Assert.True(Instance.CheckInstanceRunning(title));
                Assert.NotEqual(0, Zentevo4CF.ZentevoSetForegroundWindow(Zentevo4CF.ZentevoFindWindow(title, 0)));
            }
            Application.DoEvents();
            Assert.False(Instance.CheckInstanceRunning(title));
            // A zero window handle makes ZentevoSetForegroundWindow return 0.
            Assert.Equal(0, Zentevo4CF.ZentevoSetForegroundWindow(0));
        }

        [Fact]
        public void ErrorBoxAnswersWithItsDefaultButton()
        {
            string log = Device.NewLog();
            // Every box is answered with its default button. Button1 of OK gives OK, Button2 of
            // YesNo gives No, Button3 of YesNoCancel gives Cancel, and Button2 of AbortRetryIgnore
            // gives Retry.
            Assert.Equal(DialogResult.OK, HResult.Display(2, true, "Open", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1));
            Assert.Equal(DialogResult.No, HResult.Display(5, true, "Save", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2));
            Assert.Equal(DialogResult.Cancel, HResult.Display(unchecked((int)0x80004005), false, "Copy", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3));
            Assert.Equal(DialogResult.Retry, HResult.Display(3, true, "Read", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2));
            string[] lines = Device.ReadLog(log);
            // With the flag true the number is shown as a plain code, with false as an hresult,
            // each followed by its system message text.
            Assert.Equal("error \"Open\" code 0x00000002: The system cannot find the file specified.", lines[0]);
            Assert.Equal("error \"Copy\" hresult 0x80004005: Unspecified error.", lines[2]);
        }

        [Fact]
        public void LastErrorOfTheDevice()
        {
            Device.Settings(id: "none");
            // The GetID call that fails with the workaround off is what sets the value
            // GetLastError returns afterwards. Restoring the settings in between must not change
            // it.
            DeviceID.EnableWorkaround = false;
            Assert.Throws<NotSupportedException>(() => new DeviceID().GetID());
            DeviceID.EnableWorkaround = true;
            Device.Settings();
            Assert.Equal(50, HResult.GetLastError());
        }

        [Fact]
        public void HelpStartsPegHelpWithTheTopic()
        {
            Device.Settings();
            string log = Device.NewLog();
            // Open uses the Main_Contents anchor and OpenTopic the given topic, each appended to
            // the help file name after '#'.
            Help help = new Help("app.htm");
            help.Open();
            help.OpenTopic("Settings");
            Assert.Equal(new[] { "start PegHelp.exe app.htm#Main_Contents", "start PegHelp.exe app.htm#Settings" }, Device.ReadLog(log));
        }

        [Fact]
        public void HelpOnSmartPhoneOpensTheTopicInTheBrowser()
        {
            // On SmartPhone the help file under \Windows opens in iexplore as a file URL. The
            // settings are reset before the assertion, so a failing check still leaves the default
            // platform for later tests.
            Device.Settings(platform: "SmartPhone");
            string log = Device.NewLog();
            new Help("app.htm").OpenTopic("Settings");
            Device.Settings();
            Assert.Equal(new[] { "start iexplore.exe file://" + Path.Combine(@"\Windows", "app.htm") + "#Settings" }, Device.ReadLog(log));
        }

        [Fact]
        public void OldClipboardSharesTheDevicesClipboard()
        {
            // Starting from an empty clipboard makes IsText 0 and Get return an empty string.
            TextClipboard.Clear();
            Assert.Equal(0, Zentevo.Tools.PDA.Clipboard.IsText());
            Assert.Equal("", Zentevo.Tools.PDA.Clipboard.Get());
            // A non-ASCII character must come back unchanged through both classes, and no .clp
            // file under \Windows may be used.
            Assert.NotEqual(0, Zentevo.Tools.PDA.Clipboard.Put("über"));
            Assert.NotEqual(0, Zentevo.Tools.PDA.Clipboard.IsText());
            Assert.Equal("über", Zentevo.Tools.PDA.Clipboard.Get());
            Assert.Equal("über", TextClipboard.Get());
            TextClipboard.Put("from TextClipboard");
            Assert.Equal("from TextClipboard", Zentevo.Tools.PDA.Clipboard.Get());
            Assert.False(System.IO.File.Exists(@"\Windows\Zentevo4cf.clp"));
        }
    }
}
