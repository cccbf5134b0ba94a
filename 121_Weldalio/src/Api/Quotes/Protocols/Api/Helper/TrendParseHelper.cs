/*
 * Prepares and maintains V4 trend subscriptions. SplitSubscribeTrendParametersV4 separates a
 * request into securities the V4 rules support and those they do not. It groups the supported ones
 * by server tag into one parameter object per tag. ChangeSubscribeToServer follows the tick
 * helper's flow, but sends kline items whose object key fixes a one-minute period.
 * HandleTrendLatest copies the close value into the latest field on rows that have no latest value
 * of their own.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Quote;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using kProtocolV4TagsDefines = Weldalio.Gms.Protocolton.Channel.ProtocolV4TagsDefines;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper;

internal static class TrendParseHelper
{
    /// <summary>
    /// Example: A and B share a tag, C has another, and D is unsupported. The result is one
    /// unrequested model holding D and two requested models, {A, B} and {C}. When no security is
    /// supported, the original model is moved to UnRequstModels unchanged.
    /// </summary>
    internal static IParamsTable<ITrendQuotePamameters> SplitSubscribeTrendParametersV4<TParameter>(ITrendQuotePamameters dataModel)
        where TParameter : class, new()
    {
        var result = new DivideParamsTable<ITrendQuotePamameters>();

        var communicateSecurities = CommonParseHelper.GetRequestSecuritiesV4Rules(dataModel.Securities);

        if (communicateSecurities.SupportedSecurities.Any())
        {
            if (communicateSecurities.UnSupportedSecurities.Any())
            {
                // Only Securities and Fields are copied, so the time range and period of the
                // original request are not carried into this model.
                result.UnRequstModels.Add(new TrendSubscribePamameters()
                {
                    Securities = communicateSecurities.UnSupportedSecurities,
                    Fields = dataModel.Fields,
                });
            }

            // Each tag key becomes one request model, so securities routed to the same server
            // travel together.
            var serverGropus = communicateSecurities.SupportedSecurities.GroupBy(s => CommonParseHelper.GetTagKey(s.Market, kProtocolV4TagsDefines.HqSubscribe));
            foreach (var item in serverGropus)
            {
                // A group is added only when TParameter implements ITrendQuotePamameters;
                // otherwise that group is dropped with no entry in either list.
                if (new TParameter() is ITrendQuotePamameters dataCenterSubscription)
                {
                    dataCenterSubscription.Securities = item.ToList();
                    dataCenterSubscription.Fields = dataModel.Fields;
                    if (dataCenterSubscription is ISubscribeV4)
                    {
                        // ISubscribeV4 shows the tag read-only; the V4 trend parameter types set it.
                        typeof(TParameter).GetProperty(nameof(ISubscribeV4.ServerTag))?.SetValue(dataCenterSubscription, item.Key);
                    }

                    result.RequstModels.Add(dataCenterSubscription);
                }
            }

        }
        else
        {
            result.UnRequstModels.Add(dataModel);
        }

        return result;
    }
    /// <summary>
    /// Rows that already have a latest value keep it; rows with neither field stay unchanged. A
    /// null Data returns at once.
    /// </summary>
    internal static void HandleTrendLatest(this TrendSubScribeData result, QuoteField latestField, QuoteField closeField)
    {
        if (result.Data == null)
        {
            return;
        }

        foreach (var sec in result.Data)
        {
            sec.Value.ForEach(data =>
            {
                if (!data.ContainsKey(latestField) && data.TryGetValue(closeField, out var close))
                {
                    data[latestField] = close;
                }
            });
        }
    }

    /// <summary>
    /// Same diff-and-send flow as the tick helper. Example: the server holds {A, B} and the jobs
    /// want {B, C}, so C is added and A is cancelled. Returns null when the send fails; otherwise
    /// it returns a slot whose parameter holds the full wanted set.
    /// </summary>
    internal static async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, ISubscribeOperation subscribeOperation, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
    {
        var serializer = subscribeOperation.CreateInstance();
        var serverDataSubscription = serializer as ITrendQuotePamameters;

        // serverSubscribe == null first time to subcribe
        HashSet<Security> securities = new HashSet<Security>();
        // The HashSet merges securities shared by several jobs into one.
        foreach (var job in pushJobs)
        {
            if ((job.Subscription.Subscribe is ISecuritiesHolder mmCalcSubscribe) && mmCalcSubscribe.Securities != null)
            {
                securities.UnionWith(mmCalcSubscribe.Securities);
            }
        }

        // Adds and cancels both use the trade class of the changed subscription, defaulting to
        // intraday.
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
                    newSecurities = securities.Except(serverSecuritiesHolder.Securities);
                    removeSecurities = serverSecuritiesHolder.Securities.Except(securities);
                }
            }
        }

        // With no server subscription, or an empty one, every wanted security is sent as an add.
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

        // The new parameter keeps this HashSet instance itself, not a copy.
        serverDataSubscription.Securities = securities;

        // No request goes out when the sets already match; the slot is still returned.
        if (quoteSubscribeSerializerV4.Items.Any())
        {
            var response = await CommonParseHelper.SendSubscribeV4(dataSession, quoteSubscribeSerializerV4, kProtocolV4TagsDefines.HqSubscribe, ServiceTypeV4.Caoke);

            if (response == null || response.IsBad)
            {
                response.PrintResponseError("Candle Subscribe");

                return null;
            }
        }

        // The created instance must also implement ISubscribe, or this cast throws.
        return new DataSubscriptionSlot()
        {
            Subscribe = (ISubscribe)serverDataSubscription
        };
    }
    #region Tool

    /// <summary>
    /// Builds one subscribe item with the kline data class. The group name is the parent market's
    /// id and the method is add or cancel.
    /// </summary>
    public static NormalSubscribeSubSerializerV4 GetSecurityInfo(Security sec, string action, string tradeClass)
    {
        var scribeMode = new TrendSecurityScribeMode()
        {
            Market = sec.Market.OldIdOrNewMarket,
            Code = sec.Code.ToString(),
            DataClass = DataClassDefinition.KLine,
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
    /// For parent market id 10, code ABC and intraday, the key is
    /// 10:ABC:kline:min_1:intraday:actual. The min_1 part is fixed whatever TimePeriod the request
    /// holds.
    /// </summary>
    private static string GetObjectKey(Security security, string tradeClass)
    {
        return $"{security.Market.ParentMarket.OldIdOrNewMarket}:{security.Code}:{DataClassDefinition.KLine}:min_1:{tradeClass}:actual";
    }

    #endregion
}
