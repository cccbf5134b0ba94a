/*
 * Pre-market trend dispatcher that subscribes under the security mapped by GetActualSecurityV2. It
 * turns on the base class's matching against that mapped security, while results stay keyed by the
 * original security.
 */
#nullable enable
using App.Text;
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RealtimeCalcFields
{
	internal class PreMarketTrendJobDispatcher : TrendSubscribeDispatcherBase
	{
		public PreMarketTrendJobDispatcher()
		{
			OwenerUId = ApiGuids.PreMarketTrend;
			SetUseActualSecurity(true);
		}

		protected override DataPushJob? CreatePushJob(DataCenter dataCenter, Security security, List<QuoteField> fields)
		{
			// The subscription uses the mapped security, which is why the constructor calls
			// SetUseActualSecurity(true): the pushed full_code is then compared against the same
			// mapping.
			var actualSec = security.GetActualSecurityV2();
			var dataModel = dataCenter.SubscribeTrendV2(StringTable.MI(), actualSec, fields);
			dataModel.Pushed += (pushJob, response) =>
			{
				var d = this.BuildSubscribeData(response as DataResponseV2, security);
				// Unlike the intraday dispatcher, this raises the event for every push, including
				// the empty result produced for a mismatched or codeless response.
				if (d != null)
					pushJob.RaisePushedEvent(d);
			};
			return dataModel;
		}
	}
}
