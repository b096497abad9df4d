using IS.DaldeNia.Core.Data;
using System;

namespace IS.DaldeNia.BLL.NSI.Print.Helper
{
    public class ReportPrintHelper
    {
        /// <summary>
        /// Cuts a line for a printed form at the last space or comma before position count.
        /// Example: "Ivanov, Petr" with count 8 breaks after the comma and gives "Ivanov,". A text that
        /// is empty, blank or no longer than count comes back unchanged.
        /// </summary>
        public static string GetFirstTillWhitespace(string s, int count)
        {
            if (!string.IsNullOrWhiteSpace(s) && count < s.Length)
            {
                int i;
                int cnt = count > s.Length ? s.Length : count;

                for (i = cnt - 1; i > 0; i--)
                {
                    if (s[i] == ' ' || s[i] == ',')
                        break;
                }

                // A break at index 3 or less would leave too short a piece, so the text is cut
                // hard at count instead.
                if (i > 3)
                    return s.Substring(0, i).Trim();

                if (cnt > 0)
                    return s.Substring(0, cnt).Trim();

                return " ";
            }
            return s;
        }

        /// <summary>
        /// Returns what follows the first piece, optionally limited to maxRestLength characters.
        /// Zero means no limit. A blank input gives a single space.
        /// </summary>
        public static string GetRestFromWhitespace(string s, int maxFirstSubstringLength, int maxRestLength = 0)
        {
            if (!string.IsNullOrWhiteSpace(s))
            {
                string firstSubstring = GetFirstTillWhitespace(s, maxFirstSubstringLength);

                // Trim can shorten the first piece, so the offset used here may leave a character
                // at the start of the rest, which the final Trim then removes.
                if (firstSubstring.Length == s.Length)
                    return string.Empty;

                int cnt = (maxRestLength == 0 || maxRestLength > s.Length - firstSubstring.Length) ? s.Length - firstSubstring.Length : maxRestLength;

                return s.Substring(firstSubstring.Length, cnt).Trim();
            }
            return " ";
        }
    }
}
