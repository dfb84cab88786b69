/*
 * Formats byte counts as text in megabytes, kilobytes or bytes, using 1024-based units.
 */
namespace Zentevo.Tools
{
    public class StringSizeInfo
    {
        public static string MB2(long sizeinbytes)
        {
            double div = 1024 * 1024;
            // Double division keeps the fraction: 1572864 bytes gives 1.5, shown as "1.50 MB" with
            // the current culture's separators.
            double res = sizeinbytes / div;
            return res.ToString("n2") + " MB";
        }

        public static string KB(long sizeinbytes)
        {
            if (sizeinbytes == 0)
                return "0 KB";

            long div = 1024;
            // Integer division truncates, so 2047 bytes shows as "1 KB". The check below rounds
            // any count from 1 to 1023 up to "1 KB".
            long res = sizeinbytes / div;
            if (res == 0)
                return "1 KB";

            return res.ToString("n0") + " KB";
        }

        public static string B(long sizeinbytes)
        {
            // Both 0 and 1 take the singular word.
            string word = (sizeinbytes == 0 || sizeinbytes == 1) ? "byte" : "bytes";
            return sizeinbytes.ToString("n0") + " " + word;
        }
    }
}
