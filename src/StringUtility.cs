/*
 * String helpers for null-or-empty tests, for shortening to a length with an optional marker or
 * dots, and for turning escape sequences into their characters.
 */
using System;

namespace Zentevo.Tools
{
	/// <summary>
	/// This class cannot be inherited
	/// </summary>
	public sealed class StringUtility
	{
		private StringUtility() {}

        public static bool IsNullOrEmpty(string text)
        {
            return (text == null || text == string.Empty);
        }

        public static string Cut(string source, int maxLength, bool displayCut)
        {
            // A maxLength at or above the length returns the source itself. Otherwise the marker
            // counts toward the limit: Cut("abcdef", 4, true) gives "abc~", and without the marker
            // the result is "abcd".
            int cutLength = (source.Length > maxLength) ? maxLength : source.Length;
            if (cutLength == source.Length)
                return source;
            if (cutLength == 0)
                return string.Empty;
            if (displayCut)
            {
                if (cutLength == 1)
                    return "~";
                return source.Substring(0, cutLength - 1) + "~";
            }

            return source.Substring(0, cutLength);
        }

        public static string Cut(string source, int maxLength)
        {
            return StringUtility.Cut(source, maxLength, false);
        }

	    public static string MaxTextLength(string s, int maxLength)
	    {
		    // The dots count inside maxLength, and a limit from 0 to 3 returns only as many dots
		    // as fit.
		    if( s.Length <= maxLength )
			    return s;

		    switch (maxLength) 
		    {
			    case 3: return "...";
			    case 2: return "..";
			    case 1: return ".";
			    case 0: return string.Empty;
		    }

		    // Example: "abcdef" with a maxLength of 5 keeps 2 characters and gives "ab...".
		    s = s.Substring( 0, maxLength - 3 );
		    s += "...";

		    return s;
	    }

        public static string ConvertToCSharpString(string s)
        {
            // Backslash pairs stand aside as U+FFFF first, so the backslash they give is not read
            // again as the start of "\t", "\n", "\r" or "\"".
            s = s.Replace("\\\\", "\uFFFF");
            // Other escape sequences, such as a backslash followed by 0, are left as written.
            s = s.Replace("\\t", "\t");
            s = s.Replace("\\n", "\n");
            s = s.Replace("\\r", "\r");
            s = s.Replace("\\\"", "\"");
            s = s.Replace("\uFFFF", "\\");
            return s;
        }
    }
}
