/*
 * Adds a string extension that parses plain digits with invariant culture, returning 0 with
 * succeded false otherwise.
 */
using System.Globalization;

namespace JalveBex
{
    internal static class Extensions
    {
        public static int ToMyInteger( this string txt, out bool succeded)
        {
            succeded = int.TryParse(txt, NumberStyles.None, CultureInfo.InvariantCulture, out int int_value);
            return int_value;
        }

    }
}
