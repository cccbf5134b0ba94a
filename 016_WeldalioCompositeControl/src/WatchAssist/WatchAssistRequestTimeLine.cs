/*
 * Holds the results of watch-assist requests and a list of requested time ranges.
 * ChangeRequestTime cuts that list so that no range extends past a given end time.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.CompositeControl.WatchAssist
{
    public class RequestResultInfor
    {
        public Dictionary<Market, long> RequestBeginTimeDic = new Dictionary<Market, long>();

        /// <summary>
        /// Starts at -1 until a timestamp is recorded.
        /// </summary>
        public long FirstTimeStamp = -1;

        public List<WatchAssistItemDataModel> Datas = new List<WatchAssistItemDataModel>();

    }

    public class RequestTimeRange
    {
        public long StartTime { get; set; }
        public long EndTime { get; set; }
    }

    public class WatchAssistRequestTimeLine
    {
        public List<RequestTimeRange> RequestTimeRangeList { get; set; } = new List<RequestTimeRange>();

        public void ChangeRequestTime(long requestEndTime)
        {
            if (!RequestTimeRangeList.Any())
            { 
                return;
            }

            // Loops over a copy so that Remove on the real list does not shift the indexes being
            // walked.
            var newRequetTimeList = new List<RequestTimeRange>(RequestTimeRangeList);

            // Walks from the last range back and stops at the first range ending before
            // requestEndTime. For ranges [0,10], [10,20], [20,30] and a time of 15, [20,30] is
            // removed, [10,20] becomes [10,15] and [0,10] ends the loop.
            for (int i = newRequetTimeList.Count - 1; i >= 0; i--)
            {
                var requestTimeRange = newRequetTimeList[i];
                if (requestEndTime > requestTimeRange.EndTime)
                {
                    break;
                }

                if (requestEndTime > requestTimeRange.StartTime) //只有RequestStartTime 小于 requestEndTime 时 才需要修改
                {
                    requestTimeRange.EndTime = requestEndTime; 
                }
                else  //反之 销毁
                {
                    RequestTimeRangeList.Remove(requestTimeRange);
                }
            }
        }
    }

    
}
