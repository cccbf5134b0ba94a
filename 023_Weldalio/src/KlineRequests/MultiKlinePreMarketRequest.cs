using App.Dispatchers;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
namespace KlineRequests
{
    /// <summary>
    /// 订阅盘前实时多品种k线事件
    /// </summary>
    [Weldalio.Serialization.Protocol("V4")]
    [ProtocolJsonGMSReq("multi_kline")]
    [ProtocolAdditionAttirbute("trade_class", "pre_market", "req")]
    class MultiKlinePreMarketRequest : TrendQuoteParameters
    {

    }
}
