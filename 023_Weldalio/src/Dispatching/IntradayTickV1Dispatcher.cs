/*
 * Subscribes intraday ticks one security at a time through the V1 data-center path and turns each
 * pushed V1 response into tick rows keyed by the requested security. GetRequestModel decides up
 * front whether a parameter can go this way: if the data center reports V1 support for its
 * securities it becomes a request, otherwise the whole parameter is handed back as not handled.
 * DoSubScribe then opens one push job per security. The handler wired in CreatePushJob passes
 * every V1 response through BuildSubscribeData and re-raises only non-empty results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Parsing;
using App.Quotes.Realtime;
using Api.Quotes.OrdersLevel;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Serialization;
using TickQuoteRequest = App.Quotes.Realtime.TickQuoteRequest;

namespace Dispatching
{
    internal class IntradayTickV1Dispatcher : ITickSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;
        public Guid OwenerUId { get; set; } = ApiGuids.SubscribeIntradayTick;
        public String Name { get; set; } = UiStrings.Text04;

        protected DataPushJob CreatePushJob(DataCenter dataCenter, Security security, List<QuoteField> fields)
        {
            var dataPushJob = dataCenter.SubscribeSecurityFieldsV1(security, fields);
            // The lambda captures security, so every result from this job is keyed by the security
            // the job was opened for, whatever code the response itself carries.
            dataPushJob.Pushed += (job, response) =>
            {
                var dataResponse = response as DataResponseV1;
                // Responses of any other type are ignored. A build that yields no rows, because
                // full_code is absent or every row failed the volclass filter, raises nothing, so
                // listeners only see non-empty tick data.
                if (dataResponse != null)
                {
                    IQuoteSubscribeData data = BuildSubscribeData(dataResponse, security);
                    if (data.Data.Count > 0) dataPushJob.RaisePushedEvent(data);
                }
            };

            return dataPushJob;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            ParamsTable<ITickQuoteParameter> table = new ParamsTable<ITickQuoteParameter>();
            //分成两部分 如果有TraceRt 说明在走主推
            if (DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {//非主推能力的标的==》V1
                 // Only Securities and Fields are carried into the new request.
                 table.RequstModels.Add(new TickQuoteRequest()
                {
                    Securities = dataModel.Securities,
                    Fields = dataModel.Fields
                  });
            }
            else
            {
                table.UnRequstModels.Add(dataModel);
            }
            return table;
        }

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
        {
            List<DataPushJob> jobs = new List<DataPushJob>();
            foreach (var dataModel in dataModelList)
            {
                // Each security gets its own job, so a parameter with three securities yields
                // three jobs. The parameter is attached as the job's subscription only when it
                // implements ISubscribe; otherwise the as-cast leaves it null.
                foreach (var security in dataModel.Securities)
                {
                    DataPushJob job = CreatePushJob(dataCenter, security, dataModel.Fields.ToList());
                    job.Subscription.Subscribe = dataModel as ISubscribe;
                    jobs.Add(job);
                }
            }
            return jobs;
        }

        public IQuoteSubscribeData BuildSubscribeData(DataResponseV1 response, Security requestSecurity)
        {
            TickSubScribeData data = new TickSubScribeData();

            var dic = response.AsListDictionary();

            // The first row that has full_code decides. If no row has one, the empty result is
            // returned and the handler raises nothing.
            var first = dic.FirstOrDefault(e => e.ContainsKey(QuoteFields.full_code));
            if (first == null || !(first.TryGetValue(QuoteFields.full_code, out var full_code)))
                return data;

            var security = Security.FromString(full_code.ValueAsString());

            var tickSecurityData = new QuoteSecuritySubscribeData(dic.Count);
            foreach (var kv in dic)
            {
                // Each row is copied into a new dictionary, so date_time can be replaced without
                // touching the response's own rows.
                var dictionary = kv.ToDictionary(k => k.Key, v => v.Value);
                if (dictionary.TryGetValue(QuoteFields.date_time, out var vdatetime))
                {
                    // date_time arrives as an int in the Garvitia minute format and becomes a
                    // DateTime via Unix seconds, which gives UTC.
                    var time = GarvitiaMinuteTime.GarvitiaToUnixTimestamp(vdatetime.ValueAsInt32());
                    dictionary[QuoteFields.date_time] = DateTimeOffset.FromUnixTimeSeconds(time).DateTime;
                }
                // Rows without a volclass field are dropped, and so are rows whose volclass is 8
                // or 9.
                if (dictionary.TryGetValue(QuoteFields.volclass, out var vvolclass))
                {
                    if (IsValidVolclass(vvolclass)) tickSecurityData.Add(dictionary);
                }
            }

            // An empty result leaves Data empty, which the push handler treats as nothing to
            // raise.
            if (tickSecurityData.Count > 0)
            {
                data.Data.Add(requestSecurity, tickSecurityData);
            }
            return data;
        }

        protected bool IsValidVolclass(object volclass)
        {
            // volclass is read as an Int32, and every value other than 8 and 9 passes.
            var vclas = volclass.ValueAsInt32();
            return vclas != 8 && vclas != 9;
        }
    }
}
