/*
 * Turns V4 JSON tick replies and pushes into field dictionaries and keeps the server's tick
 * subscription matched to what the push jobs need. ParseTickV4Data fills a reply from a response
 * about one security. ParsePushData groups pushed tick items by security for one trade class.
 * ChangeSubscribeToServer compares the securities wanted by all push jobs with the server's
 * current set. It then sends add and cancel items built by GetSecurityInfo and returns a slot
 * holding the full wanted set.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.Gms.Protocolton.Channel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using static Weldalio.Gms.Protocolton.Channel.ProtocolV4TagsDefines;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Serialization;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Dto;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Api.Quotes.Protocols.Api.Define;

namespace Weldalio.Api.Quotes.Protocols.Api.Rules
{
    internal static class TickRules
    {
        /// <summary>
        /// Each entry under the value node is one row whose values line up by position with the
        /// field list, so the n-th value is stored under the n-th field. A row with more values
        /// than fields makes the list indexer throw. Data is created only when null, so a second
        /// call on the same reply appends rows instead of replacing them.
        /// </summary>
        internal static void ParseTickV4Data(JsonElement jsonELement, ITickMarketReplyData replyData)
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
                        // Rows are also indexed by their date_time value. A later row with an
                        // equal time replaces the earlier one in TimeToDictionary, while both rows
                        // stay in Data.
                        replyData.TimeToDictionary[fValue] = dataItem;
                    }
                    dataItem[quoteField] = fValue;
                }
            }

            replyData.Security = security;
        }

        internal static void ParsePushData(JsonElement dataRootElement, TickSubScribeData pushData,string tradeClass)
        {
            // This length counts every pushed element, including the ones skipped below for
            // another data class or trade class.
            int length = dataRootElement.GetArrayLength();
            foreach (JsonElement dataElement in dataRootElement.EnumerateArray())
            {
                string dataClass = dataElement.GetDataClass();
                var tClass = dataElement.GetStringValue(ResponseDefinition.TradeClass);
                if (dataClass == DataClassDefinition.Tick && tClass == tradeClass)
                {
                    Security security = dataElement.GetSecurity();
                    if (!pushData.Data.TryGetValue(security, out TickSecuritySubscribeData securityData))
                    {
                        // A security seen for the first time gets a container built with the total
                        // element count plus two. Later items for that security are added to the
                        // same container in push order.
                        securityData = new TickSecuritySubscribeData(length + 2);
                        pushData.Data[security] = securityData;
                    }

                    var dic = dataElement.ParseSubscribeSanpshotData();
                    securityData.Add(dic);
                }
            }
        }

        public static DataSubscription ChangeSubscribeToServer(IDataSession dataSession, ISubscribeOperation subscribeOperation, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            var subscribeModel = subscribeOperation.CreateInstance();
            
            ITickMarketSubscribeModel tickMarketSubscribeModel = subscribeModel as ITickMarketSubscribeModel;
            // The wanted set is the union of securities over all push jobs. Duplicates collapse,
            // and jobs whose subscription holds no securities add nothing.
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
            // Intraday is used unless the changed subscription carries its own trade class. The
            // chosen class is applied to both the add items and the cancel items.
            string tradeClass = TradeClassDefinition.Intraday;

            if (changedSubscription.Subscribe is ITradeClassHolder tradeClientholder)
            {
                tradeClass = tradeClientholder.TradeClass;
            }

            IEnumerable<Security> subSecurity = null;
            IEnumerable<Security> cacelSecurity = new List<Security>();

            // The sets are compared only when the server set is non-empty. Example: wanted {A,B}
            // against server {B,C} adds A and cancels C. With no server subscription or an empty
            // set, subSecurity stays null and falls back to the whole wanted set, with nothing
            // cancelled.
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
            // The model from CreateInstance must implement ITickMarketSubscribeModel, because the
            // as cast above gives null otherwise and this assignment throws. It records the whole
            // wanted set, not only the change.
            tickMarketSubscribeModel.Securities = allSecurities;
            //to server
            if (subscribeSerializerModel.Items.Any())
            {
                // Nothing is sent when no security needs adding or cancelling, but a slot is still
                // returned.
                CommonRules.SendSubscribeV4(dataSession, subscribeSerializerModel, HqBase, 51);
            }
            return new DataSubscriptionSlot()
            {
                Subscribe = (ISubscribe)tickMarketSubscribeModel,
            };
        }

        /// <summary>
        /// The object carries the market's OldID and the code as strings and is tagged with the
        /// snapshot data class. The group comes from CommonRules.GetSnapshotGroup, while the object
        /// key uses the tick data class.
        /// </summary>
        public static NormalSubscribeSubModelV4 GetSecurityInfo(Security sec, string action, string tradeClass)
        {
            DataModel.Subscribe.TickSecurityScribeMode securityV4 = new DataModel.Subscribe.TickSecurityScribeMode()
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
            // The key joins market OldID, code, the tick data class and the trade class with
            // colons. As a result, add and cancel items for the same security and trade class
            // share one key.
            return string.Format("{0}:{1}:{2}:{3}", security.Market.Info.OldID, security.Code, DataClassDefinition.Tick, tradeClass);
        }
    }
}
