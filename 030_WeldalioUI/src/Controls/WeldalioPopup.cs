using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The terminal's pop-up, as 108's WencaiResultInfoView declares it in XAML (its group picker under the
    /// add-to-group button). Its callers set and read only the pop-up's own members (IsOpen, StaysOpen,
    /// PlacementTarget, Placement), so it is the plain pop-up under the name they give.
    /// </summary>
    public class WeldalioPopup : Popup
    {
    }
}
