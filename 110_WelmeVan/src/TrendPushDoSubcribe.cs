/*
 * Subscribes a package's trend request and settles its result from the first push. PushPackage
 * stores the package, which the push handlers later update. The first push records the response
 * and converts it to trend data with SecurityPackage's time argument. Then, on the UI thread, it
 * stops all jobs, sets the result to Empty or Sucess, and notifies PushJobPage.
 */
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;

namespace WelmeVan
{
    class TrendPushDoSubcribe : IPushDoSubcribe
    {
        SecurityPackage _Package = null;
        List<DataPushJob> trend_push_job = new List<DataPushJob>();
        public void PushPackage(SecurityPackage package)
        {
            _Package = package;
            StartDoSubcribe(package);
        }


        public void StartDoSubcribe(SecurityPackage package)
        {
            // The new subscription is requested before earlier jobs are stopped and cleared. A
            // null job leaves the result unchanged and keeps no job.
            DataPushJob push_job = DataCenter.Current.SubscribeDataV2Async(package._SendMessage);
            trend_push_job.ForEach(job => job.Stop());
            trend_push_job.Clear();
            if (push_job != null)
            {
                if (push_job.IsBad)
                {
                    package._Result = ResultType.Fail;
                    return;
                }
                else
                {                  
                    trend_push_job.Add(push_job);
                    push_job.Pushed += on_pushed;
                }

            }
        }

        private void on_pushed(DataPushJob push_job, DataResponse replied)
        {
            _Package._Response = replied;
            ConvertTimeArg arg = SecurityPackage.GetBJTimeConvertArg();
            var dataResponseV2 = new TrendPushDataV2(replied as DataResponseV2, arg);

            // Invoke is synchronous, so the pushing thread waits until the UI-thread handler
            // returns.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action<TrendPushDataV2>(on_pushed_deal_ui), dataResponseV2);
        }

        private void on_pushed_deal_ui(TrendPushDataV2 reply)
        {
            on_pushed_done_ui(reply);
            PushJobPage.ReceiveResponseHandler?.Invoke(_Package);          
        }

        private void on_pushed_done_ui(TrendPushDataV2 reply)
        {
            // Stopping every job after the first push makes the subscription one-shot.
            trend_push_job.ForEach(job => job.Stop());
            trend_push_job.Clear();
            _Package._Result = reply.data.Count == 0 ? ResultType.Empty : ResultType.Sucess;
        }
    }
}
