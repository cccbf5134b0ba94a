/*
 * Subscribes to level-2 tick trade history over the V1 protocol and converts each push into
 * per-security lists of field dictionaries. GetRequestModel routes securities without V1 support
 * to UnRequstModels and wraps the rest into a SubscribeQuoteParameter. DoSubScribe creates one job
 * per security through SubscribeTickTrades and attaches the parameter as that job's subscription.
 * Each V1 push is checked against the job's security using its full_code row. Trade times are then
 * turned into DateTime values, rows with volume class 8 or 9 are dropped, and only a non-empty
 * result is re-raised on the job.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Api.Quotes.OrdersLevel;
using App.Parsing;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Subscriptions;

namespace Dispatching
{
    internal class TickTradeHistoryDispatcher : ISubscribeL2TickDispatcher
    {
        #region ------------ IApiInterface<ListDictionary> ------------
        //----------------------------------------------------
        public bool IsEnable { get; set; }
        /// <summary>
        /// 每一个接口都有个全局唯一的指纹，版本再次修改时需要更新该 GUID
        /// </summary>
        public Guid OwenerUId { get; set; }
        /// <summary>
        /// 给默认的名字
        /// </summary>
        public string Name { get; set; }
        //----------------------------------------------------

        public TickTradeHistoryDispatcher()
        {
            this.IsEnable = true;
            // Shares ApiGuids.SubscribeL2Tick with TickTraderDetailDispatcher; Name is Text04 here
            // and Text03 there.
            this.OwenerUId = ApiGuids.SubscribeL2Tick;
            this.Name = UiStrings.Text04;
        }

        protected DataPushJob SubscribeTickTrades(DataCenter dataCenter, Security security, List<QuoteField> fields)
        {
            DataPushJob job;
            // Uses the same V1 trade-history call as the order dispatcher, but with 226 as the
            // third argument and no buy/sell filter in the handler.
            job = dataCenter.SubscribeTradeHistoryV1(security, fields, 226);

            job.Pushed += delegate (DataPushJob sender, DataResponse pushedData)
            {
                // Only DataResponseV1 pushes are handled; any other response type is ignored.
                var data = pushedData as DataResponseV1;
                if (data != null)
                {
                    var iData = BuildQuoteSubscribeData(data, security);
                    if (iData.Data.Count > 0)//过滤掉没有逐笔的数据
                        job.RaisePushedEvent(iData);
                }
            };
            return job;

        }
        #endregion

        #region << ----- IDataDispatcher<ITickQuoteParameter> ----- >> public--implement

        /// <summary>
        /// 每个分发器要订阅股票的时候需要构建数据模型,数据模型由具体的产品确定这里提供泛型，为数据模型变更
        /// 提供灵活性
        /// </summary>
        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            var protocol = new ParamsTable<ITickQuoteParameter>();

            //逻辑：如果该股票不支持 v1 协议，需要特殊处理(会抛弃部分栏位)，转换为 v0 协议
            if (!DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {
                // Securities without V1 support go unchanged to UnRequstModels, and the method
                // returns before anything is requested.
                protocol.UnRequstModels.Add(dataModel);
                return protocol;
            }

            // Only Securities and Fields are carried into the request model.
            var protocolModel = new SubscribeQuoteParameter()
            {
                Securities = dataModel.Securities,
                Fields = dataModel.Fields
            };

            protocol.RequstModels.Add(protocolModel);

            return protocol;
        }

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
        {
            List<DataPushJob> jobs = new List<DataPushJob>();
            foreach (ITickQuoteParameter item in dataModelList)
            {
                foreach (Security security in item.Securities)
                {
                    // 请求
                    DataPushJob job = SubscribeTickTrades(dataCenter, security, item.Fields.ToList());
                    // 订阅
                    job.Subscription.Subscribe = item as ISubscribe;
                    jobs.Add(job);
                }
            }
            return jobs;
        }
        #endregion

        /// <summary>
        /// 将数据解析成对应的数据模型(QuoteSubscribeData)
        /// </summary>
        public IQuoteSubscribeData BuildQuoteSubscribeData(DataResponseV1 dataResponse, Security security)
        {
            var result = new TickSubScribeData();
            var list = dataResponse.AsListDictionary();
            // 提前校验 防止大量的解析操作
            var row = list.FirstOrDefault(o => o.ContainsKey(QuoteFields.full_code));
            if (row == null || !row.TryGetValue(QuoteFields.full_code, out var full_code))
            {
                return result;
            }

            var securityFromProtocal = Security.FromString(full_code.ValueAsString());

            // A push whose code names a different security than the job's returns an empty result,
            // so a job only re-raises data for its own security.
            if (security != securityFromProtocal)
            {
                return result;
            }

            // Capacity is sized from the full row count, before any rows are filtered out.
            var quoteSecuritySubscribeData = new Weldalio.Core.Interfaces.Interface.Models.QuoteSecuritySubscribeData(list.Count);

            foreach (var v in list)
            {
                // Each row is copied into a new dictionary, so trade_time can be overwritten
                // without changing the parsed list.
                var fields = v.ToDictionary(k => k.Key, v => v.Value);

                if (fields.TryGetValue(QuoteFields.trade_time, out var value))
                {
                    // The raw value is read as Int32 and replaced in place by the DateTime that
                    // UnixTimeStampToDateTime returns.
                    fields[QuoteFields.trade_time] = WeldalioHelper.UnixTimeStampToDateTime(value.ValueAsInt32());
                }

                //带特殊标记的收市价判断 收市价行情 成交明建 每日累计成交量 指数代码为 8 不显示逐笔
                //                     竞价行情 成交明建 每日累计成交量 竞价成交收市价 指数代码为9 不显示
                if (!fields.TryGetValue(QuoteFields.volclass, out var o) || IsVolumeClassValid(o))
                {
                    quoteSecuritySubscribeData.Add(fields);
                }

            }

            // The security key is added only if at least one row survived, so otherwise Data stays
            // empty and the push handler does not re-raise.
            if (quoteSecuritySubscribeData.Count > 0)
            {
                result.Data.Add(security, quoteSecuritySubscribeData);
            }

            return result;
        }

        /// <summary>
        /// Converts with ValueAsInt32 and rejects exactly 8 and 9; for example 0 or 1 pass and the
        /// row is kept.
        /// </summary>
        protected bool IsVolumeClassValid(object indexCode)
        {
            var index = indexCode.ValueAsInt32();
            return index != 8 && index != 9;
        }
    }
}
