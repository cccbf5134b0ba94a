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
        // A server of the B2B configuration that is no V2 or V3 quote server (032's B2BServerGroupsItem).
        B2B = 4,
    }
}
