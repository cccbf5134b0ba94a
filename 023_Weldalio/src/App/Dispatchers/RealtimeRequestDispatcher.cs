/*
 * Answers realtime indicator requests by merging every parameter set into one indicator snapshot
 * request sent through IndicatorDataService. GetRequestModel and GetRequestModels split each
 * incoming set via QuoteParamsHelper. They use BuildSecurityLists to keep all securities and
 * BuildQuoteFieldLists to separate IndicatorField entries from other fields. GetDataAsync gathers
 * securities and fields from all sets, formats each security as a symbol, and wraps the service's
 * data in a single IndicatorResponseMessage. The parser is resolved from the current
 * DataCenterService on first read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Newtonsoft.Json.Linq;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.Protocols;
using Api.Quotes.OrdersLevel;
using App.Parsing;
using App.Text;
using Core = Weldalio.Core;
using Protocols = Weldalio.Api.Quotes.Protocols;

namespace App.Dispatchers {
	internal class RealtimeRequestDispatcher : IRealtimeRequestDispatcher {
		#region parser

		private IIndicatorParserOperation parserOperation;

		public Core.Interfaces.Parser.IRealtimeParser ParserOperation {
			get {
				// The parser is resolved on first access and cached in the field, so later reads
				// return the same instance.
				if (parserOperation == null) {
					parserOperation = Protocols.Api.DataCenterService.Current.Resolve<IIndicatorParserOperation>();
				}
				return parserOperation;
			}
		}

		#endregion

		public bool IsEnable { get; set; } = true;

		public string Name { get; set; } = UiStrings.Text20;

		public Guid OwenerUId { get; set; } = Protocols.Api.Define.ApiGuids.Indicator;

		public async Task<IList<Core.Interfaces.Dto.IResponseMessage>> GetDataAsync(Core.Interfaces.DataCenter.IDataCenter dataCenter, 
			IList<Core.Interfaces.Model.IRealtimeQuoteParameters> dataModelList)
		{
			// All parameter sets collapse into one response message, however many sets there are.
			var resulsts = new List<Core.Interfaces.Dto.IResponseMessage>();

			var securities = new List<Core.Security>();
			var indicatorFields= new List<IndicatorField>();
			// Securities and fields are concatenated in input order, and duplicates across sets
			// are kept.
			foreach (var dataModel in dataModelList)
			{
				securities.AddRange(dataModel.Securities);
				indicatorFields.AddRange(dataModel.Fields.Select(f => f as IndicatorField));
			}

			var symbols = new SymbolItem
			{
				Type = StringTable.GetString743(),
				Value = securities.Select(m => string.Format(StringTable.Text71(), m.Market.OldIdOrNewMarket, m.Code)).ToList()
			};

			var snapshotRequest = new IndicatorSnapshotRequest
			{
				Symbol = new List<SymbolItem>
				{
					symbols
				},
				Indicator = indicatorFields.Select(item => new IndicatorItem
				{
					Id = item.IndexId,
					ReqUniqueId = item.FieldID.ToString(),
					Attr = string.IsNullOrEmpty(item.DefaultAttributes) ? null : JToken.Parse(item.DefaultAttributes)
				}).ToList(),
				Page = new PageInfo
				{
					Begin = 0,
					Count = securities.Count
				}
			};

			var result = await IndicatorDataService.GetDataAsync(snapshotRequest);

			var resonseMessage = new ResponseMessage();
			resulsts.Add(resonseMessage);

			resonseMessage.AddResponses(new List<Core.Interfaces.Response.IResponse>
			{
				new IndicatorResponseMessage
				{
					// A null result from the service leaves IndicatorResponse null instead of
					// throwing.
					IndicatorResponse = result?.Data
				}
			});

			return resulsts;
		}

		public IList<Core.Interfaces.Interface.Param.IParamsTable<Core.Interfaces.Model.IRealtimeQuoteParameters>> GetRequestModels(
			IList<Core.Interfaces.Model.IRealtimeQuoteParameters> dataModels) {
			// One params table is built per input model, in the same order.
			return dataModels.Select(m => GetRequestModel(m)).ToList();
		}

		public Core.Interfaces.Interface.Param.IParamsTable<Core.Interfaces.Model.IRealtimeQuoteParameters> GetRequestModel(
			Core.Interfaces.Model.IRealtimeQuoteParameters dataModel) => 
			QuoteParamsHelper.GetRealtimeParams(dataModel, BuildSecurityLists, BuildQuoteFieldLists,
				(s, f) => new List<Core.Interfaces.Model.IRealtimeQuoteParameters> { new RealtimeQuoteParameters { Securities = s, Fields = f } });

		private static QuoteFieldLists BuildQuoteFieldLists(IEnumerable<Core.QuoteField> val) {
			var qu = new QuoteFieldLists();
			// IndicatorField items go to QuoteFields and any other field goes to OtherQuoteFields.
			// Each list keeps the input order.
			foreach (var item in val) {
				IndicatorField field = item as IndicatorField;
				if (field != null) {
					qu.QuoteFields.Add(item);
				} else {
					qu.OtherQuoteFields.Add(item);
				}
			}
			return qu;
		}

		internal static SecurityLists BuildSecurityLists(IEnumerable<Core.Security> secs) {
			var tmp = new SecurityLists();
			// Every security is copied into one list without filtering.
			tmp.Securities.AddRange(secs);
			return tmp;
		}
	}
}
