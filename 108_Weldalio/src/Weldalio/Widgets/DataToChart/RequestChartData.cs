/*
 * Holds the state shared by the RequestChartData partial class. This includes the page block and
 * grid identity set by its owner, and the field request services handed to the real-time quote
 * request. It also holds a security name cache, filled by GetSecurityName and read when history
 * rows are named, plus the header filter manager and grid securities given through the
 * constructor.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Biz.Request;
using Weldalio.Sdk.DataToChart;
using Weldalio.Widgets.LineUp;
using System.Collections.Generic;
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Weldalio.Widgets.DataToChart
{
    /// <summary>
    /// 数据采集
    /// </summary>
    public sealed partial class RequestChartData : IRequestChartData
    {
        public Block PageBlock { get; set; }
        public GridIdentity CurrentGridBoardType { get; set; }

        /// <summary>
        /// The whole list is passed to RealTimeDataRequest.RequestRealTimeDataAsync for quote
        /// fields.
        /// </summary>
        private List<IFieldRquestInterface> _requestServices { get; } = new List<IFieldRquestInterface>() { new RequestTelsatix(), 
            new RequestIWenCai(), new RequestV3Statscalc(), new RequestV2WithCache(), new RequestBelongIndustryNameV2() };
        /// <summary>
        /// Keyed by Security, and cleared and refilled on each GetSecurityName call.
        /// </summary>
        private Dictionary<Security, string> _dicSecurityName = new Dictionary<Security, string>();
        private IGridHeaderFilterManager _headerFilterManager;
        private ISecuritiesSettable _gridSecurities;
        public RequestChartData(IGridHeaderFilterManager gridHeaderFilter,
            ISecuritiesSettable securitiesSettable)
        {
            _headerFilterManager = gridHeaderFilter;
            _gridSecurities = securitiesSettable;
        }

        /// <summary>
        /// Defaults to 100 shares per unit when there is no security or its market carries no info,
        /// and otherwise uses the market's share count per unit cast to int.
        /// </summary>
        private int GetVolumeUnit(Security security)
        {
            int volumeUnit = 100;
            if (security?.Market.Info != null)
            {
                volumeUnit = (int)security.Market.Info.ShareCountPerUnit;
            }
            return volumeUnit;
        }
    }
}
