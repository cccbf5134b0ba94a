/*
 * Prepares pre-market trend requests for the V4 quote service and fetches them. GetRequestModel
 * converts each incoming parameter into a single- or multi-security pre-market request object,
 * copying securities, fields and time range, and puts it in a params table. GetDataAsync then
 * queries each prepared parameter in turn, awaiting each before the next. It concatenates all
 * responses into one list in input order.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Api.Quotes.OrdersLevel;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.Trend;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using KlineRequests;
using Snapshots;
#endregion

namespace App.Dispatchers
{


    internal class TrendDispatcher :
           ITrendRequestDispatcher,
        IDataDispatcher,
        ITrendDivideParameters,
        IDivideParamters<ITrendQuotePamameters>
    {
        public bool IsEnable { get; set; } = true;
        public ITrendParser ParserOperation { get; set; } = new TrendV4ParserOperation();
        public Guid OwenerUId { get; set; } = ApiGuids.PreMarketTrend;
        public string Name { get; set; } = UiStrings.Text01;

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            var result = new List<IResponseMessage>();
            // Queries run one after another, so responses stay grouped in input order. An empty
            // input list yields an empty result without any query.
            foreach (var dataModel in dataModelList)
            {
                var resultTmp = await Weldalio.Api.Quotes.Protocols.Api.Helper.CommonParseHelper.QueryDataV4Async<ITrendQuotePamameters>(dataCenter, ServiceTypeV4.Quote, StringTable.Text161(), dataModel);


                result.AddRange(resultTmp);
            }
            return result;

        }

        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {


            var table = new ParamsTable<ITrendQuotePamameters>();
            table.RequstModels.Add(TrendV3toV4(dataModel));
            return table;
        }

        /// <summary>
        /// The concrete type is chosen by security count: zero or one security gives
        /// SingleKlinePreMarketRequest, two or more gives MultiKlinePreMarketRequest. Only
        /// Securities, Fields and TimeRange are carried over, and every other property keeps the
        /// new object's defaults.
        /// </summary>
        private static ITrendQuotePamameters TrendV3toV4(ITrendQuotePamameters pageOption)
        {
            ITrendQuotePamameters inner;
            if (pageOption.Securities.Count <= 1)
            {
                inner = new SingleKlinePreMarketRequest();
            }
            else
            {
                inner = new MultiKlinePreMarketRequest();
            }
            var newTrendWrapper = inner as ITrendQuotePamameters;
            newTrendWrapper.Securities = pageOption.Securities;
            newTrendWrapper.Fields = pageOption.Fields;
            newTrendWrapper.TimeRange = pageOption.TimeRange;
            //版本4 起始和终止时间；这里采用时间片  不采用 起始时间， 截止时间数字

            return newTrendWrapper;
        }
    }
}
