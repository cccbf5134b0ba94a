/*
 * Subscribes the stock-watch feed per market. ChangeSubscribeToServer gathers the markets wanted
 * by all push jobs and compares them with the markets already on the server. It then sends one
 * batch of Add and Cancel entries built by GetSecurityInfo. The returned slot holds a subscribe
 * model whose Markets is the full wanted set, not only the changes.
 */
using System.Collections;
using Weldalio.Core;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Core.Interfaces;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Api.Quotes.Protocols.DataAccess;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper;

internal static class StockWatchParseHelper
{
    #region 核心数据订阅
    /// <summary>
    /// Each entry covers a whole market by its parent old id, with an empty group name and an
    /// object key from the model's SubType.
    /// </summary>
    public static NormalSubscribeSubSerializerV4 GetSecurityInfo(Market market, string action)
    {
        StockWatchScribeMode obj = new StockWatchScribeMode()
        {
            Market = market.ParentOldId.ToString(),
        };
        return new NormalSubscribeSubSerializerV4()
        {
            GroupName = string.Empty,
            Method = action,
            ObjectKey = GetObjectKey(market, obj.SubType),
            Obj = obj
        };
    }

    static string GetObjectKey(Market market, string shareKey)
    {
        // For parent id P and share key S, the key is P:All:S.
        return $"{market.ParentOldId}:All:{shareKey}";
    }

    internal static async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession,
        ISubscribeOperation subscribeOperation, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
    {
        // 根据类型构建成结果集。
        ISerializer serializer = subscribeOperation.CreateInstance();

        IStockWatchMarketSubscribeModel serverDataSubscription = serializer as IStockWatchMarketSubscribeModel;
        HashSet<Market> subMarkets = new HashSet<Market>();
        // 添加去交集的证券
        foreach (var item in pushJobs)
        {
            // Jobs whose subscription has no market list contribute nothing, and the HashSet
            // merges markets shared by several jobs.
            if (item.Subscription.Subscribe is IMarketsHolder subItem && subItem.Markets != null)
            {
                subMarkets.UnionWith(subItem.Markets);
            }
        }
        IEnumerable<Market> allSubscriptions = null;
        IEnumerable<Market> removeMarkets = new List<Market>();
        // With no server subscription or an empty server market list, every wanted market is added
        // and none cancelled.
        if (serverSubscribe != null && serverSubscribe.Subscribe is IMarketsHolder holder
            && holder.Markets != null && holder.Markets.Any())
        {
            allSubscriptions = subMarkets;
            allSubscriptions = allSubscriptions.Except(holder.Markets);
            removeMarkets = holder.Markets.Except(subMarkets);
        }
        if (allSubscriptions == null)
        {
            allSubscriptions = subMarkets;
        }
        StockWatchSubscribeSerializerV4 itemSerializer = new();

        foreach (Market security in allSubscriptions)
        {
            // Adds come before cancels within the single batch.
            itemSerializer.Items.Add(GetSecurityInfo(security, SuscribeMethodDefinition.Add));
        }
        foreach (Market security in removeMarkets)
        {
            itemSerializer.Items.Add(GetSecurityInfo(security, SuscribeMethodDefinition.Cancel));
        }
        serverDataSubscription.Markets = subMarkets;
        // No request is sent when nothing changed, yet a new slot is still returned.
        if (itemSerializer.Items.Any())
        {
            // 发送订阅。
            DataResponseSlot result = await dataSession.SendSubscribeV4(itemSerializer, ProtocolV4TagsDefines.StockWatch, ServiceTypeV4.StockWatchSubscribe);
            // A null or bad response makes the whole change return null, so the caller gets no
            // slot.
            if (result == null || result.IsBad)
            {
                result.PrintResponseError("StockWatch Subscribe");
                return null;
            }
        }
        return new DataSubscriptionSlot()
        {
            Subscribe = (ISubscribe)serverDataSubscription
        };
    }
    #endregion
}
