/*
 * Pairs a quote field with a period as one serializable extend-field entry. Each construction also
 * registers the instance in the shared RealtimeParseHelper.KeysToExtends map, keyed by field ID
 * and period. As a record, two instances holding the same field and period compare equal.
 */
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Helper;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime
{
    /// <summary>
    /// 扩展字段的定义
    /// 
    /// 实现序列化接口，用于支持V4协议的setting和对应数据类的定义。
    /// 使用record的值相等比较，用于后续比较时的多class的一致性问题解决
    /// </summary>
    [ProtocolJsonGMSSub]
    internal record ExtendField : ISerializer
    { 
        private QuoteField _field;

        private Period _period;

        /// 用于查询的基础字段
        [ProtocolFieldsV4("data_field")]
        public QuoteField DataFeild { get => _field; set => _field = value; }


        /// 周期字段，用于决定是WM还是其它的数据跳转
        [ProtocolPeriodV4("time_period")]
        public Period Period { get => _period; set => _period = value; }

        /// <summary>
        /// 创建扩展字段，同时将其添加到字段映射中。
        /// </summary>
        /// <param name="field"></param>
        /// <param name="period"></param>
        public ExtendField(QuoteField field,Period period)
        {
            DataFeild = field;
            Period = period;
            // The key joins the field ID and the period's global name with an underscore. A field
            // ID of 5 and a global name X give "5_X". A later instance with the same pair
            // overwrites the earlier map entry.
            RealtimeParseHelper.KeysToExtends[$"{field.FieldID}_{PeriodHelper.GetGlobalName(period)}"] = this;
        }

    }
}
