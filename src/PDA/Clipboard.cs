/*
 * An obsolete wrapper over three native clipboard routines, each called with an owner of 0. Put
 * and IsText return the native result. Get ignores its native result and reads the first line of a
 * file at a fixed path, then deletes that file.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Zentevo.Tools.PDA
{
    [Obsolete]
    public class Clipboard
    {
        [DllImport("zentevo4cf.dll")]
        private static extern int ZentevoCopyStringToClipboard(int owner, string text);

        [DllImport("zentevo4cf.dll")]
        private static extern int ZentevoIsStringOnClipboard(int owner);

        [DllImport("zentevo4cf.dll")]
        private static extern int ZentevoGetStringFromClipboard(int owner);


        public static int Put(string text)
        {
            return Clipboard.ZentevoCopyStringToClipboard(0, text);
        }

        public static int IsText()
        {
            return Clipboard.ZentevoIsStringOnClipboard(0);
        }

        public static string Get()
        {
            Clipboard.ZentevoGetStringFromClipboard(0);

            StreamReader sr = new StreamReader("\\Windows\\Zentevo4cf.clp", System.Text.Encoding.Default);
            string s = sr.ReadLine();
            sr.Close();

            System.IO.File.Delete("\\Windows\\Zentevo4cf.clp");
            // An empty file gives a null line, which is returned as an empty string. A missing
            // file makes the StreamReader constructor throw before any delete happens.
            return (s != null) ? s : string.Empty;
        }
    }
}
