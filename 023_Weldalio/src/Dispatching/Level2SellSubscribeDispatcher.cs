/*
 * Subscribes to level-2 sell push data for each security and turns each push response into tick
 * subscribe data keyed by that security. DoSubScribe walks every parameter model and every
 * security in it, calling CreateDispatchJob once per security. CreateDispatchJob asks the
 * DataCenter for a level-2 order subscription and attaches a Pushed handler. That handler converts
 * DataResponseV2 responses through BuildSubscribeData and re-raises only results that carry
 * records. GetRequestModel wraps the incoming parameter unchanged, so no security is filtered out.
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
    class Level2SellSubscribeDispatcher : ISellWithdrawSubscribeDispatcher
    {
        #region Implements IDataDispatcher

        /// <summary>
        /// Enables the dispatcher and sets its owner id and display name; all three stay writable
        /// through their setters.
        /// </summary>
        public Level2SellSubscribeDispatcher()
        {
            IsEnable = true;
            OwenerUId = ApiGuids.SubscribeL2SellWithdraw;
            Name = UiStrings.Text03;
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

        #region Override

        protected DataPushJob CreateDispatchJob(DataCenter center, Security security, List<Weldalio.Core.QuoteField> fileds)
        {
            // The enum value is cast to int because SubscribeLevel2Order takes the packet id as an
            // integer.
            Level2SubscribeId requestId = Level2SubscribeId.PACKET_ID_PUSH_REQUEST_LEV2_SELL;
            var pushJob = center.SubscribeLevel2Order((int)requestId, security, fileds);
            // Responses that are not DataResponseV2 are ignored without any event, and a built
            // result with no records is dropped, so listeners only see pushes that carry data.
            pushJob.Pushed += (job, response)
                     =>
            {
                var assyResponse = response as Weldalio.Core.Protocols.DataResponseV2;
                if (assyResponse != null)
                {
                    IQuoteSubscribeData ret = this.BuildSubscribeData(assyResponse, security);
                    if (ret.Data.Count > 0)
                        job.RaisePushedEvent(ret);
                }
            };
            return pushJob;
        }

        /// <summary>
        /// Every parameter goes into RequstModels and UnRequstModels stays empty, unlike the tick
        /// and trend dispatchers, which first check V1 support.
        /// </summary>
        public IParamsTable<Weldalio.Core.Interfaces.Model.ITickQuoteParameter> GetRequestModel(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameter)
        {
            TickSubscribeParam ret = new TickSubscribeParam();
            ret.RequstModels.Add(parameter);
            return ret;
        }

        /// <summary>
        /// Produces one job per (model, security) pair; two models with 2 and 3 securities give 5
        /// jobs, each with its own copy of its model's field list.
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

        public IQuoteSubscribeData BuildSubscribeData(Weldalio.Core.Protocols.DataResponseV2 arg, Security sec)
        {
            TickSubScribeData ret = new TickSubScribeData();

            var datas = arg.AsListDictionary();

            // A null or empty list returns an empty result, which the Pushed handler then drops.
            if (datas == null || datas.Count == 0)
                return ret;
            QuoteSecuritySubscribeData subData = new QuoteSecuritySubscribeData(datas.Count);
            foreach (var data in datas)
            {
                #region 组合 由多个SNAP_QUOTE项记录组成
                // Keys are cast to QuoteField and each entry is unwrapped to its value member;
                // trade_time, when present, is turned from a Unix timestamp into a DateTime.
                var obj = data.ToDictionary(k => (Weldalio.Core.QuoteField)k.Key, v => v.Value.value);
                if (obj.TryGetValue(Weldalio.Core.QuoteFields.trade_time, out object trade_time))
                    obj[Weldalio.Core.QuoteFields.trade_time] = Weldalio.Core.Protocols.WeldalioHelper.UnixTimeStampToDateTime(trade_time.ValueAsInt32());
                #endregion
                subData.Add(obj);
            }
            // Records are stored under the security passed in, not one read from the response.
            if (subData.Count > 0) ret.Data.Add(sec, subData);
            return ret;
        }
        #endregion
    }

}
