using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    /// <summary>
    /// 逐笔成交订阅数据对象
    /// </summary>
    [ProtocolJsonGMSSub]
    public class TickSecurityScribeMode : Weldalio.Serialization.ISerializer
    {
        /// <summary>
        /// 市场代码
        /// </summary>
        [ProtocolNormalV4(name: "market", false)]
        public string Market { get; set; }
        /// <summary>
        /// 证券代码
        /// </summary>
        [ProtocolNormalV4(name: "code", false)]
        public string Code { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        [ProtocolNormalV4(name: "data_class", false)]
        public string DataClass { get; set; }
        /// <summary>
        /// 交易类型
        /// </summary>
        [ProtocolNormalV4(name: "trade_class", false)]
        public string TradeClass { get; set; }
        /// <summary>
        /// 推送频率等级（0:高速率，1:中速率）
        /// </summary>
        [ProtocolNormalNumberV4("push_level", 0)]
        public int PushLevel { get; set; }
    }
}
