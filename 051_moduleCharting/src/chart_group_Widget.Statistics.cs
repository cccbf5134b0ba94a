/*
 * Computes selection statistics for a chart group from a horizontal rectangle the user marks on
 * the chart. The rectangle's X range is clamped to the plotted area and handed back by ref. It is
 * then mapped to data indexes, by slot width for candle charts or by the plot-width fraction for
 * trend charts. The indexes go to a stock or an index calculator, chosen by the security's market.
 * Separate members draw or clear the selection band on every child chart, update the jeton
 * control's cursor price from summary values, forward candle drags, and select a period in a combo
 * box.
 */
namespace Module.Charting
{
  using Weldalio;
  using Weldalio.Sdk;
  using Weldalio.Sdk.ModuleModel;
  using Weldalio.Sdk.Quotes;
  using Module.Charting.Config;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media.Animation;
  using System.Windows.Threading;
  using Weldalio.Core;

  public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IWeekEventListenerNode
  {
    /// <summary>
    /// Clamps the selection to the drawn data by shrinking it on each side, writes the result back
    /// through rect, and returns statistics for the covered bars or points. When nothing is left to
    /// measure it returns null with rect set to Rect.Empty. Families other than candle and trend
    /// get an empty base_statistic_data.
    /// </summary>
    public base_statistic_data get_start_statistic_data(ref Rect rect)
    {
      if (this.family == chart_family.candle)
      {
        var candle_ins = candle_instance.get_instance().get_candle_info(this.group_id);
        var candle_pack = this._candle_navi._series_pack as CandlePack;
        var cache_data = candle_pack.group_main_series_cache_dic;

        //判断最大边界

        var MaxRightBorder = (candle_pack.parent_canvas.axis_y_area.Width 
          + candle_pack.parent_canvas.default_margin_x + candle_ins.m_visble_kline_count *
          (candle_ins.interval_width + candle_ins.point_width));
        // MaxRightBorder is the x just past the last visible candle slot; with axis width 50,
        // margin 5, 100 visible candles and slot width 8 it is 855.
        double Startx = rect.TopLeft.X;
        double Endx = rect.TopRight.X;
        // A start left of the plot origin moves to the origin, and the width shrinks by the same
        // amount, never below 0.
        if (Startx < candle_pack.parent_canvas.axis_y_area.Width + candle_pack.parent_canvas.default_margin_x)
        {
          Startx = candle_pack.parent_canvas.axis_y_area.Width + candle_pack.parent_canvas.default_margin_x;
          rect.X = Startx;
          rect.Width = Math.Max(0, Endx - Startx);
        }
        if (Endx > MaxRightBorder)
        {
          // The whole selection lies right of the last candle, so there is nothing to measure.
          if (MaxRightBorder <= Startx)
          {
            rect = Rect.Empty;
            return null;
          }
          else
          { 
            rect.Width = MaxRightBorder - Startx;
            Endx = MaxRightBorder;
          }
        }
        // Both edges are mapped to visible slot positions; subtracting 0.5 lets a point up to half
        // a pixel past a slot boundary still count as the earlier slot.
        var Startindex = this.get_candle_cur_mouse_x_to_index(candle_pack, Startx - 0.5);
        var Endindex = this.get_candle_cur_mouse_x_to_index(candle_pack, Endx - 0.5);
        // Slot positions are relative to the first visible candle, so m_plot_start_index is added
        // to turn them into positions in the sorted cache.
        var candle_result = this.get_candle_statistic_data(cache_data, Startindex + candle_ins.m_plot_start_index, Endindex + candle_ins.m_plot_start_index);//index滚动值
        // This overrides the Periods.day value that the candle calculators set.
        candle_result.period = candle_pack.candle_period;
        return candle_result;
      }
      else if (this.family == chart_family.trend)
      {
        var trend_pack = this._trend_navi._series_pack as TrendAndMaPack;
        var cache_data = trend_pack.group_trend_data_cache_dic;
        // A trend pack with no cached reply yields null, and rect is left as it was.
        if (cache_data == null)
        {
          return null;
        }

        double Startx = rect.TopLeft.X;             //分时的拓展
        double Endx = rect.TopRight.X;

        // On trend charts the plot starts after both the Y axis and jihe_area, not after
        // default_margin_x.
        if (Startx < trend_pack.parent_canvas.axis_y_area.Width + trend_pack.parent_canvas.jihe_area.Width)
        {
          Startx = trend_pack.parent_canvas.axis_y_area.Width + trend_pack.parent_canvas.jihe_area.Width;
          rect.X = Startx;
          rect.Width = Math.Max(0, Endx - Startx);
        }

        if (cache_data.data.Count <= 0)
        {
          rect = Rect.Empty;
          return null;
        }

        // xc is the end edge as a fraction of the plot width, and x is the fraction of the X axis
        // that the data actually fills.
        double xc = (Endx - trend_pack.parent_canvas.axis_y_area.Width - trend_pack.parent_canvas.jihe_area.Width) / (trend_pack.parent_canvas.plot_area.Width);
        double x = (double)cache_data.data.Count / (double)(trend_pack.parent_canvas.axis_x.get_count());
        // Rounding to 4 decimals before the int cast keeps floating error from dropping an index;
        // 19.99999 becomes 20, not 19. Example: origin 60, plot width 480, 240 axis points and
        // Endx 300 give (240 / 480) * 240 = 120.
        var Endindex = (int)Math.Round((Endx - trend_pack.parent_canvas.axis_y_area.Width - trend_pack.parent_canvas.jihe_area.Width) / trend_pack.parent_canvas.plot_area.Width * trend_pack.parent_canvas.axis_x.get_count(), 4);
        // The selection reaches past the last data point, so its end snaps to that point. With 100
        // points on a 240-point axis, x is about 0.4167, Endx becomes 260 and Endindex becomes 99.
        if (xc > x)  //分时图正常显示
        {
          Endx = x * trend_pack.parent_canvas.plot_area.Width + trend_pack.parent_canvas.axis_y_area.Width + trend_pack.parent_canvas.jihe_area.Width;
          if (Startx >= Endx)
          {
            rect = Rect.Empty;
            return null;
          }
          rect.Width = Endx - Startx;
          Endindex = cache_data.data.Count - 1;
        }
        // Uses the same fraction-to-index mapping as Endindex; Startx 100 in the example above
        // gives index 20.
        var Startindex = (int)Math.Round((Startx - trend_pack.parent_canvas.axis_y_area.Width - trend_pack.parent_canvas.jihe_area.Width) / trend_pack.parent_canvas.plot_area.Width * trend_pack.parent_canvas.axis_x.get_count(), 4);
        var trend_result = this.get_trend_statistic_data(cache_data, Startindex, Endindex);
        return trend_result;
      }
      else
      {
        return new base_statistic_data();
      }
    }

    /// <summary>
    /// Works like get_start_statistic_data but treats the selection as a fixed-width window. A
    /// window that overruns the right edge is slid left with its width kept, and only then clipped
    /// at the left. This suits moving an existing selection. It also copies right_opt into the
    /// candle result.
    /// </summary>
    public base_statistic_data get_statistic_data(ref Rect rect)
    {
      if (this.family == chart_family.candle)
      {
        var candle_ins = candle_instance.get_instance().get_candle_info(this.group_id);
        var candle_pack = this._candle_navi._series_pack as CandlePack;
        var cache_data = candle_pack.group_main_series_cache_dic;

        
        //判断最大边界
        
        var MaxRightBorder = (candle_pack.parent_canvas.axis_y_area.Width
          + candle_pack.parent_canvas.default_margin_x + candle_ins.m_visble_kline_count *
          (candle_ins.interval_width + candle_ins.point_width));
        double Startx = rect.TopLeft.X;
        double Endx = rect.TopRight.X;
        double statistic_width = Endx - Startx;
        // The window keeps statistic_width while its right edge moves back to MaxRightBorder; a
        // window of width 100 ending at 900 with the border at 855 becomes 755 to 855.
        if (Endx > MaxRightBorder)
        {
          Endx = MaxRightBorder;
          rect.X = Endx - statistic_width;
          rect.Width = statistic_width;
          Startx = rect.X;
        }
        // The left clamp runs after the slide, so a window wider than the whole plot is still cut
        // at the origin.
        if (Startx < candle_pack.parent_canvas.axis_y_area.Width + candle_pack.parent_canvas.default_margin_x)
        {
          Startx = candle_pack.parent_canvas.axis_y_area.Width + candle_pack.parent_canvas.default_margin_x;
          rect.X = Startx;
          rect.Width = Math.Max(0, Endx - Startx);
        }
        var Startindex = this.get_candle_cur_mouse_x_to_index(candle_pack, Startx - 0.5);
        var Endindex = this.get_candle_cur_mouse_x_to_index(candle_pack, Endx - 0.5); 
        var candle_result_1 = this.get_candle_statistic_data(cache_data, Startindex + candle_ins.m_plot_start_index, Endindex + candle_ins.m_plot_start_index);//index滚动值
        candle_result_1.period = candle_pack.candle_period;
        candle_result_1.right_opt = candle_pack.right_opt;
        return candle_result_1;
      }
      else if (this.family == chart_family.trend)
      {
        var trend_pack = this._trend_navi._series_pack as TrendAndMaPack;
        var cache_data = trend_pack.group_trend_data_cache_dic;

        double Startx = rect.TopLeft.X;             //分时的拓展
        double Endx = rect.TopRight.X;
        double statistic_width = Endx - Startx;
        
        if (cache_data.data.Count <= 0)
        {
          rect = Rect.Empty;
          return null;
        }

        double total_xc = (Endx - trend_pack.parent_canvas.axis_y_area.Width - trend_pack.parent_canvas.jihe_area.Width) / (trend_pack.parent_canvas.plot_area.Width);
        double x = (double)cache_data.data.Count / (double)(trend_pack.parent_canvas.axis_x.get_count());
        var Endindex = (int)Math.Round((Endx - trend_pack.parent_canvas.axis_y_area.Width - trend_pack.parent_canvas.jihe_area.Width) / trend_pack.parent_canvas.plot_area.Width * trend_pack.parent_canvas.axis_x.get_count(), 4);
        // As in the start variant, the end snaps to the last data point, but here the window
        // slides left with its width kept instead of shrinking.
        if (total_xc > x)  //分时图正常显示
        {
          Endx = x * trend_pack.parent_canvas.plot_area.Width + trend_pack.parent_canvas.axis_y_area.Width + trend_pack.parent_canvas.jihe_area.Width;
          rect.X = Endx - statistic_width;
          rect.Width = statistic_width;
          Startx = rect.X;
          Endindex = cache_data.data.Count - 1;
        }

        if (Startx < trend_pack.parent_canvas.axis_y_area.Width + trend_pack.parent_canvas.jihe_area.Width)
        {
          Startx = trend_pack.parent_canvas.axis_y_area.Width + trend_pack.parent_canvas.jihe_area.Width;
          rect.X = Startx;
          rect.Width = Math.Max(0, Endx - Startx);
        }
        var Startindex =  (int)Math.Round((Startx - trend_pack.parent_canvas.axis_y_area.Width - trend_pack.parent_canvas.jihe_area.Width) / trend_pack.parent_canvas.plot_area.Width*trend_pack.parent_canvas.axis_x.get_count(), 4);
        var trend_result = this.get_trend_statistic_data(cache_data, Startindex, Endindex);
        return trend_result;
      }
      else
      {
        return new base_statistic_data();
      }
    }

    /// <summary>
    /// Converts an x position into a visible candle slot. With margin 5, axis width 50 and slot
    /// width 8, x 80.5 gives ceil(25.5 / 8) - 1 = 3. Results at or past the axis count return the
    /// last axis index.
    /// </summary>
    public virtual int get_candle_cur_mouse_x_to_index(CandlePack pack, double mouse_x)
    {
      var candle_ins = candle_instance.get_instance().get_candle_info(this.group_id);
      int Endindex = (int)Math.Ceiling((mouse_x - pack.parent_canvas.default_margin_x - pack.parent_canvas.axis_y_area.Width) / (candle_ins.interval_width + candle_ins.point_width)) - 1;
      // Anything at or left of the first slot becomes slot 0, except an x inside the Y axis
      // itself, which returns the last axis index instead.
      if (Endindex <= 0)
      {
        Endindex = 0;
        //鼠标超出左
        if (mouse_x < pack.parent_canvas.axis_y_area.Width)
        {
          return pack.parent_canvas.axis_x.get_count() - 1;
        }
      }
      else if (Endindex >= pack.parent_canvas.axis_x.get_count())
      {
        return pack.parent_canvas.axis_x.get_count() - 1;
      }
      return Endindex;
    }

    /// <summary>
    /// Builds trend statistics from the points between the two indexes, using each point's latest
    /// price. Volume and amount are read as running totals, so the range value is the end total
    /// minus the total just before the start. With no data the result carries only type, code and
    /// name.
    /// </summary>
    private base_statistic_data get_stock_trend_statistic_data(TrendReplyData cache_data, Int32 Startindex, Int32 endindex)
    {
      var result = new stock_trend_statisticdata() { type = statistic_type.stock_trend, code = this.security, name = this.security_name };
      // Startprice tracks the highest latest price, starting from 0, and Endprice tracks the
      // lowest, starting from NaN so the first valid price seeds it.
      Double Startprice = 0, Endprice = double.NaN;
      if (Startindex < 0)
      {
        Startindex = 0;
      }
      if (cache_data.data.Count <= 0)
      {
        return result;
      }
      // An end index past the data is pulled back to the last point; a negative start index has
      // already been raised to 0.
      if ((cache_data.data.Count) > 0 && (endindex) >= cache_data.data.Count)
      {
        endindex = cache_data.data.Count - 1;
      }
      for (var i = Startindex; i <= endindex; ++i)
      {
        if (i < cache_data.data.Count)
        {
          var tempdate = cache_data.data[i];
          FieldValue value;
          tempdate.field_values.TryGetValue(QuoteFields.latest, out value);
          var priceforminmax = value.ValueAs<double>();

          // NaN prices are left out of the high and low but are still stored as start or end price
          // when they fall on those indexes.
          if (!double.IsNaN(priceforminmax))
          {
            Startprice = Math.Max(priceforminmax, Startprice);
            Endprice = double.IsNaN(Endprice) ? priceforminmax : Math.Min(priceforminmax, Endprice);
          }

          if (i == Startindex)
          {
            result.start_timer = tempdate.date_time;
            result.start_price = priceforminmax;
          }
          if (i == endindex)
          {
            result.end_timer = tempdate.date_time;
            result.end_price = priceforminmax;
          }
        }
      }

      // This reads the point at endindex directly, so the clamped endindex must address an
      // existing point.
      Weldalio.Sdk.Quotes.TrendReplyDataItem endvalue = cache_data.data[endindex];
      FieldValue endvolume, endmomey;
      endvalue.field_values.TryGetValue(QuoteFields.transaction_volume, out endvolume);
      var endvol = endvolume.ValueAs<double>();
      endvalue.field_values.TryGetValue(QuoteFields.transaction_amount, out endmomey);
      var endmon = endmomey.ValueAs<double>();

      // With Startindex 0 the end totals already cover the range. Otherwise, for example, end
      // volume 5000 minus 3000 before the start gives 2000.
      if (Startindex == 0)
      {
        result.volume = endvol;
        result.money = endmon;
        result.average = endvol > 0 ? endmon / endvol : Double.NaN;
      }
      else
      {
        Weldalio.Sdk.Quotes.TrendReplyDataItem startvalue = cache_data.data[Startindex - 1];
        FieldValue startvolume, startmomey;
        startvalue.field_values.TryGetValue(QuoteFields.transaction_volume, out startvolume);
        var startvol = startvolume.ValueAs<double>();
        startvalue.field_values.TryGetValue(QuoteFields.transaction_amount, out startmomey);
        var startmon = startmomey.ValueAs<double>();
        result.volume = endvol - startvol;
        result.money = endmon - startmon;
        result.average = result.volume > 0 ? result.money / result.volume : Double.NaN;
      }

      // The average price is not reported for futures or spot markets.
      if (result.code.market.IsFutureOrSpot)
      {
        result.average = Double.NaN;
      }
      result.count = endindex - Startindex + 1;
      result.period = Periods.trend;
      result.rise_amount = result.end_price - result.start_price;
      // Example: start 10, end 11, high 11.5, low 9.8 give rise 1, 10 percent, and amplitude (11.5
      // - 9.8) / 9.8 * 100, about 17.35. Both percentages are NaN when start_price is not
      // positive.
      result.rise_percentage = result.start_price > 0 ? ((result.rise_amount / result.start_price) * 100) : Double.NaN;
      result.hight = Startprice;
      result.low = Endprice;
      result.amplitude = result.start_price > 0 ? (result.hight - result.low) / result.low * 100 : Double.NaN;
      return result;
    }

    /// <summary>
    /// Index trend statistics reuse the stock calculation and carry the result over into an
    /// index_trend_statisticdata.
    /// </summary>
    private base_statistic_data get_index_trend_statistic_data(TrendReplyData cache_data, Int32 Startindex, Int32 endindex)
    {
      var basedata = this.get_stock_trend_statistic_data(cache_data, Startindex, endindex);
      var result = new index_trend_statisticdata() { type = statistic_type.index_trend };
      // The index type is set on the new object before copyto fills it from basedata.
      basedata.copyto(result);
      return result;
    }

    private base_statistic_data get_trend_statistic_data(TrendReplyData cache_data, Int32 Startindex, Int32 endindex)
    {
      // Only the five listed index markets take the index path; every other market uses the stock
      // calculation.
      if (this.security.market.IsOneOf(Markets.HongkongIndex, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.UsaIndex))
      {
        return this.get_index_trend_statistic_data(cache_data, Startindex, endindex);
      }
      else
      {
        return this.get_stock_trend_statistic_data(cache_data, Startindex, endindex);
      }
    }

    private base_statistic_data get_candle_statistic_data(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache_data, Int32 Startindex, Int32 endindex)
    {
      if (this.security.market.IsOneOf(Markets.HongkongIndex, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.UsaIndex))
      {
        return this.get_index_candle_statistic_data(cache_data, Startindex, endindex);
      }
      else
      {
        return this.get_stock_candle_statistic_data(cache_data, Startindex, endindex);
      }
    }

    /// <summary>
    /// Aggregates the candles between two cache positions: high and low from the high and low
    /// fields, summed volume and amount, and counts of rising, falling and flat bars. Each cached
    /// bar must hold all six fields read below, because the Dictionary indexer throws
    /// KeyNotFoundException for a missing one.
    /// </summary>
    private base_statistic_data get_stock_candle_statistic_data(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache_data, Int32 Startindex, Int32 endindex)
    {
      // The SortedDictionary keys come out in ascending date order, so list positions match the
      // chart's index order.
      List<DateTime> listdate = cache_data.Keys.ToList();
      // count is set again from the indexes once the clamping below has changed them.
      var result = new stock_candle_statisticdata() { type = statistic_type.stock_candle, count = endindex - Startindex + 1, code = this.security, name = this.security_name };
      Double volume = 0, money = 0, Startprice = 0, Endprice = double.NaN;
      double risecount = 0;
      double fallcount = 0;
      double nochangecount = 0;
      if (Startindex < 0)
      {
        Startindex = 0;
      }
      if (listdate.Count <= 0)
      {
        return result;
      }
      // The count set in the initializer is recomputed after this clamp; a negative start has
      // already been raised to 0.
      if (listdate.Count > 0 && endindex >= listdate.Count)
      {
        endindex = listdate.Count - 1;
      }
      result.count = endindex - Startindex + 1;
      for (var i = Startindex; i <= endindex; ++i)
      {
        if (i < listdate.Count)
        {
          var date = listdate[i];
          if (cache_data.ContainsKey(date))
          {
            var tempdate = cache_data[date];
            var high_value = tempdate[QuoteFields.high].ValueAs<double>();
            var low_value = tempdate[QuoteFields.low].ValueAs<double>();
            var open_value = tempdate[QuoteFields.open].ValueAs<double>();
            var close_value = tempdate[QuoteFields.close].ValueAs<double>();
            var volume_value = tempdate[QuoteFields.transaction_volume].ValueAs<double>();
            var money_value = tempdate[QuoteFields.transaction_amount].ValueAs<double>();

            // A bar feeds the high and low only when both its high and low are numbers.
            if (!double.IsNaN(high_value) && !double.IsNaN(low_value))
            {
              Startprice = Math.Max(high_value, Startprice);
              Endprice = double.IsNaN(Endprice) ? low_value : Math.Min(low_value, Endprice);
            }

            // double.Equals treats NaN as equal to NaN, so a bar whose open and close are both NaN
            // counts as unchanged, while a single NaN counts as falling.
            if (close_value.Equals(open_value))
            {
              nochangecount++;
            }
            else if (close_value > open_value)
            {
              risecount++;
            }
            else
            {
              fallcount++;
            }

            if (!double.IsNaN(volume_value))
            {
              volume += volume_value;
            }
            if (!double.IsNaN(money_value))
            {
              money += money_value;
            }
            // The change is measured from the previous bar's close. With closes 10, 10.5 and 11,
            // selecting positions 1 to 2 gives start_price 10, end_price 11 and a rise of 1, or 10
            // percent. At position 0 the bar's own close is used and pre_timer is that bar's own
            // date.
            if (i == Startindex)
            {
              if (i > 0)
              {
                var pre_date = listdate[i - 1];
                if (cache_data.ContainsKey(pre_date))
                {
                  var prepric = cache_data[pre_date];
                  result.start_price = prepric[QuoteFields.close].ValueAs<double>();
                }
                else
                {
                  result.start_price = close_value;
                }
                result.pre_timer = pre_date;
              }
              else
              {
                result.start_price = close_value;
                result.pre_timer = date;
              }
              result.start_timer = date;
            }
            if (i == endindex)
            {
              result.end_timer = date;
              result.end_price = close_value;
            }
          }
        }
      }

      result.volume = volume;
      result.money = money;
      result.average = volume > 0 ? (money / volume) : Double.NaN;

      if (result.code.market.IsFutureOrSpot)
      {
        result.average = Double.NaN;
      }

      // Callers replace this period with the pack's candle_period.
      result.period = Periods.day;
      result.rise_amount = result.end_price - result.start_price;
      result.rise_percentage = result.start_price > 0 ? ((result.rise_amount / result.start_price) * 100) : Double.NaN;
      result.hight = Startprice;
      result.low = Endprice;
      result.amplitude = result.start_price > 0 ? (result.hight - result.low) / result.low * 100 : Double.NaN;
      result.rise_count = risecount;
      result.fall_count = fallcount;
      result.no_change_count = nochangecount;
      return result;
    }

    /// <summary>
    /// The index variant of the candle aggregation. It differs from the stock one in these ways: it
    /// sets no pre_timer and no average. Money stays NaN unless at least one bar carries an amount.
    /// </summary>
    private base_statistic_data get_index_candle_statistic_data(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache_data, Int32 Startindex, Int32 endindex)
    {
      List<DateTime> listdate = cache_data.Keys.ToList();
      var result = new index_candle_statisticdata() { type = statistic_type.index_candle, count = endindex - Startindex + 1, code = this.security, name = this.security_name };
      // money starts as NaN, not 0, so that "no amounts at all" can be told apart from a total of
      // zero.
      Double volume = 0, money = double.NaN, Startprice = 0, Endprice = double.NaN;
      double risecount = 0;
      double fallcount = 0;
      double nochangecount = 0;
      if (Startindex < 0)
      {
        Startindex = 0;
      }
      if (listdate.Count <= 0)
      {
        return result;
      }
      if (listdate.Count > 0 && endindex >= listdate.Count)
      {
        endindex = listdate.Count - 1;
      }
      result.count = endindex - Startindex + 1;
      for (var i = Startindex; i <= endindex; ++i)
      {
        if (i < listdate.Count)
        {
          var date = listdate[i];
          if (cache_data.ContainsKey(date))
          {
            var tempdate = cache_data[date];
            var high_value = tempdate[QuoteFields.high].ValueAs<double>();
            var low_value = tempdate[QuoteFields.low].ValueAs<double>();
            var open_value = tempdate[QuoteFields.open].ValueAs<double>();
            var close_value = tempdate[QuoteFields.close].ValueAs<double>();
            var volume_value = tempdate[QuoteFields.transaction_volume].ValueAs<double>();
            var money_value = tempdate[QuoteFields.transaction_amount].ValueAs<double>();

            if (!double.IsNaN(high_value) && !double.IsNaN(low_value))
            {
              Startprice = Math.Max(high_value, Startprice);
              Endprice = double.IsNaN(Endprice) ? low_value : Math.Min(low_value, Endprice);
            }

            if (close_value.Equals(open_value))
            {
              nochangecount++;
            }
            else if (close_value > open_value)
            {
              risecount++;
            }
            else
            {
              fallcount++;
            }

            if (!double.IsNaN(volume_value))
            {
              volume += volume_value;
            }
            if (!double.IsNaN(money_value))
            {
              // The first real amount turns NaN into 0 before adding; later amounts add normally.
              if (double.IsNaN(money))
              {
                money = 0;
              }
              money += money_value;
            }
            if (i == Startindex)
            {
              if (i > 0)
              {
                var pre_date = listdate[i - 1];
                if (cache_data.ContainsKey(pre_date))
                {
                  var prepric = cache_data[pre_date];
                  result.start_price = prepric[QuoteFields.close].ValueAs<double>();
                }
                else
                {
                  result.start_price = close_value;
                }
              }
              else
              {
                result.start_price = close_value;
              }
              result.start_timer = date;
            }
            if (i == endindex)
            {
              result.end_timer = date;
              result.end_price = close_value;
            }
          }
        }
      }

      // Unlike the stock variant, no average is computed and the futures or spot check is skipped.
      result.volume = volume;
      result.money = money;
      result.period = Periods.day;
      result.rise_amount = result.end_price - result.start_price;
      result.rise_percentage = result.start_price > 0 ? ((result.rise_amount / result.start_price) * 100) : Double.NaN;
      result.hight = Startprice;
      result.low = Endprice;
      result.amplitude = result.start_price > 0 ? (result.hight - result.low) / result.low * 100 : Double.NaN;
      result.rise_count = risecount;
      result.fall_count = fallcount;
      result.no_change_count = nochangecount;
      return result;
    }

    /// <summary>
    /// Draws the selection band from rect.Left to rect.Right on the ranctange of every ChartWidget
    /// in chart_grid; children of other types are skipped.
    /// </summary>
    public void add_statistic(Rect rect)
    {
      foreach (var item in this.chart_grid.Children)
      {
        var current_widget = item as ChartWidget;
        if (current_widget != null)
        {
          current_widget._series_pack.parent_canvas.ranctange.can_plot = true;
          current_widget._series_pack.parent_canvas.ranctange.linestart = rect.Left;
          current_widget._series_pack.parent_canvas.ranctange.lineend = rect.Right;
          current_widget._series_pack.parent_canvas.ranctange.replot();
        }
      }
    }

    /// <summary>
    /// Undoes add_statistic by turning off plotting and redrawing the ranctange on each ChartWidget
    /// child.
    /// </summary>
    public void remove_statistic()
    {
      foreach (var item in this.chart_grid.Children)
      {
        var current_widget = item as ChartWidget;
        if (current_widget != null)
        {
          current_widget._series_pack.parent_canvas.ranctange.can_plot = false;
          current_widget._series_pack.parent_canvas.ranctange.replot();
        }
      }
    }

    #region summary
    /// <summary>
    /// Updates the jeton control on the summary chart from the mouse position and the summary
    /// entries. A new bar date triggers a full reload and recalculation. The same date with a
    /// different cursor price only sends a change notification.
    /// </summary>
    private void jetton_logic(List<KeyValuePair<String, summary_value>> dic, double mouse_x)
    {
      var tempdate = (this.chart_which_has_summary_reporter.series_pack as CandlePack).ConvertMouseXToDateTime(mouse_x);
      //step1:获取游标头值
      var pack = (this.chart_which_has_summary_reporter.series_pack as CandlePack)._jeton_control;
      var info = candle_instance.get_instance().get_candle_info(this.group_id);
      if (pack != null)
      {
        // This runs only while the related control is visible and the zoom selection date's year
        // is below 1000.
        if (pack.related_control.IsVisible && info.m_zoom_in_out_sel_date.Year < 1000)
        {
          var cursor_close = double.NaN;
          // Without a "数值" entry the cursor price stays NaN.
          if (dic_ContainsKey(dic, "数值"))
          {
            if (Weldalio.Sdk.ChangeAxisType.change_axis_type == axis_type.平权法.ToString())
            {
              Double percent_value;
              // In 平权法 axis mode the entry is a percentage. The '%' becomes a trailing space that
              // parsing skips. "2.5%" with percent_first_open 20 gives 20 * 1.025 = 20.5. A failed
              // parse leaves 0, so the cursor price equals percent_first_open.
              Double.TryParse(dic_get_value(dic, "数值").string_value.Replace('%', ' '), out percent_value);
              var percent_second = (percent_value) / 100;
              cursor_close = pack.percent_first_open * (1 + percent_second);
            }
            else
            {
              // A failed parse sets cursor_close to 0.
              Double.TryParse(dic_get_value(dic, "数值").string_value, out cursor_close);
            }
          }
          // NaN never equals itself, so a NaN cursor price counts as changed on every call.
          var is_changed = pack.cursor_close != cursor_close;
          pack.cursor_close = cursor_close;
          // The timer is stored before the reload and recalculation, which both run for the new
          // date.
          if (!tempdate.Equals(pack.timer))
          {
            pack.timer = tempdate;
            pack.get_data_from_main_series_data(this.security.market);
            pack.re_calc_jeton(tempdate, this.security.market);
          }
          else
          {
            if (is_changed)
            {
              pack.notify_data_changed();
            }
          }
        }
      }
    }
    #endregion



    #region IDoubleClick
    public event WeldalioDoubleClickHandler WeldalioDoubleClick;
    public void InvokeTitleBorDataNotify(TitleBarDataNotifyEventArgs e)
    {
    }

    #endregion
    

    #region 拖拽 K线

    /// <summary>
    /// Forwards a drag offset to the candle pack; trend charts, and candle groups without a
    /// navigator, ignore it.
    /// </summary>
    public void drag_chart_group(Int32 offset)
    {
      if (this.family == chart_family.candle)
      {
        if (this._candle_navi != null)
        {
          (this._candle_navi.series_pack as CandlePack).drag_candle(offset);
        }
      }
    }

    #endregion

    #region 周期切换
    /// <summary>
    /// Selects the first item whose Tag equals module_period; if no item matches, the selection is
    /// left unchanged.
    /// </summary>
    public void set_sel_period_by_peiod(ComboBox cb, Period module_period)
    {
      // The flag stays set only while items are being selected and is cleared afterwards.
      this.is_setting_period_combobox = true;

      // Every item must be a ComboBoxItem whose Tag casts to Period, or the loop throws.
      foreach (ComboBoxItem item in cb.Items)
      {
        if ((Period)(item.Tag) == module_period)
        {
          item.IsSelected = true;
          break;
        }
      }

      this.is_setting_period_combobox = false;
    }
    #endregion
  }
}
