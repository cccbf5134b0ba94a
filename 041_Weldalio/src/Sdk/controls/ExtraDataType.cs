namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Kinds of extra data; the only kind is the current security.
    /// </summary>
    public enum ExtraDataType
    {
        CurrentSecurity = 0,
    }
}
