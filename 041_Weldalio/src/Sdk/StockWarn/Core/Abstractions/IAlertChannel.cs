using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.Core.Abstractions
{
    /// <summary>One way of telling the user that a rule fired: popup, sound or push notice.</summary>
    public interface IAlertChannel
    {
        /// <summary>Called on the UI thread, once per trigger; each channel checks the rule's mode bits itself.</summary>
        void OnTriggered(WarnEvent e);
    }
}
