/*
 * Turns candle quote requests into push jobs. GetRequestModel wraps one request unchanged as the
 * only requested model. DoSubScribe then opens a trade-history subscription for every security of
 * every request it receives.
 */
#nullable enable
using Weldalio.Api.Quotes.Protocols.Api.Candle;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Api.Quotes.OrdersLevel;
using App.Parsing;
using System;
using System.Collections.Generic;

namespace Dispatching
{
	internal class CandleSubscribeDispatcher2 : ICandleSubscribeDispatcher
	{
		public bool IsEnable { get; set; } = true;

		public Guid OwenerUId { get; set; } = ApiGuids.SubscribeIntradayCandle;

		public string Name { get; set; } = UiStrings.Text03;

		/// <summary>
		/// Produces one job per security, not one per request. Two requests of three securities
		/// each give six jobs, and each job carries its own request's Fields. An empty input list
		/// gives an empty list, not null.
		/// </summary>
		public List<DataPushJob>? DoSubScribe(DataCenter dataCenter, IList<ICandleQuoteParameters> dataModelList)
		{
			var jobList = new List<DataPushJob>();
			foreach (var dataModel in dataModelList)
			{
				foreach (var security in dataModel.Securities)
				{
					jobList.Add(dataCenter.SubscribeTradeHistoryV2(security, dataModel.Fields));
				}
			}

			return jobList;
		}

		public IParamsTable<ICandleQuoteParameters> GetRequestModel(ICandleQuoteParameters dataModel)
		{
			var outData = new ParamsTable<ICandleQuoteParameters>();
			outData.RequstModels.Add(dataModel);
			return outData;
		}
	}
}
