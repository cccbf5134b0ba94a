namespace Weldalio.Sdk
{
    /// <summary>
    /// Action taken when an entry is activated. nothing means the click has no effect.
    /// </summary>
    public enum action
    {
        openUrl = 0,
        switchPage = 1,
        nothing = 2,
    }
}
