/*
 * Abstract base for the V4 realtime request parameters: it holds the securities, requested fields
 * and language that each request sends. Each property's attribute maps it to a protocol key such
 * as "code_list". Subclasses fill Securities and Fields in their constructors.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime
{
    /// <summary>
    /// 行情系统V4协议，实时数据的请求参数基类
    /// </summary>
    internal abstract class BaseRealtimeQuoteParametersV4 : IRealtimeQuoteParameters
    {
        [ProtocolCodeListV4("code_list")]
        public IReadOnlyCollection<Security> Securities { get; set; }

        /// <summary>
        /// Some subclasses narrow the caller's field list before assigning it, so this can be a
        /// subset of what was requested.
        /// </summary>
        [ProtocolFieldsV4("data_fields")]
        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        /// <summary>
        /// Language defaults to WeldalioSerialization.Language, read when each instance is created.
        /// </summary>
        [ProtocolNormalV4("lang", "req")]
        public string Language { get; set; } = WeldalioSerialization.Language;
    }
}
