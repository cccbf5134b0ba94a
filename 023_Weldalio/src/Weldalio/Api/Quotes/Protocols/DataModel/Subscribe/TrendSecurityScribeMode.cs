using App.Text;
using Weldalio.Core;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    /// <summary>
    /// 分时走势订阅数据对象
    /// </summary>
    [ProtocolJsonGMSSub]
    public class TrendSecurityScribeMode : Weldalio.Serialization.ISerializer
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
        /// K线周期
        /// </summary>
        [ProtocolPeriodV4("time_period")]
        public Period TimePeriod { get; set; } = Periods.one_min;
        /// <summary>
        /// 复权方式
        /// </summary>
        [ProtocolNormalV4("adjust_type")]
        public string AdjustType { get; set; } = StringTable.Text116();
        /// <summary>
        /// 推送频率等级（0:高速率，1:中速率）
        /// </summary>
        [ProtocolNormalNumberV4("push_level", 0)]
        public int PushLevel { get; set; }
    }
}
