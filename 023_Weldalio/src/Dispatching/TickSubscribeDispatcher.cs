/*
 * Subscribes to trade-history pushes over the V1 protocol for each security and converts matching
 * packets into tick subscribe data. GetRequestModel sends a parameter to RequstModels when
 * DataCenter reports V1 support for its securities, and to UnRequstModels otherwise. DoSubScribe
 * creates one push job per security of each model. Each job's handler keeps only V1 responses
 * whose first packet head has period 7171, then builds data through BuildSubscribeData. It
 * re-raises that data only when it holds records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.SellWithdraw;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using App.Parsing;

namespace Dispatching
{
    class TickSubscribeDispatcher : ISellWithdrawSubscribeDispatcher
    {
        #region Implements IDataDispatcher

        /// <summary>
        /// Enables the dispatcher and sets its owner id and display name; all three stay writable
        /// through their setters.
        /// </summary>
        public TickSubscribeDispatcher()
        {
            IsEnable = true;
            OwenerUId = ApiGuids.SubscribeL2SellWithdraw;
            Name = UiStrings.Text04;
        }

        bool _IsEnable;

        public bool IsEnable
        {
            get { return _IsEnable; }
            set { _IsEnable = value; }
        }

        Guid _OwenerUId;

        public Guid OwenerUId
        {
            get { return _OwenerUId; }
            set { _OwenerUId = value; }
        }

        string _Name;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        #endregion

        #region 内部函数
        protected DataPushJob CreateDispatchJob(DataCenter center, Security security, List<Weldalio.Core.QuoteField> fileds)
        {
            // The constant 252 is passed through to SubscribeTradeHistoryV1 as given.
            var pushJob = center.SubscribeTradeHistoryV1(security, fileds, 252);
            pushJob.Pushed += (job, response)
                     =>
            {
                var assyResponse = response as Weldalio.Core.Protocols.DataResponseV1;
                if (assyResponse != null)
                {
                    var info = assyResponse.GetPacket();
                    // Packets that are null, or whose first head has a period other than 7171, are
                    // dropped before any data is built, and no event is raised for them.
                    if (info!=null && info.FirstHead().nPeriod == 7171) 
                    {
                        IQuoteSubscribeData ret = this.BuildSubscribeData(assyResponse,security);
                        if(ret.Data.Count>0)
                            job.RaisePushedEvent(ret);
                    }
                }
                
            };
            return pushJob;
        }

        #endregion
        /// <summary>
        /// The whole parameter is routed as one unit: its securities are checked together and never
        /// split between the two lists.
        /// </summary>
        public IParamsTable<Weldalio.Core.Interfaces.Model.ITickQuoteParameter> GetRequestModel(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameter)
        {
            TickSubscribeParam ret = new TickSubscribeParam();
            if (DataCenter.IsHqSupportV1Dispather(parameter.Securities))
                ret.RequstModels.Add(parameter);
            else
                ret.UnRequstModels.Add(parameter);
            return ret;
        }
        /// <summary>
        /// Produces one job per (model, security) pair, each with its own copy of the model's field
        /// list.
        /// </summary>
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<Weldalio.Core.Interfaces.Model.ITickQuoteParameter> dataModelList)
        {
            List<DataPushJob> ret = new List<DataPushJob>();
            foreach (var model in dataModelList)
            {
                foreach (var sec in model.Securities)
                {
                    var pushJob = CreateDispatchJob(dataCenter, sec, model.Fields.ToList());
                    ret.Add(pushJob);
                }
            }
            return ret;
        }

        public IQuoteSubscribeData BuildSubscribeData(Weldalio.Core.Protocols.DataResponseV1 arg, Security sec)
        {
            TickSubScribeData ret = new TickSubScribeData();

            // Null or empty record lists return an empty result, which the Pushed handler then
            // drops through its Count check.
            var datas = arg.AsListDictionary();

            if (datas == null || datas.Count == 0)
                return ret;
            QuoteSecuritySubscribeData subData = new QuoteSecuritySubscribeData(datas.Count);
            foreach (var data in datas)
            {
                #region 组合 由多个SNAP_QUOTE项记录组成
                // Keys and values are copied as they are, without the cast and unwrapping the
                // level-2 builder applies.
                var obj = data.ToDictionary(k => k.Key, v => v.Value);
                // trade_time, when present, is replaced by a DateTime built from its Unix
                // timestamp read as Int32.
                if (obj.TryGetValue(Weldalio.Core.QuoteFields.trade_time, out object trade_time))
                    obj[Weldalio.Core.QuoteFields.trade_time] = Weldalio.Core.Protocols.WeldalioHelper.UnixTimeStampToDateTime(trade_time.ValueAsInt32());
                #endregion
                subData.Add(obj);
            }
            // Records are stored under the security the job was created for.
            if (subData.Count > 0) ret.Data.Add(sec, subData);
            return ret;
        }
    }
}
