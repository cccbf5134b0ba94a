namespace Weldalio.Sdk.Tip
{
    /// <summary>Display times a caller may name, in the seconds that TippBox.Show takes.</summary>
    public enum TippBoxTimeSpan
    {
        ms2000 = 2,
        ms3000 = 3,
    }
}
