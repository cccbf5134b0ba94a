/*
 * One live realtime subscription. The constructor subscribes its securities and fields through
 * DataCenter.Current.SubscribeRealtimeV2 and attaches PushJob_Pushed to each returned push job.
 * Each push that touches one of its securities is rebuilt as a Quotation.RealtimeResponse,
 * serialized and passed to the base class's Push. BlazerService creates these in Subscript and
 * disposes them in UnSubscript or when the browser closes. Errors during subscribing or disposing
 * are logged, not thrown, so a failed subscription is an object with no push jobs.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace ZenveFen.NET.SDK
{
    internal class QuotationFieldsDataSubscript : QuotationSubscription
    {
        /// <summary>
        /// Stored as given. With the lazy sequence from ParseRealtimeRequest, each enumeration here
        /// builds new Security objects, so the Contains check in PushJob_Pushed depends on how
        /// Security compares values.
        /// </summary>
        private readonly IEnumerable<Security> _securities;

        private readonly IEnumerable<QuoteField> _quoteFields;

        private readonly List<DataPushJob> _pushJobs = new List<DataPushJob>();

        public QuotationFieldsDataSubscript(IEnumerable<Security> securities, IEnumerable<QuoteField> quoteFields) 
        {
            _securities = securities;
            _quoteFields = quoteFields;

            InitSubscript();
        }


        /// <summary>
        /// Disposes the base first, then stops every push job and empties the list, so no further
        /// pushes arrive from these jobs.
        /// </summary>
        protected override void Dispose(bool isDispose)
        {
            try
            {
                base.Dispose(isDispose);

                // The same lock as in InitSubscript keeps disposal from racing the job
                // registration.
                lock (_pushJobs)
                {
                    foreach (var job in _pushJobs)
                    {
                        job.Stop();
                    }
                    _pushJobs.Clear();
                }

                var securitiesInfo = string.Join<Security>(",", _securities);
                var fieldsInfo = string.Join<QuoteField>(",", _quoteFields);
                Logger.Info("交易解订阅：Securities:" + securitiesInfo + ", Fields:" + fieldsInfo, true);
            }
            catch (System.Exception ex)
            {
                Logger.Error("交易取消推送异常" + ex, true);
            }
        }

        private void InitSubscript()
        {
            try
            {
                // If this throws, the catch below leaves _pushJobs empty and the subscription
                // never pushes.
                var pushJobs = DataCenter.Current.SubscribeRealtimeV2(_securities, _quoteFields);
                lock (_pushJobs)
                {
                    foreach (var job in pushJobs)
                    {
                        job.Pushed += PushJob_Pushed;
                        _pushJobs.Add(job);
                    }
                }

                var _securitiesInfo = string.Join<Security>(",", _securities);
                var _fieldsInfo = string.Join<QuoteField>(",", _quoteFields);
                Logger.Info("交易订阅：Securities:" + _securitiesInfo + ", Fields:" + _fieldsInfo, true);
            }
            catch (System.Exception ex)
            {
                Logger.Error("交易推送数据发生异常, Message: " + ex, true);
            }
        }

        /// <summary>
        /// Ignores responses that are not DataResponseV2 and pushes whose changed keys include none
        /// of this subscription's securities. Otherwise it loops over every subscribed security,
        /// not only the changed ones, and skips those with no data.
        /// </summary>
        private void PushJob_Pushed(DataPushJob pushJob, DataResponse dataResponse)
        {
            if (!(dataResponse is DataResponseV2 rsp))
            {
                return;
            }

            var pushChanged = rsp.AsPushChanged();
            if (!pushChanged.Keys.Any(item => _securities.Contains(item)))
            {
                return;
            }

            var realtimeResponse = new Quotation.RealtimeResponse();
            var data = new GenericSubscribePushData(rsp, _quoteFields.ToList());
            foreach (var security in _securities)
            {
                var fieldData = data.find_data_by_security(security);
                if (fieldData == null)
                {
                    continue;
                }
                var securityData = new Quotation.SecurityData();
                // Market and code are sent as their ToString() text.
                securityData.Security = new Base.Security() { Market = security.Market.ToString(), Code = security.Code.ToString() };
                foreach (var subData in fieldData)
                {
                    if (subData.Key != null && subData.Value != null)
                    {
                        var fieldData2 = new Quotation.FieldData();
                        fieldData2.Id = subData.Key.FieldID;
                        string value = subData.Value.ToString();
                        // Parsed with the current culture. Example: "12.5" becomes Value 12.5 and
                        // "ABC" becomes StrValue "ABC"; under a culture that uses a comma decimal,
                        // "12.5" may parse differently.
                        if (double.TryParse(value, out var result))
                        {
                            fieldData2.Value = result;
                        }
                        else
                        {
                            fieldData2.StrValue = value;
                        }
                        securityData.Fields.Add(fieldData2);
                    }
                }

                realtimeResponse.List.Add(securityData);
            }

            // The buffer is sized exactly with CalculateSize before the message is written.
            var bytes = new byte[realtimeResponse.CalculateSize()];
            using (var output = new Google.Protobuf.CodedOutputStream(bytes))
            {
                realtimeResponse.WriteTo(output);
            }

            // The encoded RealtimeResponse is handed to the base class's Push.
            Push(bytes);
        }
    }
}
