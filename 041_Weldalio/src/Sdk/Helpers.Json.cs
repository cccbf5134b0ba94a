using System.Text.Json;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// A JSON property's value as text, as the live-show replies are read: a string's
        /// characters, nothing for null, else the value's JSON text (a number, a boolean, an
        /// object or an array).
        /// </summary>
        public static string CovertJsonToString(this JsonProperty item)
        {
            switch (item.Value.ValueKind)
            {
                case JsonValueKind.String:
                    return item.Value.GetString();
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return string.Empty;
                default:
                    return item.Value.GetRawText();
            }
        }
    }
}
