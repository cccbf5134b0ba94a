/*
 * Handles pre-market realtime snapshot subscriptions in the V4 protocol, following the same steps
 * as the post-market operation but keeping only pre-market items. Server-side changes are passed
 * to RealtimeRules, with CreateInstance giving the model that becomes the server subscription.
 * ParseData either enriches data already parsed for another push job with this job's calculated
 * fields, or parses the JSON payload into per-security dictionaries, merges each into the
 * pre-market DataPool and fills calculated fields through CalcData.
 */
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel.Realtime;
using Weldalio.Api.Quotes.Protocols.DataModel.Realtime.PreMarket;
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
    class PreMarketSubscribeRealtimeV4Operation : ISubscribeOperation
    {
        /// <summary>
        /// The shared RealtimeRules logic runs at once, and its result is returned as a completed
        /// task.
        /// </summary>
        public System.Threading.Tasks.Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            return System.Threading.Tasks.Task.FromResult(RealtimeRules.ChangeSubscribeToServer(dataSession, this, pushJobs, changedSubscription, serverSubscribe));
        }

        /// <summary>
        /// A field is computed only when the push lacks it and CalculatorCenter recognises it, so
        /// pushed values always take precedence.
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
        /// The result depends only on the push key: true if any share key begins with the snapshot
        /// data class.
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
            // When earlier parsing already produced a RealtimeSubscribeData, that object is reused
            // and modified in place rather than parsed again.
            var newSubScribeData = prePaseData as RealtimeSubscribeData;
            if (newSubScribeData != null)
            {
                var securitiesHolder = pushJob.Subscription.Subscribe as ISecuritiesHolder;
                // Enrichment needs both securities and fields on this job's subscribe; securities
                // missing from the parsed data are passed over.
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
            // Responses that are not slot responses with a GMS binary pack, or that have no JSON
            // document, give an empty result.
            if (sourceData is DataResponseSlot dRs && dRs.Pack is GmsBinaryPack pack)
            {
                var jsonDocument = dRs.GetJsonDocument();
                if (jsonDocument == null)
                {
                    return newSubScribeData;
                }
                // Without a data array in the root element the result also stays empty.
                if (jsonDocument.RootElement.TryGetProperty(ResponseDefinition.Data, out var jsonElement) && jsonElement.ValueKind == System.Text.Json.JsonValueKind.Array)
                {
                    var arrayLength = jsonElement.GetArrayLength();
                    // Iterating backwards lets the last item for a security win. Example: with
                    // [P1, Q, P2], P2 is stored first and P1 is later skipped as a duplicate.
                    for (int i = arrayLength - 1; i >= 0; i--)
                    {
                        System.Text.Json.JsonElement dataItem = jsonElement[i];
                        var dataClass = dataItem.GetDataClass();
                        var tradeClass = dataItem.GetStringValue(ResponseDefinition.TradeClass);
                        // Items whose trade class is not pre-market are dropped.
                        if (tradeClass == TradeClassDefinition.PreMarket)
                        {
                            var code = dataItem.GetStringValue(GmsJsonDefine.CodeNode);
                            var market = dataItem.GetStringValue(GmsJsonDefine.MarketNode);
                            var security = new Security(market, code);
                            if (newSubScribeData.Data.ContainsKey(security))
                            {
                                continue;
                            }
                            var securityData = dataItem.ParseSubscribeSanpshotData();
                            // The pre-market pool, chosen from the item's trade class, gets the
                            // snapshot before calculated fields are added to that same dictionary.
                            DataPool.GetDataPool(TradeClassHelper.GetTradeClassFromKey(tradeClass)).MergeDataTable(security, securityData, false);
                            if (pushJob.Subscription.Subscribe is IFieldsHolder fieldsHolder && fieldsHolder.Fields != null)
                            {
                                CalcData(security, securityData, fieldsHolder.Fields.ToList());
                            }
                            // Storing the security marks it as seen, so any earlier item for it
                            // further down the loop is skipped.
                            newSubScribeData.Data[security] = securityData;
                        }
                    }
                }
            }
            return newSubScribeData;
        }

        /// <summary>
        /// Returning a new model on every call keeps each server subscription on its own instance.
        /// </summary>
        public ISerializer CreateInstance()
        {
            //一定要重新new一个新实例
            return new RealtimePreMarketSubscribeModelV4();
        }
    }
}
