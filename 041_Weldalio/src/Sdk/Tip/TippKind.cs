namespace Weldalio.Sdk.Tip
{
    /// <summary>The kind of a tip (TippBox): a plain tip is the only kind the program shows.</summary>
    public enum TippKind
    {
        Tip,
    }
}
