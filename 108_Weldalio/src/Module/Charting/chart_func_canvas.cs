/*
 * Draws clickable labels on a chart canvas for a list of series points, above or below each point.
 * The owner sets x_min, x_max, data, k_times and security, then calls show_points once per side.
 * Labels are pooled in top_labels and down_labels, reused by position and collapsed rather than
 * removed. A label whose left edge falls inside the previous label's span is chained through
 * PreLabel and NextLabel into a stack of at most three, and CompareLabel and HighLabel set states
 * along that chain. Hovering highlights a label and its neighbours, and clicking opens a window
 * built from the label's point.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Weldalio.Sdk.Controls.PresenterFrameworkElementExtension;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Module.Charting
{
    /// <summary>
    /// k线资讯异动画面
    /// </summary>
    public class chart_func_canvas : Canvas, IWeakEventListener
    {
        private Security _security;
        /// <summary>
        /// Write-only; the value is kept only to be handed to the ChooseWeb view that OpenUrl
        /// creates.
        /// </summary>
        public Security security
        {
            set
            {
                _security = value;
            }
        }
        /// <summary>
        /// Pools for points above (isUp) and below the chart; entries persist across show_points
        /// calls and are reused by index.
        /// </summary>
        List<KXYDLabel> top_labels = new List<KXYDLabel>();
        List<KXYDLabel> down_labels = new List<KXYDLabel>();

        private KXYDLabel CreateKXYDLabel(kxyd_state state)
        {

            // The width of 106 must match the literal 106 in show_points, which uses it for edge
            // clamping and overlap spans.
            KXYDLabel k_label = new KXYDLabel(state)
            {
                Width = 106d,
                Height = 60d,
                wrapping = TextWrapping.Wrap,
                Padding = new Thickness(3)
            };
            // MouseLeaveLabel restores this same key after MouseEnterLabel swaps it.
            k_label.SetBackgroundKey("BaseBrush.007");
            // Handlers are attached only here at creation, and pooled labels are reused rather
            // than recreated, so each label is subscribed once.
            k_label.MouseMove += this.MoseMoveOnLabel;
            k_label.MouseEnter += this.MouseEnterLabel;
            k_label.MouseLeave += this.MouseLeaveLabel;
            k_label.MouseDown += this.OpenUrl;
            return k_label;
        }

        /// <summary>
        /// data and k_times are passed unchanged to each ChooseWeb that OpenUrl builds.
        /// </summary>
        public ConcurrentDictionary<DateTime, kxyd_time_info> data;
        private WeldalioWindow kxyd_window;
        public List<DateTime> k_times = new List<DateTime>();
        /// <summary>
        /// Bounds for a label's left edge in show_points; the right bound is x_max minus the label
        /// width.
        /// </summary>
        public double x_max;
        public double x_min;
        /// <summary>
        /// Y_Offset shifts labels down from the point, and X_offset shifts them left of it.
        /// </summary>
        public double Y_Offset = 22d;
        public double X_offset = 53d;
        /// <summary>
        /// Applied to every label's height and used to lift top-side labels fully above their
        /// point.
        /// </summary>
        public double k_height = 60d;
        private string HighKey = BrushKeys.KxydHigh;
        private string HideKey = BrushKeys.KxydHide;

        private void OpenUrl(object sender, MouseButtonEventArgs e)
        {
            // A visible window is closed first, so only one detail window is shown at a time.
            if (kxyd_window != null && kxyd_window.IsVisible)
            {
                kxyd_window.Close();
            }
            // Tag holds the kxyd_series_point assigned in show_points.
            kxyd_series_point p = ((sender as KXYDLabel).Tag as kxyd_series_point);

            kxyd_window = new WeldalioWindow(is_need_resize_border: true, need_aero: false)
            {
                Name = "资讯异动",
                Width = 1147,
                Height = 666
            };
            // Sends a record of the open action through WeldalioBratenor before the window is
            // built.
            WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.Other, BratenorUserInput.List, BratenorBurying.Other, "k线资讯异动.open", "K线图");
            kxyd_window.EnableEscapeQuit();
            kxyd_window.Title = "资讯异动";
            var choose_web = new ChooseWeb(p, k_times, data);
            choose_web.code = _security;
            kxyd_window.Content = choose_web;
            kxyd_window.EnableDragging();
            kxyd_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The owner is needed by the Closed handler, which reactivates it.
            kxyd_window.Owner = WeldalioWindow.GetParentWindow(this);
            kxyd_window.Closed += (sender3, e3) =>
            {
                // The Closed handler returns focus to the owner window and calls CefDisposed on
                // the ChooseWeb content.
                WeldalioWindow parentWindow = sender3 as WeldalioWindow;

                Window finalWindow = parentWindow.Owner;
                if (finalWindow != null)
                {
                    finalWindow.Activate();
                }
                (parentWindow.Content as ChooseWeb)?.CefDisposed();
            };
            // The size is fixed after load: resizing is switched off and the maximize and minimize
            // buttons are collapsed.
            kxyd_window.Loaded += (sender1, e1) =>
            {
                (sender1 as WeldalioWindow).ResizeMode = ResizeMode.NoResize;
                (sender1 as WeldalioWindow).SetTitleContent("资讯异动");
                WeldalioWindow weldalioWindow = (sender1 as WeldalioWindow);
                weldalioWindow.MaximizeButton.Visibility = Visibility.Collapsed;
                weldalioWindow.MinimizeButton.Visibility = Visibility.Collapsed;
            };
            kxyd_window.Show();


        }


        private void MouseEnterLabel(object sender, MouseEventArgs e)
        {
            (sender as KXYDLabel).SetBackgroundKey("BaseBrush.009");
        }

        private void MouseLeaveLabel(object sender, MouseEventArgs e)
        {
            (sender as KXYDLabel).SetBackgroundKey("BaseBrush.007");
        }

        /// <summary>
        /// Highlights the label, then forwards the move to the nearest chart_group_Widget ancestor
        /// so the chart keeps tracking the pointer over labels; it requires such an ancestor.
        /// </summary>
        private void MoseMoveOnLabel(object sender, MouseEventArgs e)
        {
            var chart_group = this.get_nearest_parent_with_type<chart_group_Widget>();
            var label = (sender as KXYDLabel);
            HighLabel(label);
            chart_group.on_mouse_move(sender, e);
        }

        /// <summary>
        /// Highlights a label and up to two labels each way along its chain, passing a falling
        /// number to change_state.
        /// </summary>
        private void HighLabel(KXYDLabel label)
        {
            // Trace with two labels on each side: label 1000, previous 900, the one before 800,
            // next 700, the one after 600; a missing link ends its loop early, and the next loop
            // starts from the lower value.
            int top = 1000;
            label.change_state(kxyd_state.highlight, top);
            var pre_label = label;
            for (int index = 0; index < 2; index++)
            {
                if (pre_label == null) { break; };
                top -= 100;
                pre_label = pre_label.PreLabel;
                if (pre_label != null && pre_label.IsVisible)
                {
                    pre_label.change_state(kxyd_state.highlightShort, top);
                }
            }

            var next_lablel = label;
            for (int index = 0; index < 2; index++)
            {
                if (next_lablel == null) { break; };
                top -= 100;
                next_lablel = next_lablel.NextLabel;
                if (next_lablel != null && next_lablel.IsVisible)
                {
                    next_lablel.change_state(kxyd_state.highlightShort, top);
                }
            }
        }

        /// <summary>
        /// Labels are only collapsed; they stay in the pools and in Children for show_points to
        /// reuse.
        /// </summary>
        public void HidePoints()
        {
            for (int index = 0; index < top_labels.Count; index++)
            {
                top_labels[index].Visibility = Visibility.Collapsed;
            }
            for (int index = 0; index < down_labels.Count; index++)
            {
                down_labels[index].Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// A null time changes nothing; in each list, the first label whose point has an equal
        /// date_time is highlighted.
        /// </summary>
        public void HighTime(DateTime? time)
        {
            if (!time.HasValue)
            {
                return;
            }
            foreach (KXYDLabel top_label in top_labels)
            {
                if ((top_label.Tag as kxyd_series_point).date_time.Equals(time))
                {
                    this.HighLabel(top_label);
                    break;
                }
            }
            foreach (KXYDLabel down_label in down_labels)
            {
                if ((down_label.Tag as kxyd_series_point).date_time.Equals(time))
                {
                    this.HighLabel(down_label);
                    break;
                }
            }
        }

        /// <summary>
        /// Lays out one label per point from left to right, grouping overlapping labels into stacks
        /// and collapsing pool entries left unused.
        /// </summary>
        public void show_points(List<kxyd_series_point> points, bool isUp)
        {
            int index = 0;
            List<KXYDLabel> label_list = isUp ? this.top_labels : this.down_labels;
            KXYDLabel last_label = null;
            double last_x = double.NaN;
            double last_right_x = double.NaN;
            int hide_count = 0;
            string HighBgKey = this.HighKey;
            foreach (var point in points)
            {
                Point p = point.point;
                // Example: x_min 0, x_max 200, p.X 200 gives min(94, 147) = 94, so the label's
                // right edge stays inside x_max.
                double x = Math.Min(this.x_max - 106, p.X - X_offset);
                x = Math.Max(this.x_min, x);
                bool isHide = false;
                if (last_label != null)
                {
                    // A label overlaps when it starts at or inside the previous label's span.
                    // last_x stays at the first label of the stack, while last_right_x moves to
                    // each new stacked label's right edge.
                    if (x < last_right_x && x >= last_x)
                    {
                        // hide_count is 1 after a stack's first label, 2 after the second and 3
                        // after the third, so a fourth overlapping point is skipped; it takes no
                        // pool slot and does not move last_right_x.
                        if (hide_count >= 3)
                        {
                            continue;
                        }
                        last_right_x = x + 106;
                        isHide = true;
                        // The hide brush key stays in effect until a label starts a new stack.
                        HighBgKey = this.HideKey;
                    }
                    else
                    {
                        hide_count = 0;
                        last_x = x;
                        last_right_x = x + 106;
                        HighBgKey = this.HighKey;
                    }
                }
                else
                {
                    last_x = x;
                    last_right_x = x + 106;
                }
                KXYDLabel k_label = null;
                if (index >= label_list.Count)
                {
                    k_label = this.CreateKXYDLabel(isHide ? kxyd_state.highlightShort : kxyd_state.highlight);
                    this.Children.Add(k_label);
                    label_list.Add(k_label);
                }
                else
                {
                    k_label = label_list[index];
                    k_label.Visibility = Visibility.Visible;
                }
                // Links and state are reset because a reused label may hold values from an earlier
                // layout.
                k_label.PreLabel = null;
                k_label.NextLabel = null;
                k_label.kstate = kxyd_state.normal;
                k_label.SetFontSizeKey(FontKeys.Smallest);
                k_label.Height = this.k_height;
                k_label.Tag = point;
                k_label.VerticalContentAlignment = VerticalAlignment.Top;
                k_label.BorderThickness = new Thickness(1);
                k_label.SetResourceReference(Control.BorderBrushProperty, HighBgKey);
                k_label.SetForegroundKey(HighBgKey);
                SetLeft(k_label, x);
                // With k_height 60 and Y_Offset 22, a top label's top is at p.Y - 38, and a bottom
                // label's top is at p.Y + 22.
                SetTop(k_label, p.Y + this.Y_Offset + (isUp ? -1 * this.k_height : 0d));
                if (isHide)
                {
                    // last_label.PreLabel is the label two back in a stack of three, or null for
                    // the second label.
                    last_label.NextLabel = k_label;
                    k_label.PreLabel = last_label;
                    k_label.NextLabel = null;
                    var b = last_label.PreLabel;
                    bool r = this.CompareLabel(k_label, last_label, b);
                }
                else
                {
                    // A label that starts a stack is given highlight and 300, the value
                    // CompareLabel gives its first-ordered label.
                    k_label.change_state(kxyd_state.highlight, 300);
                }
                last_label = k_label;
                hide_count++;
                index++;
            }
            // Pool entries beyond this call's count are collapsed, not removed.
            for (int i = index; i < label_list.Count; i++)
            {
                label_list[i].Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Orders up to three stacked labels by their points using KxydSeriesPointCompare and
        /// assigns falling values.
        /// </summary>
        private bool CompareLabel(KXYDLabel label, KXYDLabel PreLabel, KXYDLabel FistLabel)
        {
            List<kxyd_series_point> lists = new List<kxyd_series_point>()
            {
                label.Tag as kxyd_series_point,
                PreLabel.Tag as kxyd_series_point
            };
            if (FistLabel != null)
            {
                lists.Add(FistLabel.Tag as kxyd_series_point);
            }
            lists.Sort(new kxyd_series.KxydSeriesPointCompare());
            // The first label in sorted order gets highlight with 300, the second highlightShort
            // with 200, and the third highlightShort with 100.
            int time = 300;
            foreach (var point in lists)
            {
                if (point == label.Tag)
                {
                    label.change_state(time == 300 ? kxyd_state.highlight : kxyd_state.highlightShort, time);
                }
                else if (point == PreLabel.Tag)
                {
                    PreLabel.change_state(time == 300 ? kxyd_state.highlight : kxyd_state.highlightShort, time);
                }
                else if (FistLabel != null && point == FistLabel.Tag)
                {
                    FistLabel.change_state(time == 300 ? kxyd_state.highlight : kxyd_state.highlightShort, time);
                }
                time -= 100;
            }
            return false;
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            // Reports every weak event as handled without acting on it.
            return true;
        }
    }



}
