using System.Collections.Generic;
using App.Text;
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;

namespace RealtimeCalcFields
{
    /// <summary>
    /// SubscribeV1接口实现.
    /// </summary>
    class TrendSubscribeParamsV1 : ITrendQuotePamameters, ISubscribeV1
    {
        /// <summary>
        /// 服务器标记.
        /// </summary>
        public string ServerTag { get; set; } = Weldalio.Core.Protocols.ProtocolTagsDefines.UniversalHq;

        /// <summary>
        /// 服务类型.
        /// </summary>
        public int ServiceType { get; set; } = 0;

        /// <inheritdoc />
        public string SharedKey { get; set; } = StringTable.Text1263(); //共享Key

        /// <inheritdoc />
        public ISubscribeOperation SubscribeOperation => (ISubscribeOperation)DataCenterService.Current.Resolve<SubscribeOperationV1>();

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
