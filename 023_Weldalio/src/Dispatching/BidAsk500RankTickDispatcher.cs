/*
 * Subscribes each requested security to a V1 trade-history push for bid/ask rank data and converts
 * the matching packets into subscribe data. DoSubScribe creates one job per security through
 * CreateRankTickJob. That method filters pushes by the packet's first-head period before calling
 * ConvertRankTickData and re-raises only non-empty results. GetRequestModel routes a parameter to
 * the requested or the unrequested list, depending on whether the data center reports V1 support
 * for its securities. Row handling matches the Level-2 rank dispatcher, but the security check and
 * the shape of the values differ.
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
    class BidAsk500RankTickDispatcher : IBidAsk500RankSubscribeDispatcher
    {
        public bool IsEnable { 
            get;set;
        }
        public System.Guid OwenerUId
        {
            get;set;
        }
        public string Name { get; set; }
        public BidAsk500RankTickDispatcher()
        {
            IsEnable = true;
            OwenerUId = ApiGuids.SubscribeL2BidAsk500Rank;
            Name = UiStrings.Text04;
        }


        
        #region 实处理方法
        protected DataPushJob CreateRankTickJob(DataCenter dataCenter,Security security,List<QuoteField> securityHolder)
        {
            // 0xE3 is passed straight through to SubscribeTradeHistoryV1.
            var job = DataCenterExtension.SubscribeTradeHistoryV1(dataCenter, security,  securityHolder, 0xE3); 

            job.Pushed += (dataPushJob,msg) =>
                {
                    var response = msg as DataResponseV1;
                    // If GetPacket returns null, the lifted comparison is false and the message is
                    // dropped. Packets with any period other than 7177 are dropped too.
                    if(response != null && response.GetPacket()?.FirstHead().nPeriod == 7177)
                    {
                        var data = this.ConvertRankTickData(response, security);
                        if(data.Data.Count > 0)
                            job.RaisePushedEvent(data);
                    }
                }; 
            return job;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters parameter)
        {
            var requestModel = new RankSubscribeParam();
            // The support check covers the parameter's whole security collection; the parameter
            // goes wholly into one list or the other.
            if(DataCenter.IsHqSupportV1Dispather(parameter.Securities))
                requestModel.RequstModels.Add(parameter);
            else
                requestModel.UnRequstModels.Add(parameter);
            return requestModel;
        }

        /// <summary>
        /// Two parameters holding 3 and 2 securities yield 5 jobs. Each job takes its own copy of
        /// its parameter's fields.
        /// </summary>
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            //数据推送逻辑
            var jobs = new List<DataPushJob>();

            foreach(var itemModel in dataModelList)
            {
                foreach(var security in itemModel.Securities)
                {
                    var job = this.CreateRankTickJob(dataCenter,security, itemModel.Fields.ToList());
                    jobs.Add(job);
                }
            }
            return jobs;
        }
        #endregion

        #region 处理返回数据
        public IQuoteSubscribeData ConvertRankTickData(Weldalio.Core.Protocols.DataResponseV1 response, Security security)
        {
            var subScribeData = new SubscribeDataContainer();

            var dataList = response.AsListDictionary();
            if (dataList == null  || dataList.Count == 0)
                return subScribeData;

            // The security is taken from the first row that carries full_code. If no row has it,
            // no security check runs and all qualifying rows are kept.
            var firstDict = dataList.FirstOrDefault(x => x.ContainsKey(QuoteFields.full_code));

            Security nowSecurity = Security.BadSecurity;
            object foundSecurityObj;
            if (firstDict != null && firstDict.TryGetValue(QuoteFields.full_code, out foundSecurityObj))
            {
                nowSecurity = Security.FromString(foundSecurityObj.ValueAsString());
                // A mismatch returns an empty container, which the push handler then does not
                // forward.
                if(nowSecurity != security)
                {
                    return subScribeData;
                }
            }


            var secData = new QuoteSecuritySubscribeData(dataList.Count);
            foreach (var dict in dataList)
            {
                // Rows missing volclass, latest or transaction_volume are skipped.
                if(!(dict.ContainsKey(QuoteFields.volclass) && dict.ContainsKey(QuoteFields.latest) && dict.ContainsKey(QuoteFields.transaction_volume)))
                    continue;

                // The marker test reads the latest field despite the variable name volclass.
                var volclass = dict[QuoteFields.latest].ValueAsDouble();
                var totalVol = dict[QuoteFields.transaction_volume].ValueAsDouble();     //成交总量
                // A row whose latest is double.MinValue is never added. It sets IsFull only when
                // its transaction volume exceeds 0.9, for example 1 but not 0.
                if(volclass == double.MinValue)
                {
                    if(totalVol > 0.9)
                    {
                        subScribeData.IsFull = true;
                    }
                    continue;
                }

                // Keys and values are copied as they are, with no cast or unwrapping, unlike the
                // Level-2 rank dispatcher.
                secData.Add(dict.ToDictionary(x => x.Key, x => x.Value));
            }
            // The security is added only when at least one data row survived the filters.
            if(secData.Count > 0)
                subScribeData.Data.Add(security, secData);
            return subScribeData;
        }
        #endregion
    }
}
