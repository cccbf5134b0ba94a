/*
 * Handles post-market trend requests. GetRequestModel turns each parameter set into a
 * single-security or multi-security post-market kline request. GetDataAsync sends each set through
 * CommonParseHelper.QueryDataV4Async with the Trend service type. Responses from all sets are
 * appended into one list in input order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Protocols;
using Api.Quotes.OrdersLevel;
using App.Parsing;
using App.Text;
using KlineRequests;
using Snapshots;
using Core = Weldalio.Core;
using Protocols = Weldalio.Api.Quotes.Protocols;

namespace App.Dispatchers {
	internal class TrendRequestDispatcher : Core.Interfaces.Interface.Dispatcher.ITrendRequestDispatcher {
		public bool IsEnable { get; set; } = true;

		public string Name { get; set; } = UiStrings.Text01;

		public Core.Interfaces.Parser.ITrendParser ParserOperation { get; set; } =
			new Weldalio.Api.Quotes.Protocols.Dto.Trend.TrendV4ParserOperation();

		public Guid OwenerUId { get; set; } = Protocols.Api.Define.ApiGuids.PostMarketTrend;

		public async Task<IList<Core.Interfaces.Dto.IResponseMessage>> GetDataAsync(
			Core.Interfaces.DataCenter.IDataCenter dataCenter, IList<Core.Interfaces.Model.ITrendQuotePamameters> dataModelList) {
			var resonseMessages = new List<Core.Interfaces.Dto.IResponseMessage>();
			// Sets are queried one after another, each awaited before the next starts, and each
			// set can add several response messages.
			foreach (var dataModel in dataModelList) {
				resonseMessages.AddRange(await Weldalio.Api.Quotes.Protocols.Api.Helper.CommonParseHelper.QueryDataV4Async(dataCenter, Core.Interfaces.ServiceTypeV4.Trend, StringTable.Text161(),
					dataModel));
			}

			return resonseMessages;
		}

		public Core.Interfaces.Interface.Param.IParamsTable<Core.Interfaces.Model.ITrendQuotePamameters> GetRequestModel(
			Core.Interfaces.Model.ITrendQuotePamameters dataModel) {
			var data = new ParamsTable<Core.Interfaces.Model.ITrendQuotePamameters>();
			// Every model goes into RequstModels, so none is ever marked as unrequested.
			data.RequstModels.Add(CreateRequestModel(dataModel));
			return data;
		}

		private static Core.Interfaces.Model.ITrendQuotePamameters CreateRequestModel(
			Core.Interfaces.Model.ITrendQuotePamameters source) {
			Core.Interfaces.Model.ITrendQuotePamameters request;
			// Zero or one security selects the single request type, and two or more select the
			// multi type. For example, a set with 3 securities becomes a
			// MultiKlinePostMarketRequest.
			if (source.Securities.Count <= 1)
				request = new SingleKlinePostMarketRequest();
			else
				request = new MultiKlinePostMarketRequest();

			// Only securities, fields and time range are assigned from the source, so any other
			// property of the source is not carried into the request.
			request.Securities = source.Securities;
			request.Fields = source.Fields;
			request.TimeRange = source.TimeRange;
			return request;
		}
	}
}
