/*
 * Polls realtime quotes on a timer and pushes them to the active push jobs, merging overlapping
 * subscriptions so fewer requests are made. ChangeSubscribeToServer stores the current job list
 * and starts or stops the timer. Each tick reads that list under the same lock and groups the
 * jobs' security and field sets. It then issues one GetGroupedRealtimeAsync call per group through
 * HandleRequestRealtimeAsync and combines the replies into one RealtimeSubscribeData raised on
 * every job. A tick counter makes DataApiField fields be requested only on every other tick.
 */
using Battlefield.Core;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Factory;
using Weldalio.Api.Quotes.Protocols.Realtime;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#nullable disable
namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime
{
  internal class RealtimeCalcSubscribeV2Operation : 
    IRealtimeCalcFieldsSubscribeV2Operation,
    ISubscribeOperation
  {
    /// <summary>
    /// Recurring timer whose period comes from RealtimeClacSubscribeDispatcherV2.IntervalSpan;
    /// ChangeSubscribeToServer enables it only while there are push jobs.
    /// </summary>
    private System.Timers.Timer _timer;
    private List<DataPushJob> _pushJobs;
    private object _async;
    /// <summary>
    /// Set while a tick is still awaiting its requests, so an overlapping Elapsed event returns at
    /// once instead of starting a second poll.
    /// </summary>
    private bool _isExecuting;
    /// <summary>
    /// Counts finished ticks, and its parity decides whether DataApiField fields are requested.
    /// Overlapping ticks do not advance it, because they return before the try block.
    /// </summary>
    private long requestConts;

    public ISerializer CreateInstance() => null;

    public RealtimeCalcSubscribeV2Operation()
    {
      this._async = new object();
      this.requestConts = 0L;
      this._timer = new System.Timers.Timer((double) RealtimeClacSubscribeDispatcherV2.IntervalSpan);
      this._timer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimerElapsed);
    }

    /// <summary>
    /// Reads the list reference under the lock that ChangeSubscribeToServer writes it under; the
    /// list is the one that method was given.
    /// </summary>
    private List<DataPushJob> GetPushJobs()
    {
      lock (this._async)
        return this._pushJobs;
    }

    /// <summary>
    /// This is async void because it is an event handler, so exceptions from the awaited requests
    /// are caught and logged below.
    /// </summary>
    private async void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      if (this._isExecuting)
        return;
      this._isExecuting = true;
      try
      {
        List<DataPushJob> requestPushJobs = this.GetPushJobs();
        if (requestPushJobs != null && requestPushJobs.Count != 0)
        {
          // Subscriptions with the most securities come first, so they seed the merge groups and
          // smaller ones are more likely to be absorbed into them.
          List<IRealtimeQuoteParameters> parameters = requestPushJobs.Select<DataPushJob, IRealtimeQuoteParameters>(pushJob => pushJob.Subscription.Subscribe as IRealtimeQuoteParameters).OrderByDescending<IRealtimeQuoteParameters, int>(s => s.Securities.Count).ToList<IRealtimeQuoteParameters>();
          // The queue fixes the visiting order while parameters shrinks as entries are absorbed;
          // an entry dequeued after being absorbed fails the Contains check and is skipped.
          Queue queue = new Queue((ICollection) parameters);
          IRealtimeReplyData replyDate = (IRealtimeReplyData) null;
          while (queue.Count > 0)
          {
            // Processing stops at the first entry that is not an IRealtimeQuoteParameters, and any
            // later groups go unrequested for this tick.
            if (!(queue.Dequeue() is IRealtimeQuoteParameters parameter))
              break;
            if (!parameters.Contains(parameter))
              continue;
            parameters.Remove(parameter);
            IReadOnlyCollection<Security> mergedCodes = parameter.Securities;
            IReadOnlyCollection<QuoteField> mergedFields = parameter.Fields;
            // Iterates backwards so Remove does not shift entries not yet visited. Because
            // mergedCodes and mergedFields grow inside the loop, later comparisons use the
            // enlarged sets.
            for (int index = parameters.Count - 1; index >= 0; --index)
            {
              IRealtimeQuoteParameters otherSubscription = parameters[index];
              // A subscription for which Helpers.IsSubset holds on both its securities and its
              // fields is dropped. An identical security sequence adds its fields, and an
              // identical field sequence adds its securities. SequenceEqual is order-sensitive, so
              // other subscriptions stay for their own request. Example: a group of {A,B} with
              // {f1} and another of {A,B} with {f2} become {A,B} with {f1,f2}.
              if (Helpers.IsSubset<Security>(otherSubscription.Securities, mergedCodes) && Helpers.IsSubset<QuoteField>(otherSubscription.Fields, mergedFields))
                parameters.Remove(otherSubscription);
              else if (otherSubscription.Securities.SequenceEqual<Security>(mergedCodes))
              {
                mergedFields = mergedFields.Union<QuoteField>(otherSubscription.Fields).ToList<QuoteField>();
                parameters.Remove(otherSubscription);
              }
              else if (otherSubscription.Fields.SequenceEqual<QuoteField>(mergedFields))
              {
                mergedCodes = mergedCodes.Union<Security>(otherSubscription.Securities).ToList<Security>();
                parameters.Remove(otherSubscription);
              }
            }
            IRealtimeReplyData result = await this.HandleRequestRealtimeAsync(mergedCodes, mergedFields);
            if (result != null && result.Data != null && result.Data.Count > 0)
            {
              // The first non-empty reply becomes the accumulator and later replies are merged
              // into it.
              if (replyDate == null)
                replyDate = result;
              else
                replyDate.Merge(result.Data);
            }
          }
          if (replyDate != null)
          {
            RealtimeSubscribeData realtimeSubscribeData = new RealtimeSubscribeData();
            realtimeSubscribeData.Data = replyDate.Data;
            RealtimeSubscribeData subscribeData = realtimeSubscribeData;
            // Every job receives the same combined data, including jobs that asked for fewer
            // securities or fields.
            requestPushJobs.ForEach(pushJob => pushJob.RaisePushedEvent((ISubscribeDataBase) subscribeData));
          }
        }
      }
      catch (Exception ex)
      {
        Logger.Error(ex.Message + ":" + ex.StackTrace, true);
      }
      finally
      {
        this._isExecuting = false;
        // Incremented in finally, so a failed tick still flips the parity.
        this.requestConts++;
      }
    }

    private async Task<IRealtimeReplyData> HandleRequestRealtimeAsync(
      IReadOnlyCollection<Security> mergedCodes,
      IReadOnlyCollection<QuoteField> mergedFields)
    {
      // On odd counts DataApiField fields are stripped, and a group left with no fields is not
      // requested. Example: counts 0 and 2 request all fields, while counts 1 and 3 request only
      // the others.
      if (this.requestConts % 2L != 0L)
      {
        mergedFields = mergedFields.Where<QuoteField>(field => !(field is DataApiField)).ToList<QuoteField>();
        if (!mergedFields.Any<QuoteField>())
          return null;
      }
      return await DataCenter.Current.GetGroupedRealtimeAsync(ParamFactory.Realtime.Create(mergedCodes, mergedFields));
    }

    /// <summary>
    /// Requests only the non-DataApiField fields and returns null when none remain or the reply has
    /// no data.
    /// </summary>
    private async Task<IDictionary<Security, IDictionary<QuoteField, object>>> RequestRealtimeDataAsync(
      IReadOnlyCollection<Security> securities,
      IReadOnlyCollection<QuoteField> fields)
    {
      List<QuoteField> quoteFields = new List<QuoteField>();
      foreach (QuoteField quoteField in fields)
      {
        if (!(quoteField is DataApiField))
          quoteFields.Add(quoteField);
      }
      if (!quoteFields.Any<QuoteField>())
        return null;
      IRealtimeReplyData replyData = await DataCenter.Current.GetGroupedRealtimeAsync(ParamFactory.Realtime.Create(securities, (IReadOnlyCollection<QuoteField>) quoteFields));
      return replyData != null && replyData.Data != null && replyData.Data.Count > 0 ? replyData.Data : (IDictionary<Security, IDictionary<QuoteField, object>>) null;
    }

    internal IDataAccessor DataAccessor => DataCenterService.Current.DataAccessor;

    /// <summary>
    /// Fetches DataApiField values by their index ids through the data accessor, sending a
    /// Source-Id header taken from DataCenterService.
    /// </summary>
    private async Task<IDictionary<Security, IDictionary<QuoteField, object>>> RequestDataApiDataAsync(
      IReadOnlyCollection<Security> securities,
      IReadOnlyCollection<QuoteField> fields)
    {
      List<string> indexIds = new List<string>();
      foreach (QuoteField quoteField in fields)
      {
        if (quoteField is DataApiField dataApiField)
          indexIds.Add(dataApiField.IndexId);
      }
      if (!indexIds.Any<string>())
        return null;
      Dictionary<string, string> dictionary = new Dictionary<string, string>()
      {
        {
          "Source-Id",
          DataCenterService.Current.SourceId
        }
      };
      SpecificCodeSelectors specificCodeSelectors = this.DataAccessor.ParameterFactory.Builders.CreateSpecificCodeSelectors().IncludeCodes(securities.ToList<Security>()).Build();
      List<SpecificIndexes> list = indexIds.Select<string, SpecificIndexes>(item => this.DataAccessor.ParameterFactory.Builders.CreateSpecificIndexes().Build(item)).ToList<SpecificIndexes>();
      IQueryTelsatixSpecificParameters parameters = this.DataAccessor.ParameterFactory.TelsatixBuilders.CreateSpecificParameters(specificCodeSelectors, list, null, null, null);
      IResult<ITelsatixSpecificDataResponse> resultResult = await this.DataAccessor.QueryTelsatixSpecificDataAsync(parameters, null, (IDictionary<string, string>) dictionary);
      Dictionary<Security, IDictionary<QuoteField, object>> dic = new Dictionary<Security, IDictionary<QuoteField, object>>();
      // Only a successful response with data fills the dictionary; otherwise an empty dictionary,
      // not null, is returned.
      if (resultResult?.Value?.Data?.Data != null && resultResult.Value.ErrorCode == BussinessResponseCode.Succeeded)
      {
        List<string> indexes = resultResult.Value.Data.Indexes?.Select<ResponseSpecificMetaIndex, string>(item => item.IndexId).ToList<string>();
        List<ResponseSpecificMataData> replyItems = resultResult.Value.Data.Data;
        foreach (ResponseSpecificMataData responseSpecificMataData in replyItems)
        {
          // Codes with exactly two colon-separated parts build the Security, and other codes are
          // skipped.
          string[] strArray = responseSpecificMataData.Code.Split(':');
          if (strArray.Length == 2)
          {
            Security key = new Security(strArray[0], strArray[1]);
            Dictionary<QuoteField, object> valuePairs = new Dictionary<QuoteField, object>();
            // Values are matched to index ids by position, bounded by the shorter list. A null
            // Data makes the comparison false, so that security maps to an empty dictionary.
            for (int index = 0; index < indexes.Count && index < responseSpecificMataData.Data?.Count; ++index)
            {
              DataApiField dataApiFieldByIndexId = DataModelConstants.GetDataApiFieldByIndexId(indexes[index]);
              // Index ids with no known DataApiField, or whose field IsBad, are left out.
              if (!(dataApiFieldByIndexId == (DataApiField) null) && !((Field) dataApiFieldByIndexId).IsBad)
                valuePairs[(QuoteField) dataApiFieldByIndexId] = responseSpecificMataData.Data[index].Value;
            }
            dic[key] = valuePairs;
          }
        }
      }
      return dic;
    }

    /// <summary>
    /// Folds mergedData into data in place and returns data; a null or empty mergedData returns
    /// data unchanged, and a null data returns mergedData itself.
    /// </summary>
    private IDictionary<Security, IDictionary<QuoteField, object>> Merge(
      IDictionary<Security, IDictionary<QuoteField, object>> data,
      IDictionary<Security, IDictionary<QuoteField, object>> mergedData)
    {
      if (mergedData == null || mergedData.Count == 0)
        return data;
      if (data == null)
        return mergedData;
      foreach (KeyValuePair<Security, IDictionary<QuoteField, object>> securityEntry in mergedData)
      {
        IDictionary<QuoteField, object> valuePairs;
        if (!data.TryGetValue(securityEntry.Key, out valuePairs))
        {
          // A new security takes mergedData's inner dictionary by reference, so the two share it.
          data[securityEntry.Key] = securityEntry.Value;
        }
        else
        {
          foreach (KeyValuePair<QuoteField, object> fieldEntry in securityEntry.Value)
            valuePairs[fieldEntry.Key] = fieldEntry.Value;
        }
      }
      return data;
    }

    public async Task<DataSubscription> ChangeSubscribeToServer(
      IDataSession dataSession,
      List<DataPushJob> pushJobs,
      DataSubscription changedSubscription,
      DataSubscription serverSubscribe)
    {
      // The stored list and the timer's enabled state change together under one lock, and a null
      // or empty list stops polling.
      lock (this._async)
      {
        this._pushJobs = pushJobs;
        this._timer.Enabled = this._pushJobs != null && this._pushJobs.Any<DataPushJob>();
      }
      await Task.CompletedTask;
      // No server subscription is made here, because the timer does the polling.
      return null;
    }

    /// <summary>
    /// No pushed key is filtered for any subscription.
    /// </summary>
    public bool IsFilter(ISubscribe subscribe, DataPushKey key) => false;

    public ISubscribeDataBase ParseData(
      DataPushJob pushJob,
      ISubscribeDataBase prePaseData,
      DataResponse sourceData)
    {
      // Data passes through unchanged, since the timer already raises complete
      // RealtimeSubscribeData.
      return prePaseData;
    }
  }
}
