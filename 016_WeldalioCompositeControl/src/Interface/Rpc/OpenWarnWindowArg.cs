namespace Weldalio.Interface.Rpc
{
    /// <summary>The alert window's pages as its openers name them.</summary>
    public enum WarnPage
    {
        /// <summary>The add/set alert page.</summary>
        SetWarn,
        /// <summary>The alert list of the local markets.</summary>
        MarketWarning,
        /// <summary>The alert list of the cloud markets.</summary>
        CloudMarketWarning,
        /// <summary>The triggered results.</summary>
        Record,
    }

    /// <summary>The result tabs of the alert window.</summary>
    public enum WarnTab
    {
        WarnResult,
        AnalysisPrompt,
        LocalTrigger,
    }

    /// <summary>Where the window was opened from.</summary>
    public enum WarnFromType
    {
        LocalCode,
        LocalRecord,
    }

    /// <summary>What to open the alert window on.</summary>
    public class OpenWarnWindowArg
    {
        /// <summary>Open on the add page whatever SelectedPage says.</summary>
        public bool OpenAddWindow { get; set; }
        public WarnPage? SelectedPage { get; set; }
        public WarnTab? SelectedTab { get; set; }
        public WarnFromType FromType { get; set; }
    }
}
