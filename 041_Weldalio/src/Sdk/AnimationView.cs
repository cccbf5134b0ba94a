/*
 * Shows big-trade amounts as animated labels on the shared canvas from DanmakuInstance, in two
 * modes: push labels, one per call, that stack and expire, and click panels that list several
 * amounts in one scrolling column. Callers on any thread use BeginInvokeShowPush or
 * BeginInvokeShowClick, which marshal synchronously to the UI thread and reach
 * add_one_uesr_message. That method places content above or below the anchor, whichever side has
 * more free space. Each push label is recorded in list_push_item, dic_border_to_time and
 * DicPushItemToStory, and RemovePushItem drops it from all three together. A 2-second timer
 * removes aged push labels; click panels stay until the next click or CleanAll.
 */
using System;
using System.Linq;

using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Timers;
using System.Collections.Generic;
using Weldalio.Core.Provider;
using Weldalio.Core.Protocols;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core.DataModel.Serialization;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Puts nothing in its own Content; every element goes onto DanmakuInstance's
    /// cur_animation_canvas, and the lists below record which canvas children this view added.
    /// </summary>
    public class AnimationView : UserControl, ISecuritySettable
    {
        #region 属性
        /// <summary>
        /// Row step for shifting stacked push labels, and the fallback label height when
        /// measurement fails; set to 21 in the constructor.
        /// </summary>
        public double m_label_height;
        public bool m_is_can_show;
        /// <summary>
        /// Fires every 2 seconds on a thread-pool thread; the clean methods stop it during their
        /// work and start it again, which also restarts the interval.
        /// </summary>
        private Timer cleaner_timer;
        private object _lock = new object();

        /// <summary>
        /// Starts true for each new instance, so the constructor's first-load block runs on every
        /// construction.
        /// </summary>
        private bool is_first_load = true;
        private Widget _trend_navi;


        /// <summary>
        /// Push labels in the order they were added, oldest at index 0; MoveBorderUpward trims from
        /// the low indices, so the oldest go first.
        /// </summary>
        private List<Border> list_push_item = new List<Border>();
        /// <summary>
        /// Time each push label was shown, read by on_timer_clean to age it.
        /// </summary>
        private Dictionary<Border, DateTime> dic_border_to_time = new Dictionary<Border, DateTime>();
        /// <summary>
        /// Click panels; only CleanClickItem, CleanNearByBoard and CleanAll remove them, never the
        /// timer.
        /// </summary>
        private List<ScrollViewer> list_click_item = new List<ScrollViewer>();
        /// <summary>
        /// Storyboard per push label, so it can be stopped before the label is moved or removed;
        /// labels added in one AddPushItem call share one storyboard.
        /// </summary>
        private Dictionary<Border, boder_Items> DicPushItemToStory = new Dictionary<Border, boder_Items>();

        /// <summary>
        /// Default until a caller sets the security property.
        /// </summary>
        public Security _security = Security.BadSecurity;
        #endregion

        public delegate void AddDataDelegate(AnimationItem item);

        /// <summary>
        /// Subscribed in the constructor to add_one_uesr_message; BeginInvokeShowPush raises it
        /// through the dispatcher, so the handler runs on the UI thread.
        /// </summary>
        public event AddDataDelegate add_user_msg;


        public AnimationView(Widget trend_navi)
        {
            _trend_navi = trend_navi;
            m_label_height = 21;
            cleaner_timer = new Timer(2000);
            cleaner_timer.Elapsed += (on_timer_clean);
            // AutoReset keeps the tick repeating every 2000 ms until Stop is called.
            cleaner_timer.AutoReset = true;
            cleaner_timer.Start();

            if (is_first_load)
            {
                Logger.KLineLog(DateTime.Now.ToString("HH:mm:ss") + "AnimationView  is_first_load", true);
                add_user_msg += ((AnimationItem item) =>
                {
                    add_one_uesr_message(item);
                });
                BigTradeWaring_instance.get_instance();
            }
            is_first_load = false;

        }

        /// <summary>
        /// Removes every click panel from the canvas and empties list_click_item. Invoke blocks the
        /// caller until the UI thread is done, and the timer stays paused until the end of that
        /// UI-thread action.
        /// </summary>
        public void CleanClickItem()
        {
            cleaner_timer.Stop();
            Logger.KLineLog(DateTime.Now.ToString("HH:mm:ss") + "CleanClickItem", true);
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new System.Action(() =>
            {
                for (int i = list_click_item.Count - 1; i >= 0; i--)
                {
                    ScrollViewer border = list_click_item[i];
                    if (border != null)
                    {
                        DanmakuInstance.get_instance().cur_animation_canvas.Children.Remove(border);
                    }
                }
                list_click_item.Clear();

                cleaner_timer.Start();
            }));
        }

        public void CleanPushItem()
        {
            cleaner_timer.Stop();
            Logger.KLineLog(DateTime.Now.ToString("HH:mm:ss") + "CleanPushItem", true);
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new System.Action(() =>
            {
                // Walks backwards because RemovePushItem deletes each label from list_push_item
                // during the loop; the Clear afterwards finds the list already empty.
                for (int i = list_push_item.Count - 1; i >= 0; i--)
                {
                    Border border = list_push_item[i];
                    if (border != null)
                    {
                        RemovePushItem(border);
                    }
                }
                list_push_item.Clear();

                cleaner_timer.Start();
            }));
        }

        /// <summary>
        /// Removes click panels and push labels whose Canvas.Left is within 120 of left but not
        /// exactly equal, so labels stacked at the same x stay. Example: left 300 removes one at
        /// 250 (gap 50) and keeps those at 300 and 450. A child with no Left set reads NaN, fails
        /// the &lt; 120 test and is kept.
        /// </summary>
        private void CleanNearByBoard(double left)
        {
            cleaner_timer.Stop();

            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new System.Action(() =>
            {
                for (int i = list_click_item.Count - 1; i >= 0; i--)
                {
                    ScrollViewer item = list_click_item[i];
                    if (item != null)
                    {
                        double cur_left = Canvas.GetLeft(item);
                        if (left != cur_left && Math.Abs(left - cur_left) < 120)
                        {
                            DanmakuInstance.get_instance().cur_animation_canvas.Children.Remove(item);
                            list_click_item.Remove(item);
                        }
                    }
                }
                for (int i = list_push_item.Count - 1; i >= 0; i--)
                {
                    Border item = list_push_item[i];

                    if (item != null)
                    {
                        double cur_left = Canvas.GetLeft(item);
                        if (left != cur_left && Math.Abs(left - cur_left) < 120)
                        {
                            RemovePushItem(item);
                        }
                    }
                }
                cleaner_timer.Start();
            }));
        }




        /// <summary>
        /// Drops a push label from the canvas and from all three records together; stopping its
        /// storyboard also halts the animation of every label that shares that storyboard.
        /// </summary>
        private void RemovePushItem(Border border)
        {
            boder_Items item;
            if (DicPushItemToStory.TryGetValue(border, out item))
            {
                item.storyboard.Stop();
                DicPushItemToStory.Remove(border);
            }
            dic_border_to_time.Remove(border);
            list_push_item.Remove(border);
            DanmakuInstance.get_instance().cur_animation_canvas.Children.Remove(border);

        }



        /// <summary>
        /// Clears the tracked items first, then every child of the canvas, including children this
        /// view does not track.
        /// </summary>
        public void CleanAll()
        {
            CleanPushItem();
            CleanClickItem();
            DicPushItemToStory.Clear();
            dic_border_to_time.Clear();
            if (DanmakuInstance.get_instance().cur_animation_canvas != null)
            {
                DanmakuInstance.get_instance().cur_animation_canvas.Children.Clear();
            }

        }

        /// <summary>
        /// Wraps one amount as a push item and raises add_user_msg on the UI thread, blocking until
        /// the label is placed; a NaN top becomes 0, the canvas top.
        /// </summary>
        public void BeginInvokeShowPush(double left, double top, double money, DateTime time)
        {
            if (double.IsNaN(top))
            {
                top = 0;
            }
            AnimationItem item = new AnimationItem();
            item.list_money = new List<double>();
            item.list_money.Add(money);
            item.left = left;
            item.time = time;
            item.IsPushItem = true;
            item.top = top;
            Logger.KLineLog(DateTime.Now.ToString("HH:mm:ss") + "BeginInvokeShow1" + money.ToString(), true);
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, add_user_msg, item);
        }

        /// <summary>
        /// Click panels are cleared first, so CleanNearByBoard here only finds push labels near
        /// left. The caller's list object is stored in the item as is, not copied.
        /// </summary>
        public void BeginInvokeShowClick(double left, double top, List<double> list_money)
        {
            if (double.IsNaN(top))
            {
                top = 0;
            }
            CleanClickItem();
            CleanNearByBoard(left);
            Logger.KLineLog(DateTime.Now.ToString("HH:mm:ss") + "BeginInvokeShow2" + list_money.ToString(), true);
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new System.Action(() =>
            {
                AnimationItem item = new AnimationItem();
                item.list_money = list_money;
                item.left = left;
                item.IsPushItem = false;
                item.top = top;
                add_one_uesr_message(item);
            }));
        }

        //清除动画的线程
        public void on_timer_clean(object obj, ElapsedEventArgs arg)
        {
            // Runs on a timer thread; the scan and removals are marshalled to the UI thread.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new System.Action(() =>
            {
                // One timestamp for the whole scan, so every label is aged against the same
                // moment.
                DateTime now_time = DateTime.Now;

                for (int i = list_push_item.Count - 1; i >= 0; i--)
                {
                    Border item = list_push_item[i];
                    DateTime begin_show_date_time;
                    // A label with no recorded time keeps the default DateTime here.
                    dic_border_to_time.TryGetValue(item, out begin_show_date_time);
                    var diff_time = now_time - begin_show_date_time;
                    // Seconds is the 0–59 seconds part of the span, not TotalSeconds. With
                    // 2-second ticks, a label is normally removed at the first tick after it turns
                    // 10 s old; an age of 11.4 s gives Seconds 11.
                    if (diff_time.Seconds >= 10)
                    {
                        Border tmp_border = item;
                        if (tmp_border != null)
                        {
                            RemovePushItem(tmp_border);
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Stops each push label's storyboard so it rests at its base Canvas.Top. It then either
        /// removes the label to make room or shifts it one m_label_height row, up when to_top is
        /// true and down otherwise. Trace with max_count 5 and six labels: indices 5 to 2 shift; at
        /// 1, 1 &lt;= 6-5 removes it; at 0 the count is 5 and 0 &lt;= 0 removes it; four remain for
        /// the new label to join.
        /// </summary>
        private void MoveBorderUpward(bool to_top, int max_count)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new System.Action(() =>
            {
                for (int i = list_push_item.Count - 1; i >= 0; i--)
                {
                    Border border = list_push_item[i];
                    boder_Items item;
                    if (DicPushItemToStory.TryGetValue(border, out item))
                    {
                        item.storyboard.Stop();
                    }
                    if (list_push_item.Count >= max_count - 1 && i <= list_push_item.Count - max_count)
                    {
                        RemovePushItem(border);
                    }
                    else
                    {
                        double cur_top = Canvas.GetTop(border);
                        if (to_top)
                        {
                            Canvas.SetTop(border, cur_top - m_label_height);
                        }
                        else
                        {
                            Canvas.SetTop(border, cur_top + m_label_height);
                        }

                    }
                }
            }));//end invoke
        }


        //倒序添加数据，最新的在上面
        public void add_one_uesr_message(AnimationItem item, bool is_uesr_self = false)
        {
            Logger.KLineLog(DateTime.Now.ToString("HH:mm:ss") + "add_one_uesr_message" + item.list_money.ToString(), true);
            double total_height = DanmakuInstance.get_instance().cur_animation_canvas.ActualHeight;
            // top_height is the distance from the anchor down to the canvas bottom, and
            // bottom_height the distance up to the top. Canvas 400 with top 100 gives 300 below
            // and 100 above, so content goes below with 300 to use; ties go above.
            double top_height = Math.Abs(total_height - item.top);
            double bottom_height = Math.Abs(item.top);
            bool show_on_the_top = false;
            double max_show_heigh = 0;
            {
                if (top_height > bottom_height)
                {
                    show_on_the_top = false;
                    max_show_heigh = top_height;
                }
                else
                {
                    show_on_the_top = true;
                    max_show_heigh = bottom_height;
                }
            }
            // Push items stack and expire; any other item becomes one scrolling click panel.
            if (item.IsPushItem)
            {
                AddPushItem(show_on_the_top, item, total_height, max_show_heigh);
            }
            else
            {
                AddMutilItem(show_on_the_top, item, total_height, max_show_heigh);
            }
        }

        /// <summary>
        /// All borders from one call share one storyboard, begun after the loop so their slides
        /// start together. Through BeginInvokeShowPush list_money holds one amount, so the loop
        /// runs once.
        /// </summary>
        private void AddPushItem(bool show_on_the_top, AnimationItem item, double totalheight, double max_show_heigh)
        {
            Storyboard storyboard = new Storyboard();
            int index = 0;
            double last_item_left = item.left;
            foreach (double item_money in item.list_money)
            {
                Border border = new Border();
                border.CornerRadius = new CornerRadius(2);
                border.MinWidth = 110;
                border.BorderThickness = new Thickness(1);
                border.SetBackgroundKey(BrushKeys.Red2);
                border.SetBorderBrushKey(BrushKeys.Red4);
                string prefix = "主动买入";
                // Non-negative amounts get the buy prefix in red; negative ones get the sell
                // prefix in green.
                if (item_money < 0)
                {
                    prefix = "主动卖出";
                    border.SetBackgroundKey(BrushKeys.Green2);
                    border.SetBorderBrushKey(BrushKeys.Green4);
                }
                // F0 rounds the magnitude to a whole number, e.g. -1234.6 gives 1235.
                string num = Math.Abs(item_money).ToString("F0");
                string space = " ";
                string full_message = prefix + space + num + "万元";
                full_message = Languages.GetCurrentLanguageText(full_message, true);
                TextBlock tb1 = new TextBlock();
                tb1.Text = full_message;
                tb1.VerticalAlignment = VerticalAlignment.Center;
                tb1.HorizontalAlignment = HorizontalAlignment.Center;
                tb1.SetForegroundKey(BrushKeys.C1);
                tb1.SetFontSizeKey(FontKeys.Smaller);
                tb1.Margin = new Thickness(4, -1, 6, -1);
                tb1.TextWrapping = TextWrapping.NoWrap;
                border.Child = tb1;
                // Returning here skips storyboard.Begin and CleanNearByBoard; borders placed by
                // earlier passes stay on the canvas and in the lists.
                if (DanmakuInstance.get_instance().cur_animation_canvas == null || !DanmakuInstance.get_instance().cur_animation_canvas.IsVisible)
                {
                    return;
                }
                DanmakuInstance.get_instance().cur_animation_canvas.Children.Add(border);
                // Forces a synchronous layout so the new border has a measured ActualHeight and
                // ActualWidth below.
                UpdateLayout();
                double from_top = item.top;
                double to_top = 0;
                double item_height = border.ActualHeight + 2;
                if (item_height < 0 || double.IsNaN(item_height))
                {
                    item_height = m_label_height + 2;
                }
                if (!show_on_the_top)
                {
                    // Below the anchor: top 100 with height 23 gives 119 for index 0 and 142 for
                    // index 1. A slot whose bottom passes the canvas height drops the border
                    // without advancing index.
                    to_top = (int)item.top + 15 + index * item_height + 4;
                    bool over_most_bottow = to_top + item_height > totalheight;
                    if (over_most_bottow)
                    {
                        DanmakuInstance.get_instance().cur_animation_canvas.Children.Remove(border);
                        continue;
                    }
                }
                else
                {
                    // Above the anchor: top 300, height 23, index 0 gives 300-7-0-4-23 = 266; a
                    // slot within 5 plus one height of the canvas top is dropped.
                    to_top = (int)item.top - 7 - index * item_height - 4 - item_height;
                    bool over_most_top = to_top - item_height < 5;
                    if (over_most_top)
                    {
                        DanmakuInstance.get_instance().cur_animation_canvas.Children.Remove(border);
                        continue;
                    }
                }
                if (item.IsPushItem && list_push_item.Count > 0)
                {
                    // Existing labels move one row away from the anchor, and the oldest are
                    // trimmed beyond max_show_heigh / m_label_height rows, e.g. 300/21 gives 14.
                    MoveBorderUpward(show_on_the_top, (int)(max_show_heigh / m_label_height));
                }
                // FillBehavior.Stop returns Top to its base value when the slide ends; the
                // Canvas.SetTop below sets that base to to_top, so the label stays in place.
                DoubleAnimation animation1 = new DoubleAnimation(from_top, to_top, new Duration(TimeSpan.FromSeconds(1)), System.Windows.Media.Animation.FillBehavior.Stop);
                list_push_item.Add(border);
                dic_border_to_time[border] = DateTime.Now;
                QuinticEase ease = new QuinticEase() { EasingMode = EasingMode.EaseOut };
                animation1.EasingFunction = ease;
                storyboard.Children.Add(animation1);
                Storyboard.SetTargetProperty(animation1, new PropertyPath(Canvas.TopProperty));
                //写对象名称：一定不能写成真实的名字（可以使用SetValue 或者 后台设置RegisterName）
                Storyboard.SetTarget(animation1, border);
                Storyboard.SetTargetName(border, "label_rolling");
                if (item.IsPushItem)
                {
                    boder_Items current_item = new boder_Items() { storyboard = storyboard };
                    DicPushItemToStory[border] = current_item;
                }
                // Near the right edge the label flips to the left of the anchor: canvas 800, left
                // 750 and width 110 give 880 > 800, so left becomes 640. item.left keeps this
                // shift for later amounts.
                if ((item.left + border.ActualWidth + 20) > DanmakuInstance.get_instance().cur_animation_canvas.ActualWidth)
                {
                    item.left = item.left - border.ActualWidth;
                    last_item_left = item.left;
                }
                Canvas.SetTop(border, to_top);
                Canvas.SetLeft(border, (int)item.left);
                index++;
            }
            if (item.IsPushItem)
            {
                // The new label's left and last_item_left truncate to the same int, so the
                // equality test in CleanNearByBoard spares it and any label at that same x.
                CleanNearByBoard((int)last_item_left);
            }

            storyboard.Begin();
        }

        /// <summary>
        /// Builds one scroll container holding all the amounts and animates it as a whole; it is
        /// added to the canvas before the loop so each border can be measured in place.
        /// </summary>
        private void AddMutilItem(bool show_on_the_top, AnimationItem item, double totalheight, double max_show_heigh)
        {
            Storyboard storyboard = new Storyboard();
            int index = 0;
            ScrollViewerNonSpace m_cur_board = new ScrollViewerNonSpace();
            DockPanel m_cur_board_panel = new DockPanel();
            m_cur_board_panel.Margin = new Thickness(0, 0, 6, 0);
            // With LastChildFill off, each docked entry keeps its own height.
            m_cur_board_panel.LastChildFill = false;
            m_cur_board.Content = m_cur_board_panel;
            m_cur_board.MaxHeight = max_show_heigh;
            m_cur_board.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            m_cur_board.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            m_cur_board.Background = Brushes.Transparent;

            DanmakuInstance.get_instance().cur_animation_canvas.Children.Add(m_cur_board);
            double max_item_height = 0;
            double max_item_width = 0;
            foreach (double item_money in item.list_money)
            {
                Border border = new Border();
                border.CornerRadius = new CornerRadius(2);
                border.MinWidth = 110;
                border.BorderThickness = new Thickness(1);
                border.SetBackgroundKey(BrushKeys.Red2);

                border.SetBorderBrushKey(BrushKeys.Red4);
                border.Margin = new Thickness(0, 2, 0, 2);

                string prefix = "主动买入";
                if (item_money < 0)
                {
                    prefix = "主动卖出";
                    border.SetBackgroundKey(BrushKeys.Green2);
                    border.SetBorderBrushKey(BrushKeys.Green4);
                }
                string num = Math.Abs(item_money).ToString("F0");
                string space = " ";
                string full_message = prefix + space + num + "万元";
                full_message = Languages.GetCurrentLanguageText(full_message, true);
                TextBlock tb1 = new TextBlock();
                tb1.Text = full_message;
                tb1.VerticalAlignment = VerticalAlignment.Center;
                tb1.HorizontalAlignment = HorizontalAlignment.Center;
                tb1.SetForegroundKey(BrushKeys.C1);
                tb1.SetFontSizeKey(FontKeys.Smaller);
                tb1.Margin = new Thickness(4, -1, 6, -1);
                tb1.TextWrapping = TextWrapping.NoWrap;
                border.Child = tb1;
                if (DanmakuInstance.get_instance().cur_animation_canvas == null || !DanmakuInstance.get_instance().cur_animation_canvas.IsVisible)
                {
                    return;
                }
                UserControl contain = new UserControl();
                contain.Content = border;
                border.HorizontalAlignment = HorizontalAlignment.Left;
                m_cur_board_panel.Children.Add(contain);
                // Docking every entry to Bottom stacks later amounts above earlier ones, so the
                // first amount sits lowest.
                DockPanel.SetDock(contain, Dock.Bottom);
                UpdateLayout();
                // Overwritten on each pass, so the row height used below comes from the last
                // border, plus 4 for its top and bottom margins of 2.
                max_item_height = border.ActualHeight + 4;
                max_item_width = Math.Max(max_item_width, border.ActualWidth);
                index++;
            }
            double from_top = item.top;
            double to_top = 0;
            // Number of rows that fit after a 15 gap: max 300 with row 25 gives (300-15)/25 =
            // 11.4, so 11 rows and a MaxHeight of 275.
            int show_max_item_num = (int)((max_show_heigh - 15) / max_item_height);
            m_cur_board.MaxHeight = show_max_item_num * max_item_height;
            double max_item_total_height = index * max_item_height;
            if (index > show_max_item_num)
            {
                max_item_total_height = show_max_item_num * max_item_height;
            }
            if (!show_on_the_top)
            {
                // Below the anchor, the panel's top rests 15 under it.
                to_top = (int)item.top + 15;
                from_top = to_top + index * max_item_height + 4;
                if (index > show_max_item_num)
                {
                    m_cur_board.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                }
                UpdateLayout();
                m_cur_board_panel.Height = m_cur_board_panel.ActualHeight;
            }
            else
            {
                // Above the anchor, the panel ends 7 above it: top 300 with three 25-high rows
                // gives 300 - 75 - 7 = 218. When the panel scrolls, only the visible rows count.
                to_top = item.top - max_item_total_height - 7;
                from_top = to_top;
                if (index > show_max_item_num)
                {
                    m_cur_board.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                }
                UpdateLayout();
                m_cur_board_panel.Height = m_cur_board_panel.ActualHeight;
            }


            DoubleAnimation animation1 = null;
            // Above the anchor the panel rises 30 into place; below it, the panel drops 30 into
            // place, both over 1.5 s. The SetTop calls further down set the base value it keeps
            // when the Stop fill ends.
            if (show_on_the_top)
            {
                animation1 = new DoubleAnimation(from_top + 30, from_top, new Duration(TimeSpan.FromSeconds(1.5)), System.Windows.Media.Animation.FillBehavior.Stop);
            }
            else
            {
                animation1 = new DoubleAnimation(to_top - 30, to_top, new Duration(TimeSpan.FromSeconds(1.5)), System.Windows.Media.Animation.FillBehavior.Stop);
            }

            list_click_item.Add(m_cur_board);
            QuinticEase ease = new QuinticEase() { EasingMode = EasingMode.EaseOut };
            animation1.EasingFunction = ease;
            storyboard.Children.Add(animation1);
            Storyboard.SetTargetProperty(animation1, new PropertyPath(Canvas.TopProperty));
            //写对象名称：一定不能写成真实的名字（可以使用SetValue 或者 后台设置RegisterName）
            Storyboard.SetTarget(animation1, m_cur_board);
            Storyboard.SetTargetName(m_cur_board, "label_rolling");
            // Same right-edge flip as for push labels, using the widest entry.
            if ((item.left + max_item_width + 20) > DanmakuInstance.get_instance().cur_animation_canvas.ActualWidth)
            {
                item.left = item.left - max_item_width;
            }
            if (show_on_the_top)
            {
                Canvas.SetTop(m_cur_board, from_top);
            }
            else
            {
                Canvas.SetTop(m_cur_board, to_top);
            }
            Canvas.SetLeft(m_cur_board, (int)item.left);
            storyboard.Begin();
        }


        /// <summary>
        /// 给预警动画使用(可能有0个/1个/多个【主动买入】和【主动卖出】成交额的item )
        /// </summary>
        public class AnimationItem
        {
            public double left;
            public bool IsPushItem = false;
            public List<Double> list_money = new List<double>(); //多个资金额（适用于点击）
            /// <summary>
            /// Stays -1 until a BeginInvoke method sets it; both of those map NaN to 0 first.
            /// </summary>
            public double top = -1;

            /// <summary>
            /// Set only for push items.
            /// </summary>
            public DateTime time;
        }

        public class boder_Items
        {
            /// <summary>
            /// Kept per push label so RemovePushItem and MoveBorderUpward can stop its animation.
            /// </summary>
            public Storyboard storyboard;
        }
        /// <summary>
        /// Satisfies ISecuritySettable by exposing _security.
        /// </summary>
        public Security security { get => _security; set => _security = value; }
    }
}
