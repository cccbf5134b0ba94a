using System;
using System.Collections.Generic;

namespace Product.B2B
{
    /// <summary>
    /// The order client's key=value text, read by <see cref="IntradeUtility"/>, in a file of its own: it needs none of
    /// the order client's data fields that the rest of the class waits for.
    /// </summary>
    public static partial class IntradeUtility
    {
        /// <summary>
        /// Parses "key=value" pairs separated by comma, semicolon, CR or LF into a case-insensitive
        /// map. Null or empty input gives an empty map, and any exception also yields whatever was
        /// parsed so far.
        /// </summary>
        public static Dictionary<string, string> ParseText(string pszBuffer)
        {
            var dic = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            try
            {
                if (string.IsNullOrEmpty(pszBuffer))
                    return dic;

                var parts = pszBuffer.Split(new char[] { ',', '\r', '\n', ';' });
                foreach (var item in parts)
                {
                    // Only the text between the first and second '=' is kept as the value, so
                    // "a=b=c" stores "b". Pairs with an empty key or value are dropped, and a
                    // repeated key keeps the last value.
                    var kv = item.Split('=');
                    if (kv.Length >= 2)
                    {
                        var key = kv[0];
                        var val = kv[1];
                        if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(val))
                        {
                            dic[key] = val;
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
            return dic;
        }
    }
}
