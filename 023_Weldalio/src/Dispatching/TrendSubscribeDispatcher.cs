/*
 * Subscribes to intraday trend data through V1 quote-field pushes and turns each push into trend
 * subscribe data keyed by security. GetRequestModel checks V1 support for a model's securities. A
 * supported model is sent on as a new TrendParams copying its time range, securities and fields,
 * and any other model goes to UnRequstModels unchanged. DoSubScribe creates one push job per
 * security and attaches the originating model to each job's subscription. Each job's handler
 * builds data from the V1 response and raises it only when the result holds an entry for that
 * job's security.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Api.Quotes.OrdersLevel;
using App.Parsing;

namespace Dispatching
{
    class TrendSubscribeDispatcher : ITrendSubscribeDispatcher
    {
        #region Implements IDataDispatcher

        /// <summary>
        /// Enables the dispatcher and sets its owner id and display name; all three stay writable
        /// through their setters.
        /// </summary>
        public TrendSubscribeDispatcher()
        {
            IsEnable = true;
            OwenerUId = ApiGuids.SubscribeIntradayTrend;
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

        #region Implements IDividePamameters<ITREND_INTRADAY_Pamameters>

        public virtual IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<Weldalio.Core.Interfaces.Model.ITrendQuotePamameters> dataModelList)
        {
            List<DataPushJob> ret = new List<DataPushJob>();
            foreach (var model in dataModelList)
            {
                // Fields and securities are materialised once per model, so every job created from
                // one model shares the same field list instance.
                var fileds = model.Fields.ToList();
                var secs = model.Securities.ToList();
                foreach (var sec in secs)
                {
                    var pushJob = CreateDispatchJob(dataCenter, sec, fileds);
                    // The model is attached as ISubscribe; a model that does not implement that
                    // interface leaves Subscribe null.
                    pushJob.Subscription.Subscribe = model as ISubscribe;

                    ret.Add(pushJob);
                }
            }
            return ret;
        }


        public virtual Weldalio.Core.Interfaces.Interface.Param.IParamsTable<Weldalio.Core.Interfaces.Model.ITrendQuotePamameters> GetRequestModel(Weldalio.Core.Interfaces.Model.ITrendQuotePamameters dataModel)
        {
            ParamsTable<Weldalio.Core.Interfaces.Model.ITrendQuotePamameters> ret = new ParamsTable<Weldalio.Core.Interfaces.Model.ITrendQuotePamameters>();
            // Support is decided for the model's securities as a whole, so a model is never split
            // between the two lists.
            if (DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {
                // Only TimeRange, Securities and Fields are copied into the new TrendParams; any
                // other member of the incoming model is not carried over.
                TrendParams param = new TrendParams()
                {
                    TimeRange = dataModel.TimeRange,
                    Securities = dataModel.Securities,
                    Fields = dataModel.Fields
                };
                ret.RequstModels.Add(param);
            }
            else
            {
                ret.UnRequstModels.Add(dataModel);
            }
            return ret;
        }


       
        #endregion
        #region 内部函数
        protected DataPushJob CreateDispatchJob(DataCenter center, Security security, List<Weldalio.Core.QuoteField> fileds)
        {
            var pushJob = center.SubscribeQuoteFieldsV1(security, fileds);
            pushJob.Pushed += (job, response)
                     =>
            {
                var assyResponse = response as Weldalio.Core.Protocols.DataResponseV1;
                var trend = this.BuildSubscribeData(assyResponse, security);
                // The ContainsKey check drops results that BuildSubscribeData left empty because
                // no record had full_code.
                if (trend != null && trend.Data.ContainsKey(security))
                    job.RaisePushedEvent(trend);
            };
            return pushJob;
        }

        public IQuoteSubscribeData BuildSubscribeData(Weldalio.Core.Protocols.DataResponseV1 arg, Security sec)
        {
            TrendSubScribeData ret = new TrendSubScribeData();

            var datas = arg.AsListDictionary();

            // A record carrying full_code must exist; without one, an empty TrendSubScribeData is
            // returned with no entry for the security.
            var args = datas.FirstOrDefault(i => i.ContainsKey(Weldalio.Core.QuoteFields.full_code));
            if (args == null || !args.TryGetValue(Weldalio.Core.QuoteFields.full_code, out object market_code))
                return ret;
            Security subSecuritie = Security.FromString(market_code.ValueAsString());
            // Reaching this line means at least one record exists, so the security is always added
            // with at least one record, with no Count check needed.
            QuoteSecuritySubscribeData subData = new QuoteSecuritySubscribeData(datas.Count);
            foreach (var data in datas)
            {
                var obj = data.ToDictionary(k => k.Key, v => v.Value);
                if (obj.TryGetValue(Weldalio.Core.QuoteFields.date_time, out object time))
                {
                    // The Int32 is converted to Unix seconds; DateTimeOffset.FromUnixTimeSeconds
                    // uses a zero offset, so the stored DateTime shows UTC clock time.
                    long result = GarvitiaMinuteTime.GarvitiaToUnixTimestamp(time.ValueAsInt32());
                    // date_time arrives as an Int32 in the Garvitia minute format and is replaced by
                    // a DateTime, so consumers see a readable time instead of the raw number.
                    obj[Weldalio.Core.QuoteFields.date_time] = DateTimeOffset.FromUnixTimeSeconds(result).DateTime;
                }
                subData.Add(obj);
            }
            // Records are stored under the security passed in by the push job.
            ret.Data.Add(sec, subData);
            return ret;
        }
        #endregion
    }
}
