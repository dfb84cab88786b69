using System;
using System.IO;

namespace Zentevo.Tools.PDA
{
	using Convert = System.Convert;

	/// <summary>
	/// To transfer a registry file to the CE device this program
	/// is able to read the registry format on Windows CE.
	/// </summary>
	internal class QRegistryImporter
    {
		#region RegistryFileType
		public enum RegistryFileType
        {
			eVT=0, RegEdit4=1, RegEdit5=2, WCE=3
        }
		#endregion

		string _fileName;
		RegistryFileType _fileType;

		public QRegistryImporter(string fileName, RegistryFileType fileType)
		{
			_fileName = fileName;
			_fileType = fileType;
			if (!System.IO.File.Exists(_fileName))
				throw new Exception(string.Format("File '{0}' not found.",_fileName));
			if (_fileType != RegistryFileType.WCE)
				throw new Exception(string.Format("Unsupported file type '{0}'.",_fileType));
		}

		public void Import()
        {
			// The file is read as UTF-16.
			using (StreamReader sr = new StreamReader(_fileName, System.Text.Encoding.Unicode))
			{
				string Line;
				QRegistry registry = new QRegistry();
				registry.Mode = QRegistry.QMode.Write;
				while ((Line = sr.ReadLine())!=null)
				{
					Line = Line.Trim();
					if (Line == string.Empty)
						continue;
					// Lines starting with ';' are comments; any line not a key header or a value
					// line aborts the import with an exception.
					if (Line[0] == ';')
						continue;
					if (Line.StartsWith("["))
						SetLocation(registry, Line);
					else if (Line.StartsWith("\"") || Line.StartsWith("@"))
						SetValue(registry, Line);
					else throw new Exception(string.Format("Invalid registry file content: '{0}'",Line));
				}
			}
        }
		private void SetLocation(QRegistry registry, string line)
        {
			line = line.Trim(new char[]{'[',']'});
			string[] subPath = line.Split(new char[]{'\\'});
			// Split always returns at least one item, so this check does not fire.
			if (subPath.Length <= 0)
				throw new Exception(string.Format("Invalid registry file content: '{0}'",line));
			string rootKeyName = subPath[0];
			switch (rootKeyName)
			{
				case "HKEY_CLASSES_ROOT":
					registry.Location = QRegistry.QLocation.HKCRoot;
					break;
				case "HKEY_CURRENT_USER":
					registry.Location = QRegistry.QLocation.HKCURoot;
					break;
				case "HKEY_LOCAL_MACHINE":
					registry.Location = QRegistry.QLocation.HKLMRoot;
					break;
				// An unknown root name aborts the import, like any other invalid line.
				default:
					throw new Exception(string.Format("Invalid registry file content: '{0}'",rootKeyName));
            }
			registry.Section = string.Empty;
			if (subPath.Length > 1)
            {
				// Example: for HKEY_LOCAL_MACHINE\Software\A the section starts after
				// "HKEY_LOCAL_MACHINE\" and becomes Software\A.
				int start = rootKeyName.Length + 1; //to ignore the next char after the end of the root key name, we need to add 1.
				registry.Section = line.Substring(start);
            }
		}

		private void SetValue(QRegistry registry, string line)
        {
			// A line without '=' gives -1 and makes Substring throw.
			int idx = line.IndexOf('=');
			string nameHelper = line.Substring(0,idx).Trim();
			string name = nameHelper.Trim( new Char[] {(char) 0x22});
			string value = line.Substring(idx+1).Trim();
			// @ stands for the default value of the key, which has an empty name.
			if (name == "@")
				name = string.Empty;
			if (value.StartsWith("dword:"))
            {
				// The dword text is hexadecimal; example: dword:0000000a gives 10.
				int v = Convert.ToInt32(value.Substring(6),16);
				registry.Transfer(name, ref v, 0);
            }
			else if (value.StartsWith("\""))
            {
				// Strips the outer quotes, assuming the value ends with a quote.
				value = value.Substring(1,value.Length-2);
				AdjustString(ref value);
				registry.Transfer(name, ref value, string.Empty);
            }
            else throw new Exception(string.Format("Unsupported type of value: '{0}'",value));
        }

		private static void AdjustString(ref string text)
        {
			//note: Unescaping the string is wrong because among others
			//during the internal splits will not work;
			//instead we support only at minimum the two most important escape sequences
			text = text.Replace("\\\\","\\");
			// Replaces the doubled backslashes first, then the escaped quotes.
			text = text.Replace("\\\"","\"");
        }
    }
}
