/*
 * Turns V4 tick JSON into reply rows and keeps the server-side tick subscription in step with
 * local push jobs. ParseTickV4Data maps each value row onto the element's field list by position.
 * ChangeSubscribeToServer gathers every security wanted by the push jobs and compares that set
 * with the current server subscription. It then sends one batch of add and cancel items built by
 * GetSecurityInfo, which keys each item with GetObjectKey. Its result, or null on a failed send,
 * describes what the server now holds.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Quote;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using System.Text.Json;
using kProtocolV4TagsDefines = Weldalio.Gms.Protocolton.Channel.ProtocolV4TagsDefines;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper;

internal static class TickParseHelper
{
    /// <summary>
    /// The field list fixes the column order: cell N of every value row belongs to field N. A row
    /// with more cells than fields throws when the index runs past the list. The creator receives
    /// the row count, for example 3 for three value rows.
    /// </summary>
    internal static ITickMarketReplyData ParseTickV4Data(JsonElement jsonELement, Func<Security, int, ITickMarketReplyData> dataCreator)
    {
        var security = jsonELement.GetSecurity();
        var fields = jsonELement.GetFields(TradeClass.By_trade).ToList();

        var valueElement = jsonELement.GetProperty(GmsJsonDefine.ValueNode);

        var result = dataCreator(security, valueElement.GetArrayLength());

        foreach (var item in valueElement.EnumerateArray())
        {
            // The index resets for each row so every row is read from its first column.
            var index = 0;
            var dataRow = new Dictionary<QuoteField, object>();
            // The row is added before it is filled, so the result holds it even while its cells
            // are still being read.
            result.Data.Add(dataRow);

            foreach (var cell in item.EnumerateArray())
            {
                var field = fields[index++];
                // The timestamp column is stored as a DateTime instead of a FieldValue, so readers
                // must expect two value types in one row.
                if (field.Equals(QuoteFields.date_time))
                {
                    // The cell is Unix epoch milliseconds, converted from UTC to the machine's
                    // local time.
                    var dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(cell.GetUInt64()).ToLocalTime();
                    dataRow[field] = dt;
                    // Indexes the row by its time; a later row with the same time replaces the
                    // earlier entry.
                    result.TimeToDictionary[dt] = dataRow;
                    continue;
                }

                var value = cell.GetObject();
                FieldValue val = new(value);
                dataRow[field] = val;
            }
        }

        return result;
    }


    /// <summary>
    /// Computes the difference between wanted and subscribed securities. Example: the server holds
    /// {A, B} and the jobs want {B, C}, so C is sent as add and A as cancel. With no server
    /// subscription, or an empty one, every wanted security is added and none is cancelled. Returns
    /// null when a send fails, otherwise a slot wrapping a new parameter whose securities are the
    /// full wanted set.
    /// </summary>
    public static async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, Subscribe.ISubscribeOperation subscribeOperation, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
    {
        var serializer = subscribeOperation.CreateInstance();
        var serverDataSubscription = serializer as ITickQuoteParameter;

        // serverSubscribe == null first time to subcribe
        HashSet<Security> securities = new HashSet<Security>();
        // The HashSet merges duplicates, so a security wanted by two jobs is subscribed once.
        foreach (var job in pushJobs)
        {
            if ((job.Subscription.Subscribe is ISecuritiesHolder mmCalcSubscribe) && mmCalcSubscribe.Securities != null)
            {
                securities.UnionWith(mmCalcSubscribe.Securities);
            }
        }

        // Adds and cancels below both use this one trade class, taken from the changed
        // subscription and not from the server's.
        var tradeClass = TradeClassDefinition.Intraday;
        if ((changedSubscription.Subscribe is ITradeClassHolder tradeClassHolder))
        {
            tradeClass = tradeClassHolder.TradeClass;
        }

        IEnumerable<Security>? newSecurities = null;
        IEnumerable<Security> removeSecurities = new List<Security>();
        if (serverSubscribe != null)
        {
            if ((serverSubscribe.Subscribe is ISecuritiesHolder serverSecuritiesHolder) && serverSecuritiesHolder.Securities != null)
            {
                if (serverSecuritiesHolder.Securities.Any())
                {
                    // Except runs lazily, but the wanted set is not changed after this point, so
                    // later enumeration sees the same difference.
                    newSecurities = securities.Except(serverSecuritiesHolder.Securities);
                    removeSecurities = serverSecuritiesHolder.Securities.Except(securities);
                }
            }
        }

        // Covers both the first subscription and an empty server list: everything wanted becomes
        // an add.
        newSecurities ??= securities;

        QuoteSubscribeSerializerV4 quoteSubscribeSerializerV4 = new QuoteSubscribeSerializerV4();
        foreach (var security in newSecurities)
        {
            quoteSubscribeSerializerV4.Items.Add(GetSecurityInfo(security, SuscribeMethodDefinition.Add, tradeClass));
        }

        foreach (var security in removeSecurities)
        {
            quoteSubscribeSerializerV4.Items.Add(GetSecurityInfo(security, SuscribeMethodDefinition.Cancel, tradeClass));
        }

        // The new parameter holds this same HashSet instance, not a copy.
        serverDataSubscription.Securities = securities;

        // When nothing changed, no request is sent and a slot with the current set is still
        // returned.
        if (quoteSubscribeSerializerV4.Items.Any())
        {
            var response = await CommonParseHelper.SendSubscribeV4(dataSession, quoteSubscribeSerializerV4, kProtocolV4TagsDefines.HqSubscribe, ServiceTypeV4.Caoke);

            if (response == null || response.IsBad)
            {
                // PrintResponseError handles a null response itself, falling back to its generic
                // log line.
                response.PrintResponseError("Tick Subscribe");

                return null;
            }
        }

        // The created instance must also implement ISubscribe, or this cast throws.
        return new DataSubscriptionSlot()
        {
            Subscribe = (ISubscribe)serverDataSubscription
        };
    }

    /// <summary>
    /// Builds one subscribe item: the group is the parent market's id, the method is add or cancel,
    /// and the payload carries market, code, the tick data class and the trade class.
    /// </summary>
    public static NormalSubscribeSubSerializerV4 GetSecurityInfo(Security sec, string action, string tradeClass)
    {
        var scribeMode = new TickSecurityScribeMode()
        {
            Market = sec.Market.OldIdOrNewMarket,
            Code = sec.Code.ToString(),
            DataClass = DataClassDefinition.Tick,
            TradeClass = tradeClass
        };

        var result = new NormalSubscribeSubSerializerV4()
        {
            GroupName = sec.Market.ParentMarket.OldIdOrNewMarket,
            Method = action,
            ObjectKey = GetObjectKey(sec, tradeClass),
            Obj = scribeMode
        };

        return result;
    }

    /// <summary>
    /// For a security with old market id 10 and code ABC under intraday, the key is
    /// 10:ABC:tick:intraday. This key uses Market.Info.OldID, while the group name above uses the
    /// parent market.
    /// </summary>
    private static string GetObjectKey(Security security, string tradeClass)
    {
        return $"{security.Market.Info.OldID}:{security.Code}:{DataClassDefinition.Tick}:{tradeClass}";
    }
}
