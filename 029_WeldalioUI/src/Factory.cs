/*
 * Hands out frozen WPF brushes and pens. Brushes are cached per color, so repeated requests for
 * one color return the same instance, while pens are built fresh on every call.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Weldalio.UI
{
	public static class Factory
	{
		/// <summary>
		/// Keyed by Color value; this class only adds entries and never removes them.
		/// </summary>
		private static Dictionary<System.Windows.Media.Color, SolidColorBrush> BrushCache { get; } = new Dictionary<System.Windows.Media.Color, SolidColorBrush>();
		public static SolidColorBrush CreateFrozenSolidColorBrush(System.Windows.Media.Color color)
		{
			if (BrushCache.TryGetValue(color,out SolidColorBrush brush))
			{
				return brush;
			}
			else
			{
				SolidColorBrush frez_brush = new SolidColorBrush(color);
				frez_brush.Freeze();
				BrushCache.Add(color, frez_brush);
				return frez_brush;
			}
		}
		public static Pen CreateFrozenPen(Brush brush, double thickness, DashStyle dashStyle = null)
		{
			Pen freze_pen = new Pen(brush, thickness);
			if (dashStyle != null)
				freze_pen.DashStyle = dashStyle;
			// Freezing makes the pen immutable, so DashStyle has to be set before this call.
			freze_pen.Freeze();
			return freze_pen;
		}

	}
}
