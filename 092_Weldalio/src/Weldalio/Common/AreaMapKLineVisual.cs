/*
 * Draws a series as a single polyline through one chosen price per point, picked by SourcePrice,
 * with a gradient-filled area beneath it down to the bottom of the plot. DoPlot walks the points
 * up to the number that fit the plot width. CalculatePointToList turns each point into one screen
 * point in list_point, and DoPlot then builds a stroked line geometry and a closed background
 * polygon from those points. Both point lists are cleared at the start and the end of DoPlot.
 */
using System.Collections.Generic;
using Weldalio;
using Weldalio.Interface;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Common
{
	public class AreaMapKLineVisual : CandleVisual
	{
		/// <summary>
		/// Both are copied from CandleParameter on every DoPlot. fillBrush is a Color struct, so
		/// changing its alpha below does not alter area_fill_color.
		/// </summary>
		private System.Windows.Media.Pen linePen;
		private System.Windows.Media.Color fillBrush;

		private System.Collections.Generic.List<System.Windows.Point> list_point = new System.Collections.Generic.List<System.Windows.Point>();
		private System.Collections.Generic.List<System.Windows.Point> list_background_point = new System.Collections.Generic.List<System.Windows.Point>();
		private System.Windows.Media.StreamGeometry streamGeoLine = new System.Windows.Media.StreamGeometry();
		private System.Windows.Media.StreamGeometry streamGeoBackground = new System.Windows.Media.StreamGeometry();

		public override void DoPlot()
		{
			linePen = CandleParameter.line_pen;
			fillBrush = CandleParameter.area_fill_color;

			System.Windows.Media.DrawingContext dc = RenderOpen();
			//前面的都可以画出剪切的内容
			dc.PushClip(new System.Windows.Media.RectangleGeometry(CandleParameter.plot_area));

			list_point.Clear();
			list_background_point.Clear();

			if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
			{
				dc.Close();
				return;
			}

			Weldalio.DataVisualization.Interface.CandleLineDataSet current_series_data = CandleParameter.series_data;
			double single_width = current_series_data.stickInterval + current_series_data.stickWidth; //小区间的长度
			int count = (int)(CandleParameter.plot_area.Width / single_width); //区域宽度内能显示的总蜡烛数
			// For example, width 400, stickWidth 7 and interval 2 give count 44. Zero means not
			// even one slot fits, and the visual is left empty.
			if (count == 0)
			{
				dc.Close();
				return;
			}

			int i = 0;
			foreach (Weldalio.DataVisualization.Interface.CandlePoint point_data in current_series_data.points)
			{
				// A NaN close skips the point but still advances i. In main-candle mode, later
				// points therefore keep their slots, and the line joins the points on either side
				// of the gap.
				if (double.IsNaN(point_data.close))
				{
					i++;
                    continue;
				}

				if (i >= count)
				{
					break;
				}

				CalculatePointToList(dc, i, point_data, current_series_data, CandleParameter.plot_area);
				i++;
			}

			// Every point may have been skipped for a NaN close or a negative slot; with no
			// points, there is nothing to draw.
			if (list_point.Count == 0)
			{
				dc.Close();
				return;
			}

			streamGeoLine.Clear();
			streamGeoBackground.Clear();

			// The background polygon starts at the plot bottom under the first point, follows the
			// line points shifted one pixel down, and ends at the plot bottom under the last
			// point. Closing the figure yields the area under the line.
			list_background_point.Add(new System.Windows.Point(list_point[0].X, CandleParameter.plot_area.Height + CandleParameter.plot_area.TopLeft.Y));
			using (var geoCtx = streamGeoLine.Open())
			{
				for (int i2 = 0; i2 < list_point.Count; i2++)
				{
					list_background_point.Add(new System.Windows.Point(list_point[i2].X, list_point[i2].Y + 1));
					if (i2 == 0)
					{
						geoCtx.BeginFigure(list_point[0], false, false);
					}
					else
					{
						geoCtx.LineTo(list_point[i2], true, true);
					}
				}
				geoCtx.Close();
			}

			list_background_point.Add(new System.Windows.Point(list_point[list_point.Count - 1].X, CandleParameter.plot_area.Height + CandleParameter.plot_area.TopLeft.Y));
			// The line figure was begun unfilled, so only linePen is visible.
			dc.DrawGeometry(Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.F1], linePen, streamGeoLine);

			using (var geoCtx = streamGeoBackground.Open())
			{
				for (int i2 = 0; i2 < list_background_point.Count; i2++)
				{
					if (i2 == 0)
					{
						geoCtx.BeginFigure(list_background_point[0], true, true);
					}
					else
					{
						geoCtx.LineTo(list_background_point[i2], true, true);
					}
				}
				geoCtx.Close();
			}
			// The gradient runs vertically across the area's bounding box under WPF's default
			// relative mapping: the colour at alpha 70 at the top fades to alpha 0 at the bottom.
			System.Windows.Media.LinearGradientBrush val = new System.Windows.Media.LinearGradientBrush();
			val.StartPoint = new System.Windows.Point(0.5, 0.0);
            val.EndPoint = new System.Windows.Point(0.5, 1.0);

			fillBrush.A = 70;
			System.Windows.Media.GradientStop stop = new System.Windows.Media.GradientStop();
			stop.Offset = 0.0;
			stop.Color = fillBrush;
			val.GradientStops.Add(stop);

			fillBrush.A = 0;
            System.Windows.Media.GradientStop stop2 = new System.Windows.Media.GradientStop();
			stop2.Offset = 1.0;
			stop2.Color = fillBrush;
			val.GradientStops.Add(stop2);

			// With a null pen, the area is filled without an outline.
			dc.DrawGeometry(val, null, streamGeoBackground);

			list_point.Clear();
			list_background_point.Clear();
            dc.Close();
		}

		public override System.Windows.Media.DrawingVisual AsDrawingVisual()
		{
			return this;
		}

		/// <summary>
		/// Converts one data point to a screen point appended to list_point, or adds nothing for a
		/// negative slot. x is the slot centre including the plot's left offset, truncated to whole
		/// pixels and passed through fix_delta_value. y is height * (1 - ratio) for the chosen
		/// price plus the top offset, truncated and adjusted the same way.
		/// </summary>
		private void CalculatePointToList(System.Windows.Media.DrawingContext dc, int i, Weldalio.DataVisualization.Interface.CandlePoint point_data, Weldalio.DataVisualization.Interface.CandleLineDataSet current_series_data, System.Windows.Rect plot_area)
		{
			System.Windows.Point topLeft = plot_area.TopLeft;
			double width = plot_area.Width;
			double height = plot_area.Height;
			int num;
			if (CandleParameter.isMainCandle)
			{
				num = i;
			}
			else
			{
				num = CandleParameter.axis_x.value_to_index(point_data.date_time);
			}
			if (num < 0)
			{
				return;
			}
			double stickWidth = current_series_data.stickWidth;
			double num2 = (double)num * (stickWidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin;
			double num3 = Weldalio.Interface.ChartHelpers.fix_delta_value((double)((int)(num2 + (stickWidth - 1.0) / 2.0 + topLeft.X)));
			double num4;
			// SourcePrice picks the plotted value; for example, high 12, low 8 and close 10 give
			// HL2 = 10 and HLC3 = 10. OHLC4 and HLCC4 both use (high + low + open + close) / 4.
			// Close and any unlisted value use the close.
			switch (SourcePrice)
			{
				case KLineSourcePrice.High:
					num4 = Weldalio.Interface.ChartHelpers.fix_delta_value((double)((int)(height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.high, current_series_data.points[0].open, IsUsePercentage)) + topLeft.Y)));
					break;
				case KLineSourcePrice.Low:
					num4 = Weldalio.Interface.ChartHelpers.fix_delta_value((double)((int)(height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.low, current_series_data.points[0].open, IsUsePercentage)) + topLeft.Y)));
					break;
				case KLineSourcePrice.Open:
					num4 = Weldalio.Interface.ChartHelpers.fix_delta_value((double)((int)(height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, current_series_data.points[0].open, IsUsePercentage)) + topLeft.Y)));
					break;
				case KLineSourcePrice.HL2:
					num4 = Weldalio.Interface.ChartHelpers.fix_delta_value((double)((int)(height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio((point_data.high + point_data.low) / 2.0, current_series_data.points[0].open, IsUsePercentage)) + topLeft.Y)));
					break;
				case KLineSourcePrice.HLC3:
					num4 = Weldalio.Interface.ChartHelpers.fix_delta_value((double)((int)(height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio((point_data.high + point_data.low + point_data.close) / 3.0, current_series_data.points[0].open, IsUsePercentage)) + topLeft.Y)));
					break;
				case KLineSourcePrice.OHLC4:
				case KLineSourcePrice.HLCC4:
					num4 = Weldalio.Interface.ChartHelpers.fix_delta_value((double)((int)(height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio((point_data.high + point_data.low + point_data.open + point_data.close) / 4.0, current_series_data.points[0].open, IsUsePercentage)) + topLeft.Y)));
					break;
				case KLineSourcePrice.Close:
				default:
					num4 = Weldalio.Interface.ChartHelpers.fix_delta_value((double)((int)(height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, IsUsePercentage)) + topLeft.Y)));
					break;
			}
			list_point.Add(new System.Windows.Point(num3, num4));
		}
	}

}
