using System;

namespace VALNEVIK.Huxley.Core.Extensions
{
    public static class StringExtensions
    {
        // SQL CHARINDEX: 1-based position of find in s; 0 when either is empty or find is absent.
        public static int DbCharIndex(this string s, string find)
        {
            if (string.IsNullOrEmpty(s) || string.IsNullOrEmpty(find))
            {
                return 0;
            }

            return s.IndexOf(find, StringComparison.OrdinalIgnoreCase) + 1;
        }

        // SQL SUBSTRING: 1-based start; a start before 1 eats into the length; past the end gives "".
        public static string DbSubString(this string s, int start, int length)
        {
            if (s == null)
            {
                return null;
            }

            int end = start + length;
            if (start < 1)
            {
                start = 1;
            }

            if (end <= start || start > s.Length)
            {
                return string.Empty;
            }

            if (end > s.Length + 1)
            {
                end = s.Length + 1;
            }

            return s.Substring(start - 1, end - start);
        }
    }
}
