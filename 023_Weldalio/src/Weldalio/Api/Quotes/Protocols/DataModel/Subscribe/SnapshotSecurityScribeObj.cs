using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    /// <summary>
    /// 快照订阅数据对象
    /// </summary>
    [ProtocolJsonGMSSub]
    public class SnapshotSecurityScribeObj : Weldalio.Serialization.ISerializer
    {
        /// <summary>
        /// 市场代码
        /// </summary>
        [ProtocolNormalV4("market", false)]
        public string Market { get; set; }
        /// <summary>
        /// 证券代码
        /// </summary>
        [ProtocolNormalV4("code", false)]
        public string Code { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        [ProtocolNormalV4("data_class", false)]
        public string DataClass { get; set; }
        /// <summary>
        /// 交易类型
        /// </summary>
        [ProtocolNormalV4("trade_class", false)]
        public string TradeClass { get; set; }
        /// <summary>
        /// 运输(其他系统订阅情况)类型
        /// old_protocol    原有兼容protocol
        /// api_protocol    v4新接口协议
        /// </summary>
        [ProtocolNormalV4("open_type", true)]
        public string OpenType { get; set; }
        /// <summary>
        /// 请求返回五档
        /// </summary>
        [ProtocolNormalBoolV4("need_order_book", false)]
        public bool NeedOrderBook { get; set; } = false;
        /// <summary>
        /// 推送频率等级（0:高速率，1:中速率）
        /// </summary>
        [ProtocolNormalNumberV4("push_level", 0)]
        public int PushLevel { get; set; }
    }
}
