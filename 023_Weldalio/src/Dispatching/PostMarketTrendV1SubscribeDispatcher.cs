/*
 * Routes post-market trend requests through the V1 subscription path. GetRequestModel repackages a
 * request as TrendSubscribeParamsV1 and files it as requested or unrequested, depending on whether
 * DataCenter reports V1 support for its securities. DoSubScribe then opens one V1 subscription for
 * each model that implements ISubscribeV1 and skips every other model.
 */
#nullable enable
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Api.Quotes.OrdersLevel;
using App.Parsing;
using RealtimeCalcFields;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Dispatching
{
	internal class PostMarketTrendV1SubscribeDispatcher : ITrendSubscribeDispatcher
	{
		public bool IsEnable { get; set; } = true;
		public Guid OwenerUId { get; set; } = ApiGuids.PostMarketTrend;
	    public string Name { get; set; } = UiStrings.Text04;

		public PostMarketTrendV1SubscribeDispatcher()
		{
			
		}

		public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
		{
			var outData = new ParamsTable<ITrendQuotePamameters>();
			var secParam = new TrendSubscribeParamsV1()
			{
				Securities = dataModel.Securities,
				Fields = dataModel.Fields,
			};
			// The check covers the whole security list at once, so the request lands in exactly
			// one of the two lists and is never split by security.
			if (DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
			{
				outData.RequstModels.Add(secParam);
			}
			else
			{
				outData.UnRequstModels.Add(secParam);
			}

			return outData;
		}

		public IList<DataPushJob>? DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
		{
			var jobList = new List<DataPushJob>();
			foreach (var dataModel in dataModelList)
			{
				// Each matching model gives one job covering all its securities rather than one
				// job per security. Models that are not ISubscribeV1 are skipped without error.
				if (dataModel is ISubscribeV1 dispatcher)
				{
					jobList.Add(dataCenter.SubscribeDataV1Async(dispatcher));
				}
			}
			return jobList;
		}
	}
}
