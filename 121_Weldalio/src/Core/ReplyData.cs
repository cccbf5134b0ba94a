/*
 * Base class for the reply types. Its one method stamps each traced response with parsing start
 * and completion times and hands the trace to StatisticPackService.
 */
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Trace;
using System;
using System.Collections.Generic;

namespace Weldalio.Core
{
    public abstract class ReplyData
    {
        public void AddStatisticInfo(IEnumerable<DataResponse> dataResponse, DateTime parsingStartTime)
        {
            // One completion time is taken for the whole batch, so every response in a call gets
            // the same pair of stamps. Responses without TraceTimeInfo are skipped.
            DateTime completeTime = DateTime.Now;
            foreach (var response in dataResponse)
            {
                if (response.TraceTimeInfo != null)
                {
                    response.TraceTimeInfo.TraceTime.ResponseParsingStartTime = parsingStartTime;
                    response.TraceTimeInfo.TraceTime.ResponseParsingCompletedTime = completeTime;
                    StatisticPackService.AddStatisticData(response.TraceTimeInfo);
                }
            }
        }
    }
}
