/*
 * Reads JSON values bound to object as plain values instead of the serializer's default
 * JsonElement. Integers that fit become long, other numbers double, strings string, and true or
 * false bool. Objects and arrays stay as a cloned JsonElement, and any other token kind throws
 * JsonException. Writing serializes each value by its runtime type.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.DataApi
{
    public class ObjectToActualTypeConverter : JsonConverter<object>
    {
        public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return ReadValue(ref reader);
        }

        static object ReadValue(ref Utf8JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.Null:
                    return null;
                case JsonTokenType.Number:
                    {
                        // Example: 42 reads as long 42, while 1.5 or 1e30 fails TryGetInt64 and
                        // reads as double.
                        if (reader.TryGetInt64(out var l))
                        {
                            return l;
                        }
                        else
                        {
                            return reader.GetDouble();
                        }
                    }
                case JsonTokenType.String:
                    return reader.GetString();
                case JsonTokenType.True:
                    return true;
                case JsonTokenType.False:
                    return false;
                case JsonTokenType.StartObject:
                    // Clone copies the element out of the parsed document, so it stays valid after
                    // the document is gone.
                    return JsonDocument.ParseValue(ref reader).RootElement.Clone();
                case JsonTokenType.StartArray:
                    return JsonDocument.ParseValue(ref reader).RootElement.Clone();
                default:
                    throw new JsonException("Unsupported token");
            }
        }

        public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
        {
            // The runtime type lets the serializer use that type's own handling rather than this
            // converter; a null value is passed as object.
            JsonSerializer.Serialize(writer, value, value?.GetType() ?? typeof(object), options);
        }
    }
}
