/*
 * Subscribes to level-2 trader-detail pushes over the V2 protocol and converts them into
 * per-security lists of field dictionaries. GetRequestModel requests every parameter as is, with
 * no protocol-support check. DoSubScribe creates one job per security through
 * SubscribeTraderDetail. Each V2 push is matched to the job's security through the full_code value
 * in the response's extra dictionary. Trade times are then converted, rows with volume class 8 or
 * 9 are dropped, and only non-empty results are re-raised on the job.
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

namespace Dispatching
{
    internal class TickTraderDetailDispatcher : ISubscribeL2TickDispatcher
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

        public TickTraderDetailDispatcher()
        {
            this.IsEnable = true;
            // Same OwenerUId as TickTradeHistoryDispatcher, with Name set to Text03.
            this.OwenerUId = ApiGuids.SubscribeL2Tick;
            this.Name = UiStrings.Text03;
        }

        protected DataPushJob SubscribeTraderDetail(DataCenter dataCenter, Security security, List<QuoteField> fields)
        {
            DataPushJob job;
            // The V2 trader-detail call takes only the security and the field list, with no extra
            // numeric argument.
            job = dataCenter.SubscribeTraderDetailV2(security, fields);

            job.Pushed += delegate (DataPushJob sender, DataResponse pushedData)
            {
                // Only DataResponseV2 pushes are parsed; a push of any other type fails the cast
                // and is ignored.
                var data = pushedData as DataResponseV2;
                if (data != null)
                {
                    var iData = BuildQuoteSubscribeData(data, security);
                    if (iData.Data.Count > 0)
                        job.RaisePushedEvent(iData);
                }
            };
            return job;
        }
        #endregion

        /// <summary>
        /// Reads the value as Int32 and rejects exactly 8 and 9, the same rule the V1 tick
        /// dispatcher applies.
        /// </summary>
        protected bool IsVolumeClassValid(object indexCode)
        {
            var index = indexCode.ValueAsInt32();
            return index != 8 && index != 9;
        }

        #region << ----- IDataDispatcher<ITickQuoteParameter> ----- >> public--implement
        /// <summary>
        /// 每个分发器要订阅股票的时候需要构建数据模型,数据模型由具体的产品确定这里提供泛型，为数据模型变更
        /// 提供灵活性
        /// </summary>
        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            var protocol = new ParamsTable<ITickQuoteParameter>();
            protocol.RequstModels.Add(dataModel);

            return protocol;
        }

        /// <summary>
        /// One job per (parameter, security) pair; a parameter with no securities adds no job.
        /// </summary>
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
        {
            List<DataPushJob> jobs = new List<DataPushJob>();
            foreach (ITickQuoteParameter item in dataModelList)
            {
                foreach (Security security in item.Securities)
                {
                    DataPushJob job = SubscribeTraderDetail(dataCenter, security, item.Fields.ToList());
                    jobs.Add(job);
                }
            }
            return jobs;
        }
        #endregion

        /// <summary>
        /// 将数据解析成对应的数据模型(QuoteSubscribeData)
        /// </summary>
        public IQuoteSubscribeData BuildQuoteSubscribeData(DataResponseV2 dataResponse, Security security)
        {
            var result = new TickSubScribeData();
            var list = dataResponse.AsListDictionary();
            // 提前校验 防止大量的解析操作
            if (!dataResponse.GetExtraDic().TryGetValue(QuoteFields.full_code, out var value2S))
            {
                return result;
            }
            // The Security is built with its string constructor here, while the V1 tick path uses
            // Security.FromString.
            var securityFromProtocal = new Security(value2S.ValueAsString());

            // A push for a security other than the job's returns empty, which the handler then
            // drops.
            if (security != securityFromProtocal)
            {
                return result;
            }

            var quoteSecuritySubscribeData = new Weldalio.Core.Interfaces.Interface.Models.QuoteSecuritySubscribeData(list.Count);

            foreach (var v in list)
            {
                // Keys are cast to QuoteField and each value is unwrapped from its value member,
                // so the dictionaries hold plain values like the V1 path's rows.
                var fields = v.ToDictionary(k => (QuoteField)k.Key, v => v.Value.value);

                if (fields.TryGetValue(QuoteFields.trade_time, out var value))
                {
                    // trade_time is read as Int32 and replaced in place by the converted DateTime.
                    fields[QuoteFields.trade_time] = WeldalioHelper.UnixTimeStampToDateTime(value.ValueAsInt32());
                }
                //带特殊标记的收市价判断 收市价行情 成交明建 每日累计成交量 指数代码为 8 不显示逐笔
                //                     竞价行情 成交明建 每日累计成交量 竞价成交收市价 指数代码为9 不显示
                if (!fields.TryGetValue(QuoteFields.volclass, out var o) || IsVolumeClassValid(o))
                {
                    quoteSecuritySubscribeData.Add(fields);
                }

            }

            // If filtering removed every row, Data stays empty and the push handler does not
            // re-raise.
            if (quoteSecuritySubscribeData.ToList().Count > 0)
            {
                result.Data.Add(security, quoteSecuritySubscribeData);
            }

            return result;
        }
    }
}
