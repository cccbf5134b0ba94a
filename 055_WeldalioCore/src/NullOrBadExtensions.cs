namespace Weldalio.Core
{
    /// <summary>
    /// The instance form of Security.IsNullOrBad and Market.IsNullOrBad that callers write as
    /// <c>security.IsNullOrBad()</c> (it also answers for a null reference).
    /// </summary>
    public static class NullOrBadExtensions
    {
        public static bool IsNullOrBad(this Security value) => Security.IsNullOrBad(value);

        public static bool IsNullOrBad(this Market value) => Market.IsNullOrBad(value);
    }
}
