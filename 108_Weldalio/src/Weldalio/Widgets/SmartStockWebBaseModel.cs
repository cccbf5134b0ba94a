/*
 * Shared status fields; the property names already match the JSON keys, so no JsonPropertyName is
 * needed.
 */
namespace Weldalio.Widgets
{
    public class SmartStockWebBaseModel
    {
        public int rt { get; set; }

        public int status_code { get; set; }
        public string status_msg { get; set; }
    }
}
