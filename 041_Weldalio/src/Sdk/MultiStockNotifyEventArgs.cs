/*
 * Carries a notification type and an untyped message for multi-stock events.
 */
namespace Weldalio.Sdk
{
    using System;
    using Weldalio.Core;

    public class MultiStockNotifyEventArgs : EventArgs
    {
        public MultiStockNotifyEventType NotifyEventType;
        public object EventMessage;
    }

}
