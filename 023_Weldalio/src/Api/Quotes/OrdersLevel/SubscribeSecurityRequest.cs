using App.Parsing;
using App.Text;
using Weldalio.Serialization.Property;

namespace Api.Quotes.OrdersLevel
{
    /// <summary>
    /// 证券订阅请求对象
    /// </summary>
    [ProtocolJsonGMSSub]
    internal class SubscribeSecurityRequest : Weldalio.Serialization.ISerializer
    {
        /// <summary>
        /// 订阅类型
        /// </summary>
        [ProtocolNormalV4("sub_type")]
        public string SubType { get; } = ResponseLookupKeys.KeyTwelve;
        /// <summary>
        /// 市场代码
        /// </summary>
        [ProtocolNormalV4("market")]
        public string Market { get; set; }
        /// <summary>
        /// 证券代码
        /// </summary>
        [ProtocolNormalV4("code")]
        public string Code { get; } = StringTable.Text115();
    }
}
