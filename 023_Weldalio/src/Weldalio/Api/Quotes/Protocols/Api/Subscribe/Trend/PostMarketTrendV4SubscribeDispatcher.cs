/*
 * Post-market counterpart of the intraday V4 dispatcher. GetRequestModel converts a request into
 * TrendPostMarketSubscription form through AsRequestTable. DoSubScribe opens one V4 subscription
 * per model implementing ISubscribeV4, and jobs follow the input order.
 */
#nullable enable
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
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
	public class PostMarketTrendV4SubscribeDispatcher : ITrendSubscribeDispatcher
	{
		public bool IsEnable { get; set; } = true;

		public Guid OwenerUId { get; set; } = ApiGuids.SubscribePostMarketTrend;

		public string Name { get; set; } = UiStrings.Text01;

		public IList<DataPushJob>? DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
		{
			var jobList = new List<DataPushJob>();
			foreach (var dataModel in dataModelList)
			{
				// Models not implementing ISubscribeV4 are skipped without error, so an input of
				// only unconverted requests returns an empty list.
				if (dataModel is ISubscribeV4 dispatcher)
				{
					jobList.Add(dataCenter.SubscribeDataV4Async(dispatcher));
				}
			}

			return jobList;
		}

		/// <summary>
		/// Only this type and OwenerUId distinguish the post-market flow from the intraday V4 one.
		/// </summary>
		public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
			=> dataModel.AsRequestTable<TrendPostMarketSubscription>();
	}
}
