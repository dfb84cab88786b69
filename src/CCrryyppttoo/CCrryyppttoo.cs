using System.IO;
using Zentevo.Tools.PDA;

namespace Zentevo.Tools.CCrryyppttoo
{
    public class CCrryyppttoo 
    {
        public const int CCM_NORMAL         = 0;
        public const int CCM_KEEPFILETIME   = 1;

        private string _file;
        /// <summary>
        /// Static, so the mode set by the latest constructor applies to every instance.
        /// </summary>
        private static int  s_mode;

        public CCrryyppttoo(string file) 
        {
            this._file = file;
            s_mode = CCrryyppttoo.CCM_NORMAL;
        }

        public CCrryyppttoo(string file, int mode) 
        {
            this._file = file;
            s_mode = mode;
        }

        public static bool IsEncrypted(string filename)
        {
            return __IsEncrypted(filename);
        }

        public bool IsEncrypted()
        {
            return __IsEncrypted(this._file);
        }

        public int Encrypt(string password) 
        {
            // The wait cursor is disposed and hidden even if the native call throws.
            using (new WaitCursor())
            {
                // Normal mode uses the plain call; any other value goes to the extended call with
                // the mode passed through.
                if (s_mode == CCrryyppttoo.CCM_NORMAL)
                    return NativeMethods.CICCrryyppttooFile(password, false, _file);
                else
                    return NativeMethods.CICCrryyppttooFileEx(password, false, _file, s_mode);
            }
        }

        public int Decrypt(string password) 
        {
            using (new WaitCursor())
            {
                if (s_mode == CCrryyppttoo.CCM_NORMAL)
                    return NativeMethods.CICCrryyppttooFile(password, true, _file);
                else
                    return NativeMethods.CICCrryyppttooFileEx(password, true, _file, s_mode);
            }
        }

        public static int DisplayIntegrationVersion()
        {
            return NativeMethods.CICCrryyppttooDisplayCIInfo();
        }

        public static int DisplayFileInfo(string filename)
        {
            return NativeMethods.CICCrryyppttooDisplayFileInfo(filename);
        }

        private static bool __IsEncrypted(string filename)
        {
            if (!System.IO.File.Exists(filename)) return false;

            try
            {
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                bool crr = false;
                // Files of 80 bytes or less are never reported as encrypted.
                if (fs.Length > 80)
                {
                    BinaryReader br = new BinaryReader(fs);
                    // The first four bytes, read little-endian, must equal this marker.
                    crr = (br.ReadInt32() == 0x48465243); // "CRFH"
                    br.Close();
                }
                fs.Close();
                return crr;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
