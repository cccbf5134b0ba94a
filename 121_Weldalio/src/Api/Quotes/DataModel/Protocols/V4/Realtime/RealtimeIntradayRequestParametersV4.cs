/*
 * Request parameters for the single-list V4 "last_snapshot" request with trade_class "intraday".
 * Calc IDs are filtered out first, then ExceptExtendFields runs against the still empty
 * ExtendFields list. Only after that are order-book fields split off, so NeedOrderBook reflects
 * only order-book fields that survived both helper calls.
 */
using System.Linq;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime
{
    /// <summary>
    /// 协议：指定代码扩展数据获取
    /// </summary>
    [Protocol("V4"), ProtocolJsonGMSReq("last_snapshot"), ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
    internal class RealtimeIntradayRequestParametersV4 : BaseRealtimeQuoteParametersV4
    {

        /// <summary>
        /// Serialized as "need_order_book"; the false default holds only until the constructor
        /// replaces it.
        /// </summary>
        [ProtocolNormalBoolV4("need_order_book", "req", false)]
        public bool NeedOrderBook { get; set; } = false;

        /// <summary>
        /// 完整性验证的经典成员，这样才记得清楚
        /// 
        /// 当一个IList-ExtendField符合了V4序列化接口，那么所有的需求提交，都应该自动转换为扩展字段
        /// 
        /// 扩展字段一定意味着：
        /// 1. 不能通过基本行情快照来获取行情数据。
        /// 2. 不能在默认的行情协议中出现
        /// 
        /// 我们的需求是什么？
        /// 
        /// 业务中分析的时候，发现服务传输的部分需求是固定的，默认必须拥有的字段，放在了扩展字段
        /// 其它数据的涨跌停放到了基本行情快照。因此这里必须修改序列化逻辑，当扩展字段中存在某个字段时，它不能出现在基本行情快照的需求中。
        /// 否则的话，会有不符合预期的返回。
        /// </summary>
        [ProtocolSubSerilizersAttribute("extend_fields", "req")]
        public IList<ISerializer> ExtendFields { get; set; } = [];
        /// <summary>
        /// 完整性验证的经典构造函数
        /// </summary>
        /// <param name="securities">参数1</param>
        /// <param name="fields">需要获取的字段列表还需要遍历验证，将符合条件的值赋值给ExtendFields</param>
        public RealtimeIntradayRequestParametersV4(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            // 从字段列表中获取可转化为原生calccode的值，对这些值进行单独处理
            fields = RealtimeParseHelper.FilterCalcIds(fields);


            // 从fields中获取扩展字段，并且移除掉对应的字段

            fields = RealtimeParseHelper.ExceptExtendFields(fields, ExtendFields);


            // 从需求字段中将五档数据和默认数据分开
            // 默认数据通过LastSnapshot的方式获取
            var others = fields.Where(field => !RealtimeParseHelper.OrderBookIds.Contains(field.FieldID)).ToList();



            // Example: three remaining fields, one whose ID is in OrderBookIds, leave others with
            // two, so 3 != 2 makes NeedOrderBook true.
            NeedOrderBook = fields.Count != others.Count;

            // Fields gets the list without order-book IDs, not the list that was counted above.
            Fields = others;
            Securities = securities;
        }
    }
}
