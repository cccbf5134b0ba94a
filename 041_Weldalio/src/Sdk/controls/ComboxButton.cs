using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// The old SDK's name of the UI's DropDownButton (a button with the drop-down arrow; its callers
    /// set its content and handle its click), kept for the widgets that still name it so.
    /// </summary>
    public class ComboxButton : DropDownButton
    {
    }
}
