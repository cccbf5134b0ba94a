using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A click handed on with where it came from, so that the handler records the action with that
    /// place (the strategy helper bars' edit button: its From is "左侧列表按钮").
    /// </summary>
    public class BratenorEventArgs : EventArgs
    {
        public string From { get; set; }
    }
}
