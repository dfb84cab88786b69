/*
 * Wraps native file routines for one path. An instance holds a file name and a mode, and Encrypt
 * or Decrypt pass them with the password to a native call, returning its integer result unchanged.
 * The mode picks between two native entry points: CCM_NORMAL uses the short call, and any other
 * value goes to the extended call along with the mode. IsEncrypted, in its static and instance
 * forms, reads the file header itself instead of calling native code. Two static methods forward
 * to native display routines and return their codes.
 */
using System.IO;
using Zentevo.Tools.PDA;

namespace Zentevo.Tools.CCrryyppttoo
{
    public class CCrryyppttoo 
    {
        public const int CCM_NORMAL         = 0;
        /// <summary>
        /// Any mode other than CCM_NORMAL, this one included, is handed to the extended native call
        /// as its last argument.
        /// </summary>
        public const int CCM_KEEPFILETIME   = 1;

        /// <summary>
        /// The path that the instance methods use; nothing here checks it until a native call or
        /// IsEncrypted uses it.
        /// </summary>
        private string _file;
        /// <summary>
        /// Each instance keeps the mode its constructor was given.
        /// </summary>
        private int _mode;

        public CCrryyppttoo(string file) 
        {
            this._file = file;
            this._mode = CCrryyppttoo.CCM_NORMAL;
        }

        public CCrryyppttoo(string file, int mode) 
        {
            this._file = file;
            this._mode = mode;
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
            // The WaitCursor object is disposed when the native call returns or throws, because
            // the using block ends there.
            using (new WaitCursor())
            {
                // Both native calls take the same true/false flag for direction: false here to
                // encrypt, true in Decrypt.
                if (_mode == CCrryyppttoo.CCM_NORMAL)
                    return NativeMethods.CICCrryyppttooFile(password, false, _file);
                else
                    return NativeMethods.CICCrryyppttooFileEx(password, false, _file, _mode);
            }
        }

        public int Decrypt(string password) 
        {
            using (new WaitCursor())
            {
                if (_mode == CCrryyppttoo.CCM_NORMAL)
                    return NativeMethods.CICCrryyppttooFile(password, true, _file);
                else
                    return NativeMethods.CICCrryyppttooFileEx(password, true, _file, _mode);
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
            // A missing file gives false rather than an exception, and the catches below also turn
            // IO and access errors into false.
            if (!System.IO.File.Exists(filename)) return false;

            FileStream fs = null;

            try
            {
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                bool crr = false;
                // Files of 80 bytes or fewer are reported as not encrypted without being read.
                // Longer files are judged by their first four bytes, read as a little-endian Int32
                // and compared with the marker.
                if (fs.Length > 80)
                {
                    BinaryReader br = new BinaryReader(fs);
                    crr = (br.ReadInt32() == 0x48465243); // "CRFH"
                    br.Close();
                }
                return crr;
            }
            catch (IOException)
            {
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
            finally
            {
                // Closed here, so a read that throws leaves no open stream behind.
                if (fs != null) fs.Close();
            }
        }
    }
}
