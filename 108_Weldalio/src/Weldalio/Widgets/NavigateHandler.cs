namespace Weldalio.Widgets
{
    /// <summary>
    /// Raised when a navigation item is checked (GeneralNav.Checked).
    /// </summary>
    public delegate void NavigateHandler();
}
