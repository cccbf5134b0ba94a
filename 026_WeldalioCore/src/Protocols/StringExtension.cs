using System;

namespace Weldalio.Core.Protocols
{

    /// <summary>
    /// String primitive extension
    /// </summary>
    public static partial class StringExtension
    {
        /// <summary>
        /// Whether a value indicates a no push update in a push response
        /// </summary>
        public static bool IsPushNoUpdate(this string value)
        {
            // Null and empty both mean no update, so an empty string can never be pushed as a real
            // value.
            return string.IsNullOrEmpty(value);
        }
    }
}
