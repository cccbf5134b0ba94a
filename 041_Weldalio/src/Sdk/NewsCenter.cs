namespace Weldalio.Sdk
{
    /// <summary>
    /// The news requests the charts and news widgets use (the candle pack's K-line notices, the
    /// research report selector, the news boxes): the SDK's <see cref="NewsRequest"/>, which a
    /// product replaces with its own (the B2B product's gives the items its page links).
    /// </summary>
    public class NewsCenter
    {
        public static NewsRequest Instanse { get; set; } = new NewsRequest();
    }
}
