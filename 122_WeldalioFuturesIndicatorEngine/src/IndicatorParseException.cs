/*
 * Exception for a failed indicator parse, carrying a message and the line number of the error.
 */
using System;

namespace Weldalio.Futures.IndicatorEngine
{
    public class IndicatorParseException: Exception
    {
        public IndicatorParseException(string message, int errorLineNumber)
            : base(message)
        {
            this.ErrorLineNumber = errorLineNumber;
        }

        /// <summary>
        /// Has a public setter, so the line can be changed after construction.
        /// </summary>
        public int ErrorLineNumber { get; set; }
    }
}
