namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks for the risk-avoidance (negative) stock pool's text, the JSON list of pooled stocks with their
    /// reasons and periods, at the address 108's OneColSecurityV2Grid reads the same pool from; the reply
    /// is an InfoServerFileReplyData holding that text.
    /// </summary>
    public class InfoTextRequestArgs : RequestArgs
    {
        public string url { get; } = "http://ai.stockpool.example/transfer/transfer/get?unique=1&allfields=1&level=A";

        public override bool IsBad
        {
            get { return false; }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new HttpRequest(url, reply => reply_handler(new InfoServerFileReplyData(((http_ReplyData)reply).data)), fail_handler);
        }
    }
}
