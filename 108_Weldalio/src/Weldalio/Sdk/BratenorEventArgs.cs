using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The event data of a user action that is reported to the usage log: From names the control
    /// the action came from (the strategy list's edit button), which the handler sends along.
    /// </summary>
    public class BratenorEventArgs : EventArgs
    {
        public string From { get; set; }
    }
}
