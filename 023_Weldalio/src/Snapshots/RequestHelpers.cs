/*
 * Turns push jobs into a subscription: it collects the securities the jobs ask for and compares
 * them with the securities of the subscription already running. It sends one batched request that
 * subscribes the new securities and releases the dropped ones. It also builds per-security market
 * requests and fills code-status records from JSON. If the request fails, the caller gets the
 * running subscription back unchanged.
 */
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Snapshots{
    internal static class RequestHelpers
    {
        /// <summary>
        /// The record is added to the holder's CodeStatusList before its fields are filled, so the
        /// list gets the entry even if a later property read throws.
        /// </summary>
        internal static ICodeStatusInfo AddCodeStatusInfo(this ICodeStatusInfosHolder param, JsonElement data)
        {
            var stToRet = new CodeStatusRecord();
            param.CodeStatusList.Add(stToRet);

            stToRet.Security = JsonElementExtensions.ToSecurity(data);
            stToRet.TimeZone = JsonElementExtensions.GetStringProperty(data, ConfigStrings.Key19);
            stToRet.TradeDate = JsonElementExtensions.GetIntProperty(data, ConfigStrings.Key15);
            stToRet.TradePeriod = JsonElementExtensions.GetStringProperty(data, ConfigStrings.Key20);
            stToRet.TradeStatus = JsonElementExtensions.GetStringProperty(data, ConfigStrings.Key16);
            // The value is read as milliseconds since the Unix epoch in UTC, so 86,400,000 becomes
            // midnight UTC on 2 January 1970.
            stToRet.TradeTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(JsonElementExtensions.GetLongProperty(data, ConfigStrings.Key17));
            return stToRet;
        }

        private static string GetShardingKey(Security security, string subscribeKey)
        {
            // The key joins the market's OldID, the security code and the given key, using the
            // format string from StringTable.Text157.
            return string.Format(StringTable.Text157(), security.Market.Info.OldID, security.Code, subscribeKey);
        }

        public static GmsSubscribeRequest BuildMarketRequest(Security security, string subscribeKey)
        {
            var subscribeParamsElement = new MarketCodeSerializer()
            {
                Market = security.Market.OldIdOrNewMarket,
                Code = security.Code.ToString(),
            };

            // The subscribe key given by the caller sets only Method; ObjKey is always built with
            // ResponseLookupKeys.KeySeven, and Group comes from the market's ParentOldId.
            var stToRet = new GmsSubscribeRequest()
            {
                Group = security.Market.ParentOldId.ToString(),
                Method = subscribeKey,
                ObjKey = GetShardingKey(security, ResponseLookupKeys.KeySeven),
                Obj = subscribeParamsElement,
            };

            return stToRet;
        }

        public static async Task<DataSubscription> SubscribeAsync(IDataSession dataSession,
            ISubscribeOperation subscribeOperation,
            List<DataPushJob> addedItems,
            DataSubscription currentSubscription, DataSubscription existingContinuedSubscription)
        {
            // A new subscribe instance is created on every call and is expected to implement
            // ICodeParameters.
            var subscribe = subscribeOperation.CreateInstance();

            var symbolParams = subscribe as ICodeParameters;

            var unionTupple = SubscriptionUtils.CollectSecurities(addedItems, false);
            var addedSecurities = unionTupple.SupportedSecurities;
            // The returned subscription carries the added securities.
            var securitiesToSubscribe = new HashSet<Security>(addedSecurities);

            // With existing {A, B} and added {B, C}, C is requested with ExtraKeyOne and A with
            // ExtraKeyTwo; B is already subscribed and gets no request.
            var exceptTupple = SubscriptionUtils.DiffSecurities(existingContinuedSubscription, addedSecurities);

            var codeStatusRequest = new CodeStatusRequest();

            foreach (var security in exceptTupple.Securities)
            {
                codeStatusRequest.SubSerializers.Add(BuildMarketRequest(security, ExtraLookupKeys.ExtraKeyOne));
            }

            foreach (var security in exceptTupple.ExceptSecurities)
            {
                codeStatusRequest.SubSerializers.Add(BuildMarketRequest(security, ExtraLookupKeys.ExtraKeyTwo));
            }

            symbolParams.Securities = securitiesToSubscribe;

            // When the added securities match the running ones exactly, no request is sent and a
            // new subscription is still returned.
            if (codeStatusRequest.SubSerializers.Any())
            {
                var requestInfo =
                    await dataSession.RequestSlotAsync(
                    codeStatusRequest,
                    StringTable.Text162(), ServiceTypeV4.DhsSubscribleData);

                // RequestSlotAsync returns null for sessions that are not a DataSessionSlot, so a
                // null result is logged and handled here like a bad reply.
                if (requestInfo is null || requestInfo.IsBad)
                {
                    PackLogExtensions.LogSlotFailure(requestInfo, StringTable.GetString756(), null);
                    return existingContinuedSubscription;
                }
            }

            var result = new DataSubscriptionSlot()
            {
                Subscribe = (ISubscribe)symbolParams
            };
            return result;
        }
    }
}
