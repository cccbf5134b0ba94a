/*
 * Sorts Period values by mapping built-in period ids onto a common numeric scale, keeps display
 * text for those built-in ids, and supplies the base class that reply objects use to record
 * parsing times. Compare sends each non-custom id through GetRealId and orders the two results
 * ascending. Custom periods are compared by their raw Id. ReplyData.AddStatisticInfo is called by
 * each derived reply once parsing is finished, with the time parsing began.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Trace;
using App.Text;

namespace Weldalio.Core
{
    /// <summary>
    /// 实时分钟数据排序
    /// </summary>
    public class Period_list_comparer : IComparer<Period>
    {
        private bool is_data_decend = true;

        public Period_list_comparer(bool is_data_decend) {
            this.is_data_decend = is_data_decend;
        }
        /// <summary>
        /// Ids above 12288 are returned unchanged. The ten listed small ids are moved onto larger
        /// values, and any other id falls through and comes back as-is. For example, 15 becomes
        /// 12289 and 5 becomes 16385, so 15 sorts before 5 even though its raw id is larger.
        /// </summary>
        public int GetRealId(int id)
        {
            if (id > 12288)
            {
                return id;
                // 这是 1分钟、3分钟等任意周期的
            }
            else
            {
                switch (id)
                {
                    case 5:
                        return 16385;
                    case 15:
                        return 12289;
                    case 11:
                        return 20481;
                    case 12:
                        return 24577;
                    case 13:
                        return 24579;

                    case 14:
                        return 28673;
                    case 16:
                        return 12293;
                    case 17:
                        return 12303;
                    case 18:
                        return 12318;
                    case 19:
                        return 12348;
                    default:
                        break;

                }
                return id;
            }
        }
        #region IComparer<Period> Members

        /// <summary>
        /// Both arguments are dereferenced, so neither may be null. A custom period skips the
        /// mapping, so its raw id competes directly with the mapped ids of built-in periods.
        /// </summary>
        public virtual int Compare(Period x, Period y)
        {
            var actual_x = x.IsCustom ? x.Id() : GetRealId(x.Id());
            var actual_y = y.IsCustom ? y.Id() : GetRealId(y.Id());

            return actual_x.CompareTo(actual_y);
        }

        #endregion
    }


    public static class PeriodProfile
    {
        /// <summary>
        /// The keys are exactly the ten ids that GetRealId remaps. A period id outside this set has
        /// no entry, and an indexer lookup for it throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<int, string> _perido_string_config = new Dictionary<int, string>
        {
            {5, StringTable.Text381()},
            {19, StringTable.Text382()},
            {18, StringTable.Text383()},
            {17, StringTable.Text384()},
            {16, StringTable.Text385()},
            {15, StringTable.Text386()},
            {11, StringTable.Text387()},
            {12, StringTable.Text388()},
            {13, StringTable.Text389()},
            {14, StringTable.Text390()}
        };
    }

    public abstract class ReplyData
    {
        /// <summary>
        ///     统计信息
        /// </summary>
        /// <param name="dataResponse">接收数据列表</param>
        /// <param name="parsingStartTime">响应解析开始时间</param>
        public void AddStatisticInfo(IEnumerable<DataResponse> dataResponse, DateTime parsingStartTime)
        {
            // The end time is read once before the loop, so every response in one call gets the
            // same completion time. Responses whose TraceTimeInfo is null are skipped and not sent
            // to StatisticPackService.
            var endTime = DateTime.Now;
            foreach (var response in dataResponse)
                if (response.TraceTimeInfo != null)
                {
                    response.TraceTimeInfo.TraceTime.ResponseParsingStartTime = parsingStartTime;
                    response.TraceTimeInfo.TraceTime.ResponseParsingCompletedTime = endTime;
                    StatisticPackService.AddStatisticData(response.TraceTimeInfo);
                }
        }
    }
}
