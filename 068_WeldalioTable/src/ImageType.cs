namespace Weldalio.Table
{
    /// <summary>
    /// The alert bell a table shows beside a security.
    /// </summary>
    public enum ImageType
    {
        Able,
        DisAble,
        Flashing,
        None,
    }
}
