namespace Weldalio.Sdk
{
    /// <summary>
    /// The parameter of <see cref="ConsoleCommands.LeftSideBarChangeCommand"/>: which side-bar feature
    /// to open or close, or what changed around the side bar (a page, a security, the AI panel).
    /// </summary>
    public class LeftSideBarChangeEventArgs
    {
        /// <summary>
        /// The feature's key ("LeftSideBar.AIME", "LeftSideBar.Watch", ...).
        /// </summary>
        public string BtnName { get; set; }

        public bool IsOpen { get; set; }

        /// <summary>
        /// The change comes from the user and is kept as the side bar's setting.
        /// </summary>
        public bool UpdateSetting { get; set; }

        /// <summary>
        /// The request came from the status bar's menu rather than the side bar's buttons.
        /// </summary>
        public bool IsBottomMenu { get; set; }

        /// <summary>
        /// Open the AI assistant's panel.
        /// </summary>
        public bool OpenAime { get; set; }

        /// <summary>
        /// The security cast that the side bar's widgets follow.
        /// </summary>
        public KeyboardElfResultCastArgs PreArgs { get; set; }

        /// <summary>
        /// The page that the main widget went (back) to.
        /// </summary>
        public string GoToPageName { get; set; }
    }

    /// <summary>
    /// Published when a side-bar feature is shown (<see cref="IsSelected"/>) or closed, so that its
    /// buttons and menu items show which one is open.
    /// </summary>
    public class LegacySideBarSelectionChangedEvent
    {
        public string FeatureKey { get; set; }

        public bool IsSelected { get; set; }
    }
}
