namespace Weldalio.Sdk.FuturePro
{
    /// <summary>
    /// The keys of the futures small window's settings in SmallWindowConfig; each is its own name.
    /// </summary>
    public static class ConfigureKeys
    {
        /// <summary>
        /// What opens at the start (a DefaultOpenType).
        /// </summary>
        public const string DefaultOpen = nameof(DefaultOpen);

        /// <summary>
        /// Whether warnings are kept back.
        /// </summary>
        public const string ForbiddenWarn = nameof(ForbiddenWarn);

        public const string Opacity = nameof(Opacity);

        /// <summary>
        /// Whether the small window's lists scroll by themselves, and at what speed.
        /// </summary>
        public const string Scolling = nameof(Scolling);

        public const string Speed = nameof(Speed);

        /// <summary>
        /// Whether hovering a watch-list row pops up its chart.
        /// </summary>
        public const string WatchListPopup = nameof(WatchListPopup);
    }
}
