using System.Collections.Generic;
using App.Text;
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;

namespace RealtimeCalcFields
{
    /// <summary>
    /// SubscribeV2Ps接口实现.
    /// </summary>
    class TrendSubscribeParamsV2 : ITrendQuotePamameters, ISubscribeV2
    {
        /// <summary>
        /// 服务器标记.
        /// </summary>
        public string ServerTag { get; set; } = ProtocolV2TagsDefines.MainHq;

        /// <summary>
        /// 服务类型.
        /// </summary>
        public int ServiceType { get; set; } = 0;

        /// <inheritdoc />
        public string SharedKey { get; set; } = StringTable.Text1263(); //共享Key

        /// <summary>
        /// Subscribe v2的操作符.
        /// </summary>
        public ISubscribeOperation SubscribeOperation => DataCenterService.Current.Resolve<ICalcFieldsParserOperation>();

        #region ISubscribeParam V1继承

        /// <summary>
        /// 证券标识.
        /// </summary>
        public IReadOnlyCollection<Security> Securities { get; set; }

        /// <summary>
        /// 数据域.
        /// </summary>
        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        /// <summary>
        /// 时间点/区间.
        /// </summary>
        public IBaseTimeRange TimeRange { get; set; }

        #endregion
    }
}
