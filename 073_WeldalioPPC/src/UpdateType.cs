namespace Weldalio.PPC
{
    /// <summary>
    /// The kinds of a watch-list group change push (its "dataType"). A version update goes to
    /// every user; any other kind only to the user it names (SelfBlockParserStrategy).
    /// </summary>
    public enum UpdateType
    {
        VersionUpdate,
    }
}
