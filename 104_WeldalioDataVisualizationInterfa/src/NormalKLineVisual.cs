/*
 * Draws ordinary candlesticks: a wick from high to low and a body between open and close, coloured
 * by whether the candle rose or fell, with optional labels at the series high and low. DoPlot
 * works out a skip step when there are far more candles than pixels and merges the skipped candles
 * into one summary candle. It sends each candle to CalculatePointToList, which draws it straight
 * into the open context. Two flags, reset at the start of each pass, make the high and low labels
 * appear only once per pass.
 */
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
	public class NormalKLineVisual : CandleVisual
	{
		private List<PointGroup> list_rise_line = new List<PointGroup>();
		private List<PointGroup> list_rise_rectangle = new List<PointGroup>();
		private List<PointGroup> list_fall_line = new List<PointGroup>();
		private List<PointGroup> list_fall_rectangle = new List<PointGroup>();
		private StreamGeometry streamGeoRedLine = new StreamGeometry();
		private StreamGeometry streamGeoRedRectangle = new StreamGeometry();
		private StreamGeometry streamGeoGreenLine = new StreamGeometry();
		private StreamGeometry streamGeoGreenRectangle = new StreamGeometry();

		/// <summary>
		/// Set once the highest label is drawn in this pass, so a later candle with the same high
		/// gets no label.
		/// </summary>
		private bool is_has_draw_highest = false;
		private bool is_has_draw_lowest = false;


		public override void DoPlot()
		{
			DrawingContext dc = RenderOpen();
			list_rise_line.Clear();
			list_rise_rectangle.Clear();
			list_fall_line.Clear();
			list_fall_rectangle.Clear();
			is_has_draw_highest = false;
			is_has_draw_lowest = false;

			if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
			{
				dc.Close();

				return;
			}

			var series_data = CandleParameter.series_data;
			// Slots that fit the plot width; for example, width 800 with stick width 0.5 and
			// interval 0 gives 1600.
			int stick_count = (int)(CandleParameter.plot_area.Width / (series_data.stickInterval + series_data.stickWidth));
			Double highest = series_data.highest;
			Double lowest = series_data.lowest;
			var skipIndex = 0;
			var pointCount = series_data.points.Count;
			// With IsDrawSkipLine off the step stays 0 and every candle is drawn.
			if (pointCount > 0 && IsDrawSkipLine)
			{
				// With sub-pixel sticks and many spare slots, the step is 2 / (width + interval),
				// so 0.5 + 0 gives 4. Otherwise it is 4 / (plot width per candle): 800 wide with
				// 1601 points gives 0.5 per candle and a step of 8, and 201 points gives a step of
				// 1, which skips nothing. A single point makes the per-candle width infinite and
				// the step 0.
				if (series_data.stickWidth < 1 && stick_count > (pointCount + 100))
				{
					skipIndex = (int)((1d / (series_data.stickWidth + series_data.stickInterval)) * 2);
				}
				else
				{
					var tempStickWidth = CandleParameter.plot_area.Width / (pointCount - 1);
					skipIndex = (int)((1d / tempStickWidth) * 4);
				}
			}

			var index = 0; //时间轴上的k线位置标识符

			CandlePoint sumRisePoint = null;
			var sumRiseIndex = 0;
			foreach (CandlePoint point_data in series_data.points)
			{
				if (double.IsNaN(point_data.close))
				{
					index++;
					continue;
				}

				if (index >= stick_count)
				{
					break;
				}

				// Slots not on a multiple of the step are folded into sumRisePoint: the first
				// keeps its own open, close and time, and later ones only widen its high and low.
				if (skipIndex > 0 && (index % skipIndex != 0))
				{
					sumRiseIndex = index;
					index++;
					if (sumRisePoint == null)
					{
						sumRisePoint = new CandlePoint(point_data.date_time, point_data.high, point_data.low, point_data.open, point_data.close, 0);
					}
					else
					{
						if (point_data.high > sumRisePoint.high)
						{
							sumRisePoint.high = point_data.high;
						}

						if (point_data.low < sumRisePoint.low)
						{
							sumRisePoint.low = point_data.low;
						}
					}

					// index has already moved to the next slot; when that slot is the last point,
					// it is drawn now so the series end shows.
					if (series_data.points.Count - 1 == index)
					{

						var kPointTemp = new CandlePoint(series_data.points[index].date_time, series_data.points[index].high, series_data.points[index].low, series_data.points[index].open, series_data.points[index].close, 0);
						CalculatePointToList(dc, index, kPointTemp, series_data, CandleParameter.plot_area);
					}

					continue;
				}

				// A pending summary is drawn at the kept slot's index before the kept candle, so
				// the kept candle paints over it.
				if (sumRisePoint != null)
				{
					CalculatePointToList(dc, index, sumRisePoint, series_data, CandleParameter.plot_area);
					sumRisePoint = null;
				}
				CalculatePointToList(dc, index, point_data, series_data, CandleParameter.plot_area);

				index++;

			}
			// A summary left over after the loop is drawn at the last merged slot.
			if (sumRisePoint != null)
			{
				CalculatePointToList(dc, sumRiseIndex, sumRisePoint, series_data, CandleParameter.plot_area);
			}
			dc.Close();
		}

		/// <summary>
		/// Draws one candle: picks rise or fall, places it by slot, draws the wick and body, and
		/// adds the high or low label when this candle holds the series extreme.
		/// </summary>
		private void CalculatePointToList(DrawingContext dc, int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area)
		{
			var plot_topLeft = plot_area.TopLeft;
			var plot_width = plot_area.Width;
			var plot_height = plot_area.Height;

			bool is_rise = point_data.close > point_data.open;
			// An unchanged candle counts as rising when it opened above the previous point's
			// close, or, for the first point, above pre_close.
			if (point_data.close == point_data.open && i > 0)
				is_rise = current_series_data.points[i - 1].close < point_data.open;
			else if (point_data.close == point_data.open && i == 0)
				is_rise = point_data.close > current_series_data.pre_close;
			var current_pen = is_rise ? CandleParameter.rise_pen : CandleParameter.fall_pen;

			int index = CandleParameter.isMainCandle ? i : CandleParameter.axis_x.value_to_index(point_data.date_time, false);
			if (index < 0)
			{
				return;
			}

			Double stickWidth = current_series_data.stickWidth;
			// Left edge of the body; centerMargin is the stick centre used by the wick and the
			// labels.
			Double left = index * (stickWidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin;
			Double centerMargin = left + (stickWidth - 1) / 2;
			// Screen y grows downwards, so the high gives the smaller y; both wick ends go through
			// FixStraightLinePoints before drawing.
			var chartValueHigh = plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.high, CandleParameter.VisibleFirstOpen));
			var chartValueLow = plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.low, CandleParameter.VisibleFirstOpen));
			var lineYEnd = centerMargin;

			var lineStartPoint = new Point(centerMargin + plot_topLeft.X, chartValueHigh + plot_topLeft.Y);
			var lineEndPoint = new Point(lineYEnd + plot_topLeft.X, chartValueLow + plot_topLeft.Y);

			var startAndEndPoint = ChartHelpers.FixStraightLinePoints(lineStartPoint, lineEndPoint);
			var point_a = startAndEndPoint[0];
			var point_b = startAndEndPoint[1];

			if (is_rise)
				dc.DrawLine(CandleParameter.line_rise_pen, point_a, point_b);
			else
				dc.DrawLine(CandleParameter.line_fall_pen, point_a, point_b);

			Double rise_top = double.NaN;                                                                        //长方形的顶部 
			Double rise_height = double.NaN;                                                                        //长方形的高度
			if (is_rise)                                                                                        //是红色 涨价的情况
			{
				// The body top is the higher price's y: close for a rise, open for a fall; the
				// height is the distance down to the other price.
				rise_top = plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, CandleParameter.VisibleFirstOpen)); //收盘
				rise_height = plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, CandleParameter.VisibleFirstOpen)) - rise_top;
			}
			else                                                                                                //跌价的情况
			{
				rise_top = plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, CandleParameter.VisibleFirstOpen));
				rise_height = plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, CandleParameter.VisibleFirstOpen)) - rise_top;
			}

			var startPoint = new Point(left + plot_topLeft.X, rise_top + plot_topLeft.Y);

			var endPoint = new Point(left + plot_topLeft.X + stickWidth, rise_top + rise_height + plot_topLeft.Y);
			// The body's corners are snapped with fix_delta_value, except the right edge, which
			// uses fix_delta_x_value.
			startPoint.X = ChartHelpers.fix_delta_value((startPoint.X));
			startPoint.Y = ChartHelpers.fix_delta_value((startPoint.Y));
			endPoint.X = ChartHelpers.fix_delta_x_value((endPoint.X));
			endPoint.Y = ChartHelpers.fix_delta_value((endPoint.Y));
			if (is_rise)
			{
				// A missing rise brush is filled with the theme brush and written back to
				// CandleParameter, so it stays set for later candles and passes.
				if (CandleParameter.body_rise_brush == null)
				{
					CandleParameter.body_rise_brush = Theme.Brushes[BrushKeys.F1];
				}
				dc.DrawRectangle(CandleParameter.body_rise_brush, CandleParameter.border_rise_pen, new Rect(startPoint, endPoint));
			}
			else
				dc.DrawRectangle(CandleParameter.body_fall_brush, CandleParameter.border_fall_pen, new Rect(startPoint, endPoint));

			//绘制最高价文本标识
			if (CandleParameter.IsShowMinMax && !is_has_draw_highest && current_series_data.highest == point_data.high)
			{
				// The label goes right of the wick with a left arrow when at least 60 units remain
				// up to the plot width. Otherwise it goes left of the wick with a right arrow,
				// offset by its own width plus RightArrXOffset. With IsOverLap the overlap value
				// is shown.
				if (plot_width >= centerMargin + 60)
				{
					//最高价文本在k线的右边手边
					var high_text = ChartHelpers.GetFormattedText("←" + (current_series_data.IsOverLap ? current_series_data.OverLapHighest : current_series_data.highest).ToString(CandleParameter.MinMaxDecimal), Theme.Brushes[BrushKeys.Gray8], Theme.Fonts.Smallest);
					Point high_drawfomattext_point = new Point(centerMargin + plot_topLeft.X + 1, chartValueHigh + plot_topLeft.Y - CandleVisual.HighestArrowYOffset);
					dc.DrawText(high_text, high_drawfomattext_point);
				}
				else
				{
					//最高价文本在k线的左边手边
					var high_text = ChartHelpers.GetFormattedText((current_series_data.IsOverLap ? current_series_data.OverLapHighest : current_series_data.highest).ToString(CandleParameter.MinMaxDecimal) + "→", Theme.Brushes[BrushKeys.Gray8], Theme.Fonts.Smallest);
					Point high_drawfomattext_point = new Point(centerMargin + plot_topLeft.X - high_text.Width - CandleVisual.RightArrXOffset, chartValueHigh + plot_topLeft.Y - CandleVisual.HighestArrowYOffset);
					dc.DrawText(high_text, high_drawfomattext_point);
				}

				is_has_draw_highest = true;
			}

			//绘制最低价文本标识
			if (CandleParameter.IsShowMinMax && !is_has_draw_lowest && current_series_data.lowest == point_data.low)
			{
				// Same placement rule for the low label; lineYEnd equals centerMargin.
				if (plot_width >= lineYEnd + 60)
				{
					//最低价文本在k线的右边手边
					var low_text = ChartHelpers.GetFormattedText("←" + (current_series_data.IsOverLap ? current_series_data.OverLapLowest : current_series_data.lowest).ToString(CandleParameter.MinMaxDecimal), Theme.Brushes[BrushKeys.Gray8], Theme.Fonts.Smallest);
					Point low_drawformattext_point = new Point(lineYEnd + plot_topLeft.X + 1, chartValueLow + plot_topLeft.Y - CandleVisual.LowestArrowYOffset);
					dc.DrawText(low_text, low_drawformattext_point);
				}
				else
				{
					//最低价文本在k线的左边手边
					var low_text = ChartHelpers.GetFormattedText((current_series_data.IsOverLap ? current_series_data.OverLapLowest : current_series_data.lowest).ToString(CandleParameter.MinMaxDecimal) + "→", Theme.Brushes[BrushKeys.Gray8], Theme.Fonts.Smallest);
					Point low_drawformattext_point = new Point(lineYEnd + plot_topLeft.X - low_text.Width - CandleVisual.RightArrXOffset, chartValueLow + plot_topLeft.Y - CandleVisual.LowestArrowYOffset);
					dc.DrawText(low_text, low_drawformattext_point);
				}

				is_has_draw_lowest = true;
			}
		}

		public override DrawingVisual AsDrawingVisual()
		{
			return this;
		}
	}
}
