/*
 * Turns a time interval from TimeAreaShadow events into a horizontal shaded band on the current
 * chart and moves the cross line to match. ChangeSecurity events only store the new security.
 * TimeAreaShadow events go to DrawVisual, which maps begin and end times to X pixels on the trend
 * or candle axis and converts between intraday and day-or-longer periods when the source and the
 * chart differ. The result reaches the host as IntervalMaskArgs carrying left and right X, or a
 * NaN pair that clears the band. Whether the chart is trend or candle is decided on every access
 * by which DataProvider collection is non-null.
 */
namespace Weldalio.DataVisualization.Component {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using Weldalio.Api.Quotes;
    using Weldalio.Core;
    using Weldalio.DataVisualization.Interface;
    using Weldalio.Sdk;

    ///<summary>
    ///交易时间域覆盖
    ///</summary>
    public class TimeAreaShadow : IChartFunction
    {
        private Security security = Security.BadSecurity;
        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.ChangeSecurity)
            {
                security = (e as SecurityChangedArgs).NewSecurity;
            }else if (type == EventType.TimeAreaShadow)
            {
                TimeAreaShadowArgs args =
                    (e as TimeAreaShadowArgs);
                DrawVisual(args);
            }
        }

        public ComponentType componentType => ComponentType.TimeAreaShadow;

        public bool IsNeedReverseNotify { get; set; } = true;
        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.TimeAreaShadow,
            EventType.ChangeSecurity
        };

        public ITrendOuterDataProvider trendDataCollection { get; set; }

        public ICandleOuterDataProvider candleDataCollection { get; set; }

        public ITickOuterDataProvider tickDataCollection { get; set; }

        public IGetContainer Containers { get; set; }

        public void RegistComponent()
        {
        }

        public void RemoveComponent()
        {
        }

        /// <summary>
        /// X axis of the active chart: the trend collection wins when present, then the candle one.
        /// A tick-only or empty provider yields null, which GetFirstBigerTimeMouseX treats as not
        /// found.
        /// </summary>
        private DateTimeDiscreteAxis axisXHandler
        {
            get 
            {
                if (DataProvider.trendDataCollection != null)
                {
                    return DataProvider.trendDataCollection.GetXAxis();
                }
                else if (DataProvider.candleDataCollection != null)
                {
                    return DataProvider.candleDataCollection.GetXAxis();
                }
                else if (DataProvider.tickDataCollection != null)
                {
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// True whenever the trend collection is null, even if the candle collection is null too.
        /// </summary>
        private bool IsCandle
        {
            get
            {
                if (DataProvider.trendDataCollection != null)
                {
                    return false;
                }
                return true;
            }
        }

        public IOuterDataProvider DataProvider { get; set; }

		/// <summary>
		/// A path that cannot place the band sends a NaN pair so the host clears it; a successful
		/// path ends by sending leftX and rightX.
		/// </summary>
		private void DrawVisual(TimeAreaShadowArgs arg)
		{
			DateTime beginTime = arg.BeginTime;
			DateTime tradeTime = arg.TradeTime;
			DateTime endTime = arg.EndTime;
			// A year of 1 means an unset (default) DateTime, so the cross lines are hidden and the
			// band is cleared.
			if (beginTime.Year == 1 || endTime.Year == 1)
			{
				Containers.CrossLineController.HideLines();
				NotifyHostEvent?.Invoke(EventType.TimeAreaShadow, this, new IntervalMaskArgs(double.NaN, double.NaN));
				return;
			}
			Period sourcePeriod = arg.SourcePeriod;
			// The chart's own period is Periods.trend on the intraday trend chart; otherwise it is
			// the candle KlinePeriod, falling back to Periods.trend when that is unavailable.
			Period trend =
				(!IsCandle) ?
				Periods.trend :
				DataProvider?.candleDataCollection?.KlinePeriod  ?? Periods.trend;
			double leftX = 0.0;
			double rightX = 0.0;
			if (beginTime.Year == 1)
			{
				return;
			}
			// On day-or-longer charts the times are cut to midnight so they compare by date alone.
			if (trend.IsOverDay)
			{
				beginTime = new DateTime(beginTime.Year, beginTime.Month, beginTime.Day);
				tradeTime = new DateTime(tradeTime.Year, tradeTime.Month, tradeTime.Day);
				endTime = new DateTime(endTime.Year, endTime.Month, endTime.Day);
			}
			// An intraday source on a daily-or-longer chart puts both edges on the first bar at or
			// after midnight of the trade date. For example, a 10:30 trade on day D marks the
			// single bar for D.
			if (!sourcePeriod.IsOverDay && trend.IsOverDay)
			{
				DateTime dateTime = new DateTime(arg.TradeTime.Year, arg.TradeTime.Month, arg.TradeTime.Day, 0, 0, 0);
				leftX = GetFirstBigerTimeMouseX(dateTime, is_can_equal: true);
				rightX = leftX;
			}
			else if (sourcePeriod.IsOverDay && !trend.IsOverDay)
			{
				// A daily-or-longer source on an intraday chart takes its edges from the two
				// find_relative_mouse_x_over_day helpers.
				leftX = find_relative_mouse_x_over_day_start(beginTime);
				rightX = find_relative_mouse_x_over_day_end(endTime);
			}
			else
			{
                {
                    // Here both sides use the same kind of period. In Spread mode the begin bar
                    // may equal beginTime only when the trade time is beginTime itself; otherwise
                    // arg.CanEqual decides, and the end always allows equality.
                    double beginX = GetFirstBigerTimeMouseX(beginTime, IsMutilPeriod() ? tradeTime.Equals(beginTime) : arg.CanEqual);
                    double endX = GetFirstBigerTimeMouseX(endTime);
                    // On the intraday trend chart an end time past the last bar gives -1 while the
                    // start is found; the plot area's right edge is used so the shading still has a
                    // right bound.
                    if (beginX >= 0.0 && endX == -1.0 && trend == Periods.trend)
                    {
                        endX = Containers.GetPlotAreaData().GetPlotArea().Right;
                    }
                    leftX = beginX;
                    rightX = endX;
                }
			}
			// A missing right edge ends the draw unless the chart is in Spread mode with a real
			// price. That case goes on to place the cross line and then leaves at the Spread check
			// below.
			if (rightX < 0.0)
			{
                if (Containers.CrossLineController.GetChartGroupBarType() != ChartGroupBarTypes.Spread || double.IsNaN(arg.PriceValue))
				{
					NotifyHostEvent?.Invoke(EventType.TimeAreaShadow, this, new IntervalMaskArgs(double.NaN, double.NaN));
                    Containers.CrossLineController.HideLines();
                    Containers.CrossLineController.CollapsedMask();
					return;
				}
			}
			string leftText = "";
			string rightText = "";
			Point point;
			// With IsShowLine the cross line sits at the right edge, at the pointer's current Y on
			// the mask canvas, and the slider texts come from that point; otherwise Y is -1.
			if (arg.IsShowLine)
			{
				point = new Point(rightX, Mouse.GetPosition(Containers.GetElementMask().AsCanvas()).Y);
				var ss = IsCandle ?
					DataProvider.candleDataCollection.ConvertYSliderFormmat(point) :
					DataProvider.trendDataCollection.ConvertYSliderFormmat(point);
				leftText = ss.Item1;
				rightText = ss.Item2;
			}
			else
			{
				point = new Point(rightX, -1.0);
			}
			if (arg.IsEnabeleCrosslineOperation)
			{
                Containers.CrossLineController.ShowLines();
                Containers.CrossLineController.ShowMask();
				// Only a valid X is snapped to a bar centre and turned back into the cross line's
				// date; Spread mode uses the multi-period lookup for this.
				if (point.X >= 0.0)
				{
					point.X = DataProvider.CurDataCollection.AddCrossLineToCenter(point.X);
					if (IsCandle)
					{
                        if (Containers.CrossLineController.GetChartGroupBarType() == ChartGroupBarTypes.Spread)
						{
                            Containers.CrossLineController.CurrentDateTime = DataProvider.candleDataCollection.GetDatetimeByMouseRenteTiaMutilPeriod(point.X);
						}
						else
						{
                            Containers.CrossLineController.CurrentDateTime = DataProvider.candleDataCollection.GetDatetimeByMouseX(point.X);
						}
					}
					else
					{
                        Containers.CrossLineController.CurrentDateTime = DataProvider.trendDataCollection.GetDatetimeByMouseX(point.X);
					}
				}
				// A real price overrides the pointer Y and the slider texts, but only when the
				// price maps to a Y on the current axis.
				if (!double.IsNaN(arg.PriceValue))
				{
					if (IsCandle)
					{
						if (DataProvider.candleDataCollection.GetMouseYbyYValue(arg.PriceValue, out double mouseY))
						{
							point.Y = mouseY;
							var ss = DataProvider.candleDataCollection.ConvertYSliderFormmat(point);
							leftText = ss.Item1;
							rightText = ss.Item2;
						}
					}
					else if (DataProvider.trendDataCollection.GetMouseYbyYValue(arg.PriceValue, out double mouseY))
					{
						point.Y = mouseY;
						var ss = DataProvider.trendDataCollection.ConvertYSliderFormmat(point);
						leftText = ss.Item1;
						rightText = ss.Item2;
					}
				}
				Containers.CrossLineController.ReSetLocation(point);
				Containers.CrossLineController.ReSetSliderContent(leftText,
					rightText, DataProvider.CurDataCollection.ConvertXSliderFormmat(Containers.CrossLineController.CurrentDateTime));
			}
			// Resets the cross line's date from point.X, which the block above may already have
			// snapped; this step does not use the Spread multi-period lookup.
			if (arg.IsResetCrossTime)
			{
                Containers.CrossLineController.ShowLines();
                Containers.CrossLineController.ShowMask();
				Containers.CrossLineController.CurrentDateTime =
					IsCandle ?
					DataProvider.candleDataCollection.GetDatetimeByMouseX(point.X) :
					DataProvider.trendDataCollection.GetDatetimeByMouseX(point.X);
				Containers.CrossLineController.ReSetSliderContent(leftText,
					rightText, DataProvider.CurDataCollection.ConvertXSliderFormmat(Containers.CrossLineController.CurrentDateTime));
			}
            // In Spread mode with no right edge, the cross line just placed stays but the band is
            // cleared.
            if (rightX < 0 &&
                Containers.CrossLineController.GetChartGroupBarType() == ChartGroupBarTypes.Spread)
            {
				NotifyHostEvent?.Invoke(EventType.TimeAreaShadow, this, new IntervalMaskArgs(double.NaN, double.NaN));
				return;
			}
			if (leftX < 0.0 && rightX < 0.0)
			{
                Containers.CrossLineController.HideLines();
                Containers.CrossLineController.CollapsedMask();
				NotifyHostEvent?.Invoke(EventType.TimeAreaShadow, this, new IntervalMaskArgs(double.NaN, double.NaN));
				return;
			}
			// A band that starts before the first bar but ends on screen is clamped to start at
			// bar index 0.
			if (leftX < 0.0 && rightX > 0.0)
			{
				leftX = 
                    IsCandle ?
                    DataProvider.candleDataCollection.GetMouseXByIndex(0) :
                    DataProvider.trendDataCollection.GetMouseXByIndex(0, true);
			}
			// Both corners are built, but only their X values are sent; the vertical span runs
			// from the title bar down to the slider.
			Point maskTopLeft = new Point(leftX, ChartHelpers.TitleBarHeight);
			Point maskBottomRight = new Point(rightX, Containers.GetElementMask().AsCanvas().ActualHeight - ChartHelpers.SliderHeight);
            // A left edge at or before zero returns without notifying, so the host keeps its
            // previous band.
            if (maskTopLeft.X <= 0)
            {
                return;
            }
			NotifyHostEvent?.Invoke(EventType.TimeAreaShadow, this, new IntervalMaskArgs(maskTopLeft.X, maskBottomRight.X));
		}

        /// <summary>
        /// Returns the X of the first axis bar later than dateTime, or equal to it when
        /// is_can_equal is true. It returns -1 when the axis is null or both lookups fail.
        /// </summary>
        private double GetFirstBigerTimeMouseX(DateTime dateTime, bool is_can_equal = true)
        {
            int num = axisXHandler?.GetFirstBigerTimeIndex(dateTime, is_can_equal) ?? -1;
            if (num >= 0)
            {
                return
                    !IsCandle ?
                    DataProvider.trendDataCollection.GetMouseXByIndex(num, true) :
                    DataProvider.candleDataCollection.GetMouseXByIndex(num);
            }
            // This fallback uses the index of the previous trade date.
            int preTradeDateIndex = axisXHandler?.GetPreTradeDateIndex(dateTime) ?? -1;
            if (preTradeDateIndex >= 0)
            {
                return
                    !IsCandle ?
                    DataProvider.trendDataCollection.GetMouseXByIndex(preTradeDateIndex, true) :
                    DataProvider.candleDataCollection.GetMouseXByIndex(preTradeDateIndex);
            }
            return -1.0;
        }

		/// <summary>
		/// Takes the index GetSameDateEnd reports for time and returns the X of the bar after it.
		/// It returns -1 when the lookup fails or the next index is past the axis end; for example,
		/// index 239 on a 240-bar axis gives 240, which is past the last index 239, so the result
		/// is -1.
		/// </summary>
		public double find_relative_mouse_x_over_day_start(DateTime time)
		{
			int lastDateIndex = IsCandle ?
				DataProvider.candleDataCollection.GetXAxis().GetSameDateEnd(time) :
				DataProvider.trendDataCollection.GetXAxis().GetSameDateEnd(time);
			if (lastDateIndex != -1)
			{
				int totalCount = IsCandle ?
						DataProvider.candleDataCollection.GetXAxis().get_count() :
						DataProvider.trendDataCollection.GetXAxis().get_count();
				if (lastDateIndex + 1 <= totalCount - 1)
				{
					return !IsCandle ?
						DataProvider.trendDataCollection.GetMouseXByIndex(lastDateIndex + 1, true) :
						DataProvider.candleDataCollection.GetMouseXByIndex(lastDateIndex + 1);
				}
			}
			return -1.0;
		}

		/// <summary>
		/// Returns the X of the index GetSameDateEnd reports for time, or -1 when that index is -1;
		/// unlike the start helper it reads the axis through axisXHandler.
		/// </summary>
		public double find_relative_mouse_x_over_day_end(DateTime time)
		{
			int idx = axisXHandler.GetSameDateEnd(time); 
			if (idx != -1)
			{
				return 
					!IsCandle ?
					DataProvider.trendDataCollection.GetMouseXByIndex(idx, true) :
					DataProvider.candleDataCollection.GetMouseXByIndex(idx);
			}
			return -1.0;
		}

        /// <inheritdoc/>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            List<QuoteField> quotes = new List<QuoteField>();
            return quotes;
        }

        /// <summary>
        /// The Spread bar type counts as multi-period; a null Containers or controller yields
        /// false, because null never equals Spread.
        /// </summary>
        private bool IsMutilPeriod()
        {
            return Containers
                ?.CrossLineController
                ?.GetChartGroupBarType() == ChartGroupBarTypes.Spread;
        }
    }
}
