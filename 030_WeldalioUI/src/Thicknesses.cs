using System.Windows;

namespace Weldalio.UI
{
    /// <summary>
    /// Shared thickness values for margins, paddings and borders.
    /// </summary>
    public static class Thicknesses
    {
        public static Thickness Zero { get; } = new Thickness(0);
    }
}
