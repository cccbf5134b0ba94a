/*
 * Event data telling subscribers to embed, detach or close a named window, with its native child
 * window handle.
 */
using System;

namespace Weldalio.Sdk
{
    public class ClawEventArgs : EventArgs
    {
        public ClawActionType Type { get; set; }
        public string WindowName { get; set; }
        public IntPtr ChildHwnd { get; set; }
        public enum ClawActionType
        {
            Embed,
            Detach,
            Close
        }

    }
}
