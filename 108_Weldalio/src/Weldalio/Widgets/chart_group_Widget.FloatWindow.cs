/*
 * Drives the crosshair, the summary float box and the per-chart title bars of a chart group as the
 * mouse moves. on_mouse_move sends each move through update_cross_and_slider, which places the
 * crosshair on grid_mask and raises _event_move_cross with a date pair. It then calls
 * IndexTopBarDataUpate and mouse_move_update, which fetch summary lists from the reporting chart
 * and push them to the float box and the title bars. replied_update_slider and
 * to_update_float_window repeat this from the mouse position stored on grid_mask, and
 * update_float_window does it for an explicit date. Summary data travels as ordered key/value
 * lists searched by label with the dic_ helpers, and the last list shown is kept in
 * summary_dictionary for later refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.Widgets
{
  /// <summary>
  /// 序列集合
  /// </summary>
  public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IProductTypeSettable, IWeekEventListenerNode
  {
    #region 窗口方法
    /// <summary>
    /// 跟新十字光标和阳烛图指示器
    /// </summary>
    public void update_cross_and_slider()
    {
      // While the crossline option is off, the crosshair, the report and the slider are all left
      // untouched.
      if (!menu_is_show_cross_line)
      {
        return;
      }
      // Moves are ignored while the parent window is not under the mouse; a widget with no parent
      // window always goes on.
      if (ParentWindow != null && !ParentWindow.IsMouseOver)
      {
        return;
      }
      // NaN and a negative index mark that no candle column has been picked yet in this call.
      double my_pos = double.NaN;
      int cur_sel_box = -9999;
      Point pos = System.Windows.Input.Mouse.GetPosition(grid_mask);

      // Outside the chart grid the mask hides its lines. Listeners are told to hide the cross only
      // while the mouse is still over this widget.
      if (is_out_chart_grid(pos))
      {
        grid_mask.hide_all();
        if (this._event_show_hide_cross != null && this.IsMouseOver)
        {
          _event_show_hide_cross(false);
        }
        return;
      }

      // Only the first visible chart whose canvas spans the mouse Y is handled; every branch
      // inside returns, so later charts are never visited.
      foreach (ChartWidget iter_chart in this.chart_grid.Children)
      {

        if (iter_chart.IsVisible)
        {
          Point chart_container_pos = Mouse.GetPosition(iter_chart.core_chart.canvas);
          if ((chart_container_pos.Y >= 0) && (chart_container_pos.Y <= iter_chart.core_chart.canvas.ActualHeight))
          {
            DateTime tick = new DateTime();

            // nn is the trend-chart X that the crosshair snaps to; the date below is computed
            // separately from the raw mouse X.
            double nn = grid_mask.GetTrendCurMouseX(pos.X, false);

            report_data rd;
            if (family == chart_family.quotation || family == chart_family.trade)
            {
              grid_mask.move_cross_and_star_location(nn, pos.Y, true);

              // Converts the mouse X to a 0..1 ratio across the plot area by removing the widths
              // of jihe_area and the Y axis area. Example: X 300, widths 40 and 60, plot width 400
              // gives (300-40-60)/400 = 0.5.
              double data_x_pos = (chart_container_pos.X - iter_chart.core_chart.canvas.jihe_area.Width - iter_chart.core_chart.canvas.axis_y_area.Width) / iter_chart.core_chart.canvas.plot_area.Width;

              tick = iter_chart.core_chart.canvas.axis_x.ratio_to_value(data_x_pos);
              var tick1 = iter_chart.core_chart.canvas.axis_x.ratio_to_value(data_x_pos);
              // Subtracting the seconds of the same value truncates the date to whole minutes,
              // e.g. 10:31:45 becomes 10:31:00.
              tick = tick.Add(new TimeSpan(0, 0, -tick1.Second));//slider不要秒

              // Past the last data point the date is clamped to the main series' last time, so the
              // slider never points beyond the data.
              if (tick > iter_chart.core_chart.canvas.main_series.GetLastTime())
              {
                tick = iter_chart.core_chart.canvas.main_series.GetLastTime();
              }

              if (_event_move_cross != null)
              {
                // A default date means no time was resolved, so listeners get the year-1 sentinel
                // for both ends instead of a real range.
                if (tick == new DateTime())
                {
                  _event_move_cross(new DateTime(1, 1, 1), new DateTime(1, 1, 1), Periods.trend, false);
                }
                else
                {
                  // The event carries the previous axis point and the current one, as produced by
                  // get_pre_datetime.
                  _event_move_cross(get_pre_datetime(tick), tick, Periods.trend, false);
                }
              }
            }

            if (family == chart_family.candle)
            {
              // Candle mode reads the period and index settings from the navigator's series pack;
              // without a navigator nothing more is done.
              if (_candle_navi == null)
              {
                return;
              }
              var config_pack = _candle_navi.series_pack.config_index;
              bool is_over_day = _candle_navi.series_pack.candle_period.IsOverDay;

              // Picks the candle column under the mouse and snaps the crosshair X to that column,
              // so the cross moves from bar to bar instead of following the mouse exactly.
              if (double.IsNaN(my_pos) || cur_sel_box < 0)
              {
                cur_sel_box = grid_mask.get_cur_mouse_x_index(pos.X);
                my_pos = grid_mask.get_cur_mouse_x_by_index(cur_sel_box, false);
              }

              grid_mask.move_cross_and_star_location(my_pos, pos.Y, true);

              // The report is requested by column index, with the period's over-day flag passed
              // along.
              rd = grid_mask.new_request_report_data_with_index(iter_chart.core_chart.canvas, cur_sel_box, chart_container_pos.Y, is_over_day);
              if (rd != null)
              {
                rd.apply(grid_mask);
              }
              // slider
              if (_event_move_cross != null)
              {
                BaseSeries fst = iter_chart.core_chart.canvas.serieses.First();
                // Clamps the index to the last X-axis point, so a mouse to the right of the newest
                // bar reports that bar.
                if (cur_sel_box >= fst.parent_canvas.axis_x.get_count())
                {
                  cur_sel_box = fst.parent_canvas.axis_x.get_count() - 1;
                }
                if (cur_sel_box < fst.parent_canvas.axis_x.get_count())
                {
                  // A date read from the slider position takes precedence; only when it is empty
                  // does the date come from the X axis at the column index.
                  string date = get_cur_sel_date_by_slider_x();
                  if (String.IsNullOrEmpty(date))
                  {
                    tick = fst.parent_canvas.axis_x.index_to_value(cur_sel_box);
                    _event_move_cross(get_pre_datetime(tick), tick, _candle_navi.series_pack.candle_period, false);
                  }
                  else
                  {
                    var pk = _candle_navi.series_pack;
                    DateTime wente = pk.get_data_time(date);
                    _event_move_cross(get_pre_datetime(wente), wente, _candle_navi.series_pack.candle_period, false);
                  }
                }
              }
              return;
            }
            // Reached for the quotation and trade families, and for any other family with the
            // default tick; it then returns without visiting other charts.
            rd = grid_mask.new_request_report_data(iter_chart.core_chart.canvas, tick, chart_container_pos.Y);
            if (rd != null)
            {
              rd.apply(grid_mask);
            }
            return;
          }
        }
      }
      // When no chart canvas matched, the mouse is over a top panel or a gap between charts, and
      // in every such case the mask is hidden.
      foreach (ChartWidget iter_chart in this.chart_grid.Children)
      {
        if (iter_chart.IsVisible)
        {
          Point chart_container_pos = Mouse.GetPosition(iter_chart.core_chart.top_panel);
          if ((chart_container_pos.Y >= 0) && (chart_container_pos.Y <= iter_chart.core_chart.top_panel.ActualHeight))
          {
            grid_mask.hide_all();
            return;
          }
        }
      }
      grid_mask.hide_all();
    }

    /// <summary>
    /// 获取cur_sel_box对应的日期外加前一个日期
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    DateTime get_pre_datetime(DateTime time)
    {
      ChartCanvas cc = grid_mask.main_grid_plot_canvas;

      // Maps the time to its X-axis index and returns the value one index earlier. Example: a time
      // at index 5 returns the time at index 4; at index 0 or below the input comes back
      // unchanged.
      int index = cc.axis_x.value_to_index(time);
      if (index <= 0)
      {
        return time;
      }
      return cc.axis_x.index_to_value(index - 1);
    }

    /// <summary>
    /// 浮动窗口和ui更新
    /// </summary>
    /// <param name="position"></param>
    private void mouse_move_update(Point position)
    {
      // Summary data is fetched only while the crossline is on and a chart reports the summary,
      // but the float box position is updated on every move.
      if (menu_is_show_cross_line && chart_which_has_summary_reporter != null)
      {
        UpdateUiInfo(position);
      }

      FloatWindowLocationUpdate(position);
    }



    /// <summary>
    /// 层叠显示
    /// </summary>
    private void replied_updatefloat()
    {
      // Rebuilds the float box from the mouse position stored on grid_mask rather than the live
      // mouse, so it can run without a mouse event.
      if (chart_which_has_summary_reporter == null)
      {
        return;
      }
      if (!menu_is_show_cross_line)
      {
        return;
      }
      List<KeyValuePair<string, summary_value>> DicData = new List<KeyValuePair<string, summary_value>>();


      foreach (ChartWidget iter_chart in this.chart_grid.Children)
      {
        if (iter_chart.IsVisible)
        {
          // The stored mask position is translated into the first visible chart's canvas; only
          // that chart is used, because of the break below.
          Point dst_pos = new Point(grid_mask.mouse_x_value, grid_mask.mouse_y_value);
          dst_pos = grid_mask.TranslatePoint(dst_pos, iter_chart.core_chart.canvas);

          SecuritySeriesPack pack = chart_which_has_summary_reporter.series_pack;
          if (pack is CandlePack)
          {
            // Candle packs look up by X and Y and then have the entries handled by remove_ma_value
            // stripped; other packs look up by X alone.
            DicData = (pack as CandlePack).summary_from_position(dst_pos.X, dst_pos.Y);
            DicData = remove_ma_value(DicData, pack as CandlePack);
          }
          else
          {
            DicData = chart_which_has_summary_reporter.summary_from_position(dst_pos.X);
          }

          break;
        }
      }
      // If no chart is visible the list stays empty, and both float updates and summary_dictionary
      // receive that empty list.
      UpdateFloatWindowForYData(DicData);
      UpdateFloatWindow(DicData);
      summary_dictionary = DicData;
    }

    /// <summary>
    /// 只更新slider
    /// </summary>
    public void replied_update_slider()
    {
      if (!menu_is_show_cross_line)
      {
        return;
      }
      if (ParentWindow != null && !ParentWindow.IsMouseOver)
      {
        return;
      }

      // Uses the same chart and family selection as update_cross_and_slider, but per-chart
      // positions come from grid_mask's stored mouse values. The crosshair is not moved and
      // _event_move_cross is not raised.
      int cur_sel_box = -9999;
      Point pos = System.Windows.Input.Mouse.GetPosition(grid_mask);
      if (is_out_chart_grid(pos))
      {
        grid_mask.hide_all();
        return;
      }
      foreach (ChartWidget iter_chart in this.chart_grid.Children)
      {
        if (iter_chart.IsVisible)
        {
          Point chart_container_pos = new Point(grid_mask.mouse_x_value, grid_mask.mouse_y_value);
          chart_container_pos = grid_mask.TranslatePoint(chart_container_pos, iter_chart.core_chart.canvas);
          if ((chart_container_pos.Y >= 0) && (chart_container_pos.Y <= iter_chart.core_chart.canvas.ActualHeight))
          {
            DateTime tick = new DateTime();
            report_data rd;

            if (family == chart_family.quotation || family == chart_family.trade)
            {
              // Same ratio and whole-minute truncation as in update_cross_and_slider, clamped to
              // the main series' last time.
              double data_x_pos = (chart_container_pos.X - iter_chart.core_chart.canvas.jihe_area.Width - iter_chart.core_chart.canvas.axis_y_area.Width) / iter_chart.core_chart.canvas.plot_area.Width;
              tick = iter_chart.core_chart.canvas.axis_x.ratio_to_value(data_x_pos);
              tick = tick.Add(new TimeSpan(0, 0, -iter_chart.core_chart.canvas.axis_x.ratio_to_value(data_x_pos).Second));//slider不要秒

              if (tick > iter_chart.core_chart.canvas.main_series.GetLastTime())
              {
                tick = iter_chart.core_chart.canvas.main_series.GetLastTime();
              }
              
            }

            if (family == chart_family.candle)
            {
              if (_candle_navi == null)
              {
                return;
              }
              var config_pack = _candle_navi.series_pack.config_index;
              bool is_over_day = _candle_navi.series_pack.candle_period.IsOverDay;

              if (cur_sel_box < 0)
              {
                // The column index here comes from the X already translated into the chart canvas,
                // not from the mask X that update_cross_and_slider uses.
                cur_sel_box = grid_mask.get_cur_mouse_x_index(chart_container_pos.X);
              }
              rd = grid_mask.new_request_report_data_with_index(iter_chart.core_chart.canvas, cur_sel_box, chart_container_pos.Y, is_over_day);
              if (rd != null)
              {
                rd.apply(grid_mask);
              }

              return;
            }
            rd = grid_mask.new_request_report_data(iter_chart.core_chart.canvas, tick, chart_container_pos.Y);
            if (rd != null)
            {
              rd.apply(grid_mask);
            }
            return;
          }
        }
      }
      grid_mask.hide_all();
    }
    /// <summary>
    /// 只刷新浮动窗口
    /// </summary>
    public void to_update_float_window()
    {
      // This widget-relative position feeds only the title bars; the float box reads the position
      // stored on grid_mask.
      Point position = Mouse.GetPosition(this);

      ///load line and slider
      replied_update_slider();

      if (menu_is_show_cross_line && chart_which_has_summary_reporter != null)
      {
        IndexTopBarDataUpate(position, menu_is_show_cross_line);
      }
      replied_updatefloat();
    }
    public void on_mouse_move(object sender, MouseEventArgs e)
    {
      // Moves over the index selection combo box are ignored, which leaves the crosshair where it
      // was.
      if (IndexSetCombox.IsMouseOver)
      {
        return;
      }

      if (this.ParentWindow != null && !this.ParentWindow.IsMouseOver)
      {
        return;
      }

      Point position = e.GetPosition(grid_mask);
      // For the strength, money-effect and offshore-funds cross line types the mask handles the
      // move itself. The normal crosshair, title bar and float updates are skipped.
      if (grid_mask.crossline_type == cross_line_type.strength
        || grid_mask.crossline_type == cross_line_type.money_effect
        || grid_mask.crossline_type == cross_line_type.offshore_funds)
      {
        grid_mask.OnPanMianAnlalysisMouseMove(position);
        return;
      }

      // A horizontal move of 2 pixels or more from last_position clears the zoom-selected date
      // back to year 1; years above 1000 count as set. last_position is not updated here.
      var deltaX = (int)last_position.X - position.X;
      if (Math.Abs(deltaX) >= 2)
      {

        var candle_info = candle_instance.get_instance().get_candle_info(group_id);
        if (candle_info.m_zoom_in_out_sel_date.Year > 1000)
        {
          candle_info.m_zoom_in_out_sel_date = new DateTime(1, 1, 1);
        }

      }

      ///load line and slider
      update_cross_and_slider();

      // Refreshes the title bars of the non-reporting charts; the reporting chart's float box is
      // refreshed by mouse_move_update below.
      if (menu_is_show_cross_line && chart_which_has_summary_reporter != null)
      {
        IndexTopBarDataUpate(position, menu_is_show_cross_line);
      }

      mouse_move_update(position);
    }

    private void IndexTopBarDataUpate(Point position, bool is_show_cross_line)
    {
      var date_time = new DateTime();
      List<KeyValuePair<string, summary_value>> DicData = new List<KeyValuePair<string, summary_value>>();

      // Each chart is handled on its own except for the date, which is resolved once from the
      // first chart that yields a valid one.
      double my_pos = position.X;
      foreach (ChartWidget iter_chart in this.chart_grid.Children)
      {
        // The summary-reporting chart feeds the float box instead, and volume charts get no title
        // bar update here.
        if (!iter_chart.is_summary_reporter && !(iter_chart.series_pack is VolumePack))
        {
          if (iter_chart.IsVisible)
          {
            if (is_show_cross_line)
            {
              // With the crossline on, each chart's own mask X replaces the passed position.
              my_pos = iter_chart.series_pack.parent_canvas.mask.mouse_x_value;
            }

            // Years below 1000 mark an unresolved date. Charts visited before a date resolves are
            // skipped, and the first valid date is also stored in candle_date_time.
            if (date_time.Year < 1000)
            {
              date_time = iter_chart.get_date_time(my_pos);
              if (date_time.Year < 1000)
              {
                continue;
              }
              candle_date_time = date_time;
            }

            // Candle charts are looked up by the shared date, so every pane reports the same bar;
            // other families use the X position.
            if (iter_chart.series_pack.family == chart_family.candle)
            {
              DicData = iter_chart.summary_from_position(date_time);
            }
            else
            {
              DicData = iter_chart.summary_from_position(my_pos);
            }

            update_chart_Widget_ui(iter_chart, DicData);
          }
        }
      }
    }

    /// <summary>
    /// 改变浮动窗口的位置
    /// </summary>
    /// <param name="position"></param>
    private void FloatWindowLocationUpdate(Point position)
    {
      double posx = position.X;
      // Acts when the box is fixed, or when it is movable and a reset is pending; otherwise a
      // movable box is left alone.
      if ((!is_can_move_float) || (is_can_move_float && is_need_rest_float_window))
      {
        // A hidden box is not moved.
        if (this.summary_box.Visibility != Visibility.Visible)
        {
          return;
        }

        // A pending reset is consumed once and places the box back at the default movable margin.
        if (is_can_move_float)//new 新增条件
        {
          is_need_rest_float_window = false;
          this.summary_box.Margin = new Thickness(58, 64, 0, 0);
        }


        if (!is_can_move_float)
        {
          // A fixed box whose left margin lies past the root grid width is pulled back to the
          // default fixed margin.
          if (this.root_grid.ActualWidth < this.summary_box.Margin.Left)
          {
            this.summary_box.Margin = new Thickness(58, 40, 0, 0);
          }
        }

        double new_L = 0;
        double new_T = 0;
        // Default margins are 64 top and 60 left for a movable box, and 40 top and 58 left for a
        // fixed one.
        var new_T_offset = this.is_can_move_float ? 64 : 40;

        var new_L_offset = this.is_can_move_float ? 60 : 58;

        // Moves the box to the side away from the mouse. Example: width 1000, box 200, fixed
        // offset 58. An X above 740 puts the box at left 58, an X at or below 260 puts it at
        // 1000-58-200 = 742, and an X in between leaves it where it is.
        if (posx > (this.ActualWidth - this.summary_box.ActualWidth - new_L_offset - 2))    //判断当前坐标是否到达左侧浮动窗口的优化
        {
          new_L = new_L_offset;
          new_T = new_T_offset;
          this.summary_box.Margin = new Thickness(new_L, new_T, 0, 0);
        }
        else if (posx <= new_L_offset + this.summary_box.ActualWidth + 2)   //判断当前坐标是否到达右侧浮动窗口的优化
        {
          // A box narrower than 30 is treated as 160 wide when it is placed.
          new_L = this.ActualWidth - new_L_offset - (this.summary_box.ActualWidth < 30 ? 160 : this.summary_box.ActualWidth);
          new_T = new_T_offset;
          this.summary_box.Margin = new Thickness(new_L, new_T, 0, 0);
        }
        else if (this.summary_box.ActualWidth < 30 && posx <= new_L_offset + 160 + 2)
        {
          new_L = this.ActualWidth - new_L_offset - (this.summary_box.ActualWidth < 30 ? 160 : this.summary_box.ActualWidth);
          new_T = new_T_offset;
          this.summary_box.Margin = new Thickness(new_L, new_T, 0, 0);
        }

        // A movable box's margin is shifted right by the width of the dock grid's first column.
        if (is_can_move_float)
        {
          this.summary_box.Margin = new Thickness(summary_box.Margin.Left + this._dock_grid.ColumnDefinitions[0].ActualWidth, summary_box.Margin.Top, summary_box.Margin.Right, summary_box.Margin.Bottom);
        }
      }
    }

    /// <summary>
    /// 跟新左右键导致的历史的走势
    /// </summary>
    /// <param name="mouse_x"></param>
    void HistoryTrendUpdate(double mouse_x)
    {
      // Runs once per left or right key press, since the flag is cleared whether or not a history
      // trend is shown. The cast expects the reporting chart to hold a CandlePack, as it does
      // where UpdateUiInfo calls this.
      if (_is_candle_key_down_left_or_right)
      {
        KeyValuePair<DateTime, bool> arg = (chart_which_has_summary_reporter.series_pack as CandlePack).HistoryMouseXToDateTime(mouse_x);
        if (arg.Key != new DateTime() && _history_window != null)
        {
          if ((_history_window as WeldalioWindow).IsVisible)
          {
            show_history_trend(arg);
          }
        }
        _is_candle_key_down_left_or_right = false;
      }
    }

    /// <summary>
    /// 更新浮动窗口的位置 层叠显示
    /// </summary>
    /// <param name="DataDic"></param>
    public void UpdateFloatWindowForYData(List<KeyValuePair<string, summary_value>> DataDic)
    {
      // Targets candle-family charts under the mouse whose pack is not a CandlePack; their 数值
      // entry is rewritten to the Y value under the mouse.
      foreach (ChartWidget iter_chart in chart_grid.Children)
      {
        if (iter_chart.IsMouseOver && iter_chart != null && (
          iter_chart.series_pack.family == chart_family.candle &&
          !(iter_chart.series_pack is CandlePack)))
        {
          update_float_window_for_ydata(iter_chart, DataDic);
        }
      }
    }

    private void UpdateUiInfo(Point position)
    {
      if (chart_which_has_summary_reporter == null)
      {
        return;
      }
      double mouse_x_position = position.X;
      List<KeyValuePair<string, summary_value>> DicData;
      SecuritySeriesPack pack = chart_which_has_summary_reporter.series_pack;
      // Candle packs use the mouse Y on the reporter's canvas as well as the passed X.
      if (pack != null && pack is CandlePack)
      {
        Point pos = Mouse.GetPosition(chart_which_has_summary_reporter.core_chart.canvas);
        DicData = (pack as CandlePack).summary_from_position(mouse_x_position, pos.Y);

        // Bar highlighting needs all of these: the kxyd menu on, a candle quotation group, one of
        // the listed markets, a daily period and a non-empty summary. The first entry's date is
        // then highlighted on the linked canvas.
        if (menu_is_show_kxyd && family == chart_family.candle && is_quotation_chart_group 
          // 只有特定的产品我们才加入K线用快捷键显示涨跌
          && (security.Market.IsOneOfShanghaiShenzhenStockA
          ||  security.Market.IsOneOf(Core.Markets.ShanghaiIndex, Core.Markets.JalsavanTreeIndustry, Core.Markets.ShenzhenIndex, Core.Markets.JalsavanIndex))
          )
        {
          if (_candle_navi != null && DicData != null && DicData.Count > 0
            && (_candle_navi.series_pack as CandlePack).candle_period == Weldalio.Core.Periods.day)
          {
            DateTime? value = null;
            value = DicData[0].Value.date_time;
            chart_which_has_summary_reporter.core_chart.canvas.mask.link_canvas.HighTime(value);
          }
        }

        // Quotation groups fill the top bar and keep every entry. Other groups drop the entries
        // that remove_ma_value removes before the float box sees them.
        if (chart_style_type == ChartGroupType.quotation)
        {
          mulityTopBarUpdate(DicData);
        }
        else
        {
          DicData = remove_ma_value(DicData, pack as CandlePack);
        }

        // jetton_logic and HistoryTrendUpdate run only for candle packs, with the raw mouse X.
        jetton_logic(DicData, mouse_x_position);
        HistoryTrendUpdate(mouse_x_position);
      }
      else
      {
        DicData = chart_which_has_summary_reporter.summary_from_position(mouse_x_position);
      }

      // A trade chart with no summary at the mouse falls back to the latest selected date and
      // passes it to the trade helper, but only if that date is after 1970.
      if (family == chart_family.trade && DicData.Count <= 0)
      {
        DateTime command = get_latest_sel_date();
        if (command.Year > 1970)
        {
          ((chart_which_has_summary_reporter.series_pack as TradeTrendAndMaPack).SetTradeHelper(command));
        }
      }

      // The Y-value entries are patched before the float window is rebuilt, and the final list is
      // kept in summary_dictionary for later refreshes.
      UpdateFloatWindowForYData(DicData);
      UpdateFloatWindow(DicData);
      summary_dictionary = DicData;
    }
    ///<summary>
    /// 浮动窗口指标更新
    /// </summary>
    /// <param name="dic"></param>
    public void mulityTopBarUpdate(List<KeyValuePair<string, summary_value>> dic)
    {
      string security_font_color = Helpers.GetSelfStockBrushColorKey(this.security);
      this.security_name_lab.Content = security_name.Trim();
      ContentControlExtension.SetForegroundKey(this.security_name_lab, security_font_color);//设置证券字体的颜色

      // title_ma_panel is topped up to three TextBlocks. Only the leading ones are filled
      // below, and the rest are cleared.
      for (int i = title_ma_panel.Children.Count; i < 3; i++)         //指标抬头的更新
      {
        TextBlock this_block = new TextBlock();
        TextBlockExtension.SetFontSizeKey(this_block, FontKeys.Smallest);
        title_ma_panel.Children.Add(this_block);
        this_block.Margin = new Thickness(0, 0, 12, 0);
      }

      List<summary_value> dicData = new List<summary_value>();

      summary_value SummaryClose = null;
      summary_value SummaryRange = null;
      summary_value SummaryVolume = null;

      // Entries are matched by exact key and fill the slots in the fixed order 收盘, 涨幅, 成交量. A
      // missing entry is skipped, so later values move up one slot.
      if (dic_try_get_value(dic, "收盘", ref SummaryClose))
      {
        dicData.Add(SummaryClose);
      }

      if (dic_try_get_value(dic, "涨幅", ref SummaryRange))
      {
        dicData.Add(SummaryRange);
      }

      if (dic_try_get_value(dic, "成交量", ref SummaryVolume))
      {
        dicData.Add(SummaryVolume);
      }

      int temp = 0;
      foreach (summary_value value in dicData)
      {
        TextBlock blk = this.title_ma_panel.Children[temp] as TextBlock;
        blk.Text = value.string_value;
        // An empty custom color uses the entry's theme resource key. Otherwise the color string is
        // converted to a brush, which is skipped when the current brush already prints as that
        // string.
        if (value.diy_color_str.Length == 0)
        {
          TextBlockExtension.SetForegroundKey(blk, value.foreground_resource_key);
        }
        else
          if (!blk.Foreground.ToString().Equals(value.diy_color_str))
        {
          Brush color = (Brush)con.ConvertFromString(value.diy_color_str);
          blk.Foreground = color;
        }
        temp++;
      }

      // Slots past the filled ones are blanked, including any beyond the first three.
      for (int i = temp; i < title_ma_panel.Children.Count; i++)
      {
        TextBlock no_brush_value = this.title_ma_panel.Children[i] as TextBlock;
        no_brush_value.Text = string.Empty;
      }
    }

    /// <summary>
    /// 更新浮动窗口的二级光标
    /// </summary>
    /// <param name="mouse_over_chart"></param> 
    /// <param name="DicDtat"></param> 
    private void update_float_window_for_ydata(ChartWidget mouse_over_chart, List<KeyValuePair<string, summary_value>> DicDtat)
    {
      Point dst_pos = new Point(0, grid_mask.mouse_y_value);
      dst_pos = grid_mask.TranslatePoint(dst_pos, mouse_over_chart.core_chart.canvas);

      // Converts the mask Y into a 0..1 ratio up the plot area, clamped at 0 from below only.
      // Example: axis area height 200, plot top 10, plot height 200 and canvas Y 60 give
      // (200-60+10)/200 = 0.75.
      double y_pos = (mouse_over_chart.core_chart.canvas.axis_y_area.Height - dst_pos.Y + mouse_over_chart.core_chart.canvas.plot_area.TopLeft.Y) / mouse_over_chart.core_chart.canvas.plot_area.Height;

      y_pos = Math.Max(0, y_pos);


      if (dic_ContainsKey(DicDtat, "数值"))
      {
        summary_value value = dic_get_value(DicDtat, "数值");

        string cur_sel_data;
        // The entry gets the axis text for that ratio, and a minus sign in the text selects the
        // fall color, anything else the rise color. The summary_value object itself is changed, so
        // every list holding it sees the new text.
        cur_sel_data = mouse_over_chart.core_chart.canvas.axis_y.value_to_text(mouse_over_chart.core_chart.canvas.axis_y.ratio_to_value(y_pos), false);
        value.string_value = cur_sel_data;

        //目前按照K线中，收盘价变是否正值，来确定该浮动窗口上数据的正负值
        if (value.string_value.IndexOf("-") >= 0)
        {
          value.foreground_resource_key = BrushKeys.DataFall;
        }
        else
        {
          value.foreground_resource_key = BrushKeys.DataRise;
        }
      }
    }

    public void update_y_value_candle_float_window()
    {
      try
      {
        summary_value candle_close = null;
        string date_time = string.Empty;

        // Only when a 收盘 entry exists is the 数值 entry replaced by the close value and the box
        // redrawn.
        if (dic_try_get_value(summary_dictionary, "收盘", ref candle_close))
        {
          // The scan leaves i at the 数值 position, or at the last index when there is none, and the
          // key check below then rejects it.
          int i = -1;
          foreach (var dic in this.summary_dictionary)
          {
            i++;
            if (dic.Key == "数值")
            {
              break;
            }
          }
          if (summary_dictionary[i].Key == "数值")
            summary_dictionary[i] = new KeyValuePair<string, summary_value>("数值", candle_close);
          update_summary_box_UI();
        }
      }
      catch (Exception ex)
      {
      }
    }


    /// <summary>
    /// 更新浮动窗口
    /// </summary>
    /// <param name="date_time"></param>
    /// <param name="mouse_x"></param>
    public string update_float_window(DateTime date_time, double mouse_x)
    {
      string popular_tip = string.Empty;
      candle_date_time = date_time;
      // The summary-reporting chart fills summary_dictionary and the tooltip, and other visible
      // non-volume charts get title bar and Y-value updates. Those Y updates read
      // summary_dictionary as it stands then, so they see this call's data only for charts after
      // the reporter in Children.
      foreach (ChartWidget iter_chart in chart_grid.Children)
      {
        if (iter_chart.is_summary_reporter)
        {
          if (iter_chart.series_pack is CandlePack)
          {
            List<KeyValuePair<string, summary_value>> DataDic = iter_chart.summary_from_position(date_time);

            summary_value isoveBetween = null;
            // For candle packs the tooltip takes the 数值 text only while the mouse is over the
            // reporting chart; otherwise it stays empty.
            if (dic_try_get_value(DataDic, "数值", ref isoveBetween) && iter_chart.IsMouseOver)
            {
              popular_tip = isoveBetween.string_value;
            }
            // A copy of the list becomes summary_dictionary, and an empty result leaves the
            // previous dictionary in place.
            update_candle_summary_dictionary(DataDic);

            if (iter_chart.series_pack is CandlePack)
            {
              jeton_control jc = (iter_chart.series_pack as CandlePack)._jeton_control;
              if (jc != null && jc.related_control.IsVisible)
              {
                candle_info ci = candle_instance.get_instance().get_candle_info(this.group_id);
                // Jeton data is recomputed only when the date differs from the control's stored
                // timer and no zoom date is selected, so the same date is never worked out twice
                // in a row.
                if (!date_time.Equals(jc.timer) && ci.m_zoom_in_out_sel_date.Year < 1000)
                {
                  jc.timer = date_time;
                  jc.get_data_from_main_series_data(security.Market);
                  jc.re_calc_jeton(date_time, security.Market);
                }
              }
            }

            // Same one-shot history-trend step as HistoryTrendUpdate, but it uses this chart's
            // pack.
            if (_is_candle_key_down_left_or_right)
            {
              KeyValuePair<DateTime, bool> arg = (iter_chart.series_pack as CandlePack).HistoryMouseXToDateTime(mouse_x);
              if (arg.Key != new DateTime() && _history_window != null)
              {
                if (_history_window.IsVisible)
                {
                  show_history_trend(arg);
                }
              }
              _is_candle_key_down_left_or_right = false;
            }
          }
          else
          {
            summary_dictionary = iter_chart.summary_from_position(date_time);
            summary_value isoveBetween = null;
            // Non-candle reporters take their tooltip from the 最新 entry.
            if (dic_try_get_value(summary_dictionary, "最新", ref isoveBetween) && iter_chart.IsMouseOver)
            {
              popular_tip = isoveBetween.string_value;
            }
          }

          // Quotation and product groups leave the box's visibility as it is; other groups show
          // it.
          if (!(chart_style_type == ChartGroupType.quotation || chart_style_type == ChartGroupType.product))
          {
            summary_box.Visibility = Visibility.Visible;
          }
        }
        else if (iter_chart.series_pack.GetType() != typeof(VolumePack) && iter_chart.IsVisible)
        {
          UpdateFloatWindowForYData(summary_dictionary);

          List<KeyValuePair<string, summary_value>> DataDic = iter_chart.summary_from_position(date_time);
          update_chart_Widget_ui(iter_chart, DataDic);
        }
      }

      this.update_summary_box_UI();

      double new_L = 0;
      double new_T = 0;
      var new_T_offset = this.is_can_move_float ? 64 : 40;
      new_T = new_T_offset;

      var new_L_offset = 58;

      // Only a fixed box is repositioned here. It uses the same side-switching rule as
      // FloatWindowLocationUpdate, but a box narrower than 10 is treated as 188 wide.
      if (!is_can_move_float)
      {
        if (mouse_x > (this.ActualWidth - this.summary_box.ActualWidth - new_L_offset - 2))    //判断当前坐标是否到达左侧浮动窗口的优化
        {
          new_L = new_L_offset;
          this.summary_box.Margin = new Thickness(new_L, new_T, 0, 0);
        }
        else if (mouse_x <= new_L_offset + this.summary_box.ActualWidth + 2)  //判断当前坐标是否到达右侧浮动窗口的优化
        {
          new_L = this.ActualWidth - new_L_offset - (this.summary_box.ActualWidth < 10 ? 188 : this.summary_box.ActualWidth);
          this.summary_box.Margin = new Thickness(new_L, new_T, 0, 0);
        }
      }

      return popular_tip;
    }

    /// <summary>
    /// 更新图表的UI
    /// </summary>
    /// <param name="iter_chart"></param>
    /// <param name="summary_dic"></param>
    public void update_chart_Widget_ui(ChartWidget iter_chart, List<KeyValuePair<string, summary_value>> summary_dic)
    {
      // Null or empty lists leave the title bar as it was.
      if (summary_dic == null)
      {
        return;
      }
      if (summary_dic.Count == 0)
      {
        return;
      }
      TitleBarDataNotifyEventArgs arg = new TitleBarDataNotifyEventArgs();
      summary_value value = new summary_value("", "", SeriesMark.None, "", string.Empty, false);
      foreach (KeyValuePair<string, summary_value> item in summary_dic)
      {
        summary_value summary = item.Value;
        // Each entry becomes one unnamed field whose text is the key followed by the value, and it
        // keeps the value's colors and mark.
        value = new summary_value(item.Key.ToString() + summary.string_value, summary.foreground_resource_key, summary.show_mark, summary.diy_color_str, String.Empty, false);
        arg.NoIndexListDataDic.Add(new KeyValuePair<string, FieldValue>(String.Empty, new FieldValue(value)));
      }
      if (iter_chart.core_chart.titleConfig != null)//更新标题栏数据
      {
        iter_chart.core_chart.titleConfig.ApplyData(null, arg);
        // CandleMainPack charts also get their label margins reset after the new data is applied.
        if (iter_chart.series_pack is CandleMainPack)
        {
          iter_chart.core_chart.titleConfig.reset_label_margin();
        }
      }
    }

    public bool dic_try_get_value(List<KeyValuePair<string, summary_value>> dic, string key, ref summary_value value)
    {
      // A linear scan that returns the first exact key match; on a miss, value is left as passed
      // in.
      foreach (KeyValuePair<string, summary_value> iter in dic)
      {
        if (iter.Key == key)
        {
          value = iter.Value;
          return true;
        }
      }
      return false;
    }
    public bool dic_ContainsKey(List<KeyValuePair<string, summary_value>> dic, string key)
    {
      // Matches when the key occurs anywhere inside an entry's key, not only on exact equality.
      foreach (KeyValuePair<string, summary_value> iter in dic)
      {
        if (iter.Key.Contains(key))
        {
          return true;
        }
      }
      return false;
    }
    public summary_value dic_get_value(List<KeyValuePair<string, summary_value>> dic, string key)
    {
      // Returns the first exact match, or null when the key is absent.
      foreach (KeyValuePair<string, summary_value> iter in dic)
      {
        if (iter.Key == key)
        {
          return iter.Value;
        }
      }
      return null;
    }
    /// <summary>
    /// 更新类
    /// </summary>
    /// <param name="dic"></param>
    public void update_candle_summary_dictionary(List<KeyValuePair<string, summary_value>> dic)
    {
      // An empty list leaves summary_dictionary unchanged.
      if (dic.Count == 0)
      {
        return;
      }
      // Copies the pairs into a new list, so later changes to the caller's list do not change
      // summary_dictionary; the summary_value objects themselves are still shared.
      List<KeyValuePair<string, summary_value>> dc = new List<KeyValuePair<string, summary_value>>();
      string period_name = module_period.name;

      foreach (var item in dic)
      {
        dc.Add(new KeyValuePair<string, summary_value>(item.Key, item.Value));
      }

      summary_dictionary = dc;
    }



    #endregion 窗口方法
  }
}
