using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using App.Dispatchers;
namespace KlineRequests
{
    /// <summary>
    /// 日内订阅K线
    /// </summary>
    [Weldalio.Serialization.Protocol("V4")]
    [ProtocolJsonGMSReq("multi_kline")]
    [ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
    class MultiKlineIntradayRequest : TrendQuoteParameters
    {
    }

    /// <summary>
    /// 夜盘多品种K线订阅
    /// </summary>
    [Weldalio.Serialization.Protocol("V4")]
    [ProtocolJsonGMSReq("multi_kline")]
    [ProtocolAdditionAttirbute("trade_class", "post_market", "req")]
    class MultiKlinePostMarketRequest : TrendQuoteParameters
    {
    }
}
