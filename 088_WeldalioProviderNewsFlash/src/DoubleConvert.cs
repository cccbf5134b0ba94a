using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Provider.NewsFlash
{
    /// <summary>
    /// Reads a count that the service gives as a number or as numeric text; null, empty or other
    /// text reads as NaN (the value the counts start with). Writes the number back.
    /// </summary>
    internal class DoubleConvert : JsonConverter<double>
    {
        public override double Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Number)
                return reader.GetDouble();
            if (reader.TokenType == JsonTokenType.String
                && double.TryParse(reader.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                return value;
            reader.Skip();
            return double.NaN;
        }

        public override void Write(Utf8JsonWriter writer, double value, JsonSerializerOptions options)
        {
            writer.WriteNumberValue(value);
        }
    }
}
