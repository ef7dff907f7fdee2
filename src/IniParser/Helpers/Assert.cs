/*
 * Returns true when the string contains no space character. Tabs and other whitespace still pass,
 * and a null string throws.
 */
using System;

namespace IniParser.Helpers
{
	/// <summary>
	/// Utility class to check values
	/// </summary>
    static class Assert
	{
        /// <summary>
        /// Asserts that a string does not contain a blank space
        /// </summary>
        /// <param name="s">String with no blank spaces</param>
        static internal bool StringHasNoBlankSpaces(string s)
        {
            return (s.Contains(" ") == false);
        }
	}
}
