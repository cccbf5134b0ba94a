/*
 * Holds requestors queued by AddNewRequest and cancels them periodically. The first AddNewRequest
 * starts a 10-second System.Timers.Timer. Each tick cancels and removes every queued requestor
 * whose state is not NotReplied, and NotReplied ones stay queued. ClearNow runs the same sweep on
 * demand and then forces a garbage collection, pausing the timer around it. All list access goes
 * through _sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Weldalio.Sdk {
  public class GC_Timer_Instance
  {
    public List<Requestor> list_need_cancel_requestor = new List<Requestor>();
    object _sync = new object();

    private static GC_Timer_Instance instance;
    private System.Timers.Timer timer;

    public static GC_Timer_Instance GetInstance()
    {
      if (instance == null)
      {
        instance = new GC_Timer_Instance();
      }
      return instance;
    }

    /// <summary>
    /// Does nothing before the first AddNewRequest, since the timer is created there.
    /// </summary>
    public void ClearNow()
    {
      if(timer == null)
      {
        return;
      }
      timer.Stop();
      lock (_sync)
      {
        // Works on a snapshot, so removing entries inside the loop doesn't disturb the
        // enumeration; re-entering _sync from the helpers is allowed because Monitor locks are
        // re-entrant.
        foreach (Requestor requestor in GetCancelRequestor())
          {
              // 取消非空闲的Requestor.
              if (requestor._state != RequestState.NotReplied)
            {
              requestor.Cancel();
              RemoveRequestor(requestor);
            }
          }
      }
      GC.Collect();
      timer.Start();
    }
    /// <summary>
    /// Returns a copy so callers can remove entries while iterating.
    /// </summary>
    private List<Requestor> GetCancelRequestor()
    {
      lock(_sync)
      {
        if (list_need_cancel_requestor.Count == 0)
        {
          return new List<Requestor>();
        }
        return list_need_cancel_requestor.GetRange(0, list_need_cancel_requestor.Count);
      }
    }
    private void RemoveRequestor(Requestor requestor)
    {
      lock(_sync)
      {
        list_need_cancel_requestor.Remove(requestor);
      }
    }
    public void AddNewRequest(Requestor requestor)
      {
          if (timer == null)
          {
              // Elapsed fires every 10000 ms on a thread-pool thread, so the handler reaches the
              // list only through the locking helpers.
              timer = new System.Timers.Timer(10000);
              timer.Elapsed += (sender, e) =>
              {
                  // 取消非空闲的Requestor.
                  foreach (Requestor requestor_in_loop in this.GetCancelRequestor())
                  {
                      if (requestor_in_loop._state != RequestState.NotReplied)
                      {
                          requestor_in_loop.Cancel();
                          RemoveRequestor(requestor_in_loop);
                      }
                  }
              };
              timer.Start();
          }
      
        lock (_sync)
        {
          list_need_cancel_requestor.Add(requestor);
        }
    }
  }

}
