/*
 * Works out which markets the server should watch for stock-watch data and sends only the change.
 * ChangeSubscribeToServer unions the markets of every push job and compares the union with the
 * markets in the current server subscription. It sends one V4 message with Add items for new
 * markets and Cancel items for dropped ones, each built by GetSecurityInfo and keyed by
 * GetObjectKey. It returns a slot holding the full new market set, or null if the send fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.StockWatch;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api.Rules
{
    internal static class StockWatchRules
    {
        /// <summary>
        /// 转换成向服务器订阅的数据
        /// </summary>
        internal static async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession,
            ISubscribeOperation subscribeOperation,
            List<DataPushJob> pushJobs,
            DataSubscription changedSubscription,
            DataSubscription serverSubscribe)
        {
            var serverDataSubscription = subscribeOperation.CreateInstance() as IStockWatchMarketSubscribeModel;
            // The set drops markets shared by several jobs, using Market's equality.
            var serverSecurities = new HashSet<Market>();

            foreach (var pushJob in pushJobs)
            {
                if (pushJob.Subscription.Subscribe is IMarketsHolder subData)
                {
                    if (subData.Markets != null)
                    {
                        serverSecurities.UnionWith(subData.Markets);
                    }
                }
            }

            // A null added set means there is no baseline to compare against. The removed list
            // starts empty so nothing is cancelled in that case.
            IEnumerable<Market> addedSecurities = null;
            IEnumerable<Market> removedSecurities = new List<Market>();

            if (serverSubscribe != null)
            {
                if (serverSubscribe.Subscribe is IMarketsHolder subData)
                {
                    // Example: server holds {A,B} and the jobs hold {B,C}, so C is added and A is
                    // cancelled. If the server holds no markets, every job market is added.
                    if (subData.Markets != null && subData.Markets.Any())
                    {
                        addedSecurities = serverSecurities.Except(subData.Markets);
                        removedSecurities = subData.Markets.Except(serverSecurities);
                    }
                }
            }

            if (addedSecurities == null)
            {
                addedSecurities = serverSecurities;
            }

            var protocol = new StockWatchSubscribeSerializerModelV4();

            // Add items are queued before Cancel items in the same message.
            foreach (var sec in addedSecurities)
            {
                protocol
                    .Items
                    .Add(GetSecurityInfo(sec,
                        SuscribeMethodDefinition.Add));
            }

            foreach (var sec in removedSecurities)
            {
                protocol.Items.Add(GetSecurityInfo(sec, SuscribeMethodDefinition.Cancel));
            }

            // The returned subscription carries the whole union, not just the difference.
            serverDataSubscription.Markets = serverSecurities;

            // When nothing changed, no message is sent but a slot with the union is still
            // returned.
            if (protocol.Items.Any())
            {
                var response =
                    await CommonRules.SendSubscribeV4(dataSession, protocol, ProtocolV4TagsDefines.StockWatch, 307);

                // On a null or bad response the error is printed and null is returned instead of
                // the new slot.
                if (response == null || response.IsBad)
                {
                    ResponseHelpser.PrintResponseError(response, "StockWatch Subscribe");
                    return null;
                }
            }

            return new DataSubscriptionSlot
            {
                Subscribe = (ISubscribe)serverDataSubscription
            };
        }

        //订阅Subscibe
        public static NormalSubscribeSubModelV4 GetSecurityInfo(Market market, string action)
        {
            var stockwatchScribeMode = new StockWatchScribeMode
            {
                Market = market.ParentOldId.ToString()
            };

            // Example: a ParentOldId of 5 gives the key "5:All:" followed by the SubType of the
            // StockWatchScribeMode built just above.
            var sec = new NormalSubscribeSubModelV4
            {
                GroupName = string.Empty,
                Method = action,
                ObjectKey = GetObjectKey(market, stockwatchScribeMode.SubType),
                Obj = stockwatchScribeMode
            };
            return sec;
        }

        private static string GetObjectKey(Market market, string shareKey)
        {
            return string.Format("{0}:All:{1}", market.ParentOldId, shareKey);
        }
    }
}
