/*
 * Seven settable DateTime stamps, declared in the order of a request's path. They run from the
 * business send, through session pick and request send start and completion, to response receipt
 * and the start and end of parsing.
 */
using System;

namespace Weldalio.Core.Interfaces.ELK
{
    public interface IELKTraceTime
    {
        DateTime BusinessSendTime { get; set; }
        DateTime PickSessionStartTime { get; set; }
        DateTime SendRequestStartTime { get; set; }
        DateTime SendRequestCompletedTime { get; set; }
        DateTime ReceivedResponseTime { get; set; }
        DateTime ResponseParsingStartTime { get; set; }
        DateTime ResponseParsingCompletedTime { get; set; }
    }
}
