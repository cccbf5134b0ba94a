namespace Weldalio.Sdk
{
    /// <summary>
    /// A level of the usage records' current page path (<see cref="BratenorData.SetCurPath(int, string, bool)"/>:
    /// 0 the page, 1 its first-level tab, ...). 076's favourites page names its tab's level.
    /// </summary>
    public enum ePageNodeLevel
    {
        Level1 = 1,
    }
}
