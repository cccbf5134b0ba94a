namespace Weldalio.Common
{
    /// <summary>
    /// The analytics ids of the operation slot's events (<see cref="AdRequester"/>: the ad opened, the
    /// quit box's ad).
    /// </summary>
    public static class BratenorType
    {
        public const int go_ad_home = 458771;
        public const int quit_ad = 458772;
    }
}
