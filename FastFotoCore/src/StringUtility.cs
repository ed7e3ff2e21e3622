namespace FastFotoCore
{
    using System;

    using FastFotoCore.Utils;

    /// <summary>
    /// String helpers for removing substrings and checking year values.
    /// </summary>
    public static class StringUtility
    {
        /// <summary>
        /// Removes all metioned substrings from a string.
        /// </summary>
        /// <param name="stringRemoveFrom">The string to remove a substrings from.</param>
        /// <param name="substrings">A list of substrings to remove.</param>
        /// <returns>string without substrings</returns>
        public static string RemoveAllSubstrings(string stringRemoveFrom, params string[] substrings)
        {
            string result = stringRemoveFrom;
            foreach (string substring in substrings)
            {
                // Searches again after each removal, so a match formed by joining the remaining
                // parts is removed too: removing "ab" from "aabb" gives "".
                int index = result.IndexOf(substring);
                while (index >= 0)
                {
                    result = result.Remove(index, substring.Length);
                    index = result.IndexOf(substring);
                }
            }

            return result;
        }

        /// <summary>
        /// Removes all metioned substrings copies from a string.
        /// 
        /// Example 1:
        ///     string srcString = " Authorization   faster   smarter     and  better     ";
        ///     string removedCopiesString = StringUtility.RemoveRepeatedSubstringCopies(srcString, " ");
        ///     removedCopiesString equals " Authorization faster smarter and better "
        ///     
        /// Example 2: 
        ///     string srcString = " Authorization faster   smarter     and  better     ";
        ///     string removedCopiesString = StringUtility.RemoveRepeatedSubstringCopies(srcString, " ");
        ///     removedCopiesString equals " Authorization faster smarter and better "
        /// </summary>
        /// <param name="stringRemoveFrom">The string to remove a substrings from.</param>
        /// <param name="substrings">A list of substrings to remove.</param>
        /// <returns>string without repeated substrings copies</returns>
        public static string RemoveRepeatedSubstringCopies(string stringRemoveFrom, params string[] substrings)
        {
            // Keeps the first of each run of adjacent copies; runs are found by checking that the
            // next copy starts right where the current one ends.
            string ret = stringRemoveFrom;
            foreach (string substring in substrings)
            {
                int index = ret.IndexOf(substring);
                while (index >= 0)
                {
                    // Starting at index + 1 can find an overlapping copy; it is not adjacent, so
                    // it becomes the next run start.
                    int copyIndex = ret.IndexOf(substring, index + 1);
                    // Each removal shifts the following text left, so the next adjacent copy again
                    // starts at index + substring.Length.
                    while (copyIndex >= 0 && index == copyIndex - substring.Length)
                    {
                        ret = ret.Remove(copyIndex, substring.Length);
                        copyIndex = ret.IndexOf(substring, index + 1);
                    }

                    // A negative copyIndex ends the scan for this substring.
                    index = copyIndex;
                }
            }

            return ret;
        }

        /// <summary>
        /// Determines is a given string is valid as a year.
        /// </summary>
        /// <param name="strYear">year that should be validated.</param>
        /// <returns>validation result.</returns>
        public static bool IsYearValid(string strYear)
        {
            // Accepts "1987" or a decade such as "1980s"; null, empty and other lengths are
            // invalid.
            bool isValid = false;

            if (!string.IsNullOrEmpty(strYear))
            {
                if (strYear.Length == 4)
                {
                    int year;
                    if (int.TryParse(strYear, out year))
                    {
                        // Years later than the current year are rejected, and "0000" is rejected
                        // by the positive check.
                        isValid = year > 0 && year <= DateTime.Now.Year;
                    }
                }
                else
                {
                    int decadeYear;
                    if (strYear.Length == 5 && strYear[4] == 's' && int.TryParse(strYear.Substring(0, 4), out decadeYear))
                    {
                        // A decade must be a multiple of ten, so "1985s" is invalid; "2020s" stays
                        // valid through the whole decade's first year onward.
                        isValid = decadeYear > 0 && decadeYear <= DateTime.Now.Year && decadeYear % 10 == 0;
                    }
                }
            }

            return isValid;
        }
    }
}
