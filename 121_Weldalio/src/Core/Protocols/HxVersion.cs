namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The major version of an HD record file, from the "hdN." text at its head (HdV1Const.HDVER_*);
    /// UnKnow for any other head.
    /// </summary>
    public enum HxVersion
    {
        UnKnow,
        Hd1,
        Hd2,
        Hd3,
        Hd4,
        Hd5,
    }
}
