/*
 * Keeps the realtime quote subscription on the server in step with the push jobs, including which
 * securities also receive book data. ChangeSubscribeToServer diffs the wanted securities against
 * the server subscription, adds securities whose book flag changed since the session's last
 * successful request, and sends one batch of Add and Cancel items to the quote service. A static
 * dictionary keyed by the session's TagString remembers the last book set sent, so this state is
 * shared by every instance. On pushes, ParseData fills in missing fields that CalculatorCenter can
 * compute for each subscribed security.
 */
using System.Collections.Concurrent;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Quote;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;

internal class SubscribeRealtimeV4Operation : ISubscribeRealtimeV4Operation
{
    /// <summary>
    /// Written only after a request succeeds, so a failed request leaves the old book set as the
    /// baseline.
    /// </summary>
    static ConcurrentDictionary<string, HashSet<Security>> _bookedSecuritiesDic = [];

    public ISerializer CreateInstance()
    {
        return DataCenterService.Current.Resolve<IRealtimeSubscribeParametersV4>();
    }

    /// <summary>
    /// Example: All for a non-US market becomes Intraday, while All for a US market, and any other
    /// class, passes through unchanged.
    /// </summary>
    string GetSubscribeTradeClass(Security security, string tradeClass)
    {
        if (tradeClass == TradeClassDefinition.All && !security.Market.IsOneOfUsa())
            tradeClass = TradeClassDefinition.Intraday;

        return tradeClass;
    }

    public async Task<DataSubscription?> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription? serverSubscribe)
    {
        var serverDataSubscription = CreateInstance() as IRealtimeQuoteParameters;

        var queues = pushJobs.GetSecuritiesToSubscribe(topQuote: true);
        var toSubscribeSecurities = queues.ToSubscribeSecurities;
        var needBookSecurities = queues.BookSecurities;
        // PreMarket is used unless the changed subscription carries its own trade class, which
        // then applies to every item in this batch.
        var tradeClass = TradeClassDefinition.PreMarket;

        if (changedSubscription.Subscribe is ITradeClassHolder tradeClassHolder)
        {
            tradeClass = tradeClassHolder.TradeClass;
        }
        var changeInfo = serverSubscribe.GetSecuritiesChangedInfo(toSubscribeSecurities);
        var subscribeSerializer = new QuoteSubscribeSerializerV4();
        var allSecurities = new HashSet<Security>(changeInfo.AddedSecurities);
        // Example: booked {A,B}, now needing book {B,C}, wanted {A,B,C}, newly added {C}. The set
        // becomes {C} plus {C} plus {A}, so C is sent as Add with book and A is re-sent as Add
        // without book, while B is left alone.
        if (_bookedSecuritiesDic.TryGetValue(dataSession.TagString, out var bookedSecurities))
        {
            allSecurities.UnionWith(needBookSecurities.Except(bookedSecurities));
            // Securities that dropped book data and are no longer wanted are left out here, so
            // they are not re-added.
            allSecurities.UnionWith(bookedSecurities.Except(needBookSecurities)
                .Where(sec => toSubscribeSecurities.Contains(sec)));
        }
        else
        {
            // With no record for the session, every book security is sent, even one already
            // subscribed.
            allSecurities.UnionWith(needBookSecurities);
        }

        foreach (var security in allSecurities)
        {
            bool needBook = needBookSecurities.Contains(security);
            subscribeSerializer.Items.Add(
                security.GetSecurityInfo(
                    SuscribeMethodDefinition.Add, 
                    GetSubscribeTradeClass(security, tradeClass), 
                    needBook));
        }

        foreach (var security in changeInfo.RemovedSecurities)
        {
            subscribeSerializer.Items.Add(security.GetSecurityInfo(SuscribeMethodDefinition.Cancel, GetSubscribeTradeClass(security, tradeClass), false));
        }

        // The whole wanted set is stored, so the next call diffs against everything now
        // subscribed.
        serverDataSubscription.Securities = toSubscribeSecurities; 

        if (subscribeSerializer.Items.Any()) 
        {
            var result = await dataSession.SendSubscribeV4(subscribeSerializer, ProtocolV4TagsDefines.HqSubscribe, ServiceTypeV4.Weldalio_Quote);
            if (result?.IsBad ?? true)
            {
                ResponseHelpser.PrintResponseError(result, "Realtime Subscribe error");
                return serverSubscribe;
            }
            // Recorded only when a batch was sent and accepted; with an empty batch the old record
            // stays.
            _bookedSecuritiesDic[dataSession.TagString] = needBookSecurities;
        }
        return new DataSubscriptionSlot() { Subscribe = (ISubscribe)serverDataSubscription };
    }

    private static void CalcData(Security security,
        IDictionary<QuoteField, object> securityData,
        List<QuoteField> fields)
    {
        foreach (QuoteField field in fields)
        {
            // Fields already present are never recomputed, and fields CalculatorCenter does not
            // recognize are skipped.
            if (!securityData.ContainsKey(field) && CalculatorCenter.IsCalclatorId(field))
            {
                object computedValue = CalculatorCenter.Calc(field, security);
                securityData[field] = computedValue;
            }
        }
    }

    public bool IsFilter(ISubscribe subscribe, DataPushKey key)
    {
        // Gives true when any share key starts with the snapshot class prefix, else false.
        if (key.ShareKeys.Any(c => c.StartsWith(DataClassDefinition.Snapshot)))
            return true;

        return false;
    }

    public ISubscribeDataBase? ParseData(
        DataPushJob pushJob,
        ISubscribeDataBase prePaseData,
        DataResponse sourceData)
    {
        // Only realtime data is enriched; any other pre-parsed type is returned as is.
        if (prePaseData is RealtimeSubScribeData realTimeSubScribeData)
        {
            if (pushJob.Subscription.Subscribe is  ISecuritiesHolder securitiesHolder && securitiesHolder.Securities != null)
            {
                if (pushJob.Subscription.Subscribe is IFieldsHolder fieldsHodler && fieldsHodler.Fields != null)
                {
                    // Copied to a list once, so the same field list serves every security.
                    List<QuoteField> fields = [.. fieldsHodler.Fields];

                    foreach (var security in securitiesHolder.Securities)
                    {
                        // Securities with no entry in the pushed data are skipped. Found entries
                        // are changed in place, so the returned object carries the computed
                        // values.
                        if (realTimeSubScribeData.Data.TryGetValue(security, out var securityData))
                        {
                            CalcData(security, securityData, fields);
                        }
                    }
                }
            }
            return realTimeSubScribeData;
        }
        return prePaseData;
    }
}
