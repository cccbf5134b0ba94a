/*
 * Two dispatchers prepare and start real-time quote subscriptions, one over the V2 subscribe path
 * and one over V4. Each builds request tables through QuoteParamsHelper.GetRealtimeParams, passing
 * a security splitter, a field splitter and a factory that resolves the protocol-specific
 * calc-subscribe parameter object from the Autofac container. Fields are split into those the
 * dispatcher serves, namely registered CalcFields plus one protocol-specific field type, and the
 * rest. DoSubScribe then starts a push job for each prepared parameter that implements the
 * matching subscribe interface. Each class keeps a static default interval that its
 * RequestInterval setter overwrites, so all instances of a class share it.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using Autofac;
using Weldalio.Api.Quotes.Protocols;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.DataModel.Protocols.V2.Realtime;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Snapshots;

#endregion
namespace RealtimeCalcFields;
class RealtimeSubscribeV2Dispatcher :ISubscribeRealtimeCalcFieldsDispatcher,
    IRealtimeSubscribeDispatcher,
    IDataDispatcher,
    IRealtimeDivideParameters,
    IDivideParamters<IRealtimeQuoteParameters>
{ 
  
    public bool IsEnable  {get;set;}= true;
    public Guid OwenerUId {get;set;}= ApiGuids.SubscribeRealtime;
    public string Name {get;set;}= UiStrings.Text17;

    /// <summary>
    /// Fields added here are routed into this dispatcher's requests by QuerySplitFields. The bag
    /// accepts concurrent adds, and the Contains lookup scans it linearly.
    /// </summary>
    public IProducerConsumerCollection<QuoteField> CalcFields{ get; } = new ConcurrentBag<QuoteField>();

    private int _requestInterval = 3000;

    /// <summary>
    /// This value is shared by every V2 dispatcher instance. It starts at 5000 ms, while the
    /// instance interval starts at 3000 ms until RequestInterval is set.
    /// </summary>
    static int _SubscribeDataInterval = 5000;

    public int RequestInterval {
        get { return _requestInterval; }
        set
        {
            // Values below 1000 ms are raised to 1000, so 200 becomes 1000 while 4000 stays 4000.
            // The clamped value also replaces the class-wide default.
            _requestInterval = Math.Max(value, 1000);
            _SubscribeDataInterval = _requestInterval;
        }
    }

    internal static int GetDefaultIntervalMs() => _SubscribeDataInterval;

    /// <summary>
    /// This writes the value as given, without the 1000 ms floor, and leaves the instance's
    /// _requestInterval unchanged.
    /// </summary>
    internal static void SetDefaultIntervalMs(int value) => _SubscribeDataInterval = value;

    public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
    {

        var result = new List<DataPushJob>();

        foreach (var requestPair in dataModelList)
        {          
            // Only ISubscribeV2 items produce jobs, and others are skipped silently.
            if (requestPair is not ISubscribeV2 pair2) continue; 
            result.Add(dataCenter.SubscribeDataV2Async(pair2));           
        }
        return result;

    }

    QuoteFieldLists QuerySplitFields(IEnumerable<QuoteField> fields)
    {
        var tables = new QuoteFieldLists();

        foreach (var field in fields)
        {
            // A field counts as served here when it is registered in CalcFields or is a
            // DataApiField. Each list keeps the input order.
            if (CalcFields.Contains(field) || field is DataApiField)
            {
                tables.QuoteFields.Add(field);
            }
            else
            {
                tables.OtherQuoteFields.Add(field);
            }
        }
        return tables;
    }

    /// <summary>
    /// No splitting happens here: every security lands in Securities and nothing is added to any
    /// other list, so the V2 path routes no security elsewhere.
    /// </summary>
    internal static SecurityLists QuerySplitSign(IEnumerable<Security> securities)
    {
        var tables = new SecurityLists();
        tables.Securities.AddRange(securities);      
        return tables;
    }

    public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
    {
       return QuoteParamsHelper.GetRealtimeParams(dataModel, QuerySplitSign, QuerySplitFields,
            (requestSecurities,requestFields) =>
            {
                // The concrete type comes from the container registration for
                // IRealtimeCalcSubscribeParametersV2, and it must also implement
                // IRealtimeQuoteParameters for the cast below to succeed.
                var parameters = DataCenterService.Current.Resolve<IRealtimeCalcSubscribeParametersV2>();
                parameters.Securities = requestSecurities;
                parameters.Fields = requestFields;
                return new List<IRealtimeQuoteParameters>
                {
                    (IRealtimeQuoteParameters)parameters
                };
            }
            );  
       
        
    }
}
class RealtimeSubscribeV4Dispatcher :ISubscribeRealtimeCalcFieldsDispatcher,
    IRealtimeSubscribeDispatcher,
    IDataDispatcher,
    IRealtimeDivideParameters,
    IDivideParamters<IRealtimeQuoteParameters>
{  
    
    public bool IsEnable  {get;set;}= true;
    public Guid OwenerUId {get;set;}= ApiGuids.SubscribeRealtime;
    public string Name {get;set;}= UiStrings.Text02;
    public IProducerConsumerCollection<QuoteField> CalcFields{ get; } = new ConcurrentBag<QuoteField>();

    private int _requestInterval = 3000;

    public int RequestInterval {
        get { return _requestInterval; }
        set
        {
            _requestInterval = Math.Max(value, 1000);
            _SubscribeDataInterval = _requestInterval;
        }
    }

    /// <summary>
    /// This default starts at 3000 ms, matching the instance default. It is shared by all V4
    /// instances and kept separately from the V2 class's value.
    /// </summary>
    static int _SubscribeDataInterval=3000;

    internal static int GetDefaultIntervalMs() => _SubscribeDataInterval;

    internal static void SetDefaultIntervalMs(int value) => _SubscribeDataInterval = value;

    public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
    {

        var result = new List<DataPushJob>();

        foreach (var requestPair in dataModelList)
        {
            
            // Only ISubscribeV4 items produce jobs, and others are skipped silently.
            if (requestPair is not ISubscribeV4 pair2) continue;
            result.Add(dataCenter.SubscribeDataV4Async(pair2));           
        }
        return result;
    }

    QuoteFieldLists QuerySplitFields(IEnumerable<QuoteField> fields)
    {
         
        var tables = new QuoteFieldLists();
        
        foreach (var field in fields)
        {
            // In the V4 protocol, IndicatorField takes the place that DataApiField has in the V2
            // split.
            if (field is IndicatorField||CalcFields.Contains(field))
            {
                tables.QuoteFields.Add(field);
            }
            else
            {
                tables.OtherQuoteFields.Add(field);
            }
        }
        return tables;
    }

    public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
    {
         
        // Securities are split by market through SubscriptionUtils.BuildMarketsParam, unlike the
        // V2 dispatcher, which passes every security through.
        return QuoteParamsHelper.GetRealtimeParams(dataModel, SubscriptionUtils.BuildMarketsParam, QuerySplitFields, (requestSecurities, requestFields) => 
            {
                var parameters = DataCenterService.Current.Resolve<IRealtimeCalcSubscribeParametersV4>();
                parameters.Securities = requestSecurities;
                parameters.Fields = requestFields;
                return new List<IRealtimeQuoteParameters>
                {
                    (IRealtimeQuoteParameters)parameters
                };
            });  
        
    }
}
