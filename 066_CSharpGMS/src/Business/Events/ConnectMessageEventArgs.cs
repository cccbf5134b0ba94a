/*
 * Carries a session event to Conneced subscribers: the mapped event code, the mapped error type,
 * and a message that is filled only for non-Ready events.
 */
using System;
using CSharpGMS.Business.Session.Enum;

namespace CSharpGMS.Business.Events
{
    public class ConnectMessageEventArgs:EventArgs
    {
        public SessoionEvent Code { get; set; }
        public GmsConnectErrorType ErrorType { get; set; }

        public string Message { get; set; }
    }
}
