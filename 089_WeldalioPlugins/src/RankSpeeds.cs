namespace Weldalio.Plugins
{
    /// <summary>
    /// The periods, in minutes, over which the speed rankings measure the rise.
    /// </summary>
    public enum RankSpeeds
    {
        One = 1,
        Three = 3,
        Five = 5,
        Ten = 10,
        Fifteen = 15,
    }
}
