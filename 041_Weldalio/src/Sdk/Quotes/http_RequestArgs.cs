namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks for the text at a URL; the reply is an http_ReplyData.
    /// </summary>
    public class http_RequestArgs : RequestArgs
    {
        public http_RequestArgs(string url)
        {
            this.url = url;
        }

        public string url { get; }

        public override bool IsBad
        {
            get { return string.IsNullOrEmpty(url); }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new HttpRequest(url, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// The text an http_RequestArgs request got back.
    /// </summary>
    public class http_ReplyData : ReplyData
    {
        public http_ReplyData(string data)
        {
            this.data = data;
        }

        public string data { get; }
    }
}
