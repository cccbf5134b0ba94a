/*
 * Subscribes a package's watch request and settles its result from the first push. StartDoSubcribe
 * stops and clears earlier jobs before registering the new one, and a bad job marks the package
 * Fail. The push handler stops all jobs, stores the response and parses it as unusual-event data.
 * It sets Sucess when the data has entries and Empty otherwise, then notifies PushJobPage.
 */
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace WelmeVan
{
    class WatchPushDoSubcribe : IPushDoSubcribe
    {
        SecurityPackage _Package = null;
        List<DataPushJob> PushJobShas = new List<DataPushJob>();
        public void PushPackage(SecurityPackage package)
        {
            _Package = package;
            StartDoSubcribe(package);
        }

        public void StartDoSubcribe(SecurityPackage package)
        {
            PushJobShas.ForEach(job => job.Stop());
            PushJobShas.Clear();
            DataPushJob push_job = DataCenter.Current.SubscribeDataV2Async(package._SendMessage);
            if (push_job != null)
            {
                if (push_job.IsBad)
                {
                    package._Result = ResultType.Fail;

                    return;
                }
                else
                {                   
                    PushJobShas.Add(push_job);
                    push_job.Pushed += PushJob_Pushed;
                }

            }
        }

        private void PushJob_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            PushJobShas.ForEach(job => job.Stop());
            PushJobShas.Clear();
            _Package._Response = data_response;
            var responseData = new UnusualEventReplyData(data_response as DataResponseV2);
            _Package._Result = responseData.data.Count > 0 ? ResultType.Sucess : ResultType.Empty;
            // Runs on whatever thread raises Pushed; unlike the trend handler, this one does not
            // marshal to the UI dispatcher.
            PushJobPage.ReceiveResponseHandler?.Invoke(_Package);
        }
    }
}
