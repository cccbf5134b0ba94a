/*
 * Polls realtime quotes on a timer for all active push jobs, with a single request per tick.
 * ChangeSubscribeToServer stores the job list under a lock and enables the timer only when the
 * list is non-empty. Each tick unions every job's securities and fields, calls
 * GetGroupedRealtimeAsync once, and raises the same RealtimeSubscribeData on every job. A flag
 * skips ticks that fire while a previous request is still pending.
 */
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Factory;
using Weldalio.Api.Quotes.Protocols.Realtime;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#nullable disable
namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime
{
  internal class RealtimeCalcSubscribeV4Operation : 
    IRealtimeCalcFieldsSubscribeV4Operation,
    ISubscribeOperation
  {
    private System.Timers.Timer _timer;
    private List<DataPushJob> _pushJobs;
    private object _async;
    /// <summary>
    /// Guards against overlapping ticks: a tick that arrives while a request is still awaited
    /// returns immediately.
    /// </summary>
    private bool _isExecuting;

    public ISerializer CreateInstance() => null;

    public RealtimeCalcSubscribeV4Operation()
    {
      this._async = new object();
      this._timer = new System.Timers.Timer((double) RealtimeClacSubscribeDispatcherV4.IntervalSpan);
      this._timer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimerElapsed);
    }

    private List<DataPushJob> GetPushJobs()
    {
      lock (this._async)
        return this._pushJobs;
    }

    private async void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      if (this._isExecuting)
        return;
      this._isExecuting = true;
      try
      {
        List<DataPushJob> requestPushJobs = this.GetPushJobs();
        if (requestPushJobs != null)
        {
          // The sets drop duplicates, so a security or field shared by several jobs is requested
          // once. Example: jobs {A} with {f1} and {A,B} with {f2} give one request for {A,B} with
          // {f1,f2}.
          HashSet<Core.Security> securities = new HashSet<Core.Security>();
          HashSet<QuoteField> fields = new HashSet<QuoteField>();
          requestPushJobs.ForEach(pushJob =>
          {
            // Jobs whose subscription is not IRealtimeQuoteParameters add nothing to the request
            // but still receive the pushed data below.
            if (!(pushJob.Subscription.Subscribe is IRealtimeQuoteParameters subscribe))
              return;
            securities.UnionWith(subscribe.Securities);
            fields.UnionWith(subscribe.Fields);
          });
          IRealtimeReplyData result = await DataCenter.Current.GetGroupedRealtimeAsync(ParamFactory.Realtime.Create((IReadOnlyCollection<Core.Security>) securities, (IReadOnlyCollection<QuoteField>) fields));
          if (result != null && result.Data != null && result.Data.Count > 0)
          {
            RealtimeSubscribeData realtimeSubscribeData = new RealtimeSubscribeData();
            realtimeSubscribeData.Data = result.Data;
            RealtimeSubscribeData subscribeData = realtimeSubscribeData;
            // Every job gets the whole combined reply, not just its own securities and fields.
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
        // Cleared in finally so a failed request does not block later ticks.
        this._isExecuting = false;
      }
    }

    public async Task<DataSubscription> ChangeSubscribeToServer(
      IDataSession dataSession,
      List<DataPushJob> pushJobs,
      DataSubscription changedSubscription,
      DataSubscription serverSubscribe)
    {
      lock (this._async)
      {
        this._pushJobs = pushJobs;
        this._timer.Enabled = this._pushJobs != null && this._pushJobs.Any<DataPushJob>();
      }
      await Task.CompletedTask;
      return null;
    }

    public bool IsFilter(ISubscribe subscribe, DataPushKey key) => false;

    public ISubscribeDataBase ParseData(
      DataPushJob pushJob,
      ISubscribeDataBase prePaseData,
      DataResponse sourceData)
    {
      return prePaseData;
    }
  }
}
