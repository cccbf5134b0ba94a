/*
 * Carries a notification code and its string parameters as a settable INotifyEventArgs
 * implementation.
 */
using Weldalio.Core.Interfaces;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Events
{
    class NotifyEventArgs : INotifyEventArgs
    {
        public NotifyEvents Code { get; set; }

        public IEnumerable<string> Params { get; set; }
    }
}
