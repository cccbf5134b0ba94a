/*
 * Table event payload: a WeldalioTableEventMessageType plus three untyped object arguments, all
 * held in public fields.
 */
using Weldalio.Widgets.LineUp;
using System;

namespace Weldalio.Widgets
{
    public class WeldalioTableEventArgs : EventArgs
    {
        public WeldalioTableEventMessageType MessageType;

        public object Args1;
        public object Args2;
        public object Args3;
    }
}
