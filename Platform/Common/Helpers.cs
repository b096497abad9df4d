using System;
using System.Linq;

namespace IS.DaldeNia.Platform.Common
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// The message of the exception and of each inner exception, one per line.
        /// </summary>
        public static string GetFullMessage(Exception e)
        {
            var message = e.Message;
            for (var inner = e.InnerException; inner != null; inner = inner.InnerException)
            {
                message += Environment.NewLine + inner.Message;
            }

            return message;
        }
    }

    public static class DateHelper
    {
        /// <summary>
        /// The earliest date the system works with.
        /// </summary>
        public static readonly DateTime GtnBeginDate = new DateTime(2000, 1, 1);

        public static DateTime? StartOfDay(DateTime? date)
        {
            return date?.Date;
        }

        /// <summary>
        /// The last millisecond of the day.
        /// </summary>
        public static DateTime? EndOfDay(DateTime? date)
        {
            return date?.Date.AddDays(1).AddMilliseconds(-1);
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Latin letters that look like Cyrillic ones, as on a number plate, and their Cyrillic twins.
        /// </summary>
        private const string LatinLookAlikes = "ABEKMHOPCTYXabekmhopctyx";
        private const string CyrillicLookAlikes = "АВЕКМНОРСТУХавекмнорстух";

        private static bool IsCyrillic(char c)
        {
            return (c >= '\u0400' && c <= '\u04FF') && char.IsLetter(c);
        }

        private static bool IsLatin(char c)
        {
            return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
        }

        /// <summary>
        /// True when the text has both Cyrillic and Latin letters.
        /// </summary>
        public static bool isCyrillicAndLatin(this string s)
        {
            return s.Any(IsCyrillic) && s.Any(IsLatin);
        }

        /// <summary>
        /// The 0-based index of the first letter whose alphabet differs from the first letter's;
        /// -1 when there is none.
        /// </summary>
        public static int FindFirstDifferentAlphabetSymbol(this string s)
        {
            int first = s.ToList().FindIndex(c => IsCyrillic(c) || IsLatin(c));
            if (first < 0)
            {
                return -1;
            }

            bool cyrillic = IsCyrillic(s[first]);
            return s.ToList().FindIndex(first, c => cyrillic ? IsLatin(c) : IsCyrillic(c));
        }

        public static bool HasLatinSymbol(this string s)
        {
            return s.Any(IsLatin);
        }

        /// <summary>
        /// Replaces Latin letters that look like Cyrillic ones by those, e.g. "AB" by "АВ".
        /// </summary>
        public static string TranslitToCyrillic(this string s)
        {
            return new string(s.Select(c => LatinLookAlikes.IndexOf(c) >= 0 ? CyrillicLookAlikes[LatinLookAlikes.IndexOf(c)] : c).ToArray());
        }
    }
}
