namespace Weldalio.Sdk
{
    /// <summary>The ordinary tip of TippBox: shown for its time, then closed.</summary>
    public enum TippKind
    {
        Tip,
    }
}
