/*
 * Tests for the phone, messaging, sound, process and shell wrappers. They check each call's return
 * value and the log lines Device writes for each request that gets through. Device.NewLog starts a
 * fresh log and ReadLog returns its lines in order, so each test also shows which calls never
 * reached the service.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;
using Zentevo.Tools.PDA;

namespace Zentevo.Tools.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void SmsReachesTheServiceWithNumberTypeClassAndText()
        {
            string log = Device.NewLog();
            // 0 means success: the number and the text, including non-Latin characters, reach the
            // service unchanged.
            Assert.Equal(0, Sms.SimpleSend("+4912345", "Hello, Привет, 日本"));
            Assert.Equal(0, Sms.SimpleSend(Sms.AddressType.National, "012345", "second"));
            // An empty number gives a non-zero result and adds no log line.
            Assert.NotEqual(0, Sms.SimpleSend("", "no number"));
            // The one-argument overload logs type=1 and AddressType.National logs type=2; class,
            // options and replace stay at their defaults.
            Assert.Equal(new[] { "sms +4912345 type=1 class=1 options=0 replace=0 Hello, Привет, 日本", "sms 012345 type=2 class=1 options=0 replace=0 second" },
                Device.ReadLog(log));
        }

        [Fact]
        public void PhoneDialsTheNumber()
        {
            string log = Device.NewLog();
            Assert.Equal(0, Phone.SimpleCall("+4912345", true, "Anna Müller"));
            // A null party name is logged as empty, and false is logged as prompt=no.
            Assert.Equal(0, Phone.SimpleCall("110", false, null));
            Assert.NotEqual(0, Phone.SimpleCall("", false, null));
            Assert.Equal(new[] { "call +4912345 party=Anna Müller prompt=yes", "call 110 party= prompt=no" }, Device.ReadLog(log));
        }

        /// <summary>
        /// Builds a 44-byte header: "RIFF", then 36 (the 44 bytes minus the 8 before it), then
        /// "WAVEfmt "; the rest stays zero.
        /// </summary>
        static byte[] Wave()
        {
            byte[] wave = new byte[44];
            System.Text.Encoding.ASCII.GetBytes("RIFF").CopyTo(wave, 0);
            BitConverter.GetBytes(36).CopyTo(wave, 4);
            System.Text.Encoding.ASCII.GetBytes("WAVEfmt ").CopyTo(wave, 8);
            return wave;
        }

        [Fact]
        public void SoundPlaysWaveFilesAndBytes()
        {
            string log = Device.NewLog();
            string folder = Device.NewFolder();
            System.IO.File.WriteAllBytes(folder + @"\ding.wav", Wave());
            // Play returns 1 on success and 0 on failure; only the successful plays are logged.
            Assert.Equal(1, new Sound(folder + @"\ding.wav").Play());
            Sound bytes = new Sound(new MemoryStream(Wave()));
            Assert.Equal(1, bytes.Play());
            // The flags are read on each Play, so the same Sound plays a second time with the new
            // set and logs a different flags value.
            bytes.FlagsForPlaying = Sound.Flags.Memory | Sound.Flags.Synchronous;
            Assert.Equal(1, bytes.Play());
            Assert.Equal(0, new Sound(folder + @"\missing.wav").Play());
            // 44 zero bytes lack the header from Wave() and fail.
            Assert.Equal(0, new Sound(new MemoryStream(new byte[44])).Play());
            Assert.Equal(new[] { "play " + folder + @"\ding.wav flags=0x20001", "play 44 bytes flags=0x5", "play 44 bytes flags=0x4" }, Device.ReadLog(log));
        }

        [Fact]
        public void ProcessStartsAProgramAndFillsInItsInformation()
        {
            string log = Device.NewLog();
            Assert.True(Process.Create(@"\Windows\calc.exe", "-a"));
            ProcessInfo first = new ProcessInfo(), second = new ProcessInfo();
            // Each start fills its ProcessInfo, and the test needs non-zero, distinct process IDs.
            Assert.True(Process.Create("app.exe", "1", IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, first));
            Assert.True(Process.Create("app.exe", "2", IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, second));
            Assert.NotEqual(0, first.dwProcessID);
            Assert.NotEqual(first.dwProcessID, second.dwProcessID);
            // The older Processes entry point accepts a null ProcessInfo and still logs the start.
            Assert.True(Processes.CreateProcess("old.exe", "-o", IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, null));
            Assert.Equal(new[] { @"start \Windows\calc.exe -a", "start app.exe 1", "start app.exe 2", "start old.exe -o" }, Device.ReadLog(log));
        }

        [Fact]
        public void ShellExecuteOpensAnExistingFile()
        {
            string log = Device.NewLog();
            string file = Device.Write(Device.NewFolder() + @"\doc.txt", "x");
            Shell.SHELLEXECUTEINFO info = new Shell.SHELLEXECUTEINFO { file = file, parameters = "-p" };
            // size is set from the struct's marshalled size before the call; the calls below leave
            // it at its default.
            info.size = Marshal.SizeOf(info);
            Assert.True(Shell.ShellExecuteEx(info));
            // Values above 32 in instApp mean the open succeeded.
            Assert.True(info.instApp.ToInt64() > 32);
            // Without a verb the log shows "open"; with verb "edit" and no parameters the logged
            // line ends in a space.
            info = new Shell.SHELLEXECUTEINFO { file = file, verb = "edit" };
            Assert.True(Shell.ShellExecuteEx(info));
            info = new Shell.SHELLEXECUTEINFO { file = file + ".missing" };
            // A missing file makes the call return false and sets the last error to 2.
            Assert.False(Shell.ShellExecuteEx(info));
            Assert.Equal(2, HResult.GetLastError());
            Assert.Equal(new[] { "open open " + file + " -p", "open edit " + file + " " }, Device.ReadLog(log));
        }
    }
}
