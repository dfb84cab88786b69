/*
 * Static helpers that build or tidy path strings by text alone; only IsDirectory touches the file
 * system. Paths come out with backslash separators, and Combine produces a protocol form with
 * forward slashes.
 */
using System;
using System.IO;

namespace Zentevo.Tools
{
    /// <summary>
    /// This class cannot be inherited
    /// </summary>
    public sealed class Directory
    {
        private Directory() { }

        public static string ChangeTo(string currentDirectory, string changeToDirectory)
        {
            // Trailing separators are trimmed, so ".." drops the last folder name, not an empty token.
            string[] tokenList = currentDirectory.TrimEnd(new char[] { '\\', '/' }).Split(new char[] { '\\', '/' });
            // Empty tokens from a leading or doubled separator are skipped below, and each kept
            // token gets a "\" in front, so the result always starts with a backslash even when
            // the input used "/".
            string newDirectory = string.Empty;
            
            // Only the exact text ".." steps up a level; anything else, "." included, is appended
            // as one name.
            if (changeToDirectory == "..")
            {
                // currentDir = \test1\test2
                // changeTo   = ..
                // result     = \test1
                for (int i = 0; i < tokenList.Length - 1; i++)
                    if (tokenList[i].Length > 0)
                        newDirectory += "\\" + tokenList[i];
                // Stepping up from one level, as with \test1 split into "" and "test1", leaves
                // nothing to join, so the root \ is returned.
                if (newDirectory.Length == 0)
                    newDirectory = "\\";
            }
            else
            {
                // currentDir   = \test1\test2
                // changeTo   = test3
                // result     = \test1\test2\test3
                foreach (string s in tokenList)
                    if (s.Length > 0)
                        newDirectory += "\\" + s;
                newDirectory += "\\" + changeToDirectory;
            }
            return newDirectory;
        }

        public static string AdjustPath(string path)
        {
            path = path.Replace("/", "\\");
            // A single Replace pass does not merge longer runs, because three backslashes become
            // two, so the loop repeats until none are doubled. For example, "a//b/" becomes a\b\
            // and then a\b after the trim.
            while (path.IndexOf("\\\\") >= 0)
                path = path.Replace("\\\\", "\\");
            // The trim also turns a root of just \ into an empty string.
            return path.TrimEnd(new char[] { '\\' });
        }

        public static bool IsDirectory(string path)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            return dirInfo.Exists;
        }

        public static string Combine(string protocol, params string[] names)
        {
            protocol = protocol.Replace("\\", string.Empty);
            protocol = protocol.Replace(":", string.Empty);
            protocol = protocol.Replace("/", string.Empty);

            string ret = protocol + "://";
            string s;
            foreach (string name in names)
            {
                s = name;
                s = s.Replace("\\", string.Empty);
                s = s.Replace("/", string.Empty);
                ret += s + "/";
            }

            return ret;
        }
    }
}
