/*
 * Sends candle requests through the V4 query helper and prepares request tables for it.
 * GetRequestModel puts a fresh copy of the incoming parameters, built by CopyParameters, into the
 * table's requested list. GetDataAsync later takes such parameter sets, queries each one in turn
 * and joins all replies into one list. The properties give the dispatcher's default parser, owner
 * id, display name and enabled flag.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Api.Quotes.OrdersLevel;
using App.Text;
using KlineRequests;
using Snapshots;

namespace App.Parsing
{
    class CandleListDispatcher : ICandleRequestDispatcher, ICandleDivideParameters
    {
        public bool IsEnable
        {
            get; set;
        } = true;

        public ICandleParser ParserOperation
        {
            get; set;
        } = new CandleParser();

        public Guid OwenerUId
        {
            get; set;
        } = ApiGuids.IntradayCandle;

        public string Name
        {
            get; set;
        } = UiStrings.Text01;


        /// <summary>
        /// 请求策略分发任务
        /// </summary>
        /// <param name="dataModelList"></param>
        /// <returns></returns>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ICandleQuoteParameters> dataModelList)
        {
            List<IResponseMessage> responseMsgs = new List<IResponseMessage>();
            foreach (var dataModel in dataModelList)
            {
                // Each set is awaited before the next one starts, so replies come back grouped in
                // the order of dataModelList; an empty list gives an empty result.
                var responses = await Weldalio.Api.Quotes.Protocols.Api.Helper.CommonParseHelper.QueryDataV4Async<ICandleQuoteParameters>(dataCenter, ServiceTypeV4.Candle, StringTable.Text161(), dataModel);
                responseMsgs.AddRange(responses);
            }

            return responseMsgs;

        }

        public static ICandleQuoteParameters CopyParameters(ICandleQuoteParameters parameters)
        {
            ICandleQuoteParameters copy;
            // Zero or one security picks the single-security request type, and two or more pick
            // the multi-security one; for example, three securities give a MultiKlineRequest.
            if (parameters.Securities.Count <= 1)
            {
                copy = new SingleKlineRequest();
            }
            else
            {
                copy = new MultiKlineRequest();
            }
            // Only these five values are carried over to the new request, and the Securities value
            // is assigned rather than rebuilt.
            copy.Securities = parameters.Securities;
            copy.TimeRange = parameters.TimeRange;
            copy.TimePeriod = parameters.TimePeriod;
            copy.AdjustTtype = parameters.AdjustTtype;
            copy.IsExcludeAdjustVolume = parameters.IsExcludeAdjustVolume;
            return copy;
        }

        public IParamsTable<ICandleQuoteParameters> GetRequestModel(ICandleQuoteParameters dataModel)
        {
            ParamsTable<ICandleQuoteParameters> paramsTable = new ParamsTable<ICandleQuoteParameters>();
            // Every incoming parameter set is accepted here as a copy and is never added to the
            // unrequested list.
            paramsTable.RequstModels.Add(CopyParameters(dataModel));
            return paramsTable;
        }
    }
}
