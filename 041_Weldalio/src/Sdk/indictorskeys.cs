namespace Weldalio.Sdk
{
    /// <summary>
    /// The older name of IndicatorKeys that most chart files still use: the same keys.
    /// </summary>
    public class indictorskeys : IndicatorKeys
    {
    }
}
