/*
 * Moves intraday tick data between JSON replies and subscription requests. ParseTickMarketReply
 * reads one JSON element into a reply object made by a caller-supplied factory.
 * SubscribeTicksAsync collects the securities of the push jobs, takes the trade class from the
 * parent subscription, and sends a single batched request built from one BuildTickSubscribeRequest
 * per security. It returns a subscription that carries the new tick parameters, or null when the
 * request slot fails.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.DataModel.Business;
using Weldalio.Serialization;

#endregion

namespace Snapshots {
    internal static class TickSubscriptions {
        /// <summary>
        /// Each row of the value array becomes one dictionary in Data, and the cell at position i
        /// in a row is keyed by fields[i]. A row with more cells than there are quote fields
        /// therefore throws.
        /// </summary>
        internal static ITickMarketReplyData ParseTickMarketReply(JsonElement element,
            Func<Security, int, ITickMarketReplyData> createReplyData) {
            var security  = JsonElementExtensions.ToSecurity(element);
            var fields    = JsonElementExtensions.GetQuoteFields(element, TradeClass.Intraday).ToList();
            var valueNode = element.GetProperty(GmsJsonDefine.ValueNode);
            var replyData = createReplyData(security, valueNode.GetArrayLength());
            // The factory's result must also implement ITimeTableReplyData, otherwise this cast
            // throws InvalidCastException.
            var timeTable = (ITimeTableReplyData)replyData;

            foreach(var row in valueNode.EnumerateArray()) {
                // The index restarts for every row, so cells line up with the field list by their
                // position within the row.
                var index  = 0;
                var values = new Dictionary<QuoteField, object>();
                // The dictionary goes into Data before it is filled; because Data keeps the
                // reference, the values added below still appear there.
                timeTable.Data.Add(values);
                foreach(var cell in row.EnumerateArray()) {
                    var field = fields[index++];
                    if(field.Equals(QuoteFields.date_time)) {
                        // The date_time cell is read as Unix epoch milliseconds in UTC, for
                        // example 86400000 gives 1970-01-02 00:00:00 UTC.
                        var time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(cell.GetUInt64());
                        values[field]                  = time;
                        // This is an indexer assignment, so a later row with the same time
                        // replaces the earlier one in TimeToDictionary, while both rows stay in
                        // Data.
                        timeTable.TimeToDictionary[time] = values;
                    } else {
                        values[field] = new FieldValue(JsonElementExtensions.ToScalarValue(cell));
                    }
                }
            }

            return replyData;
        }

        public static async Task<DataSubscription> SubscribeTicksAsync(

            IDataSession dataSession, ISubscribeOperation dataCommand, List<DataPushJob> basePushJobs,
            DataSubscription parentSubscription, DataSubscription? childSubscription) {
            var baseQuoteParams           = dataCommand.CreateInstance();
            var intradayQuoteParams       = baseQuoteParams as ITickQuoteParameter;
            var securities                = new HashSet<Security>();

            // Push jobs whose subscription holds no securities, or a null collection, add nothing,
            // and the HashSet drops duplicates across jobs.
            foreach(var job in basePushJobs) {
                var intradayPushJobs = job.Subscription.Subscribe;
                if(intradayPushJobs is ISecuritiesHolder securitiesHolder) {
                    if(securitiesHolder.Securities is { })
                        securities.UnionWith(securitiesHolder.Securities);
                }
            }

            // Intraday is the default, and the parent subscription's own trade class replaces it
            // when the parent provides one.
            var tradeClass = TradeClassDefinition.Intraday;

            // injecting Quote TradeClass
            var quoteModel = parentSubscription.Subscribe;
            if(quoteModel is ITradeClassHolder subscribeTradeClassHolder) {
                tradeClass = subscribeTradeClassHolder.TradeClass;
            }

            IEnumerable<Security> needAddSecurities = securities;
            var                   addSecurities     = new List<Security>();

            // When the child holds securities, only the difference is requested. For example, push
            // jobs {A,B} and child {B,C} give A under ExtraKeyOne and C under ExtraKeyTwo, while B
            // is not sent again. With no child, or an empty child, both A and B go under
            // ExtraKeyOne.
            if(childSubscription is { }) {
                var addItem = childSubscription.Subscribe;
                if(addItem is ISecuritiesHolder securitiesHolder
                   && securitiesHolder.Securities is { }
                   && securitiesHolder.Securities.Any()) {
                    needAddSecurities = securities.Except(securitiesHolder.Securities);
                    addSecurities     = securitiesHolder.Securities.Except(securities).ToList();
                }
            }

            var historyCountAll = new QuoteSubscribeSerializer();
            foreach(var sec in needAddSecurities) {
                historyCountAll.SubSerializers.Add(BuildTickSubscribeRequest(sec, ExtraLookupKeys.ExtraKeyOne, tradeClass));
            }

            foreach(var sec in addSecurities)
                historyCountAll.SubSerializers.Add(BuildTickSubscribeRequest(sec, ExtraLookupKeys.ExtraKeyTwo, tradeClass));

            // The parameters receive only the push-job securities, not the child's additions.
            // CreateInstance must return an ITickQuoteParameter, or this line throws.
            intradayQuoteParams!.Securities = securities;
            // When both difference sets are empty, no request is sent and the subscription is
            // returned straight away.
            if(historyCountAll.SubSerializers.Any()) {
                var responseSlot = await SubscriptionUtils.RequestSlotAsync(dataSession, historyCountAll, StringTable.Text162(),
                    (ServiceTypeV4)51);
                // A missing or bad slot is logged and the method returns null in place of a
                // subscription, so callers have to check for null.
                if(responseSlot is null || responseSlot.IsBad) {
                    PackLogExtensions.LogSlotFailure(responseSlot, StringTable.GetString759(), null);
                    return null;
                }
            }

            return new DataSubscriptionSlot { Subscribe = (Weldalio.Api.Quotes.Protocols.Api.ISubscribe)intradayQuoteParams };
        }

        /// <summary>
        /// The group comes from the parent market, the method is the streaming mode chosen by the
        /// caller, and the key is built from the same trade class that is placed in the payload.
        /// </summary>
        public static GmsSubscribeRequest BuildTickSubscribeRequest(Security security, string streamingMode, string tradeClass) {
            var mode = new TickSecurityScribeMode {
                Market = security.Market.OldIdOrNewMarket, Code = security.Code.ToString(), DataClass = ResponseLookupKeys.KeyThree,
                TradeClass = tradeClass
            };
            return new GmsSubscribeRequest {
                Group  = security.Market.ParentMarket.OldIdOrNewMarket,
                Method = streamingMode,
                ObjKey = GetTickSecurityScribeKey(security, tradeClass),
                Obj    = mode
            };
        }


        /// <summary>
        /// The market part of this key uses Market.Info.OldID, whereas the payload above uses
        /// OldIdOrNewMarket.
        /// </summary>
        private static string GetTickSecurityScribeKey(Security security, String tradeClass) =>
            string.Format(StringTable.Text164(), security.Market.Info.OldID, security.Code, ResponseLookupKeys.KeyThree, tradeClass);
    }
}
