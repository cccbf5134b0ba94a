namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A control that can be checked and unchecked, such as the drawing toolbar's "more tools" button
    /// that DrawlineAllToolPopup opens from and unchecks when it closes.
    /// </summary>
    public interface ICheckable
    {
        bool IsChecked { get; set; }
    }
}
