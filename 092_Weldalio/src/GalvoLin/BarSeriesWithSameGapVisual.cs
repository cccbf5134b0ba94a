/*
 * Draws a bar series over a discrete x axis: one rectangle per coordinate, a GapWidth gap between
 * neighbouring bars, and an optional value label on each bar. PlotToDc pairs each Croods entry by
 * position with the x axis's ValueRatioCoordinates and stops when the latter runs out. Bars grow
 * up or down from the pixel position of the y range's base value.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GalvoLin.Abstractions;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;

namespace GalvoLin
{
	public class BarSeriesWithSameGapVisual : BarSeriesVisual
	{
		public GridLength GapWidth { get; set; } = new GridLength(1, GridUnitType.Pixel);
		#region render 

		public override void PlotToDc(DrawingContext dc)
		{
			var coordinates = this.Croods;
			if (coordinates.Count == 0)
				return;
			if (!Tools.TryTransformVisualData(this.VisualData, out TwoDimensionalContextData data))
				return;

			var chartAssembly = this.Assembly as ChartAssembly;
			var xAxis = chartAssembly.FindXById(this.Id) as DiscreteAxis;
			var yAxis = chartAssembly.FindYById(this.Id) as ContinuousAxis;
			var plotArea = xAxis.PlotArea;

			int i = 0;
			var coordinates1 = xAxis.ValueRatioCoordinates;
			var base1 = data.YContextData.Range.Base;
			// This is the pixel y of the base value, offset by the axis start; every bar is
			// anchored here.
			double base_osL = yAxis.GetPosition(base1).Y + yAxis.Start.Y;
			foreach (var c in coordinates)
			{
				if (i >= coordinates1.Count)
					return;

				var c1 = coordinates1[i];

				// For example, Left 0.2 and Right 0.3 on a 400-pixel plot give 40, and a 1-pixel
				// gap leaves 39. A gap wider than the slot ends drawing for every remaining bar.
				double lineLength = (c1.Right - c1.Left) * plotArea.Width;
				double widthWithoutGap = lineLength - Tools.GetActualLength(GapWidth, lineLength);

				if (widthWithoutGap < 0)
					return;

				// Clamping to the 0..1 range affects only the label-centring width; the rectangle
				// itself still uses the unclamped widthWithoutGap.
				double usedRight = c1.Right;
				if (c1.Right > 1)
				{
					usedRight = 1;
				}
				else if (c1.Right < 0)
				{
					usedRight = 0;
				}
				double usedLeft = c1.Left;
				if (c1.Left > 1)
				{
					usedLeft = 1;
				}
				else if (c1.Left < 0)
				{
					usedLeft = 0;
				}

				lineLength = (usedRight - usedLeft) * plotArea.Width;
				double width = lineLength - Tools.GetActualLength(GapWidth, lineLength);

				// The offset from the slot's left edge to its Current ratio, less half the gap, is
				// subtracted from the point's X to find the bar's left edge.
				double currentLength = (c1.Current - c1.Left) * plotArea.Width;
				double leftDistance = currentLength - 0.5 * Tools.GetActualLength(GapWidth, currentLength);

				bool isDirectionUp = c.Y.IsBiggerThanOrEquals(base1);
				double minHeightUsed = Math.Abs(c.Point.Y - base_osL);
				double yUsed = c.Point.Y;
				// Short bars are stretched to MinHeight by moving their top upward; yUsed matters
				// only for upward bars.
				if (minHeightUsed < MinHeight)
				{
					yUsed -= (MinHeight - minHeightUsed);
					minHeightUsed = MinHeight;
				}
				var leftDis = c.Point.X - leftDistance;
				var middleLeftDis = leftDis + width / 2;
				Brush fillBrush = Theme.Brushes[Fill(GetGroups(c.X, c.Y))] ?? Theme.Brushes[BrushKeys.DataUnchanged];
				// Palette index 9 is redrawn at alpha 127 of 255 through a new brush parsed from
				// the original brush's string form.
				if (Fill(GetGroups(c.X, c.Y)).Equals(IndexedPalette.IndexToBrushKey(9)))
				{
					Color colortemp = (Color)ColorConverter.ConvertFromString(fillBrush.ToString());
					colortemp.A = 127;
					fillBrush = new SolidColorBrush(colortemp);
				}
				fillBrush.Freeze();

				// Each bar is clipped to the plot area, and Pop must follow so the clip doesn't
				// apply to the label or later bars.
				dc.PushClip(new RectangleGeometry() { Rect = plotArea });

				dc.DrawRectangle(fillBrush, Pen, new Rect(new Point(leftDis, isDirectionUp ? yUsed : base_osL), new Size(widthWithoutGap, minHeightUsed)));

				dc.Pop();

				if (this.ShowData)
				{
					var text = yAxis.SplitDisplayScheme.GetTextFull(c.Y);
					FormattedText fText = Weldalio.Sdk.Helpers.MakeFormattedText(text ?? "", Weldalio.UI.Theme.Brushes[yAxis.SplitForeColor], yAxis.SplitFontSize);

					var dataVericalMargin = Tools.GetActualLength(this.DataVericalMargin, plotArea.Height);

					// The label sits above an upward bar, lifted by its height plus the margin,
					// and below a downward one.
					Point rectPoint = new Point(middleLeftDis - fText.Width / 2, isDirectionUp ? yUsed - fText.Height - dataVericalMargin : base_osL + minHeightUsed);

					dc.DrawText(fText, rectPoint);
				}
				i++;
			}
		}

		#endregion
	}
}
