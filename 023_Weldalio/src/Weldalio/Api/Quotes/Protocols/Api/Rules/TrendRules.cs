/*
 * Turns V4 JSON trend replies and pushes into field dictionaries and keeps the server's trend
 * subscription matched to the securities all push jobs need. ParseTrendV4Data fills a reply from a
 * response about one security. ParsePushData groups pushed trend items by security for the
 * requested trade class. ChangeSubscribeToServer compares the wanted securities with the server's
 * current set, then sends add and cancel items built by GetSecurityInfo. The logic follows
 * TickRules step by step, with trend models and the trend data class in the object key and the
 * push filter.
 */
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using static Weldalio.Gms.Protocolton.Channel.ProtocolV4TagsDefines;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.Dto;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

namespace Weldalio.Api.Quotes.Protocols.Api.Rules
{
    internal static class TrendRules
    {
        /// <summary>
        /// Values in each row are matched to fields by position, so the field list order decides
        /// which field every value is stored under. Surplus values in a row make the indexer throw.
        /// An existing Data list is appended to rather than replaced.
        /// </summary>
        internal static void ParseTrendV4Data(JsonElement jsonELement, ITrendMarketReplyData replyData)
        {
            var security = jsonELement.GetSecurity();
            var fields = jsonELement.GetFields().ToList();

            var vauleRootEle = jsonELement.GetProperty(GmsJsonDefine.ValueNode);
            if (replyData.Data == null)
            {
                replyData.Data = new List<Dictionary<Field, FieldValue>>(vauleRootEle.GetArrayLength() + 2);
            }
            foreach (JsonElement element in vauleRootEle.EnumerateArray())
            {
                int index = 0;
                Dictionary<Field, FieldValue> dataItem = new Dictionary<Field, FieldValue>();
                replyData.Data.Add(dataItem);
                foreach (JsonElement itemElement in element.EnumerateArray())
                {
                    QuoteField quoteField = fields[index++];
                    var value = itemElement.GetObject();
                    FieldValue fValue = new FieldValue(value);
                    if (quoteField.Equals(QuoteFields.date_time))
                    {
                        // Rows with an equal date_time value share one TimeToDictionary entry, and
                        // the last such row wins. Data still keeps every row.
                        replyData.TimeToDictionary[fValue] = dataItem;
                    }
                    dataItem[quoteField] = fValue;
                }
            }

            replyData.Security = security;
        }

        /// <summary>
        /// Leaves the server subscribed to exactly the union of securities from all push jobs. It
        /// adds what the server lacks and cancels what it holds beyond that set.
        /// </summary>
        internal static DataSubscription ChangeSubscribeToServer(IDataSession dataSession, ISubscribeOperation subscribeOperation, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            var subscribeModel = subscribeOperation.CreateInstance();
            
            ITrendMarketSubscribeModel trendMarketSubscribeModel = subscribeModel as ITrendMarketSubscribeModel;
            HashSet<Security> allSecurities = new HashSet<Security>();
            foreach (var pushJob in pushJobs)
            {
                if (pushJob.Subscription.Subscribe is ISecuritiesHolder securitiesClient)
                {
                    if (securitiesClient.Securities != null)
                    {
                        allSecurities.UnionWith(securitiesClient.Securities);
                    }
                }
            }
            // Intraday unless the changed subscription supplies a trade class. Cancel items use
            // this same class, not one stored with the server subscription.
            string tradeClass = TradeClassDefinition.Intraday;

            if (changedSubscription.Subscribe is ITradeClassHolder tradeClientholder)
            {
                tradeClass = tradeClientholder.TradeClass;
            }

            IEnumerable<Security> subSecurity = null;
            IEnumerable<Security> cacelSecurity = new List<Security>();

            // The difference is computed only against a non-empty server set. Example: wanted
            // {A,B} and server {A,C} give an add for B and a cancel for C. Otherwise every wanted
            // security is added and nothing is cancelled.
            if (serverSubscribe != null)
            {
                if (serverSubscribe.Subscribe is ISecuritiesHolder serverySecurityClient && serverySecurityClient.Securities != null)
                {
                    if (serverySecurityClient.Securities?.Any() == true)
                    {
                        subSecurity = allSecurities.Except(serverySecurityClient.Securities);
                        cacelSecurity = serverySecurityClient.Securities.Except(allSecurities);
                    }
                }
            }

            subSecurity ??= allSecurities;
            QuoteSubscribeSerializerModelV4 subscribeSerializerModel = new QuoteSubscribeSerializerModelV4();
            foreach (var security in subSecurity)
            {
                subscribeSerializerModel.Items.Add(GetSecurityInfo(security, SuscribeMethodDefinition.Add, tradeClass));
            }
            foreach (var security in cacelSecurity)
            {
                subscribeSerializerModel.Items.Add(GetSecurityInfo(security, SuscribeMethodDefinition.Cancel, tradeClass));
            }
            // This assignment throws if CreateInstance returned a model that is not an
            // ITrendMarketSubscribeModel, since the as cast yields null. The slot then holds the
            // full wanted set.
            trendMarketSubscribeModel.Securities = allSecurities;
            //to server
            if (subscribeSerializerModel.Items.Any())
            {
                // Sending is skipped when the difference is empty. The returned slot still
                // reflects the current wanted set.
                CommonRules.SendSubscribeV4(dataSession, subscribeSerializerModel, HqBase, 51);
            }
            return new DataSubscriptionSlot()
            {
                Subscribe = (ISubscribe)trendMarketSubscribeModel,
            };
        }

        /// <summary>
        /// Builds one add or cancel item whose object is tagged with the snapshot data class and
        /// grouped by CommonRules.GetSnapshotGroup. Its key is built with the trend data class.
        /// </summary>
        public static NormalSubscribeSubModelV4 GetSecurityInfo(Security sec, string action, string tradeClass)
        {
            DataModel.Subscribe.TrendSecurityScribeMode securityV4 = new DataModel.Subscribe.TrendSecurityScribeMode()
            {
                Market = sec.Market.Info.OldID.ToString(),
                Code = sec.Code.ToString(),
                DataClass = DataClassDefinition.Snapshot,
                TradeClass = tradeClass,
            };

            var securityInfo = new NormalSubscribeSubModelV4()
            {
                GroupName = CommonRules.GetSnapshotGroup(sec),
                Method = action,
                ObjectKey = GetObjectKey(sec, tradeClass),
                Obj = securityV4
            };
            return securityInfo;
        }

        private static string GetObjectKey(Security security, string tradeClass)
        {
            // The key joins market OldID, code, the trend data class and the trade class with
            // colons. It differs from the tick key only in the data class part.
            return string.Format("{0}:{1}:{2}:{3}", security.Market.Info.OldID, security.Code, DataClassDefinition.Trend, tradeClass);
        }

        internal static void ParsePushData(JsonElement dataRootElement, TrendSubScribeData pushData, string tradeClass)
        {
            // Counts all pushed elements, including ones filtered out below. The count is used
            // only to build new per-security containers.
            int length = dataRootElement.GetArrayLength();
            foreach (JsonElement dataElement in dataRootElement.EnumerateArray())
            {
                string dataClass = dataElement.GetDataClass();
                var tClass = dataElement.GetStringValue(ResponseDefinition.TradeClass);

                //DataClass为Trend并且TradeClass等于当前请求则赋值
                if (dataClass == DataClassDefinition.Trend && tClass == tradeClass)
                {
                    Security security = dataElement.GetSecurity();
                    if (!pushData.Data.TryGetValue(security, out TrendSecuritySubscribeData securityData))
                    {
                        // The first item for a security creates its container from the element
                        // count plus two. Later items for the same security are added to it in
                        // push order.
                        securityData = new TrendSecuritySubscribeData(length + 2);
                        pushData.Data[security] = securityData;
                    }

                    var dic = dataElement.ParseSubscribeSanpshotData();
                    securityData.Add(dic);
                }
            }
        }
    }
}
