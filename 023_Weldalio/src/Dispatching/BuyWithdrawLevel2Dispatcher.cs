/*
 * Subscribes each requested security to the Level-2 buy-withdraw order push and converts each V2
 * response into tick subscribe data. DoSubScribe makes one job per security via CreateLevel2Job.
 * That method attaches a handler which converts pushes with ConvertLevel2Data and re-raises only
 * non-empty results. GetRequestModel puts every parameter in the requested list. Conversion keeps
 * every row, with no security or field filtering, and turns trade_time into a DateTime.
 */
using System.Collections.Generic;
using System.Linq;
using App.Parsing;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.BuyWithdraw;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.DataModel.Business;

namespace Dispatching
{
    class BuyWithdrawLevel2Dispatcher : IBuyWithdrawSubscribeDispatcher
    {
        public bool IsEnable { 
            get;set;
        }
        public System.Guid OwenerUId
        {
            get;set;
        }
        public string Name { get; set; }
        public BuyWithdrawLevel2Dispatcher()
        {
            IsEnable = true;
            OwenerUId = ApiGuids.SubscribeL2BuyWithdraw;
            Name = UiStrings.Text03;
        }

        #region 实处理方法
        protected DataPushJob CreateLevel2Job(DataCenter dataCenter,Security security,List<QuoteField> securityHolder)
        {
            // The packet id cast from Level2SubscribeId selects the buy-withdraw Level-2 push for
            // this security and field list.
            var job = DataCenterExtension.SubscribeLevel2Order(dataCenter, (int)Level2SubscribeId.PACKET_ID_PUSH_REQUEST_LEV2_BUY,security,  securityHolder);
            job.Pushed += (dataPushJob,msg) =>
                {
                    var response = msg as DataResponseV2;
                    if(response != null)
                    {
                        // Non-V2 messages are ignored. Because there is no security check, any V2
                        // push reaching this job is attributed to the security it was created for.
                        var data = this.ConvertLevel2Data(response, security);
                        if(data.Data.Count > 0)
                            job.RaisePushedEvent(data);
                    }
                }; 
            return job;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter parameter)
        {
            var requestModel = new TickSubscribeParam();
            requestModel.RequstModels.Add(parameter);
            return requestModel;
        }

        /// <summary>
        /// Produces a flat job list, one per security across all parameters, for example 3 + 2
        /// securities giving 5 jobs.
        /// </summary>
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
        {
            //数据推送逻辑
            var jobs = new List<DataPushJob>();

            foreach(var itemModel in dataModelList)
            {
                foreach(var security in itemModel.Securities)
                {
                    var job = this.CreateLevel2Job(dataCenter,security, itemModel.Fields.ToList());
                    jobs.Add(job);
                }
            }
            return jobs;
        }
        #endregion

        #region 处理返回数据

        public IQuoteSubscribeData ConvertLevel2Data(Weldalio.Core.Protocols.DataResponseV2 response, Security security)
        {
            var subScribeData = new TickSubScribeData();
            var dataList = response.AsListDictionary();
            if (dataList == null  || dataList.Count == 0)
                return subScribeData;
            var secData = new QuoteSecuritySubscribeData(dataList.Count);
            foreach (var dict in dataList)
            {
                // Keys are cast to QuoteField, and each value is unwrapped from its FieldValue
                // through .value, so rows hold raw values.
                var newDict = dict.ToDictionary(x => (QuoteField)x.Key, x => x.Value.value);
                object value;
                // When present, trade_time is read as a 32-bit Unix timestamp and replaced in
                // place by the DateTime from WeldalioHelper.UnixTimeStampToDateTime.
                if (newDict.TryGetValue(QuoteFields.trade_time, out value))
                    newDict[QuoteFields.trade_time] = newDict[QuoteFields.trade_time] = WeldalioHelper.UnixTimeStampToDateTime(value.ValueAsInt32());
                secData.Add(newDict);
            }
            // An empty response yields a container with no entry for the security, which the
            // handler does not forward.
            if(secData.Count > 0)
                subScribeData.Data.Add(security, secData);
            return subScribeData;
        }
        #endregion
    }
}
