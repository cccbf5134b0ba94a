namespace Weldalio.Sdk
{
    /// <summary>A message for the order client: its command, the stock it is about and its XML.</summary>
    public class trader_req_queue
    {
        public string str_cmd { get; set; }

        public string str_StockCode { get; set; }

        public string str_XMLData { get; set; }

        /// <summary>How the quote side called the order window (the message's <c>hq_callway</c>), kept for the replay.</summary>
        public string HqCallway { get; set; }
    }
}
