using System;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// Tells the views that a setting changed (the key of the setting), so they read it anew.
    /// </summary>
    public sealed class NotifyCommands
    {
        public static NotifyCommands Instance { get; } = new NotifyCommands();

        private NotifyCommands()
        {
        }

        /// <summary>A trade setting (a Flight.Sdk.ConfigureKeys key) was changed.</summary>
        public event Action<string> TradeSettingsChanged;

        public void InvokeTradeSettingsChanged(string key)
        {
            TradeSettingsChanged?.Invoke(key);
        }

        /// <summary>A system setting (a personal_center key such as "quotation_set/flag/rise_down_flag") was changed.</summary>
        public event Action<string> SystemSettingsChanged;

        public void InvokeSystemSettingsChanged(string key)
        {
            SystemSettingsChanged?.Invoke(key);
        }
    }
}
