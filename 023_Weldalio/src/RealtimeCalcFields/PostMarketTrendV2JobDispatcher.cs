/*
 * Post-market trend dispatcher that replaces the base class's per-security flow with the V2
 * subscription path. GetRequestModel repackages each request as TrendSubscribeParamsV2 and always
 * lists it as requested. DoSubScribe then opens one V2 subscription for each model implementing
 * ISubscribeV2.
 */
#nullable enable
using Api.Quotes.OrdersLevel;
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api;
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
	internal class PostMarketTrendV2JobDispatcher : TrendSubscribeDispatcherBase
	{
		public PostMarketTrendV2JobDispatcher()
		{
			OwenerUId = ApiGuids.PostMarketTrend;
			SetUseActualSecurity(false);
		}

		public override IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
		{
			var outData = new ParamsTable<ITrendQuotePamameters>();
			var secParam = new TrendSubscribeParamsV2()
			{
				Securities = dataModel.Securities,
				Fields = dataModel.Fields,
			};
			outData.RequstModels.Add(secParam);
			return outData;
		}

		/// <summary>
		/// Each matching model yields a single job for all its securities. Models that are not
		/// ISubscribeV2 are skipped, so a list of only unrepackaged requests gives an empty job
		/// list.
		/// </summary>
		public override IList<DataPushJob>? DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
		{
			var jobList = new List<DataPushJob>();
			foreach (var dataModel in dataModelList)
			{
				if (dataModel is ISubscribeV2 dispatcher)
				{
					jobList.Add(dataCenter.SubscribeDataV2Async(dispatcher));
				}
			}
			return jobList;
		}

		protected override DataPushJob? CreatePushJob(DataCenter dataCenter, Security security, List<QuoteField> fields)
		{
			return null;
		}
	}
}
