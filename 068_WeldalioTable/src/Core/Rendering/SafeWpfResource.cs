/*
 * Looks up brushes in Theme.Brushes and returns frozen copies. A fallback key is tried next, and
 * null is returned when a key is empty or the lookup throws. Pens are built from such a brush and
 * frozen as well. Cloning before freezing leaves the theme's own brush objects unfrozen. Frozen
 * copies can be read from any thread.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Table.Core.Rendering
{
    internal static class SafeWpfResource
    {
        public static Brush CloneFrozenBrush(string brushKey, string fallbackBrushKey)
        {
            // The fallback is tried only when the first key gives null, e.g. an empty key or a
            // failed lookup.
            return CloneFrozenBrush(GetThemeBrush(brushKey) ?? GetThemeBrush(fallbackBrushKey));
        }

        public static Brush CloneFrozenBrush(Brush brush)
        {
            if (brush == null)
            {
                return null;
            }

            // CloneCurrentValue copies the brush's current values, so freezing the copy leaves the
            // theme brush unchanged.
            Brush clone = brush.CloneCurrentValue();
            // A brush that can't freeze comes back unfrozen, so callers can't assume the result is
            // frozen.
            if (clone.CanFreeze)
            {
                clone.Freeze();
            }

            return clone;
        }

        public static Pen CloneFrozenPen(string brushKey, string fallbackBrushKey, double thickness)
        {
            Brush brush = CloneFrozenBrush(brushKey, fallbackBrushKey);
            if (brush == null)
            {
                return null;
            }

            // Built from the already frozen brush copy. Null from both keys gives no pen at all.
            Pen pen = new Pen(brush, thickness);
            if (pen.CanFreeze)
            {
                pen.Freeze();
            }

            return pen;
        }

        internal static Brush GetThemeBrush(string brushKey)
        {
            if (string.IsNullOrEmpty(brushKey))
            {
                return null;
            }

            // Any exception from the theme lookup becomes null, so callers only need a null check.
            try
            {
                return Theme.Brushes[brushKey];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool TryGetThemeSolidColorBrush(string brushKey, out SolidColorBrush brush)
        {
            // A brush that exists but isn't a SolidColorBrush, e.g. a gradient, also gives false
            // and a null out value.
            brush = GetThemeBrush(brushKey) as SolidColorBrush;
            return brush != null;
        }
    }
}
