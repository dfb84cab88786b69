/*
 * Reads and writes settings under a registry key chosen by Location. The path is built from the
 * manufacturer, application name and Section, and a private RegistryKey wraps the coredll registry
 * calls. Each typed Transfer goes through one core method, which opens the key, reads the value in
 * Read mode or creates the key and writes the value in Write mode, then closes it. So the same
 * call loads or saves a setting depending on Mode. Booleans and colors are stored as integers and
 * string lists as one ';'-joined string. Failures give back the default or write nothing rather
 * than throwing.
 */
using System;
using System.Drawing;
using System.Text;

namespace Zentevo.Tools.PDA
{
	using Convert = System.Convert;

	public class QRegistry
    {
		#region Private class Registry to override .Net Registry Class for CE

		class Registry
        {
			/// <summary>
			/// The root constants serve directly as hKey; a root key keeps an _hkey of 0.
			/// </summary>
			public static RegistryKey CurrentUser{ get { return new RegistryKey(0x80000001); } }
			public static RegistryKey LocalMachine { get { return new RegistryKey(0x80000002); } }
			public static RegistryKey ClassesRoot { get { return new RegistryKey(0x80000000); } }
        }

		class RegistryKey
        {
			uint _hrootkey=0;
			int _hkey=0;

			public RegistryKey(uint hrootkey)
            {
				_hrootkey = hrootkey;
            }

			public RegistryKey(uint hrootkey, int hkey)
            {
				_hrootkey = hrootkey;
				_hkey = hkey;
            }

			/// <summary>
			/// Subkeys are opened relative to _hrootkey, not to this key, so the path is always a
			/// full path under the root. The new handle is also stored in this instance.
			/// </summary>
			public RegistryKey CreateSubKey(string subkey)
            {
				try
                {
					int pdwDisposition=0;
					int len = subkey.Length;
					// The name is copied into a Char array with two trailing NULs; for example,
					// "A\B" becomes 5 chars.
					Char[] psubkey = new Char[len+2];
					int plpSecurityAttributes=0;
					for (int i=0;i<len;i++) psubkey[i]=subkey[i];
					psubkey[len]='\x0000';
					psubkey[len+1]='\x0000';

					int prc = NativeMethods.RegCreateKeyExW(_hrootkey,psubkey,0,"",0,0,ref plpSecurityAttributes, ref  _hkey, ref pdwDisposition);
					if (prc==0) return new RegistryKey(_hrootkey, _hkey);
                }
				catch (Exception) {}

				return null;
            }

			public RegistryKey OpenSubKey(string subkey, bool openwrite)
            {
				try
                {
					int prc = NativeMethods.RegOpenKeyExW(_hrootkey,subkey,0,0,ref _hkey);
					if (prc==0) return new RegistryKey(_hrootkey, _hkey);
                }
				catch (Exception ) {}

				return null;
            }

			public object GetValue(string name, object defaultValue)
            {
				try
                {
					Int32 lpType=0;
					Int32 lpcbData=0;
					Byte[] lpData=null;
					// The first call has no buffer and only learns the byte size. A missing value
					// or a zero size returns the default.
					int prc = NativeMethods.RegQueryValueExW((uint)_hkey,name,0,ref lpType, lpData, ref lpcbData);
					if (prc!=0 || lpcbData==0) return defaultValue;

					lpData = new Byte[lpcbData];
					prc = NativeMethods.RegQueryValueExW((uint)_hkey,name,0,ref lpType, lpData, ref lpcbData);

					if (lpType == NativeMethods.REG_DWORD)
                    {
						int lo0 = lpData[0];
						int lo1 = lpData[1];
						int hi0 = lpData[2];
						int hi1 = lpData[3];
						// Assembled little-endian: bytes 2A 01 00 00 give 0x012A = 298.
						int res = lo0 | lo1<<8 | hi0<<16 | hi1<<24;
						return (prc==0) ? res : defaultValue;
                    }
					else if (lpType == NativeMethods.REG_SZ || lpType == NativeMethods.REG_EXPAND_SZ)
                    {
						// The data is UTF-16, as SetValue writes it; a terminating NUL is dropped.
						string output = Encoding.Unicode.GetString(lpData, 0, lpcbData).TrimEnd('\x0000');
						return (prc==0) ? output : defaultValue;
                    }
                }
				catch (Exception) {}

				// Types other than DWORD and string come back as the default.
				return defaultValue;
            }

			public void SetValue(string name, object theValue)
            {
				try
                {
					byte[] lpData=null;
					// Only an int becomes REG_DWORD. Any other value is cast to string, and a
					// failing cast or a null value ends in the catch without writing anything.
					if (theValue.GetType() == typeof(int))
                    {
						lpData = BitConverter.GetBytes((int)theValue);
						NativeMethods.RegSetValueExW((uint)_hkey,name,0,NativeMethods.REG_DWORD,lpData,lpData.GetLength(0));
                    }
					else
                    {
						// Written without a terminating NUL: "ab" is 4 bytes.
						lpData = Encoding.Unicode.GetBytes((string)theValue);
						NativeMethods.RegSetValueExW((uint)_hkey,name,0,NativeMethods.REG_SZ,lpData,lpData.GetLength(0));
                    }
                }
				catch (Exception) {}
            }

			public void Close()
            {
				try
                {
					NativeMethods.RegCloseKey((uint)_hkey);
                }
				catch (Exception) {}
            }
        }
		#endregion

		public enum QMode
        {
			Read=0,
			Write=1
        }

		public enum QLocation
        {
			HKCUSoftware=0,
			HKLMSoftware=1,
			HKCURoot=2,
			HKLMRoot=3,
			HKCRoot=4
        }

		string _manufacturer;
		string _appname;
		string _section;

		QMode _mode=QMode.Read;
		QLocation _location=QLocation.HKCUSoftware;

		public QMode Mode { get { return _mode; } set { _mode=value; } }
		public string Section { get { return _section; } set { _section=value; } }
		public QLocation Location { get { return _location; } set { _location=value; } }

		public QRegistry(string manufacturer, string appname)
		{
			_manufacturer = manufacturer;
			_appname = appname;
		}

		public QRegistry()
		{
			_manufacturer = string.Empty;
			_appname = string.Empty;
		}

		/// <summary>
		/// Core of every typed Transfer: val carries the value in and, in Read mode, the result
		/// out. type says whether to store a DWORD.
		/// </summary>
		void Transfer(string name, ref object val, object defaultval, Type type)
		{
			RegistryKey reg;
			string section=string.Empty;

			if (_location == QLocation.HKCUSoftware)
			{
				// For example, manufacturer "Maker", application "App" and Section "Win" give
				// Software\Maker\App\Win.
				section = @"Software\" + _manufacturer + @"\" + _appname;
				reg = Registry.CurrentUser;
			}
			else if (_location == QLocation.HKLMSoftware)
			{
				section = @"Software\" + _manufacturer + @"\" + _appname;
				reg = Registry.LocalMachine;
			}
			else if (_location == QLocation.HKCURoot)
				reg = Registry.CurrentUser;
			else if (_location == QLocation.HKLMRoot)
				reg = Registry.LocalMachine;
			else 
				reg = Registry.ClassesRoot;

			// A root location has no path yet, so Section starts it without a leading backslash.
			if (_section != string.Empty && _section != null)
				section = (section == string.Empty) ? _section : section + @"\" + _section;

			if (_mode == QMode.Write)
			{
				// In write mode the key is created first so that the following open succeeds; the
				// handle of the creation is closed again.
				RegistryKey created = reg.CreateSubKey(section);
				if (created != null)
					created.Close();
				reg = reg.OpenSubKey(section,true);
				// A key that can be neither created nor opened takes no value.
				if (reg == null)
					return;
			}
			else
			{
				reg = reg.OpenSubKey(section,false);
				if (reg == null)
				{
					val = defaultval;
					return;
				}
			}

			if (_mode ==  QMode.Read)
				val = reg.GetValue(name, defaultval);
			else
			{
				// Booleans arrive here with type int, so true is stored as 1.
				if (type == typeof(int))
					reg.SetValue(name, Convert.ToInt32(val));
				else
					reg.SetValue(name,val);
			}
			
			reg.Close();
		}

		public void Transfer(string name, ref string val, string defaultval)
		{
			object value = val;
			Transfer(name, ref value, defaultval, typeof(string));
			// A DWORD stored under the name comes back as its decimal text.
			val = Convert.ToString(value);
		}

		public void Transfer(string name, ref int val, int defaultval)
		{
			object value = val;
			Transfer(name, ref value, defaultval, typeof(int));
			val = Convert.ToInt32(value);
		}

		public void Transfer(string name, ref bool val, bool defaultval)
		{
			object value = val;
			Transfer(name, ref value, defaultval, typeof(int));
			// Any nonzero DWORD reads back as true.
			val = Convert.ToBoolean(value);
		}

		public void Transfer(string name, ref Color val, Color defaultval)
		{
			int r = val.R;
			int g = val.G;
			int b = val.B;

			// Stored as three DWORDs named name.R, name.G and name.B. Alpha is not kept, so a
			// color read back is opaque.
			Transfer(name + ".R", ref r, defaultval.R);
			Transfer(name + ".G", ref g, defaultval.G);
			Transfer(name + ".B", ref b, defaultval.B);

			if (Mode == QMode.Read)
				val = Color.FromArgb(r,g,b);
		}

		public void Transfer(string name, ref string[] values, string[] defaultValues)
		{
			if (Mode == QMode.Read)
			{
				string sdef = string.Empty;
				// Defaults {"a","b"} become "a;b".
				foreach (string v in defaultValues)
					if (sdef == string.Empty) sdef = v;
					else sdef = sdef + ";" + v;
				string sval=string.Empty;
				Transfer(name, ref sval, sdef);
				// Lists are stored as one string joined by ';', so an item holding ';' splits into
				// two on reading; an empty string is an empty list.
				values = (sval == string.Empty) ? new string[0] : sval.Split(';');
			}
			else
			{
				string svals=string.Empty;
				foreach (string v in values)
					if (svals == string.Empty) svals=v;
					else svals = svals + ";" + v;
				Transfer(name, ref svals, string.Empty);
			}
		}

		/// <summary>
		/// Reads a Windows CE registry file and writes its values through a Write-mode QRegistry. A
		/// missing file or a bad line throws from the importer.
		/// </summary>
		public static void ImportFromFile(string fileName)
        {
			QRegistryImporter importer=new QRegistryImporter(fileName, QRegistryImporter.RegistryFileType.WCE);
			importer.Import();
        }
    }
}
