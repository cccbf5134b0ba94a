/*
 * Intraday trend dispatcher for the V4 path. GetRequestModel converts a request through
 * AsRequestTable into TrendIntradaySubscription form. DoSubScribe opens one V4 subscription for
 * each model implementing ISubscribeV4.
 */
#nullable enable
 using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using App.Parsing;
using PackLayouts;
using Snapshots;
using System;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
	public class IntradayTrendV4SubscribeDispatcher : ITrendSubscribeDispatcher
	{
		public bool IsEnable { get; set; } = true;

		public Guid OwenerUId { get; set; } = ApiGuids.SubscribeIntradayTrend;

		public string Name { get; set; } = UiStrings.Text01;

		public IList<DataPushJob>? DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
		{
			var jobList = new List<DataPushJob>();
			foreach (var dataModel in dataModelList)
			{
				// Each matching model gives one job for all its securities. Other models are
				// skipped silently, so the job list can be shorter than the input.
				if (dataModel is ISubscribeV4 dispatcher)
				{
					jobList.Add(dataCenter.SubscribeDataV4Async(dispatcher));
				}
			}

			return jobList;
		}

		/// <summary>
		/// The generic argument selects the subscription type the request becomes. The post-market
		/// and pre-market V4 dispatchers differ from this one in this type and in OwenerUId.
		/// </summary>
		public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
			=> dataModel.AsRequestTable<TrendIntradaySubscription>();
	}
}
