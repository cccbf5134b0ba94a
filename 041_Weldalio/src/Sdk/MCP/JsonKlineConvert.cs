/*
 * Serializes a FieldValue for Json.NET as an object whose "value" member is the wrapped value's
 * text; the "IsBad" and "IsNull" members appear only when true. Reading is not supported.
 */
using Weldalio.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Weldalio.Sdk.MCP
{
    public class JsonKlineConvert : JsonConverter<FieldValue>
    {
        public override void WriteJson(JsonWriter writer, FieldValue value, JsonSerializer serializer)
        {
            JObject jo = new();
            // The value is always written as a string, whatever its type, so readers of this JSON
            // must parse it back themselves.
            jo["value"] = value.value.ToString();
            // Each flag is written only when true, so a healthy, non-null value yields just
            // {"value": ...}.
            if (value.IsBad)
            {
                jo["IsBad"] = value.IsBad;
            }

            if (value.IsNull)
            {
                jo["IsNull"] = value.IsNull;
            }

            jo.WriteTo(writer);
        }

        public override FieldValue ReadJson(
            JsonReader reader,
            Type objectType,
            FieldValue existingValue,
            bool hasExistingValue,
            JsonSerializer serializer
        )
        {
            throw new NotImplementedException("ReadJson not implemented for FieldValueConverter");
        }
    }
}
