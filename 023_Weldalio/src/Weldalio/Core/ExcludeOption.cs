namespace Weldalio.Core
{
    /// <summary>
    /// ByCodesAndBockIds equals ByCodes | ByBlockIds, 1 | 2 = 3, so the value can be tested
    /// bitwise.
    /// </summary>
    public enum ExcludeOption
    {
        None = 0,
        ByCodes = 1,
        ByBlockIds = 2,
        ByCodesAndBockIds = 3,
    }
}
