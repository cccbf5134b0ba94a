/*
 * Draws news labels above or below chart points, chains labels that would overlap, animates them
 * on hover, and opens a news window when one is clicked. show_points places one side's labels,
 * reusing labels from earlier calls by index before creating new ones and hiding the leftovers;
 * overlapping labels are linked through PreLabel and NextLabel and their states are ordered by
 * CompareLabel. Mouse movement highlights a label and its visible neighbours through HighLabel and
 * forwards the event to the nearest ChartGroupWidget, and HighTime does the same for a time given
 * from outside. OpenUrl closes any visible window and builds a ChooseWeb from data and k_times,
 * whose browser is disposed when the window closes.
 */
using Weldalio.Context.Misc;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Weldalio.UI;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    public class chart_func_canvas : Canvas
    {
        /// <summary>
        /// Label pools for points above and below the chart; entries stay in the lists when hidden
        /// and are reused by position.
        /// </summary>
        private List<KXYDLabel> top_labels = new List<KXYDLabel>();
        private List<KXYDLabel> down_labels = new List<KXYDLabel>();
        /// <summary>
        /// Passed unchanged, together with k_times, to the ChooseWeb opened on a click.
        /// </summary>
        public ConcurrentDictionary<DateTime, kxyd_time_info> data;
        public List<DateTime> k_times = new List<DateTime>();
        /// <summary>
        /// Horizontal bounds for label placement; a label's left edge is clamped so its 106-wide
        /// body ends by x_max and starts at or after x_min.
        /// </summary>
        public double x_max;
        public double x_min;
        public double Y_Offset = 22.0;
        public double X_offset = 53.0;
        /// <summary>
        /// Label height; labels above a point are also shifted up by this amount.
        /// </summary>
        public double k_height = 60.0;
        /// <summary>
        /// Write-only from outside; handed to ChooseWeb.code when a window opens.
        /// </summary>
        Security _security = Security.BadSecurity;
        public Security security { set => _security = value; }
        /// <summary>
        /// Only the most recently opened window is tracked here.
        /// </summary>
        WeldalioWindow kxyd_window;
        /// <summary>
        /// The 106 width matches the constant width show_points uses for overlap and clamping.
        /// </summary>
        KXYDLabel CreateKXYDLabel(kxyd_state state)
        {
            KXYDLabel kxlabel = new KXYDLabel(state) { Width = 106, Height = 60, wrapping = System.Windows.TextWrapping.Wrap, Padding = new Thickness(3) };
            kxlabel.SetBackgroundKey(BrushKeys.F1);
            kxlabel.SetBorderBrushKey(BrushKeys.L3);
            kxlabel.MouseMove += MoseMoveOnLabel;
            kxlabel.MouseEnter += MouseEnterLabel;
            kxlabel.MouseLeave += MouseLeaveLabel;
            kxlabel.MouseDown += OpenUrl;
            return kxlabel;
        }

        private void OpenUrl(object sender, MouseButtonEventArgs e)
        {
            // A previous window is closed only while it is visible, so at most one visible window
            // is kept through this field.
            if (kxyd_window != null && kxyd_window.IsVisible)
            {
                kxyd_window.Close();
            }
            // The Tag holds the series point that show_points assigned to this label.
            kxyd_series_point point = (sender as KXYDLabel).Tag as kxyd_series_point;
            kxyd_window = new WeldalioWindow(true, false){ Name = "资讯异动", Width = 1147, Height = 666 };
            WeldalioBratenor.Current.SendActionAnywhere(25011, PageNames.GlobalPage, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Actively, new string[] { "k线资讯异动.open", "K线图" });
            Weldalio.UI.Controls.WeldalioWindowExtension.EnableEscapeQuit(kxyd_window);
            kxyd_window.Title = "资讯异动";
            ChooseWeb web = new ChooseWeb(point, k_times, data);
            web.code = _security;
            kxyd_window.Content = web;
            kxyd_window.EnableDragging();
            kxyd_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            kxyd_window.Owner = WeldalioWindow.GetParentWindow(this);
            kxyd_window.HideMaxAndMinBtn();
            // On close, focus returns to the owner window and the ChooseWeb browser is released.
            kxyd_window.Closed += (sender3, e3) =>
            {
                WeldalioWindow w = sender3 as WeldalioWindow;
                Window owner = w.Owner;
                if (owner != null)
                {
                    owner.Activate();
                }
                (w.Content as ChooseWeb)?.CefDisposed();
            };
            kxyd_window.Loaded += (sender1, e1) =>
            {
                WeldalioWindow win = sender1 as WeldalioWindow;
                win.SetTitleContent("资讯异动");
            };
            kxyd_window.Show();
        }

        private void MouseEnterLabel(object sender, MouseEventArgs e)
        {
            ((KXYDLabel)sender).SetBackgroundKey(BrushKeys.F3);
        }

        private void MouseLeaveLabel(object sender, MouseEventArgs e)
        {
            ((KXYDLabel)sender).SetBackgroundKey(BrushKeys.F1);
        }

        private void MoseMoveOnLabel(object sender, MouseEventArgs e)
        {
            var chartGroupWidget = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(this);
            var label = sender as KXYDLabel;
            HighLabel(label);
            chartGroupWidget.on_mouse_move(sender, e);
        }

        /// <summary>
        /// Gives the label the Point state with time 1000 and up to two neighbours on each side the
        /// kxyd_pre state, with time dropping by 100 per step across both loops: previous labels
        /// get 900 and 800, next labels 700 and 600.
        /// </summary>
        private void HighLabel(KXYDLabel label)
        {
            int time = 1000;
            label.change_state(kxyd_state.Point, time);
            {
                var pre = label;
                for (var i = 0; pre != null && i < 2; i++)
                {
                    time -= 100;
                    pre = pre.PreLabel;
                    if (pre is not null)
                    {
                        // A hidden neighbour is skipped without a state change but still uses up
                        // one of the two steps and its time value.
                        if (!pre.IsVisible)
                            continue;
                        pre.change_state(kxyd_state.kxyd_pre, time);
                    }
                }
            }
            {
                var pre = label;
                for (var i = 0; pre != null && i < 2; i++)
                {
                    time -= 100;
                    pre = pre.NextLabel;
                    if (pre is not null)
                    {
                        if (!pre.IsVisible)
                            continue;
                        pre.change_state(kxyd_state.kxyd_pre, time);
                    }
                }
            }
        }

        public void HidePoints()
        {
            for (var i = 0; i < top_labels.Count; i++)
            {
                top_labels[i].Visibility = Visibility.Hidden;
            }
            for (var i = 0; i < down_labels.Count; i++)
            {
                down_labels[i].Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Looks for the first label on each side whose point time equals the given time; finding a
        /// hidden match ends that side's search without highlighting anything.
        /// </summary>
        public void HighTime(DateTime? time)
        {
            if (!time.HasValue)
            {
                return;
            }
            foreach (var label in top_labels)
            {
                if ((label.Tag as kxyd_series_point).date_time.Equals(time))
                {
                    if (!label.IsVisible)
                        break;
                    HighLabel(label);
                    break;
                }
            }
            foreach (var label in down_labels)
            {
                if ((label.Tag as kxyd_series_point).date_time.Equals(time))
                {
                    if (!label.IsVisible)
                        break;
                    HighLabel(label);
                    break;
                }
            }
        }

        /// <summary>
        /// Places labels for the given points on one side and returns unused labels to hidden.
        /// </summary>
        public void show_points(List<kxyd_series_point> points, bool isUp)
        {
            int i = 0;
            var labels = isUp ? top_labels : down_labels;

            KXYDLabel prelabel = null;
            double min_x = double.NaN;
            double max_x = double.NaN;
            int pre_count = 0;
            bool has_repeat = false;
            foreach (var point in points)
            {
                var p = point.point;
                // Example: with x_max 500, point X 480 and X_offset 53, 480-53=427 exceeds
                // 500-106=394, so the label starts at 394, then is raised to x_min if lower.
                double x = Math.Min(x_max - 106, p.X - (X_offset));
                x = Math.Max(x_min, x);
               bool isPre = false;
               {
                    {
                        if (prelabel != null)
                        {
                            // The point overlaps the current group when its x falls at or
                            // inside the span [min_x, max_x). Each chained label extends the span
                            // by one label width.
                            if (x < max_x && x >= min_x)
                            {
                                // pre_count is 1 after a group's first label and 3 after its
                                // third, so a fourth overlapping point is dropped without using a
                                // label slot, and the span is not widened for it.
                                if (pre_count >= 3)
                                    continue;
                                max_x = x + 106;
                                isPre = true;
                            }
                            else
                            {
                                pre_count = 0;
                                min_x = x;
                                max_x = x + 106;
                                // has_repeat turns true at the first new group and stays true for
                                // the rest of the call, so only the first group uses the C3
                                // foreground and every later label uses C4.
                                has_repeat = true;
                            }
                        }
                        else
                        {
                            min_x = x;
                            max_x = x + 106;
                        }
                        KXYDLabel kxlabel = null;

                        // Labels are reused by index i, so a new label is created only when this
                        // call needs more than earlier calls did.
                        if (i >= labels.Count)
                        {
                            kxlabel = CreateKXYDLabel(isPre ? kxyd_state.kxyd_pre : kxyd_state.Point);
                            Children.Add(kxlabel);
                            labels.Add(kxlabel);
                        }
                        else
                        {
                            kxlabel = labels[i];
                            kxlabel.Visibility = Visibility.Visible;
                        }

                        // Reused labels may still carry links and state from an earlier call, so
                        // these are cleared before relinking.
                        kxlabel.PreLabel = null;
                        kxlabel.NextLabel = null;
                        kxlabel.kstate = kxyd_state.None;
                        kxlabel.FontSize = Theme.Fonts.Smaller;
                        kxlabel.Height = k_height;
                        kxlabel.Tag = point;
                        kxlabel.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                        kxlabel.BorderThickness = new Thickness(1);
                        kxlabel.SetForegroundKey(has_repeat ? BrushKeys.C4 : BrushKeys.C3);
                        SetLeft(kxlabel, x);
                        // Labels above the point are lifted by k_height so their bottom edge sits
                        // at the point's Y plus Y_Offset.
                        SetTop(kxlabel, p.Y + Y_Offset + (isUp ? -k_height : 0));
                        if (isPre)
                        {
                            prelabel.NextLabel = kxlabel;
                            kxlabel.PreLabel = prelabel;
                            kxlabel.NextLabel = null;
                            var top1Label = prelabel.PreLabel;
                            // The state order among this label, the previous one and the one
                            // before that is decided by their point order, not by placement order.
                            CompareLabel(kxlabel, prelabel, top1Label);
                        }
                        else
                        {
                            // A label starting a group is shown in the Point state with time 300.
                            kxlabel.change_state(kxyd_state.Point, 300);
                        }
                        prelabel = kxlabel;
                        pre_count++;
                        i++;
                    }
                }
            }
            // Labels left over from a call with more points are hidden, not removed.
            for (var ii = i; ii < labels.Count; ii++)
            {
                labels[ii].Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Sorts the two or three labels' points with KxydSeriesPointCompare; the first in sorted
        /// order gets Point with 300, the next kxyd_pre with 200, then kxyd_pre with 100. It
        /// returns false in every case.
        /// </summary>
        private bool CompareLabel(KXYDLabel label, KXYDLabel PreLabel, KXYDLabel FistLabel)
        {
            List<kxyd_series_point> list = new List<kxyd_series_point>() { label.Tag as kxyd_series_point, PreLabel.Tag as kxyd_series_point };
            if (FistLabel != null)
            {
                list.Add(FistLabel.Tag as kxyd_series_point);
            }
            list.Sort(new kxyd_series.KxydSeriesPointCompare());
            int x = 300;
            foreach (var p in list)
            {
                // Matching is by reference between the sorted points and each label's Tag.
                if (p == label.Tag)
                {
                    label.change_state(x == 300 ? kxyd_state.Point : kxyd_state.kxyd_pre, x);
                }
                else if (p == PreLabel.Tag)
                {
                    PreLabel.change_state(x == 300 ? kxyd_state.Point : kxyd_state.kxyd_pre, x);
                }
                else if (FistLabel != null && p == FistLabel.Tag)
                {
                    FistLabel.change_state(x == 300 ? kxyd_state.Point : kxyd_state.kxyd_pre, x);
                }
                x -= 100;
            }
            return false;
        }
    }
}
