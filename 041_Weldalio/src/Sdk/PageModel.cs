/*
 * Gateway payload shapes for page requests: PageModel pairs an operation page type with free-form
 * data, and PageCell names a target page or stock.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Sdk
{
    public class PageModel : IGatewayData
    {
        [JsonPropertyName("operation_page_type")]
        public OperationPageType? PageType { get; set; }

        [JsonPropertyName("data")]
        public object? Data { get; set; }
    }

    public class PageCell
    {
        [JsonPropertyName("page_name")]
        public string PageName { get; set; }

        [JsonPropertyName("stock")]
        public StockModel Stock { get; set; }
    }
}
