/*
 * Dispatches intraday trend requests for a set of quote parameter models and sorts those models
 * between two request paths. GetRequestModel copies a model into a single- or multi-security
 * parameter object. It files the copy as requested when DataCenter.IsHqSupportV1Dispather accepts
 * the model's securities, and as unrequested otherwise. GetDataAsync issues one RequestTrendV1
 * call per security of every model and wraps each result in its own ResponseMessage. The
 * constructor sets the parser, owner id and display name that identify this dispatcher.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using C;
using Common;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.Trend;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using DataCenter = Weldalio.Core.DataCenter;
using R=Weldalio.Api.Quotes.Properties.Resources;

namespace TrendDispatch
{
    class TrendDispatcher : ITrendRequestDispatcher, ITrendDivideParameters
    {
        public bool IsEnable { get; set; }
        public ITrendParser ParserOperation { get; set; }

        /// <summary>
        /// uid
        /// </summary>
        public System.Guid OwenerUId { get; set; }

        public string Name { get; set; }
        public async Task<IList<IResponseMessage>> GetDataAsync(Weldalio.Core.Interfaces.DataCenter.IDataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            var retPara = new List<IResponseMessage>();
            var reqTasks = new List<Task<DataResponseV1>>();
            // A null data center falls back to DataCenter.Current, while a non-null argument is
            // cast to the concrete DataCenter type.
            var datacenter = (DataCenter)dataCenter ?? DataCenter.Current;

            foreach (var dataModel in dataModelList)
            {
                // A missing time range is replaced in place with DefaultTimeRange, so the caller's
                // model objects are changed by this call.
                if (dataModel.TimeRange == null)
                {
                    dataModel.TimeRange = new DefaultTimeRange();
                }
                foreach (var sec in dataModel.Securities)
                {
                    reqTasks.Add(datacenter.RequestTrendV1(sec, dataModel.Fields, dataModel.TimeRange));
                }
            }
            // Task.WhenAll keeps the order of reqTasks, so responses follow the models and then
            // each model's securities; an empty model list yields an empty result.
            var datas = await Task.WhenAll(reqTasks);
            foreach (var data in datas)
            {
                var response = new ResponseMessage();
                response.Body.DataResponses.Add(data);
                retPara.Add(response);
            }

            return retPara;
        }


        public Weldalio.Core.Interfaces.Interface.Param.IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            var result = new global::a.ParamsTable<ITrendQuotePamameters>();
            //只区分IsHqSupportV1，其它一律使用V2
            if (DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {
                result.RequstModels.Add(GetTradeTrendPamameters(dataModel));

            }
            else
            {
                result.UnRequstModels.Add(GetTradeTrendPamameters(dataModel));
            }
            return result;
        }

        private static ITrendQuotePamameters GetTradeTrendPamameters(ITrendQuotePamameters dataModel)
        {
            ITrendQuotePamameters outdataModel;
            // Exactly one security, and also zero, selects SingleSecurityQuoteParameters; two or
            // more select MultiSecurityQuoteParameters.
            if (dataModel.Securities.Count > 1)
            {
                outdataModel = new MultiSecurityQuoteParameters();
            }else
                outdataModel = new SingleSecurityQuoteParameters();
            // The copy takes the same Securities, Fields and TimeRange values as the input model.
            outdataModel.Securities = dataModel.Securities;
            outdataModel.Fields = dataModel.Fields;
            outdataModel.TimeRange = dataModel.TimeRange;
            return outdataModel;
        }

        public TrendDispatcher()
        {
            IsEnable = true;
            ParserOperation = new TrendV1ParserOperation();
            OwenerUId = ApiGuids.IntradayTrend;
            Name = R.IntraDayTrendName;
        }
    }
}
