/*
 * Subscribes each requested security to a Level-2 bid/ask rank push and turns each pushed V2
 * response into rank subscribe data for that security. DoSubScribe walks every parameter's
 * securities and calls CreateRankLevel2Job for each one. That method attaches a Pushed handler
 * which runs ConvertRankData and re-raises the job's event only when a result has rows.
 * GetRequestModel puts every parameter in the requested list without any check. ConvertRankData
 * drops any response whose header names a different security than the one the job was built for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Api.Quotes.OrdersLevel;
using App.Parsing;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.BidAsk500Rank;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes.Protocols.Tick;

namespace Dispatching
{
    class BidAsk500RankLevel2Dispatcher : IBidAsk500RankSubscribeDispatcher
    {
        public bool IsEnable { 
            get;set;
        }
        public System.Guid OwenerUId
        {
            get;set;
        }
        public string Name { get; set; }
        /// <summary>
        /// New instances start enabled and carry the same owner id as BidAsk500RankTickDispatcher;
        /// only Name tells the two apart.
        /// </summary>
        public BidAsk500RankLevel2Dispatcher()
        {
            IsEnable = true;
            OwenerUId = ApiGuids.SubscribeL2BidAsk500Rank;
            Name = UiStrings.Text03;
        }


        
        #region 实处理方法
        protected DataPushJob CreateRankLevel2Job(DataCenter dataCenter,Security security,List<QuoteField> securityHolder)
        {
            var job = DataCenterExtension.SubscribeBidAsk500Rank(dataCenter, security,  securityHolder); 
            // The handler closes over this job and its security, so each job converts only its own
            // pushes. Messages that are not DataResponseV2 are ignored.
            job.Pushed += (dataPushJob, msg) =>
                {
                    DataResponseV2 response = msg as DataResponseV2;
                    if(response != null)
                    {
                        var data = this.ConvertRankData(response, security);
                        // A result with no rows is not forwarded, even when ConvertRankData set
                        // IsFull on it.
                        if(data.Data.Count > 0)
                            job.RaisePushedEvent(data);
                    }
                }; 
            return job;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters parameter)
        {
            var requestModel = new RankSubscribeParam();
            requestModel.RequstModels.Add(parameter);
            return requestModel;
        }

        /// <summary>
        /// Builds one job per security rather than one per parameter. For example, two parameters
        /// with 3 and 2 securities give 5 jobs. Each job gets its own copy of that parameter's
        /// field list.
        /// </summary>
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            //数据推送逻辑
            var jobs = new List<DataPushJob>();

            foreach(var itemModel in dataModelList)
            {
                foreach(var security in itemModel.Securities)
                {
                    var job = this.CreateRankLevel2Job(dataCenter,security, itemModel.Fields.ToList());
                    jobs.Add(job);
                }
            }
            return jobs;
        }
        #endregion

        #region 处理返回数据

        public IRankSubscribeData ConvertRankData(Weldalio.Core.Protocols.DataResponseV2 response, Security security)
        {
            var subScribeData = new SubscribeDataContainer();

            var dataList = response.AsListDictionary();
            var finalHeader = response.GetExtraDic();
            Security nowSecurity = Security.BadSecurity;
            FieldValue fieldValue;
            // The security is read from the response's extra header, not from the rows. With no
            // header or no full_code entry, nowSecurity stays BadSecurity and the check below
            // returns an empty container.
            if (finalHeader != null && finalHeader.TryGetValue(QuoteFields.full_code, out fieldValue))
            {
                nowSecurity = Security.FromString(fieldValue.ToString());
            }

            //如果不是当前订阅的股票，就返回。
            if (dataList == null || dataList.Count == 0 || !security.Equals(nowSecurity))
                return subScribeData;

            var secData = new QuoteSecuritySubscribeData(dataList.Count);
            foreach (var dict in dataList)
            {
                // Rows lacking any one of volclass, latest or transaction_volume are skipped.
                if (!(dict.ContainsKey(QuoteFields.volclass) && dict.ContainsKey(QuoteFields.latest) && dict.ContainsKey(QuoteFields.transaction_volume)))
                    continue;

                // The value compared with double.MinValue comes from the latest field, even though
                // the variable is named volclass.
                var volclass = dict[QuoteFields.latest].ValueAsDouble();
                var totalVol = dict[QuoteFields.transaction_volume].ValueAsDouble();     //成交总量
                // A row whose latest is double.MinValue is a marker and is never added. If its
                // transaction volume is above 0.9 (for example 1), IsFull is set; at 0 it is not.
                if (volclass == double.MinValue)
                {
                    if (totalVol > 0.9)
                    {
                        subScribeData.IsFull = true;
                    }
                    continue;
                }

                // Keys are cast to QuoteField and each FieldValue is stored boxed as an object,
                // unchanged.
                secData.Add(dict.ToDictionary(x => (QuoteField)x.Key, x => (object)x.Value));
            }
            if (secData.Count > 0)
                subScribeData.Data.Add(security, secData);
            return subScribeData;
        }
        #endregion
    }
}
