/*
 * These types convert small data models to and from JSON with System.Text.Json. Each model derives
 * from BlazerJsonModeBase of itself, so the inherited static helpers return that model's type. The
 * JsonPropertyName attributes set the lowercase keys used on the wire. The extension method writes
 * a sequence of such models as one JSON array.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace ZenveFen.NET.SDK
{
    public static class BlazerJsonModeBaseExtension
    {
        /// <summary>
        /// Returns string.Empty unless the sequence object also implements IEnumerable&lt;T&gt;. A
        /// List&lt;SelfSecurityMode&gt; passes this test through covariance and is written as an
        /// array that uses SelfSecurityMode's property names. A list typed as
        /// List&lt;BlazerJsonModeBase&lt;SelfSecurityMode&gt;&gt; does not pass, and gives an empty
        /// string.
        /// </summary>
        public static string SerializerArrayToJson<T>(this IEnumerable<BlazerJsonModeBase<T>> blazerJsonModeBases)
        {
            if (blazerJsonModeBases is IEnumerable<T> values)
            {
                return JsonSerializer.Serialize(values);
            }

            return string.Empty;
        }
    }

    public abstract class BlazerJsonModeBase<T>
    {
        /// <summary>
        /// JsonSerializer throws ArgumentNullException for null input and JsonException for
        /// malformed JSON. The literal JSON text null gives a null result.
        /// </summary>
        public static T DeserializeFromJson(string jsonStr)
        {
            return JsonSerializer.Deserialize<T>(jsonStr);
        }

        /// <summary>
        /// Expects a JSON array such as [{"code":"1"}], and returns one element per array entry.
        /// </summary>
        public static T[] DeserializeArrayFromJson(string jsonStr)
        {
            return JsonSerializer.Deserialize<T[]>(jsonStr);
        }
    }

    public class SelfSecurityMode : BlazerJsonModeBase<SelfSecurityMode>
    {
        [System.Text.Json.Serialization.JsonPropertyName("market")]
        public string Market { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("code")]
        public string Code { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }
    }

    public class SelfStockExMode : BlazerJsonModeBase<SelfStockExMode>
    {
        [System.Text.Json.Serialization.JsonPropertyName("code")]
        public string Code { get; set; }

        /// <summary>
        /// Unlike SelfSecurityMode, this model's market is numeric. Under default System.Text.Json
        /// settings a quoted value such as "1" makes deserialization throw.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("market")]
        public short Market { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("showcode")]
        public string ShowCode { get; set; }
    }

    public class TransferData : BlazerJsonModeBase<TransferData>
    {
        [System.Text.Json.Serialization.JsonPropertyName("key")]
        public string Key { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("value")]
        public string Value { get; set; }
    }

    public class SetWindowInfoMode : BlazerJsonModeBase<SetWindowInfoMode>
    {
        [System.Text.Json.Serialization.JsonPropertyName("width")]
        public int Width { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("height")]
        public int Height { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("title")]
        public string Title { get; set; }

        /// <summary>
        /// Maps the JSON key topmost, which must be a JSON true or false.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("topmost")]
        public bool Topmost { get; set; }

    }
}
