/*
 * Gives any UI element a hover fade: opacity drops to 0.7 while the pointer is over it and returns
 * to 1 on leave.
 */
using System.Windows;

namespace Product.B2B.BaseControl
{
    public static class StyleExtension
    {
        public static void Hover<T>(this T text) where T : UIElement
        {
            text.MouseEnter += (sender, e) =>
            {
                (sender as T).Opacity = 0.7;
            };
            text.MouseLeave += (sender, e) =>
            {
                (sender as T).Opacity = 1;
            };
        }
    }
}
