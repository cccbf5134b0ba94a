/*
 * Handles post-market realtime snapshot subscriptions in the V4 protocol. Server-side changes go
 * to RealtimeRules, and CreateInstance supplies the model that becomes the server subscription.
 * ParseData turns a pushed JSON payload into per-security field dictionaries, keeping only
 * post-market items, merging them into the matching DataPool and filling calculated fields through
 * CalcData. When a job receives data already parsed for another job, only the calculated fields
 * for this job's own fields are added.
 */
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel.Realtime;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Dto;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime
{
    class PostMarketSubscribeRealtimeV4Operation : ISubscribeOperation
    {
        /// <summary>
        /// Because each call returns a new model, no two server subscriptions share one instance.
        /// </summary>
        public ISerializer CreateInstance()
        {
            //一定要重新new一个新实例
            return new RealtimePostMarketSubscribeModelV4();
        }

        /// <summary>
        /// RealtimeRules does the work synchronously, and its result is wrapped in an already
        /// completed task.
        /// </summary>
        public System.Threading.Tasks.Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            return System.Threading.Tasks.Task.FromResult(RealtimeRules.ChangeSubscribeToServer(dataSession, this, pushJobs, changedSubscription, serverSubscribe));
        }

        /// <summary>
        /// Only fields that are absent and known to CalculatorCenter are computed, so values that
        /// came with the push are never overwritten.
        /// </summary>
        private void CalcData(Security security, IDictionary<QuoteField, object> securityData, List<QuoteField> fields)
        {
            foreach (var f in fields)
                if (!securityData.ContainsKey(f) && CalculatorCenter.IsCalclatorId(f))
                {
                    var val = CalculatorCenter.Calc(f, security);
                    securityData[f] = val;
                }
        }


        /// <summary>
        /// Returns true when any share key of the push starts with the snapshot data class; the
        /// subscribe argument plays no part.
        /// </summary>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            if (key.ShareKeys.Any(c => c.StartsWith(Protocols.Api.Define.DataClassDefinition.Snapshot)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            // A RealtimeSubscribeData passed in means the payload was parsed already; it is reused
            // and changed in place instead of being parsed again.
            var newSubScribeData = prePaseData as RealtimeSubscribeData;
            if (newSubScribeData != null)
            {
                var securitiesHolder = pushJob.Subscription.Subscribe as ISecuritiesHolder;
                // Calculated fields are added only for securities this job holds that appear in
                // the parsed data; a job with no securities or fields gets the data unchanged.
                if (securitiesHolder != null && securitiesHolder.Securities != null && pushJob.Subscription.Subscribe is IFieldsHolder fieldsHolder && fieldsHolder.Fields != null)
                {
                    var fields = fieldsHolder.Fields.ToList();
                    foreach (var security in securitiesHolder.Securities)
                    {
                        if (newSubScribeData.Data.TryGetValue(security, out var securityData))
                        {
                            CalcData(security, securityData, fields);
                        }
                    }
                }
                return newSubScribeData;
            }
            newSubScribeData = new RealtimeSubscribeData();
            // Only slot responses carrying a GMS binary pack are parsed; anything else, or a
            // missing JSON document, yields an empty result.
            if (sourceData is DataResponseSlot dRs && dRs.Pack is GmsBinaryPack pack)
            {
                var jsonDocument = dRs.GetJsonDocument();
                if (jsonDocument == null)
                {
                    return newSubScribeData;
                }
                // A missing or non-array data node also leaves the result empty.
                if (jsonDocument.RootElement.TryGetProperty(ResponseDefinition.Data, out var jsonElement) && jsonElement.ValueKind == System.Text.Json.JsonValueKind.Array)
                {
                    var arrayLength = jsonElement.GetArrayLength();
                    // The array is walked from last to first so the newest item per security wins.
                    // Example: items [A1, B, A2] are visited as A2, B, A1, and A1 is skipped
                    // because A is already stored.
                    for (int i = arrayLength - 1; i >= 0; i--)
                    {
                        System.Text.Json.JsonElement dataItem = jsonElement[i];
                        var dataClass = dataItem.GetDataClass();
                        var tradeClass = dataItem.GetStringValue(ResponseDefinition.TradeClass);
                        // Items of any other trade class are ignored here.
                        if (tradeClass == TradeClassDefinition.PostMarket)
                        {
                            var code = dataItem.GetStringValue(GmsJsonDefine.CodeNode);
                            var market = dataItem.GetStringValue(GmsJsonDefine.MarketNode);
                            var security = new Security(market, code);
                            if (newSubScribeData.Data.ContainsKey(security))
                            {
                                continue;
                            } 
                            var securityData = dataItem.ParseSubscribeSanpshotData();
                            // The data pool is picked from the item's trade class and receives the
                            // parsed snapshot before CalcData adds calculated fields to the same
                            // dictionary.
                            DataPool.GetDataPool(TradeClassHelper.GetTradeClassFromKey(tradeClass)).MergeDataTable(security, securityData, false);
                            if (pushJob.Subscription.Subscribe is IFieldsHolder fieldsHolder && fieldsHolder.Fields != null)
                            {
                                CalcData(security, securityData, fieldsHolder.Fields.ToList());
                            }
                            // The security is stored only after parsing, so a later duplicate in
                            // the loop hits the check above and is skipped.
                            newSubScribeData.Data[security] = securityData;
                        }
                    }
                }
            }
            return newSubScribeData;
        }
    }
}
