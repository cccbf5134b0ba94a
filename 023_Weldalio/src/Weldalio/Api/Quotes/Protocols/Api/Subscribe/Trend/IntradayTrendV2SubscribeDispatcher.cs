/*
 * Intraday trend dispatcher that keeps requests as they are. GetRequestModel admits a request only
 * if it has at least one security and at least one field. DoSubScribe opens one trend_push
 * subscription per security.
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
using Api.Quotes.OrdersLevel;
using App.Parsing;
using System;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
	public class IntradayTrendV2SubscribeDispatcher : ITrendSubscribeDispatcher
	{
		public bool IsEnable { get; set; } = true;

		public Guid OwenerUId { get; set; } = ApiGuids.SubscribeIntradayTrend;

		public string Name { get; set; } = UiStrings.Text03;

		public IList<DataPushJob>? DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
		{
			var jobList = new List<DataPushJob>();
			foreach (var dataModel in dataModelList)
			{
				// A model listing three securities yields three separate trend jobs, each
				// with the same field list.
				var fields = new List<QuoteField>(dataModel.Fields);
				foreach (var security in dataModel.Securities)
				{
					// Jobs are returned as created, with no push handler attached in this class.
					jobList.Add(dataCenter.SubscribeTrendV2("trend_push", security, fields));
				}
			}
			return jobList;
		}

		public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
		{
			var outData = new ParamsTable<ITrendQuotePamameters>();
			// A request with no securities or no fields returns an empty table rather than an
			// error, so nothing is subscribed for it.
			if (dataModel.Securities.Count > 0 && dataModel.Fields.Count > 0)
				outData.RequstModels.Add(dataModel);
			return outData;
		}
	}
}
