namespace Weldalio.Core
{
    /// <summary>
    /// Unknown is the zero value, so an unset session type is Unknown.
    /// </summary>
    public enum SessionType
    {
        Unknown = 0,
        V1 = 1,
        V2 = 2,
        V3 = 3,
    }
}
