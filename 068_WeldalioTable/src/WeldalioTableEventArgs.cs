/*
 * Carries a table event's message type plus three untyped argument slots.
 */
using System;

namespace Weldalio.Table
{
    public class WeldalioTableEventArgs : EventArgs
    {
        public WeldalioTableEventMessageType MessageType;
        public object Args1;
        public object Args2;
        public object Args3;
    }
}
