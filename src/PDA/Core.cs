using System;
using Microsoft.WindowsCE.Forms;

namespace Zentevo.Tools.PDA
{
    public class Core
    {
        private Version _version;

        public Core()
        {
            // get current os version
            _version = Environment.OSVersion.Version;
        }

        /// <summary>
        /// used for testing
        /// </summary>
        /// <param name="major"></param>
        /// <param name="minor"></param>
        public Core(int major, int minor)
        {
            _version = new Version(major, minor);
        }

        public static PlatformType Platform
        {
            get
            {
                // Compared upper-case and culture-invariant, so casing from the device does not
                // matter.
                switch (Core.PlatformName.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
                {
                    case "CEPC PLATFORM": return PlatformType.WindowsCENet;
                    case "POCKETPC": return PlatformType.PocketPC;
                    case "SMARTPHONE": return PlatformType.SmartPhone;
                }

                return PlatformType.Unknown;
            }
        }

        /// <summary>
        /// Gets the platform name (maximum of 31 characters). 
        /// </summary>
        public static string PlatformName
        {
            get
            {
                // You want to find out what platform the device is running on.
                try
                {
                    // 32 bytes hold at most 15 Unicode characters plus the terminator.
                    byte[] bResult = new byte[32];
                    // Pass the passed value and byte array to the SystemParametersInfo function.  
                    // SPI_GETPLATFORMNAME = 257
                    NativeMethods.SystemParametersInfo(257, bResult.Length, bResult, 0);
                    // The whole buffer is decoded; text after the first null is discarded below.
                    string sResult = System.Text.Encoding.Unicode.GetString(bResult, 0, bResult.Length);
                    // If no terminator lies in the buffer, IndexOf gives -1 and Substring throws,
                    // so the catch returns "Unknown".
                    return sResult.Substring(0, sResult.IndexOf("\0"));                    
                }
                catch
                {
                    return "Unknown";
                }
            }
        }

        /// <summary>
        /// Checks if the current platform is allowed to run the program
        /// </summary>
        /// <see cref="PlatformType"/>
        /// <param name="allowedPlatforms"></param>
        public static void PlatformCheck(PlatformType[] allowedPlatforms)
        {
            PlatformType platform = Core.Platform;
            // An empty array lets no platform pass, so the check always throws.
            foreach (PlatformType p in allowedPlatforms)
                if (platform == p)
                    return;

            throw new InvalidProgramException("Application was not built for this platform.");
        }

        public static string GetCompactFrameworkReleaseInformation(string versionNumber)
        {
            // Unknown versions give a two-element array of nulls, which the callers replace with
            // defaults.
            string release = GetCompactFrameworkInformation(versionNumber)[0];
            return (release != null) ? release : string.Empty;
        }

        public static string GetCompactFrameworkReleaseDate(string versionNumber)
        {
            string date = GetCompactFrameworkInformation(versionNumber)[1];
            return (date != null) ? date : "Unknown";
        }

        /// <summary>
        /// Index 0 holds the release name and index 1 the release date; the version must match
        /// exactly, all four parts.
        /// </summary>
        private static string[] GetCompactFrameworkInformation(string versionNumber)
        {
            switch (versionNumber)
            {
                case "1.0.2268.0": return new string[] { "1.0 RTM", "Late 2002" };
                case "1.0.3111.0": return new string[] { "1.0 SP1", "Unknown" };
                case "1.0.3316.0": return new string[] { "1.0 SP2", "Unknown" };
                case "1.0.4292.0": return new string[] { "1.0 SP3", "January 2005" };
                case "2.0.5238.0": return new string[] { "2.0 RTM", "October 2005" };
                case "2.0.6129.0": return new string[] { "2.0 SP1", "June 2006" };
                case "2.0.7045.0": return new string[] { "2.0 SP2", "March 2007" };
                case "3.5.7066.0": return new string[] { "3.5 Beta 1", "May 2007" };
                case "3.5.7121.0": return new string[] { "3.5 Beta 2", "Unknown" };
                case "3.5.7283.0": return new string[] { "3.5 RTM", "November 19, 2007" };
                case "3.7.8345.0": return new string[] { "3.7", "Unknown" };
            }
            return new string[2];
        }

        public OperatingSystemName OperatingSystem
        {
            get { return GetInfo().OperatingSystemName; }
        }

        public string Name
        {
            get { return GetInfo().Name; }
        }

        public string Codename
        {
            get { return GetInfo().Codename; }
        }

        // All of the Windows Mobile 6.0 devices on the market to date, regardless of hardware platform, run Windows CE 5.2.
        // Even though new hardware is out that runs a new version of Windows CE, it does not mean that Windows Mobile uses that new version.
        // To this day, Windows CE 5.2 is the official Windows CE version that Windows Mobile 6.0 is built on.

        private Info[] _info =
        {
            // see http://technet.microsoft.com/de-de/library/cc307608.aspx
            new Info(6, 0, OperatingSystemName.WindowsMobile7, "Windows Mobile 7.0", "Photon"),
            new Info(5, 2, OperatingSystemName.MicrosoftWindowsMobile6, "Microsoft Windows Mobile 6.0","Crossbow"),
            new Info(5, 1, OperatingSystemName.MicrosoftWindowsMobile5, "Microsoft Windows Mobile 5.0","Magneto"),
            new Info(5, 0, OperatingSystemName.WindowsCE50,"Windows CE 5.0","Macallan"),
            new Info(4, 21, OperatingSystemName.WindowsMobile2003SE,"Windows Mobile 2003 SE","Ozone Update"),
            new Info(4, 20, OperatingSystemName.WindowsMobile2003OrWindowsCE42,"Windows Mobile 2003 / Windows CE 4.2","McKendric, Ozone"),
            new Info(4, 2, OperatingSystemName.WindowsMobile2003OrWindowsCE42, "Windows Mobile 2003 / Windows CE 4.2","McKendric, Ozone"),
            new Info(4, 1, OperatingSystemName.WindowsCE41,"Windows CE 4.1","Jameson"),
            new Info(4, 0, OperatingSystemName.WindowsCE40OrWindowsCEDotNet,"Windows CE 4.0 / Windows CE .NET","Talisker"),
            new Info(3, 0, OperatingSystemName.MicrosoftPocketPC,"Microsoft Pocket PC","Cedar, Galileo, Rapier, Merlin, Stinger"),
            new Info(2, 12, OperatingSystemName.MicrosoftWindowsCE212,"Microsoft Windows CE 2.12","Unknown"),
            new Info(2, 11, OperatingSystemName.MicrosoftWindowsCE211,"Microsoft Windows CE 2.11","Wyvern, Jupiter, Orion, Hermes, Goldeneye"),
            new Info(2, 1, OperatingSystemName.MicrosoftWindowsCE21,"Microsoft Windows CE 2.1","Birch, Gryphon"),
            new Info(2, 0, OperatingSystemName.MicrosoftWindowsCE20,"Microsoft Windows CE 2.0","Mercury, Apollo"),
            new Info(1, 0, OperatingSystemName.MicrosoftWindowsCE10,"Microsoft Windows CE 1.0","Pegasus, Alder")
        };

        /// <summary>
        /// The first entry matching both major and minor wins; the table has no duplicate pairs, so
        /// order only reflects newest first.
        /// </summary>
        private Info GetInfo()
        {
            foreach(Info info in _info)
            {
                if (_version.Major == info.Major && _version.Minor == info.Minor)
                    return info;
            }

            // if not found, return an unknown
            return new Info(_version.Major, _version.Minor, OperatingSystemName.Unknown, "Unknown", "Unknown");
        }

        // Helper structure to avoid hardcoding stuff before we know better
        private struct Info
        {
            public int Major;
            public int Minor;
            public OperatingSystemName OperatingSystemName;
            public string Name;
            public string Codename;

            public Info(int major, int minor, OperatingSystemName operatingSystemName, string name, string codename)
            {
                this.Major = major;
                this.Minor = minor;
                this.OperatingSystemName = operatingSystemName;
                this.Name = name;
                this.Codename = codename;
            }
        }
    }
}
