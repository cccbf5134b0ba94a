using System;
using System.Globalization;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Base of the watch assistant's config items whose values are kept as text with a type name
    /// beside them ("int", "bool", ...). A type name is read as the C# keyword of that type, in
    /// any case (int, long, float, double, decimal, bool); any other name keeps the text as it is.
    /// Numbers are read and written in the invariant culture.
    /// </summary>
    public abstract class DynamicParameterBase
    {
        /// <summary>The text read as a value of the named type; null for null text.</summary>
        protected dynamic GetValue(string value, string type)
        {
            if (value == null)
            {
                return null;
            }
            switch (type?.ToLowerInvariant())
            {
                case "int": return int.Parse(value, CultureInfo.InvariantCulture);
                case "long": return long.Parse(value, CultureInfo.InvariantCulture);
                case "float": return float.Parse(value, CultureInfo.InvariantCulture);
                case "double": return double.Parse(value, CultureInfo.InvariantCulture);
                case "decimal": return decimal.Parse(value, CultureInfo.InvariantCulture);
                case "bool": return bool.Parse(value);
                default: return value;
            }
        }

        /// <summary>The value as the text GetValue reads back under the same type name.</summary>
        protected string SetValue(dynamic value, string type)
        {
            return value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString();
        }
    }
}
