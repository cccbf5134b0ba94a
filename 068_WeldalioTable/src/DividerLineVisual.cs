/*
 * Draws horizontal divider lines across a table as a WPF drawing visual, redrawing everything on
 * each DoPlot call. Each item is matched to a security by code and market, and that security's
 * index picks the row in rowInfos whose Y the line is drawn at. The line spans the given width,
 * with an optional label. Pens come from a small per-instance cache keyed by brush key, colour,
 * opacity, width and dash type, and both pens and dash styles are frozen. Clear empties the
 * visual.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.Widgets.WeldalioTable;
using Typeface = System.Windows.Media.Typeface;

namespace Weldalio.Table;

internal class DividerLineVisual(): DrawingVisual
{
	private static readonly DashStyle DashStyleType1 = CreateFrozenDashStyle(4, 2);
	private static readonly DashStyle DashStyleType2 = CreateFrozenDashStyle(1, 2);
	private const int MaxPenCacheCount = 16;
	private readonly Dictionary<DividerLinePenCacheKey, Pen> _dividerLinePenCache = new();

	public void DoPlot(
		IReadOnlyList<DividerLineItem> items,
		double width,
		List<RowInfo> rowInfos,
		List<Security> securities)
	{
		// RenderOpen replaces any earlier drawing, and it runs before the early return, so null or
		// empty input leaves the visual blank.
		using var dc = RenderOpen();
		if (items == null || items.Count == 0 || rowInfos == null || securities == null)
			return;

		foreach (var item in items)
		{
			// Securities and rowInfos are treated as parallel lists by index. With duplicate code
			// and market pairs, the first match wins.
			var rowIndex = securities.FindIndex(s => s.Code.ToString() == item.SecurityCode && s.Market.ToString() == item.Market);
			if (rowIndex < 0 || rowIndex >= rowInfos.Count)
				continue;

			// The half-unit offset centres a one-unit line on a pixel row instead of letting it
			// straddle two.
			var y = rowInfos[rowIndex].RowY + 0.5;
			// A null brush from the theme falls back to gold.
			var brush = Theme.Brushes[item.BrushKey] ?? Brushes.Gold;
			var pen = GetDividerLinePen(item.BrushKey, brush, item.LineWidth, item.DashLineType);
			dc.DrawLine(pen, new Point(0, y), new Point(width, y));
			if (!string.IsNullOrEmpty(item.Label))
			{
				var text = new FormattedText(
					item.Label,
					System.Globalization.CultureInfo.CurrentCulture,
					FlowDirection.LeftToRight,
					new Typeface("Microsoft YaHei"),
					11,
					brush,
					VisualTreeHelper.GetDpi(this).PixelsPerDip);
				// The text's top-left corner sits on the line, so the label hangs just below it.
				dc.DrawText(text, new Point(0, y));
			}
		}
	}

	public void Clear()
	{
		// Opening and disposing without drawing anything leaves the visual empty.
		using var dc = RenderOpen();
		// 清空内容
	}

	private Pen GetDividerLinePen(string brushKey, Brush brush, double lineWidth, int dashLineType)
	{
		var key = CreatePenCacheKey(brushKey, brush, lineWidth, dashLineType);
		if (_dividerLinePenCache.TryGetValue(key, out var cachedPen))
		{
			return cachedPen;
		}

		// When the cache is full, it is dropped entirely instead of evicting one entry. For
		// example, a seventeenth distinct key starts a fresh cache holding only that pen.
		if (_dividerLinePenCache.Count >= MaxPenCacheCount)
		{
			_dividerLinePenCache.Clear();
		}

		var pen = CreateFrozenDividerLinePen(brush, lineWidth, dashLineType);
		_dividerLinePenCache[key] = pen;
		return pen;
	}

	private static DividerLinePenCacheKey CreatePenCacheKey(
		string brushKey,
		Brush brush,
		double lineWidth,
		int dashLineType)
	{
		// Keying solid brushes by colour and opacity means a theme colour change under the same
		// key name builds a new pen. Other brushes are keyed by name and opacity only.
		if (brush is SolidColorBrush solidBrush)
		{
			return new DividerLinePenCacheKey(
				brushKey ?? string.Empty,
				solidBrush.Color,
				solidBrush.Opacity,
				lineWidth,
				dashLineType);
		}

		return new DividerLinePenCacheKey(
			brushKey ?? string.Empty,
			default,
			brush?.Opacity ?? 1,
			lineWidth,
			dashLineType);
	}

	private static Pen CreateFrozenDividerLinePen(Brush brush, double lineWidth, int dashLineType)
	{
		// The clone lets the pen freeze without freezing the shared theme brush.
		var pen = new Pen(brush.CloneCurrentValue(), lineWidth)
		{
			DashStyle = GetDashStyle(dashLineType)
		};
		if (pen.CanFreeze)
		{
			pen.Freeze();
		}

		return pen;
	}

	private static DashStyle GetDashStyle(int type)
	{
		// Dash lengths are multiples of pen thickness: type 1 draws 4 on and 2 off, type 2 draws 1
		// on and 2 off, and 0 or any other value is solid.
		return type switch
		{
			1 => DashStyleType1,
			2 => DashStyleType2,
			_ => DashStyles.Solid
		};
	}

	private static DashStyle CreateFrozenDashStyle(params double[] dashes)
	{
		var style = new DashStyle(dashes, 0);
		if (style.CanFreeze)
		{
			style.Freeze();
		}

		return style;
	}

	private readonly struct DividerLinePenCacheKey(
		string brushKey,
		Color color,
		double opacity,
		double lineWidth,
		int dashLineType) : IEquatable<DividerLinePenCacheKey>
	{
		private string BrushKey { get; } = brushKey;
		private Color Color { get; } = color;
		private double Opacity { get; } = opacity;
		private double LineWidth { get; } = lineWidth;
		private int DashLineType { get; } = dashLineType;

		public bool Equals(DividerLinePenCacheKey other)
		{
			return BrushKey == other.BrushKey
				&& Color == other.Color
				&& Opacity.Equals(other.Opacity)
				&& LineWidth.Equals(other.LineWidth)
				&& DashLineType == other.DashLineType;
		}

		public override bool Equals(object obj)
		{
			return obj is DividerLinePenCacheKey other && Equals(other);
		}

		public override int GetHashCode()
		{
			// BrushKey is never null for keys built by CreatePenCacheKey, which substitutes an
			// empty string.
			var hashCode = BrushKey.GetHashCode();
			hashCode = hashCode * 397 ^ Color.GetHashCode();
			hashCode = hashCode * 397 ^ Opacity.GetHashCode();
			hashCode = hashCode * 397 ^ LineWidth.GetHashCode();
			hashCode = hashCode * 397 ^ DashLineType;
			return hashCode;
		}
	}
}
