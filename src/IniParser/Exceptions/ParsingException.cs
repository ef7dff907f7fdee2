using System;

namespace IniParser.Exceptions
{
	/// <summary>
	/// Exception that indicates an error has occurred while parsing the file
	/// </summary>
	public class ParsingException : Exception
	{
	    /// <summary>
	    /// Creates a new instance of the class.
	    /// </summary>
	    /// <param name="msg">The exception message.</param>
	    public ParsingException(string msg)
            : base("Parsing Error: " + msg)
        {
        }

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="msg">The exception message.</param>
        /// <param name="innerException">The cause of this exception</param>
        public ParsingException(string msg, Exception innerException)
           : base("Parsing Error: " + msg, innerException)
        {
        }
    }
}
