/*
 * Shared base for the legacy tick dispatchers, which subscribe one security per V2 push job and
 * turn each V2 response into tick rows. Subclasses supply CreatePushJob, which opens the job and
 * wires its handler to BuildSubscribeData, and IsValidVolclass, which decides which rows to keep.
 * GetRequestModel accepts every parameter as it is, and DoSubScribe calls CreatePushJob once per
 * security. The useActualSecurity flag, set by subclasses, decides whether the response's full
 * code is matched against the requested security or against its actual security.
 */
using App.Parsing;
using Api.Quotes.OrdersLevel;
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
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dispatching
{
    internal abstract class TickDispatcherBase : ITickSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;
        public Guid OwenerUId { get; set; }
        public String Name { get; set; } = UiStrings.Text03;

        /// <summary>
        /// Read by BuildSubscribeData and set in subclass constructors.
        /// </summary>
        private bool useActualSecurity = false;

        public bool GetUseActualSecurity()
        {
            return useActualSecurity;
        }

        public void SetUseActualSecurity(bool useActualSecurity)
        {
            this.useActualSecurity = useActualSecurity;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            ParamsTable<ITickQuoteParameter> table = new ParamsTable<ITickQuoteParameter>();
            // There is no filtering here: every parameter is treated as handled and UnRequstModels
            // stays empty.
            table.RequstModels.Add(dataModel);
            return table;
        }

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
        {
            List<DataPushJob> jobs = new List<DataPushJob>();
            foreach (var dataModel in dataModelList)
            {
                foreach (var security in dataModel.Securities)
                {
                    DataPushJob job = CreatePushJob(dataCenter, security, dataModel.Fields.ToList());
                    jobs.Add(job);
                }
            }
            return jobs;
        }

        public IQuoteSubscribeData BuildSubscribeData(DataResponseV2 response, Security requestSecurity)
        {
            var data = new TickSubScribeData();
            var dic = response.AsListDictionary();

            // The security code comes from the response's extra dictionary, not from the rows. A
            // response without it yields an empty result.
            if (!response.GetExtraDic().TryGetValue(QuoteFields.full_code, out var fullCodeValue))
                return data;

            var fullCode = new Security(fullCodeValue.ValueAsString());
            var requestFullCode = requestSecurity;
            // When the flag is set, the comparison uses the actual security, while the result is
            // still keyed by requestSecurity, so listeners see the security they asked for.
            if (GetUseActualSecurity())
            {
                requestFullCode = requestSecurity.GetActualSecurityV2();
            }
            //不属于请求的标的
            if (requestFullCode != fullCode) return data;

            var tickSecurityData = new QuoteSecuritySubscribeData(dic.Count);
            foreach (var kv in dic)
            {
                // Keys are cast to QuoteField and each value is unwrapped through its value
                // member. The new dictionary lets date_time be replaced in place.
                var dictionary = kv.ToDictionary(k => (QuoteField)k.Key, v => v.Value.value);
                if (dictionary.TryGetValue(QuoteFields.date_time, out var vdatetime))
                {
                    // date_time is converted from the Garvitia minute int, through Unix seconds,
                    // to a DateTime.
                    var time = GarvitiaMinuteTime.GarvitiaToUnixTimestamp(vdatetime.ValueAsInt32());
                    dictionary[QuoteFields.date_time] = DateTimeOffset.FromUnixTimeSeconds(time).DateTime;
                }
                // Rows lacking volclass are always dropped; the rest are kept or dropped by the
                // subclass's IsValidVolclass.
                if (dictionary.TryGetValue(QuoteFields.volclass, out var vvolclass))
                {
                    if (IsValidVolclass(vvolclass)) tickSecurityData.Add(dictionary);
                }
            }
            if (tickSecurityData.Count > 0)
            {
                data.Data.Add(requestSecurity, tickSecurityData);
            }
            return data;
        }
         
        protected abstract DataPushJob CreatePushJob(DataCenter dataCenter, Security security, List<QuoteField> fields);

        protected abstract bool IsValidVolclass(object response);
    }
}
