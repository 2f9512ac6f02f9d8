/*
 * Formats numbers with thousand suffixes, and durations in hours, minutes and seconds, as short
 * interface strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Lorlara
{
    public static class NumberDisplay
    {
        static readonly string[] suffixes = { "", "K", "M", "B", "T", "Q" };

        // wholeNumber: at most 4 digits and one letter, as UserInterface.UpdateCoinDisplayFromGameManager parses it back.
        public static string GetDisplay(double value, bool wholeNumber = false)
        {
            int tier = 0;
            double limit = wholeNumber ? 10000 : 1000;
            // Each step divides by 1000 and moves one suffix up, stopping at the last suffix. For
            // example, 1234567 becomes 1.234567 with M and shows as 1.23M; with wholeNumber, the
            // 10000 limit stops at 1234.567 with K, which shows as 1234K.
            while (Math.Abs(value) >= limit && tier < suffixes.Length - 1)
            {
                value /= 1000;
                tier++;
            }

            // This truncates and never rounds up, so 1.239 shows as 1.23.
            value = wholeNumber ? Math.Truncate(value) : Math.Truncate(value * 100) / 100;
            return value.ToString(wholeNumber ? "0" : "0.##", CultureInfo.InvariantCulture) + suffixes[tier];
        }

        public static string GetTimeFormat(float seconds, bool showSeconds = false)
        {
            // Negative times show as 0s. For example, 3725 seconds gives "1h 2m", or "1h 2m 5s"
            // with showSeconds.
            long total = (long)Math.Max(0f, seconds);
            List<string> parts = new List<string>();
            if (total >= 3600)
            {
                parts.Add(total / 3600 + "h");
            }
            if (total % 3600 >= 60)
            {
                parts.Add(total / 60 % 60 + "m");
            }
            // Seconds appear on their own under a minute, so 0 gives "0s". Otherwise they appear
            // only with showSeconds and only when the time is not a whole minute, so 3600 stays
            // "1h".
            if (total < 60 || (showSeconds && total % 60 > 0))
            {
                parts.Add(total % 60 + "s");
            }
            return string.Join(" ", parts);
        }
    }
}
