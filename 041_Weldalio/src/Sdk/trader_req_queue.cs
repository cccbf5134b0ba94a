namespace Weldalio.Sdk
{
    /// <summary>A message for the order client: its command, the stock it is about and its XML.</summary>
    public class trader_req_queue
    {
        public string str_cmd { get; set; }

        public string str_StockCode { get; set; }

        public string str_XMLData { get; set; }
    }
}
