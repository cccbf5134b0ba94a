using Newtonsoft.Json;

namespace Weldalio.Core.Protos
{
    /// <summary>
    /// One entry of the futures watch list as the cloud store's file holds it (a JSON array of
    /// these): the security's name, code and old market id.
    /// </summary>
    public class SelfCode
    {
        [JsonProperty("stockName")]
        public string StockName { get; set; }

        [JsonProperty("stockCode")]
        public string StockCode { get; set; }

        [JsonProperty("stockMarket")]
        public short? StockMarket { get; set; }
    }
}
