namespace Product.B2B
{
    using Weldalio.Plugin.Interface;
    using Weldalio.Plugin.Settings;
    using Weldalio.Plugins;
    using Weldalio.Sdk.ModuleModel;

    /// <summary>
    /// The trading state's messages that a trade panel's content takes (the lock and sensitive-hide state, a forced
    /// refresh, the signed-in account): the profit panel and the new-issue line hold these handlers.
    /// </summary>
    public interface IVeldaFenStateListener
    {
        void LockStatusChangedEvent(VeldaFenLockStatusArgs arg);

        void StrongRefreshedEvent(VeldaFenForceRefreshArgs arg);

        void AccountChangedEvent(VeldaFenAccountChangedArgs arg);
    }

    /// <summary>
    /// A trade panel plug-in that shows one widget (the profit panel, the trade board): the messages that
    /// <see cref="IntradeState"/> casts to the trade plug-ins go to the widget, and its data starts and stops with
    /// the plug-in's.
    /// </summary>
    internal abstract class VeldaFenPanelMTPlugin<TOptions, TGeneralSettings, TSecureSettings> : MTPluginBase<TOptions, TGeneralSettings, TSecureSettings>
        where TOptions : PluginSettingsObject<TGeneralSettings, TSecureSettings>
        where TGeneralSettings : IPluginGroupSettings, new()
        where TSecureSettings : new()
    {
        private readonly Widget panel;
        private readonly IVeldaFenStateListener listener;

        protected VeldaFenPanelMTPlugin(PluginDirectorBase director, Widget panel) : base(director, "")
        {
            this.panel = panel;
            listener = (IVeldaFenStateListener)panel;
            MTPluginContent = panel;
        }

        public override bool isLogicSealMember { get; set; } = true;

        /// <summary>As the trade grids: only a direction change goes on, to the other trade plug-ins.</summary>
        public override void CastMessage(PluginMessageArgs args)
        {
            if (args is VeldaFenDirectionArgs)
            {
                IntradeState.Current.CastMessage(args);
            }
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
            if (args is VeldaFenLockStatusArgs lock_status_args)
            {
                listener.LockStatusChangedEvent(lock_status_args);
            }
            else if (args is VeldaFenForceRefreshArgs force_refresh_args)
            {
                listener.StrongRefreshedEvent(force_refresh_args);
            }
            else if (args is VeldaFenAccountChangedArgs account_args)
            {
                listener.AccountChangedEvent(account_args);
            }
        }

        public override void MarketChanged(string market) => panel.MarketChanged(market);

        public override void StartDataFeed() => panel.StartDataFeed();

        public override void StopDataFeed() => panel.StopDataFeed();
    }
}
