/*
 * Subscribes each requested security to a V1 trade-history push for buy-withdraw data and converts
 * matching packets into tick subscribe data. DoSubScribe builds one job per security through
 * CreateTickJob. That method accepts only packets whose first-head period is 7170 before calling
 * ConvertTickData and forwarding non-empty results. GetRequestModel sends a parameter to the
 * requested or unrequested list, depending on the data center's V1 support check for its
 * securities. Conversion keeps every row and replaces a trade_time Unix timestamp with a DateTime.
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
    class BuyWithdrawTickDispatcher : IBuyWithdrawSubscribeDispatcher
    {
        public bool IsEnable { 
            get;set;
        }
        public System.Guid OwenerUId
        {
            get;set;
        }
        public string Name { get; set; }

        public BuyWithdrawTickDispatcher()
        {
            IsEnable = true;
            OwenerUId = ApiGuids.SubscribeL2BuyWithdraw;
            Name = UiStrings.Text04;
        }

        #region 实处理方法
        protected DataPushJob CreateTickJob(DataCenter dataCenter,Security security,List<QuoteField> securityHolder)
        {
            // 0xFC is passed straight through to SubscribeTradeHistoryV1.
            var job = DataCenterExtension.SubscribeTradeHistoryV1(dataCenter, security,  securityHolder, 0xFC);
            job.Pushed += (dataPushJob,msg) =>
                {
                    var response = msg as DataResponseV1;
                    // A null packet makes the lifted comparison false, so the message is dropped
                    // along with any packet whose period is not 7170.
                    if(response != null && response.GetPacket()?.FirstHead().nPeriod == 7170)
                    {
                        var data = this.ConvertTickData(response, security);
                        if(data.Data.Count > 0)
                            job.RaisePushedEvent(data);
                    }
                }; 
            return job;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter parameter)
        {
            var requestModel = new TickSubscribeParam();
            // When V1 is unsupported, the parameter is placed in UnRequstModels instead of being
            // subscribed.
            if(DataCenter.IsHqSupportV1Dispather(parameter.Securities))
                requestModel.RequstModels.Add(parameter);
            else
                requestModel.UnRequstModels.Add(parameter);
            return requestModel;
        }

        /// <summary>
        /// One job is created per security across all parameters, each with its own copy of the
        /// field list.
        /// </summary>
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
        {
            //数据推送逻辑
            var jobs = new List<DataPushJob>();

            foreach(var itemModel in dataModelList)
            {
                foreach(var security in itemModel.Securities)
                {
                    var job = this.CreateTickJob(dataCenter,security, itemModel.Fields.ToList());
                    jobs.Add(job);
                }
            }
            return jobs;
        }
        #endregion

        #region 处理返回数据
        public IQuoteSubscribeData ConvertTickData(Weldalio.Core.Protocols.DataResponseV1 response, Security security)
        {
            var subScribeData = new TickSubScribeData();

            var dataList = response.AsListDictionary();
            if (dataList == null  || dataList.Count == 0)
                return subScribeData;

            // No security check is made here, so every row is stored under the security the job
            // was built for.
            var secData = new QuoteSecuritySubscribeData(dataList.Count);

            foreach (var dict in dataList)
            {
                // Keys and values are copied unchanged; V1 rows already hold plain objects.
                var newDict = dict.ToDictionary(x => x.Key, x => x.Value);
                object value;
                // When present, trade_time is read as a 32-bit Unix timestamp and replaced in
                // place by a DateTime.
                if (newDict.TryGetValue(QuoteFields.trade_time, out value))
                    newDict[QuoteFields.trade_time] = newDict[QuoteFields.trade_time] = WeldalioHelper.UnixTimeStampToDateTime(value.ValueAsInt32());
                secData.Add(newDict);
            }
            if(secData.Count > 0)
                subScribeData.Data.Add(security, secData);

            return subScribeData;
        }
        #endregion
    }
}
