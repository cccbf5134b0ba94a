/*
 * Intraday trend dispatcher that opens one trend push job per security. It re-raises each push as
 * subscribe data built by the base class, comparing the pushed code with the subscribed security
 * unmapped.
 */
#nullable enable
using App.Text;
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System.Collections.Generic;

namespace RealtimeCalcFields
{
	internal class IntradayTrendJobDispatcher : TrendSubscribeDispatcherBase
	{
		public IntradayTrendJobDispatcher()
		{
			OwenerUId = ApiGuids.SubscribeIntradayTrend;
			SetUseActualSecurity(false);
		}

		protected override DataPushJob? CreatePushJob(DataCenter dataCenter, Security security, List<QuoteField> fields)
		{
			var dataModel = dataCenter.SubscribeTrendV2(StringTable.MH(), security, fields);
			dataModel.Pushed += (pushJob, response) =>
			{
				var d = this.BuildSubscribeData(response as DataResponseV2, security);
				// Forwards only pushes whose data holds this security. Mismatched or codeless
				// pushes, which yield an empty result, are swallowed here.
				if (d != null && d.Data.ContainsKey(security))
					pushJob.RaisePushedEvent(d);
			};
			return dataModel;
		}
	}
}
