using System;
using System.Linq;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk;
using ChuQuanOpt = Weldalio.Core.RightArgs;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The chart group's keyboard, wheel, auction-area and visibility members that its partials call (as the older
    /// chart_group_Widget's): the
    /// zoom buttons raise Up/Down key presses (ChartGroupWidget.TrendPacks/.CandlePacks), the group's wheel handler and the
    /// floating box's key handler forward here, and a new security shows or hides the auction area.
    /// </summary>
    public partial class ChartGroupWidget
    {
        /// <summary>
        /// Applies the user's auction setting (function_set/information/show_action) to the security now
        /// shown: "true" shows the opening-auction area, "auto" shows it in the pre-open window
        /// (update_acution_state), anything else hides it, as the menu's check marks read it; a security
        /// without an auction never shows it.
        /// </summary>
        private void ShowAuctionArea()
        {
            if (Weldalio.Core.Security.IsNullOrBad(_security) || !IfSupportAuction(_security))
            {
                menu_is_show_jihe = false;
                return;
            }
            string mode = personal_center.instance.GetValue("function_set/information/show_action");
            if (mode == "auto")
                update_acution_state(false);
            else
                menu_is_show_jihe = mode == "true";
        }

        /// <summary>
        /// Ctrl with the wheel zooms: up zooms in (one day fewer on a multi-day trend), down zooms out
        /// (one day more). Without Ctrl the wheel is left to the charts.
        /// </summary>
        private void on_mouse_wheel(object sender, MouseWheelEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                return;
            zoom_by_key(e.Delta > 0);
            e.Handled = true;
        }

        /// <summary>
        /// Up/Down zoom in and out, Left/Right step the cross line a bar, Ctrl+Q and Ctrl+B switch the
        /// price adjustment, PageUp/PageDown on a history trend go back to the quotation page with the key
        /// and the day.
        /// </summary>
        private void on_key_down(object sender, KeyEventArgs e)
        {
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                zoom_by_key(e.Key == Key.Up);
                update_y_value_candle_float_window();
                e.Handled = true;
            }
            else if (e.Key == Key.Left || e.Key == Key.Right)
            {
                if (_is_have_cross_line && step_cross_line(e.Key == Key.Left))
                    e.Handled = true;
            }
            else if (ctrl && (e.Key == Key.Q || e.Key == Key.B))
            {
                switch_right_by_key(e.Key == Key.Q);
                e.Handled = true;
            }
            else if ((e.Key == Key.Next || e.Key == Key.Prior) && is_history_trend)
            {
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs()
                {
                    new_security = new Security("SPECIAL", "CANDLE"),
                    from_type = where_from_type.keyboard_elf,
                    extra_params = new System.Collections.Generic.Dictionary<string, object>()
                };
                args.extra_params.Add("location_time", history_trend_date);
                args.extra_params.Add("Key", e.Key);
                Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(Weldalio.Context.Misc.PageNames.QuotationPage, args);
                e.Handled = true;
            }
        }

        /// <summary>Zooms every zoomable chart of the group; a shown trend chart first takes a day off (in) or adds one (out).</summary>
        private void zoom_by_key(bool zoom_in)
        {
            if (family == chart_family.trend && find_chart("分时") is ChartWidget trend && trend.IsVisible)
                add_mulity_trend?.Invoke(zoom_in ? 1 : 0, zoom_in ? trend.core_chart.reduce_button : trend.core_chart.add_button);
            on_candle_key_down_deal(zoom_in ? 0 : 1);
        }

        /// <summary>
        /// Moves the cross line one bar left or right on the first visible chart's time axis. The first
        /// press (cross line not shown yet) turns it on at the last bar (Left) or the first (Right); a step
        /// never passes the last bar. False when the chart has no bars.
        /// </summary>
        private bool step_cross_line(bool to_left)
        {
            bool was_shown = menu_is_show_cross_line;
            menu_is_show_cross_line = true;
            ChartWidget chart = chart_grid.Children.OfType<ChartWidget>().FirstOrDefault(c => c.IsVisible);
            if (chart == null)
                return false;
            date_time_discrete_axis axis = chart.core_chart.canvas.axis_x;
            var scales = axis.get_scales();
            if (scales.Count == 0)
                return false;
            DateTime target;
            if (!was_shown || candle_date_time.Year <= 1)
                target = to_left ? scales.Last() : scales.First();
            else
                target = to_left ? axis.get_pre_trade_date(candle_date_time) : axis.get_next_trade_date(candle_date_time);
            if (target > scales.Last())
                target = scales.Last();
            move_cross_to_datetime(target, target, _module_period, true);
            candle_date_time = target;
            return true;
        }

        /// <summary>
        /// Hooked by addChufuquanHandle: whenever the group is shown again its adjustment follows the saved
        /// one (reset_chufuquan), which another group may have changed meanwhile.
        /// </summary>
        private void OnVisibleResetChufuquan(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
                reset_chufuquan();
        }

        /// <summary>
        /// Ctrl+Q and Ctrl+B from the saved adjustment: from forward-adjusted Q gives none and B backward;
        /// from none Q gives forward and B backward; from any other state Q gives none and B forward.
        /// </summary>
        private void switch_right_by_key(bool is_q)
        {
            RightArgs saved = RightManager.instance.GetRight(RightManager.instance.get_key_value("fuquan_state"));
            RightStatus to;
            if (saved.Status == RightStatus.Forward)
                to = is_q ? RightStatus.Exclude : RightStatus.Backward;
            else if (saved.Status == RightStatus.Exclude)
                to = is_q ? RightStatus.Forward : RightStatus.Backward;
            else
                to = is_q ? RightStatus.Exclude : RightStatus.Forward;
            _ = chuquan_button_click_event(new ChuQuanOpt() { Status = to });
        }
    }
}
