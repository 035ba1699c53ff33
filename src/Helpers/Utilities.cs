/*
 * Formats byte counts for display in the largest unit that fits.
 */
using System;

namespace Acquisition.Helpers
{
    public static class Utilities
    {
        static readonly string[] SizeSuffixes = { "bytes", "KB", "MB", "GB", "TB" };

        /// <summary>A byte count in its largest unit under 1024, e.g. 1536 gives "1.5 KB".</summary>
        public static string SizeSuffix(long value, int decimalPlaces = 1)
        {
            // A negative count is formatted by its magnitude with a leading minus.
            if (value < 0)
                return "-" + SizeSuffix(-value, decimalPlaces);

            var magnitude = 0;
            decimal size = value;
            // The loop stops at TB, so larger values stay in TB with numbers above 1024.
            while (size >= 1024 && magnitude < SizeSuffixes.Length - 1)
            {
                size /= 1024;
                magnitude++;
            }
            // The "0.#" pattern drops trailing zeros: 1024 gives "1 KB" and 1536 gives "1.5 KB".
            return Math.Round(size, decimalPlaces).ToString("0." + new string('#', decimalPlaces)) + " " + SizeSuffixes[magnitude];
        }
    }
}
