using System;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A control that takes part in the weak events (theme colour, language, font size) its
    /// container receives. The container forwards each event it gets to this method.
    /// </summary>
    public interface IWeekEventListenerNode
    {
        /// <summary>
        /// Returns whether the event was handled.
        /// </summary>
        bool ForwardWeakEvent(Type managerType, object sender, EventArgs e);
    }
}
