/*
 * Turns a comma-separated string into its trimmed, non-empty entries: null gives an empty array,
 * and " a, ,b" gives ["a", "b"].
 */
using System.Linq;

namespace VALNEVIK.Huxley.Utilities
{
    public static class StringUtility
    {
        public static string[] GetWordsFromCommerDelimited(string value)
        {
            if (value == null)
            {
                return new string[0];
            }

            return value.Split(',').Select(w => w.Trim()).Where(w => w.Length > 0).ToArray();
        }
    }
}
