/*
 * Holds a DataResponse together with timestamps taken before and after the request was sent.
 */
using System;

namespace Weldalio.Core.Protocols
{
    public class RequestStatus
    {
        public DataResponse Response { get; set; }
        public DateTime BeforeSendDateTime { get; set; }
        public DateTime AfterSendDateTime { get; set; }
    }
}
