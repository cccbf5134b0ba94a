namespace Weldalio.Sdk.Tip
{
    /// <summary>How long a tip stays (TippBox.Show's timespan, in seconds): the time each name gives.</summary>
    public enum TippBoxTimeSpan
    {
        ms2000 = 2,
        ms3000 = 3,
    }
}
