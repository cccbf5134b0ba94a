/*
 * Turns candle-indicator query parameters into request tables and sends each request to the data
 * center as a serialized V4 message. GetRequestModel wraps a single request, built by
 * DivideCalcFields from the caller's parameters, in a ParamsTable. GetDataAsync takes a list of
 * such parameters and awaits one RequestDataV4Async call per item, collecting the responses in
 * input order. The constructor fixes the owner identifier and display name by which this
 * dispatcher is exposed.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.DataModel.Business;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Snapshots;
using KlineRequests;
using Api.Quotes.OrdersLevel;

namespace App.Parsing
{
    class CandleIndicatorDispatcher : ICandleIndicatorRequestDispatcher
    {
        #region propertys

        /// <summary>
        /// Each dispatcher gets its own CandleIndicatorParser by default, and the setter allows it
        /// to be replaced.
        /// </summary>
        public ICandleIndicatorParser ParserOperation { get; set; } = new CandleIndicatorParser();

        public Guid OwenerUId { get; set; }

        public string Name { get; set; }

        #endregion propertys

        #region member functions

        /// <summary>
        /// Returns one response per input item, in the same order; an empty list gives an empty
        /// result without any call to the data center.
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ICandleIndicatorQuoteParameters> dataModelList)
        {
            IList<IResponseMessage> result = new List<IResponseMessage>();

            foreach (var requestModel in dataModelList)
            {
                // Requests run one at a time in order, to the quotes base service. The cast
                // throws InvalidCastException if the parameters do not implement ISerializer.
                result.Add(await dataCenter.RequestDataV4Async(Weldalio.Gms.Protocolton.Channel.ProtocolV4TagsDefines.HqBase, ServiceTypeV4.CandleIndicator, ((ISerializer)requestModel).ToSerializer()));
            }

            return result;
        }

        /// <summary>
        /// Builds a new IndicatorKlineRequest by assigning the input's securities, time range,
        /// period, adjust type, calc fields and volume-exclusion flag; all calc fields go into this
        /// one request, so no splitting takes place here.
        /// </summary>
        public static ICandleIndicatorQuoteParameters DivideCalcFields(ICandleIndicatorQuoteParameters data)
        {
            ICandleIndicatorQuoteParameters resultdata = new IndicatorKlineRequest();
            resultdata.Securities = data.Securities;
            resultdata.TimeRange = data.TimeRange;
            resultdata.TimePeriod = data.TimePeriod;
            resultdata.AdjustTtype = data.AdjustTtype;

            resultdata.CalcFields = data.CalcFields;

            resultdata.AdjustTtype = data.AdjustTtype;

            resultdata.IsExcludeAdjustVolume = data.IsExcludeAdjustVolume;

            return resultdata;
        }

        public IParamsTable<ICandleIndicatorQuoteParameters> GetRequestModel(ICandleIndicatorQuoteParameters dataModel)
        {
            var result = new ParamsTable<ICandleIndicatorQuoteParameters>();
            // This method adds exactly one request model to RequstModels and nothing to any other
            // list of the table.
            result.RequstModels.Add(DivideCalcFields(dataModel));
            return result;
        }

        #endregion member functions

        #region construct

        /// <summary>
        /// Sets the owner identifier to the intraday candle-indicator API value and the name to a
        /// UI text.
        /// </summary>
        public CandleIndicatorDispatcher()
        {
            OwenerUId = ApiGuids.IntradyCandleIndicator;
            Name = UiStrings.Text01;
        }

        #endregion construct
    }
}
