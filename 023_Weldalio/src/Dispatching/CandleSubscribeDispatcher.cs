/*
 * Splits candle subscription requests by market and starts V4 push subscriptions for them.
 * GetRequestModel has SubscriptionUtils.BuildMarketsParam separate the requested securities into
 * subscribable ones and others. The subscribable part is grouped by a shared key into one
 * CandleSubscription per group, and the rest go to UnRequstModels as plain CandleQuoteParameters.
 * DoSubScribe later receives parameter lists and starts a push job for each item that implements
 * ISubscribeV4.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Api.Quotes.OrdersLevel;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Candle;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param; 
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using RealtimeCalcFields;
using Snapshots;
namespace Dispatching;
#endregion

class CandleSubscribeDispatcher:
    ICandleSubscribeDispatcher,
    IDataDispatcher, 
    IDivideParamters<ICandleQuoteParameters>
{
    public bool IsEnable { get; set; } = true;
    public Guid OwenerUId { get; set; } = ApiGuids.SubscribeIntradayCandle;
    public string Name { get; set; } = UiStrings.Text01;



    public List<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ICandleQuoteParameters> dataModelList)
    {

        var result = new List<DataPushJob>();
        foreach (var requestPair in dataModelList)
        {

            // Items that do not implement ISubscribeV4 are skipped without error, so the returned
            // job list can be shorter than the input.
            if (requestPair is not ISubscribeV4 apiSubscribe) continue;
            result.Add(dataCenter.SubscribeDataV4Async(apiSubscribe));
        }
        return result;
    }

    IParamsTable<ICandleQuoteParameters> IDivideParamters<ICandleQuoteParameters>.GetRequestModel(ICandleQuoteParameters request)
    {
       
        var table = new ParamsTable<ICandleQuoteParameters>();


        var securitiesWraper = SubscriptionUtils.BuildMarketsParam(request.Securities);

        // When no security is subscribable, the original request goes to UnRequstModels unchanged
        // and no subscription model is produced.
        if(securitiesWraper.Securities.Any())
        {
            if(securitiesWraper.OtherSecurities.Any()) 
            {
                // Leftover securities keep the original fields, adjust type, period and volume
                // flag, so they can be handled elsewhere with the same settings.
                table.UnRequstModels.Add(new CandleQuoteParameters() {
                    Securities = securitiesWraper.OtherSecurities,
                    Fields = request.Fields,
                    AdjustTtype = request.AdjustTtype,
                    TimePeriod = request.TimePeriod,
                    IsExcludeAdjustVolume = request.IsExcludeAdjustVolume
                });
            }

            // Securities that resolve to the same key share one subscription. For example, five
            // securities spread over two keys yield two CandleSubscription entries, each with
            // ServerTag set to its key.
            var split= securitiesWraper.Securities.GroupBy(item => SubscriptionUtils.ResolveSharedKey(item.Market, StringTable.Text162()));
            foreach(var marketToSecurities in split)
            {

                table.RequstModels.Add(new CandleSubscription() {
                    Securities = marketToSecurities.ToList(),                    
                    ServerTag = marketToSecurities.Key,
                    Fields = request.Fields,
                    AdjustTtype = request.AdjustTtype,
                    TimePeriod = request.TimePeriod,
                    IsExcludeAdjustVolume = request.IsExcludeAdjustVolume
                 });
                
            }
        }
        else{
            table.UnRequstModels.Add(request);
        }


        return table;
    }
}
