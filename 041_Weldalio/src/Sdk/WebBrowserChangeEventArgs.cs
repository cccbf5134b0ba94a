/*
 * Event data for a web browser change: ArgsType names the kind, and the other properties carry the
 * question text, image URL, circled flag, navigation URL or child window handle that may go with
 * it.
 */
using System;

namespace Weldalio.Sdk
{
    public class WebBrowserChangeEventArgs : EventArgs
    {
        public enum EventArgsType
        {
            Text,
            Image,
            EmbedClaw,
            DetachClaw,
            CloseClaw

        }
        public EventArgsType ArgsType { get; set; }
        public string AimeQuestion { get; set; }
        public string ImageUrl { get; set; }
        public bool IsCircled { get; set; }
        public string NavigateUrl { get; set; }
        public IntPtr ChildHwnd { get; set; }

    }



    


}
