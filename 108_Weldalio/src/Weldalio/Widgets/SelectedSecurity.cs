using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A security picked in the header search box (SecuritySearch), with the block it was searched in.
    /// </summary>
    public delegate void SelectedSecurity(KeyboardElfResultCastArgs args);
}
