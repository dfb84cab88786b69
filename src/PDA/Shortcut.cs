using System;
using System.Text;
using System.IO;

namespace Zentevo.Tools.PDA
{
	/// <summary>
	/// Represents a the shortcut API used on Windows Mobile.
	/// </summary>
	public class Shortcut
	{
		/// <summary>
		/// Gets the target of a given shortcut.
		/// </summary>
		/// <param name="shortcut">The shortcut</param>
		/// <returns>The target of the shortcut</returns>
		public static string GetTarget(string shortcut)
		{
			// Reads only the first line; the target follows the first '#', with quotes removed.
			using (StreamReader sr = new StreamReader(shortcut, Encoding.Default))
			{
				String line = sr.ReadLine();
				line = line.Substring(line.IndexOf('#') + 1);
				line = line.Replace("\"", string.Empty);
				// HACK : ignore call arguments
				int pos = line.IndexOf('?');
				// Arguments after '?' are dropped; a '?' at position 0 is left in place.
				if (pos > 0)
				{
					string[] s = line.Split('?');
					line = s[0];
				}
				// A target starting with ':' is looked up under the shell registry key, falling
				// back to the text itself.
				if (line.StartsWith(":"))
				{
					QRegistry reg = new QRegistry();
					reg.Location = QRegistry.QLocation.HKLMRoot;
					reg.Mode = QRegistry.QMode.Read;
					reg.Section = @"SOFTWARE\Microsoft\Shell\Rai\" + line;
					string result = line;
					reg.Transfer("1", ref line, result);
				}
				return line;
			}
		}

		/// <summary>
		/// Gets the target of a given URL shortcut.
		/// </summary>
		/// <param name="shortcut">The shortcut</param>
		/// <returns>The target of the shortcut</returns>
		public static string GetTargetURL(string shortcut)
		{
			using (StreamReader sr = new StreamReader(shortcut, Encoding.Default))
			{
				string line;
				// Stops at the first empty line, so a URL entry after a blank line is never found.
				while ((line = sr.ReadLine()) != null && line != string.Empty)
				{
					if (line.StartsWith("URL="))
					{
						return line.Substring(4);
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Creates a shortcut of a given target.
		/// </summary>
		/// <param name="name">The target</param>
		/// <param name="shortcutname">The name of the shortcut</param>
		/// <returns>True if successful, false otherwise.</returns>
		public static bool CreateShortcut(string name, string shortcutname)
		{
			// Writes the target's length, '#', then the quoted target, e.g. "\Windows\a.exe"
			// becomes 14#"\Windows\a.exe".
			string linkText = string.Format("{0}#\"{1}\"", name.Length, name);
			try
			{
				using (StreamWriter sw = new StreamWriter(shortcutname, false, Encoding.Default))
				{
					sw.Write(linkText);
					sw.Flush();
				}
			}
			catch (Exception)
			{
				// Any write failure is reported as false rather than thrown.
				return false;
			}
			return true;
		}
	}
}
