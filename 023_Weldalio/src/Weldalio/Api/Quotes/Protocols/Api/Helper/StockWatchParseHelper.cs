/*
 * Builds the market-level stock-watch subscription the server should hold and sends only the
 * difference. ChangeSubscribeToServer unions the markets of every push job and compares that set
 * with the markets in the server's current subscription. It then sends one V4 request with an Add
 * item per new market and a Cancel item per dropped one, each item shaped by GetSecurityInfo and
 * GetObjectKey. The returned subscription describes the full wanted set of markets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper
{
    internal static class StockWatchParseHelper
    {
        internal static async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession,ISubscribeOperation subscribeOperation, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            ISerializer instance = subscribeOperation.CreateInstance();

            var serverDataSubscription = instance as IStockWatchMarketSubscribeModel;

            // A HashSet, so a market wanted by several jobs is counted once.
            HashSet<Market> serverSecurities = new HashSet<Market>();

            //计算当前订阅值
            foreach (var pushJob in pushJobs)
            {
                var ss = pushJob.Subscription.Subscribe;

                if (ss is IMarketsHolder subData)
                {
                    if (subData.Markets != null)
                    {
                        serverSecurities.UnionWith(subData.Markets);
                    }
                }
            }

            IEnumerable<Market> addedSecurities = null;
            IEnumerable<Market> removedSecurities = new List<Market>();

            //net change and remove securities
            //要添加的证券码和要移除的订阅（在对象上已经加了远端服务器没加上的订阅，需要set) 
            if (serverSubscribe != null)
            {
                var ss = serverSubscribe.Subscribe;
                if (ss is IMarketsHolder subData
                    && subData.Markets != null
                    && subData.Markets.Any())
                {
                    // For wanted {A, B} against server {B, C}, A is added and C cancelled; B needs
                    // no request.
                    addedSecurities = serverSecurities.Except(subData.Markets);
                    removedSecurities = subData.Markets.Except(serverSecurities);

                }
            }

            // With no server subscription, or one with no markets, every wanted market is added
            // and nothing is cancelled.
            if (addedSecurities == null)
            {
                addedSecurities = serverSecurities;
            }

            StockWatchSubscribeSerializerV4 protocol = new StockWatchSubscribeSerializerV4();

            foreach (var sec in addedSecurities)
            {
                protocol.Items.Add(GetSecurityInfo(sec, SuscribeMethodDefinition.Add));
            }

            foreach (var sec in removedSecurities)
            {
                protocol.Items.Add(GetSecurityInfo(sec, SuscribeMethodDefinition.Cancel));
            }

            // The result holds the whole wanted set, not just the changes.
            serverDataSubscription.Markets = serverSecurities;

            DataSubscription resultSubscription = new DataSubscriptionSlot()
            {
                Subscribe = (ISubscribe)serverDataSubscription
            };

            // When nothing changed, no request is sent and the new subscription is returned at
            // once.
            if (protocol.Items.Any() )
            {
                var response = await CommonParseHelper
                    .SendSubscribeV4(dataSession, protocol,
                        ProtocolV4TagsDefines.StockWatch,
                        ServiceTypeV4.StockWatch);

                // A missing or bad response is logged and null is returned, so the caller receives
                // no subscription for this change.
                if (response == null || response.IsBad)
                {
                    ResponseHelpser.PrintResponseError(response, "StockWatch Subscribe");
                    return null;
                }
            }

            return resultSubscription;
        }

        public static NormalSubscribeSubSerializerV4 GetSecurityInfo(Market market, string action)
        {
            // The market is identified by its ParentOldId, as text.
            StockWatchScribeMode mode = new StockWatchScribeMode()
            {

                Market = market.ParentOldId.ToString()
            };

            NormalSubscribeSubSerializerV4 result = new NormalSubscribeSubSerializerV4()
            {
                GroupName = string.Empty,
                Method = action,
                ObjectKey = GetObjectKey(market, mode.SubType),
                Obj = mode
            };
            return result;
        }

        private static string GetObjectKey(Market market, string shareKey)
        {
            // For ParentOldId 5 the key is "5:All:" followed by the mode's SubType, which arrives
            // here as shareKey.
            return $"{market.ParentOldId}:All:{shareKey}";
        }

    }
}
