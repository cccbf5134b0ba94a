using System.Windows;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// Shared thickness values the controls assign to margins, paddings and borders.
    /// </summary>
    public static class ThickNessHelper
    {
        public static readonly Thickness zero = new Thickness(0);
    }
}
