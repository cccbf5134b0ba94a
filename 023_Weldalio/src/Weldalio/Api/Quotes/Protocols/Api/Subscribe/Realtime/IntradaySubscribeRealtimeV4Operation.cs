/*
 * Handles intraday realtime subscriptions on the V4 path, where derived fields are computed when
 * data is pushed rather than when subscribing. CreateInstance returns a new
 * RealtimeIntradaySubscribeModelV4 as the serializer for the subscription, ChangeSubscribeToServer
 * hands the diff against the server's subscription to RealtimeRules, and IsFilter screens push
 * keys. ParseData works in two modes. Given raw GMS response data, it builds per-security rows,
 * merges them into the DataPool for their trade class and fills calculated fields. Given an
 * already parsed RealtimeSubscribeData, it only fills calculated fields again.
 */
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel.Realtime.Intraday;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Dto;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime
{
    /// <summary>
    /// intraday 实时行情订阅,请求时不需触发计算.定时推送时进行计算
    /// </summary>
    class IntradaySubscribeRealtimeV4Operation : ISubscribeOperation
    {
        public ISerializer CreateInstance()
        {
            return new RealtimeIntradaySubscribeModelV4();
        }
        /// <summary>
        /// 和Server端订阅信息进行比较.返回增量的订阅信息
        /// </summary>
        /// <param name="dataSession">回话</param>
        /// <param name="pushJobs">推送任务</param>
        /// <param name="changedSubscription">此次改变量</param>
        /// <param name="serverSubscribe">Server端订阅信息,有可能为null</param>
        /// <returns></returns>
        public System.Threading.Tasks.Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs
            , DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            // RealtimeRules does the work synchronously and the result is wrapped in an already
            // completed task, so awaiting it never yields. A null serverSubscribe is handed to
            // RealtimeRules as is.
            return System.Threading.Tasks.Task.FromResult(RealtimeRules.ChangeSubscribeToServer(dataSession, this, pushJobs, changedSubscription, serverSubscribe));
        }

        /// <summary>
        /// Fills, in place, each requested field that is missing from securityData and that
        /// CalculatorCenter recognises as calculable. Values already present are never overwritten,
        /// and missing fields that are not calculable stay absent.
        /// </summary>
        private void CalcData(Security security, IDictionary<QuoteField, object> securityData, List<QuoteField> fields)
        {
            //计算部分
            foreach (var field in fields)
            {
                if (!securityData.ContainsKey(field) && CalculatorCenter.IsCalclatorId(field))
                {
                    var calcResult = CalculatorCenter.Calc(field, security);
                    securityData[field] = calcResult;
                }
            }
        }
        /// <summary>
        /// Returns true when any share key of the push key starts with the Snapshot data class
        /// prefix, and false otherwise; the result depends only on key.ShareKeys.
        /// </summary>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            if (key.ShareKeys.Any(c => c.StartsWith(DataClassDefinition.Snapshot)))
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// 数据处理
        /// </summary>
        /// <param name="pushJob"></param>
        /// <param name="prePaseData">中间数据</param>
        /// <param name="sourceData">源数据</param>
        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData
            , DataResponse sourceData)
        {
            // This is a second pass over data parsed earlier: only calculated fields are refreshed
            // for the subscribed securities, and the same object is returned. If the subscription
            // does not hold both securities and fields, the data comes back unchanged.
            if (prePaseData is RealtimeSubscribeData preRealTimeData)
            {
                if (pushJob.Subscription.Subscribe is ISecuritiesHolder holder
                    && holder.Securities != null
                    && pushJob.Subscription.Subscribe is IFieldsHolder
                    && (pushJob.Subscription.Subscribe as IFieldsHolder).Fields != null)
                {
                    var fields = (pushJob.Subscription.Subscribe as IFieldsHolder).Fields.ToList();
                    foreach (var security in holder.Securities)
                    {
                        // Subscribed securities that have no row in the parsed data are skipped.
                        if (preRealTimeData.Data.TryGetValue(security, out var securityData))
                        {
                            CalcData(security, securityData, fields);
                        }
                    }
                }
                return prePaseData;
            }
            else
            {
                var retRealTimeData = new RealtimeSubscribeData();
                // An empty RealtimeSubscribeData is returned in three cases: the source is not a
                // DataResponseSlot carrying a GmsBinaryPack, the JSON document is null, or the
                // data property is missing or is not an array.
                if (sourceData is DataResponseSlot dataResponse
                    && dataResponse.Pack is GmsBinaryPack)
                {

                    var jsonDoc = dataResponse.GetJsonDocument();
                    if (jsonDoc == null)
                    {
                        return retRealTimeData;
                    }
                    if (jsonDoc.RootElement.TryGetProperty(ResponseDefinition.Data, out JsonElement dataProperty)
                     && dataProperty.ValueKind == JsonValueKind.Array)
                    {
                        //r==null 或 r 是 r数组-> 循环 r row 
                        //1.row 实时行情数据-> data
                        //2.row 订阅反馈数据-> 忽略.此类消息在Subscribe中已经处理完成.由于此类数据是异步返回,不能认为是极端情况.必须处理
                        var arrLen = dataProperty.GetArrayLength();
                        // Rows are walked from last to first, so that together with the
                        // ContainsKey check below, the last row for a security wins. Example: rows
                        // [X old, X new] process X new at index 1 and skip X old at index 0.
                        for (int i = arrLen - 1; i >= 0; i--)
                        {
                            var rowData = dataProperty[i];
                            var dataClass = rowData.GetDataClass();
                            var tradeClass = rowData.GetStringValue(ResponseDefinition.TradeClass);

                            // Rows of any other trade class are skipped; they are neither merged
                            // into a pool nor returned.
                            if (tradeClass == TradeClassDefinition.Intraday)
                            {
                                var code = rowData.GetStringValue(Weldalio.Api.Quotes.Protocols.GMS.GmsJsonDefine.CodeNode);
                                var market = rowData.GetStringValue(Weldalio.Api.Quotes.Protocols.GMS.GmsJsonDefine.MarketNode);
                                var security = new Security(market, code);

                                //快照数据.此时是订阅.第一次推送数据为订阅的快照功能.应该一个Security忽略其余的
                                if (retRealTimeData.Data.ContainsKey(security))
                                {
                                    continue;
                                }
                                // The row is merged into the DataPool for its trade class before
                                // CalcData runs on the same dictionary.
                                var secutityData = rowData.ParseSubscribeSanpshotData();
                                //是订阅的快照功能.订阅的快照中并不使用CodeHolder
                                DataPool.GetDataPool(TradeClassHelper.GetTradeClassFromKey(tradeClass)).MergeDataTable(security, secutityData, false);
                                //计算部分
                                if (pushJob.Subscription.Subscribe is IFieldsHolder fieldHolder && fieldHolder.Fields != null)
                                {
                                    // Unlike the first branch, computing here needs only
                                    // IFieldsHolder on the subscription, not ISecuritiesHolder.
                                    CalcData(security, secutityData, fieldHolder.Fields.ToList());
                                }
                                retRealTimeData.Data[security] = secutityData;
                            }
                        }
                    }
                }

                return retRealTimeData;
            }
        }


    }
}
