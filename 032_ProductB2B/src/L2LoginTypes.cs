#pragma warning disable 1591

namespace Product.B2B
{
    /// <summary>
    /// Login modes for level-2 access; zero means no level-2 login.
    /// </summary>
    public enum L2LoginTypes
    {
        LoginNoLevel2 = 0,
        LoginByAccount = 1,
        LoginByAuto = 2
    }
}
