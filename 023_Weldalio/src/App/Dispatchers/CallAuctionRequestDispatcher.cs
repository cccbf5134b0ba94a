/*
 * Builds call-auction responses from parameter sets. GetRequestModel puts each set into the
 * requested or unrequested list, depending on whether DataCenter.IsHqSupportV1Dispather accepts
 * its securities. GetDataAsync then turns each set into one ResponseMessage. Only the first
 * security of a set is queried, through GetCallAuctionDataAsync. That method picks a channel flag
 * from the pre-open and post-close switches and the market, fills a BookQuery, and hands it to the
 * data center's V1 market-data request.
 */
using Weldalio.Api.Quotes.Protocols;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.MarketData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Api.Quotes.OrdersLevel;
using App.Parsing;
using App.Text;
using DataProtocolHandlers;
using Snapshots;
using Core = Weldalio.Core;
using Protocols = Weldalio.Api.Quotes.Protocols;

namespace App.Dispatchers
{
	internal partial class CallAuctionRequestDispatcher : Core.Interfaces.Interface.Dispatcher.ICallAuctionRequestDispatcher
	{
		
		public bool IsEnable { get; set; } = true;

		public Core.Interfaces.Parser.ICallAuctionParser ParserOperation { get; set; } = new CallAuctionV1Parser();

		public Guid OwenerUId { get; set; } = Protocols.Api.Define.ApiGuids.CallAuctionData;

		public string Name { get; set; } = UiStrings.Text04;

		public async Task<IList<Core.Interfaces.Dto.IResponseMessage>> GetDataAsync(Core.Interfaces.DataCenter.IDataCenter dataCenter, 
			IList<Core.Interfaces.Model.ICallAuctionParameters> dataModelList)
		{
			// Exactly one response message is produced per parameter set, in input order. Each
			// message joins the list before its data is awaited.
			var resonseMessages = new List<Core.Interfaces.Dto.IResponseMessage>();
            foreach (var datamodel in dataModelList)
            {
				var messageBody = new Weldalio.Api.Quotes.Protocols.Api.ResponseMessage();
				resonseMessages.Add(messageBody);
				
				// Only the first security of each set is passed on. FirstOrDefault yields null for
				// an empty list, and GetCallAuctionDataAsync answers that with an empty
				// DataResponseV1.
				var param = (datamodel as CallAuctionParameters);

                messageBody.Body.DataResponses.Add(await this.GetCallAuctionDataAsync(dataCenter as DataCenter, param.Securities.FirstOrDefault(), param.TimeRange.BeginTime, param.TimeRange.EndTime, param.Fields, param.GetPreOpen(), param.GetPostClose()));
            }

			return resonseMessages;
        }

		public Core.Interfaces.Interface.Param.IParamsTable<ICallAuctionParameters> GetRequestModel(ICallAuctionParameters dataModel)
		{
            var data = new ParamsTable<Core.Interfaces.Model.ICallAuctionParameters>();

            // The whole security list is judged at once, so a model lands entirely in RequstModels
            // or entirely in UnRequstModels and is never split.
            if (DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {
                data.RequstModels.Add(dataModel);
            }
            else
            {
                data.UnRequstModels.Add(dataModel);
            }

            return data;
        }

        /// <summary>
        /// 判断市场是否为沪深指数下的子市场.
        /// </summary>
        /// <param name="m">需要检查的市场.</param>
        /// <returns>结果.</returns>
        private bool IsIndexSubMarket(Core.Market m)
        {
			// The final comparison excludes the Shanghai and Shenzhen index markets themselves, so
			// only their child markets qualify.
			return (m.ParentMarket == Markets.ShanghaiIndex || m.ParentMarket == Markets.ShenzhenIndex) && m != m.ParentMarket;
        }

        /// <summary>
        /// 获取单只证券的集合竞价数据.
        /// </summary>
        /// <param name="security">The security<see cref="Security"/>.</param>
        /// <returns>The <see cref="DataResponseV1"/>.</returns>
        public async Task<DataResponseV1> GetCallAuctionDataAsync(DataCenter dc, Core.Security security, long start, long end, IEnumerable<Core.QuoteField> fields, bool fFlag, bool rFlag)
        {
            // A missing or bad security returns an empty response without contacting the data
            // center.
            if (Core.Security.IsNullOrBad(security))
            {
                return new DataResponseV1();
            }

            int flag = 0;

            // When fFlag is set, FrontRightRepairFlag wins in both branches. Otherwise post-close
            // requests and Hong Kong markets get 6144, and everything else gets 7176. For example,
            // with rFlag false, fFlag false and a non-Hong Kong market, the flag is 7176.
            if (rFlag || security.Market.IsOneOfHongkong())
            {
                flag = fFlag ? FrontRightRepairFlag : 6144;
            }
            else
            {
                flag = fFlag ? FrontRightRepairFlag : 7176;
            }

			var parameter = new BookQuery();
			parameter.SetChannel((ushort)flag);
			// The begin time is aligned by PeriodV1.GetBeginTimeByPeriod using the same flag as
			// the channel. The end time goes in unchanged as the deadline.
			parameter.SetTimestamp(PeriodV1.GetBeginTimeByPeriod(start, (ushort)flag));
			parameter.SetDeadline(end);
			parameter.SetSymbol(StringTable.Text379());

			// BidLevels holds four default Priority values. AskLevels gives the first level Urgent
			// and the remaining three Low.
			parameter.BidLevels = new Priority[4];
			parameter.AskLevels = new Priority[]
			{
				Priority.Urgent,
				Priority.Low,
				Priority.Low,
				Priority.Low
			};

			// The security is wrapped in a one-element list, and the data center's result is
			// returned as is.
			var ret = await dc.RequestMarketDataV1Async(security.Market, new List<Core.Security>
			{
				security
			},
			fields, parameter,
			StringTable.Text62(),
			null,
			StringTable.Text64());

			
			return ret;
		}
    }
}
