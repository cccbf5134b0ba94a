/*
 * Shows trade-amount labels on a container's floating canvas. There are two kinds: push labels,
 * placed one at a time, and click lists, where one click shows several amounts together. Push
 * requests go through the add_user_msg event and click requests go straight to
 * add_one_uesr_message. That method picks the side of the anchor with more room and hands off to
 * AddPushItem or AddMutilItem. Push labels slide out from the anchor and move older ones one row
 * further away, and a two-second timer expires them. Click lists live in a scroll viewer and are
 * removed when the mask is clicked or a new list opens.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Timers;
using Weldalio.DataVisualization.Interface;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 故事圆圈
    /// </summary>
    public sealed class TrendBigTradeAnimationManger : UserControl, ISecuritySettable
    {

        #region 变量
        /// <summary>
        /// Step by which older push labels are shifted when a new one arrives. It is also the
        /// fallback row height and the divisor that gives how many push labels fit in the free
        /// space.
        /// </summary>
        public double m_label_height = 21;
        bool is_first_load = true;
        /// <summary>
        /// add_user_msg carries push requests onto the UI thread; the constructor subscribes
        /// add_one_uesr_message to it.
        /// </summary>
        public delegate void AddDataDelegate(AnimationItem item);
        public event AddDataDelegate add_user_msg;
        /// <summary>
        /// Push borders in the order they were added, so index 0 is the oldest; MoveBorderUpward
        /// and the expiry scan rely on that order.
        /// </summary>
        List<Border> list_push_item = new List<Border>();
        /// <summary>
        /// Time each push border was added, read by on_timer_clean to expire it.
        /// </summary>
        Dictionary<Border, DateTime> dic_border_to_time = new Dictionary<Border, DateTime>();
        /// <summary>
        /// Scroll viewers built for click lists; CleanClickItem and CleanNearByBoard remove them
        /// from the float canvas.
        /// </summary>
        List<ScrollViewer> list_click_item = new List<ScrollViewer>();
        /// <summary>
        /// Holds the same click scroll viewers as list_click_item and is cleared along with it.
        /// </summary>
        List<ScrollViewerNonSpace> scrollViewerList = new List<ScrollViewerNonSpace>();
        /// <summary>
        /// Storyboard sliding each push border, kept so it can be stopped before the border is
        /// moved or removed.
        /// </summary>
        Dictionary<Border, boder_Items> DicPushItemToStory = new Dictionary<Border, boder_Items>();
        public Security _security = Security.BadSecurity;
        public bool m_is_can_show = false;//是否能打开
        System.Timers.Timer cleaner_timer;
        /// <summary>
        /// Copied into MouseWheelEventArgs.Handled by OnMouseWheel. It is true while the pointer is
        /// over a click list, so the wheel scrolls that list.
        /// </summary>
        public bool ishandleed = false;
        #endregion

        #region 构造函数
        public TrendBigTradeAnimationManger(IGetContainer container)
        {
            // Every click on the mask canvas clears the click lists. The timer ticks every 2000 ms
            // and AutoReset keeps it repeating.
            iContainer = container;
            iContainer.GetElementMask().AsCanvas().MouseLeftButtonDown += (a, b) =>
            {
                CleanClickItem();
            };

            m_label_height = 21;

            cleaner_timer = new System.Timers.Timer(2000);
            cleaner_timer.Elapsed += new System.Timers.ElapsedEventHandler(on_timer_clean);
            cleaner_timer.AutoReset = true;
            cleaner_timer.Start();
            
            // is_first_load starts true and is only set false after this check, so the block runs
            // once in every new instance.
            if (is_first_load)
            {
                Weldalio.Core.Protocols.Logger.KLineLog(DateTime.Now.ToString("HH:mm:ss") + "AnimationView  is_first_load", true);
                add_user_msg += (AnimationItem item) =>
                {
                    add_one_uesr_message(item);
                };
                object dui = Weldalio.Sdk.BigTradeWaring_instance.instance;
            }
            is_first_load = false;
        }

       /// <summary>
       /// 故事图鼠标滚轮事件
       /// </summary>
       /// <param name="e"></param>
        public void OnMouseWheel(MouseWheelEventArgs e)
        {
            // The wheel event is marked handled only while a click list has the wheel.
            e.Handled = ishandleed;
        }
        #endregion

        #region 清理
        /// <summary>
        /// 清楚点击事件生成的故事盒子
        /// </summary>
        public void CleanClickItem()
        {
            // Removes every click list from the float canvas and empties both click-list
            // collections; push labels stay. The timer is paused first and restarted inside the
            // dispatched action, after the lists are empty.
            cleaner_timer.Stop();
            Weldalio.Core.Protocols.Logger.KLineLog(DateTime.Now.ToString("HH:mm:ss") + "CleanClickItem", true);
            this.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                for (int i = list_click_item.Count - 1; i >= 0; i--)
                {
                    ScrollViewer item = list_click_item[i];
                    if (item != null)
                    {
                        iContainer.GetFloatElementMask().AsCanvas().Children.Remove(item);
                    }
                }
                list_click_item.Clear();
                scrollViewerList.Clear();
                cleaner_timer.Start();
            }));
        }

        /// <summary>
        /// 清理推送故事图
        /// </summary>
        public void CleanPushItem()
        {
            // Removes every push label through RemovePushItem, which also stops its storyboard and
            // drops its time and storyboard entries. The timer is paused and restarted as in
            // CleanClickItem.
            cleaner_timer.Stop();
            Weldalio.Core.Protocols.Logger.KLineLog(DateTime.Now.ToString("HH:mm:ss") + "CleanPushItem", true);
            this.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                // Going from the end is needed because RemovePushItem takes the border out of
                // list_push_item, which shifts only indices above it.
                for (int j = list_push_item.Count - 1; j >= 0; j--)
                {

                    Border border = list_push_item[j];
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
        /// 清楚附近的故事图
        /// </summary>
        /// <param name="left"></param>
        private void CleanNearByBoard(double left)
        {
            // Removes click lists and push labels whose left edge lies within 120 of the given
            // left, except those at exactly that left. For a left of 300, items at 250 or 419 go,
            // while items at 300 or 420 stay.
            cleaner_timer.Stop();
            this.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                for (int i = list_click_item.Count - 1; i >= 0; i--)
                {
                    ScrollViewer item = list_click_item[i];
                    if (item != null)
                    {
                        double l = Canvas.GetLeft(item);
                        // Equal lefts are kept so the label AddPushItem has just placed at this
                        // left survives its own call.
                        if (left != l)
                        {
                            if (Math.Abs(left - l) < 120)
                            {
                                iContainer.GetFloatElementMask().AsCanvas().Children.Remove(item);
                                list_click_item.Remove(item);
                                // Entries of list_click_item are the ScrollViewerNonSpace objects
                                // made in AddMutilItem, so the cast finds the same object in
                                // scrollViewerList.
                                scrollViewerList.Remove(item as ScrollViewerNonSpace);
                            }
                        }
                    }
                }

                for (int j = list_push_item.Count - 1; j >= 0; j--)
                {
                    Border border = list_push_item[j];
                    if (border != null)
                    {
                        double l = Canvas.GetLeft(border);
                        if (left != l)
                        {
                            if (Math.Abs(left - l) < 120)
                            {
                                RemovePushItem(border);
                            }
                        }
                    }
                }
                cleaner_timer.Start();
            }));
        }

        /// <summary>
        /// 单个移除推送故事图
        /// </summary>
        /// <param name="border"></param>
        private void RemovePushItem(Border border)
        {
            // Undoes what AddPushItem registered for a border: it stops the storyboard, drops the
            // storyboard and time entries, and takes the border out of list_push_item and off the
            // canvas. A border with no storyboard entry is still removed.
            boder_Items item = null;
            if (DicPushItemToStory.TryGetValue(border, out item))
            {
                item.storyboard.Stop();
                DicPushItemToStory.Remove(border);
            }
            dic_border_to_time.Remove(border);
            list_push_item.Remove(border);
            iContainer.GetFloatElementMask().AsCanvas().Children.Remove(border);
        }

        /// <summary>
        /// 清楚所有的故事图
        /// </summary>
        public void CleanAll()
        {
            // Empties push and click labels, then the tracking maps, then asks the float mask to
            // drop elements registered under "bigtrade" and everything else it holds.
            CleanPushItem();
            CleanClickItem();
            DicPushItemToStory.Clear();
            dic_border_to_time.Clear();
            foreach (var item in scrollViewerList)
            {
                iContainer.GetFloatElementMask().AsCanvas().Children.Remove(item);
            }
            iContainer?.GetFloatElementMask()?.ClearElementByFunc("bigtrade");
            iContainer?.GetFloatElementMask()?.ClearAll();
            if (scrollViewerList != null) scrollViewerList.Clear();
        }

        #endregion

        #region 外部使用的加入故事图接口
        /// <summary>
        /// 自选股推送触发故事图
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="money">一次最小推送单位</param>
        /// <param name="time"></param>
        public void BeginInvokeShowPush(double left, double top, double money, DateTime time)
        {
            // A NaN anchor becomes 0, the canvas top edge, so the side choice in
            // add_one_uesr_message gets a number.
            if (double.IsNaN(top))
            {
                top = 0;
            }
            // The single amount is wrapped in a one-element list so push and click requests share
            // AnimationItem.
            AnimationItem item = new AnimationItem();
            item.list_money = new List<double>() { money };
            item.left = left;
            item.time = time;
            item.IsPushItem = true;
            item.top = top;
            Weldalio.Core.Protocols.Logger.KLineLog(DateTime.Now.ToString("HH:mm:ss") + "BeginInvokeShow1" + money.ToString(), true);
            // Dispatcher.Invoke blocks until add_one_uesr_message has run on the UI thread at Send
            // priority.
            this.Dispatcher.Invoke(DispatcherPriority.Send, add_user_msg, item);
        }

        /// <summary>
        /// 点击事件触发故事图
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="list_money"></param>
        public void BeginInvokeShowClick(double left, double top, List<double> list_money)
        {
            // Resets the wheel flag; AddMutilItem raises it again for the new list.
            ishandleed = false;
            if (double.IsNaN(top))
            {
                top = 0;
            }
            // The old click list goes first, so the following CleanNearByBoard finds no click
            // lists and only removes push labels within 120 of the new left.
            CleanClickItem();
            CleanNearByBoard(left);
            Weldalio.Core.Protocols.Logger.KLineLog(DateTime.Now.ToString("HH:mm:ss") + "BeginInvokeShow2" + list_money.ToString(), true);
            this.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                AnimationItem item = new AnimationItem();
                item.list_money = list_money;
                item.left = left;
                // IsPushItem false routes this request to AddMutilItem.
                item.IsPushItem = false;
                item.top = top;
                add_one_uesr_message(item);
            }));
        }
        #endregion

        #region 故事图核心部分
        /// <summary>
        /// 定时清除推送故事图
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="arg"></param>
        public void on_timer_clean(object obj, ElapsedEventArgs arg)
        {
            // The timer fires on a thread-pool thread. The scan is marshalled to the UI thread,
            // where the list and dictionary are changed and RemovePushItem touches the canvas.
            this.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                // Walks from the end because RemovePushItem shortens list_push_item.
                DateTime now = DateTime.Now;
                for (int j = list_push_item.Count - 1; j >= 0; j--)
                {
                    Border border = list_push_item[j];

                    DateTime time;
                    dic_border_to_time.TryGetValue(border, out time);
                    // TimeSpan.Seconds is the seconds component of the elapsed time. A border 11
                    // seconds old gives 11 and is removed, and one 9 seconds old gives 9 and stays
                    // until a later tick.
                    int i = (now - time).Seconds;
                    if (i >= 10)
                    {
                        Border b = border;
                        if (b != null)
                        {
                            RemovePushItem(b);
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// 新的推送故事图时，循环让旧的故事图往上面移，超出最大范围的直接销毁
        /// </summary>
        /// <param name="to_top"></param>
        /// <param name="max_count"></param>
        private void MoveBorderUpward(bool to_top, int max_count)
        {
            // Makes room for a new push label. It stops each old label's storyboard, removes the
            // oldest until at most max_count - 1 remain, and shifts the rest one m_label_height up
            // when to_top is set, otherwise down.
            this.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                for (int i = list_push_item.Count - 1; i >= 0; i--)
                {
                    Border border = list_push_item[i];

                    boder_Items item;
                    if (DicPushItemToStory.TryGetValue(border, out item))
                    {
                        // Stopping first makes Canvas.GetTop return the value set by SetTop, the
                        // slide's end, rather than a mid-slide value.
                        item.storyboard.Stop();
                    }

                    // With max_count 9 and 11 labels, indices 2, 1 and 0 are removed as the loop
                    // reaches them, since each removal lowers Count. Then 8 remain and the new
                    // label makes 9; with 8 labels nothing is removed.
                    if (list_push_item.Count >= max_count - 1 && i <= list_push_item.Count - max_count)
                    {
                        RemovePushItem(border);
                    }
                    else
                    {
                        double top = Canvas.GetTop(border);
                        if (to_top)
                        {
                            Canvas.SetTop(border, top - m_label_height);
                        }
                        else
                        {
                            Canvas.SetTop(border, top + m_label_height);
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// 添加新的故事图（核心）
        /// </summary>
        /// <param name="item"></param>
        /// <param name="is_uesr_self"></param>
        public void add_one_uesr_message(AnimationItem item, bool is_uesr_self = false)
        {
            Weldalio.Core.Protocols.Logger.KLineLog(DateTime.Now.ToString("HH:mm:ss") + "add_one_uesr_message" + item.list_money.ToString(), true);

            // Room is measured against the float canvas's laid-out height.
            double totalheight = iContainer.GetFloatElementMask().AsCanvas().ActualHeight;
            // space_below is the space below the anchor and space_above the space above. The label opens on the
            // larger side. With a canvas 300 high and a top of 100, below is 200 and above is 100,
            // so it shows below.
            double space_below = Math.Abs(totalheight - item.top);
            double space_above = Math.Abs(item.top);
            ///.5.25 这里为了优化小窗口界面故事图，space_below为下方高度，space_above为上方高度
            ///.5.25 第一版本：上下取最大值来显示，调整为上下取更大值来显示！
            bool show_on_the_top = false;
            double max_show_heigh = 0;
            // Equal space goes to the else branch and opens above: a top of 150 on a 300 canvas
            // shows above. The default top of -1 gives 301 below against 1 above, so it shows
            // below.
            if (space_below > space_above)
            {
                show_on_the_top = false;
                max_show_heigh = space_below;
            }
            else
            {
                show_on_the_top = true;
                max_show_heigh = space_above;
            }
            ///5.19.单个生成方式
            if (item.IsPushItem)
            {
                AddPushItem(show_on_the_top, item, totalheight, max_show_heigh);
                return;
            }

            ///5.19.列表生成方式
            AddMutilItem(show_on_the_top, item, totalheight, max_show_heigh);
        }

        /// <summary>
        /// 自选股页面点击事件生成列表盒子
        /// </summary>
        /// <param name="show_on_the_top"></param>
        /// <param name="item"></param>
        /// <param name="totalheight"></param>
        /// <param name="max_show_heigh"></param>
        private void AddMutilItem(bool show_on_the_top, AnimationItem item, double totalheight, double max_show_heigh)
        {
            // Builds one scroll viewer holding a box per amount, places it beside the anchor on
            // the chosen side and slides it in over 1.5 s. ishandleed is raised at once so the
            // wheel goes to the new list.
            ishandleed = true;///判断是否该让伸缩板的事件生效

            Storyboard storyboard = new Storyboard();
            int index = 0;

            #region 新的列表显示方式
            ScrollViewerNonSpace scrollView = new ScrollViewerNonSpace();//新建一个滚动条，但不接受鼠标滚轮事件，防止滚出来的盒子
            // Entering and leaving toggle ishandleed, so OnMouseWheel marks wheel events handled
            // only while the pointer is on this list.
            scrollView.MouseEnter += new MouseEventHandler((sender, e) => { ishandleed = true; });//核心代码，设置能让其接受鼠标滚轮事件
            scrollView.MouseLeave += new MouseEventHandler((sender, e) => { ishandleed = false; });//核心代码，设置不能让其接受鼠标滚轮事件

            DockPanel box_panel = new DockPanel() { Margin = new Thickness(0, 0, 6, 0), LastChildFill = false, };//盒子的位置主要是这个控件控制
            scrollView.Content = box_panel;
            // Provisional cap, replaced further down by a whole number of rows.
            scrollView.MaxHeight = max_show_heigh;
            scrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            scrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            scrollView.Background = System.Windows.Media.Brushes.Transparent;
            iContainer.GetFloatElementMask().AsCanvas().Children.Add(scrollView);
            // Also added to list_click_item further down, so CleanClickItem and CleanNearByBoard
            // can find it.
            scrollViewerList.Add(scrollView);

            ///盒子大小
            double totalWidth = 0;
            double totalHeight = 0;

            #region 循环建立每个文本盒子
            foreach (var money in item.list_money)
            {
                Border border = new Border()
                {
                    CornerRadius = new CornerRadius(2),///圆角
                    MinWidth=110,
                };
                border.BorderThickness = new Thickness(1);
                BorderExtension.SetBackgroundKey(border, BrushKeys.Red2);
                BorderExtension.SetBorderBrushKey(border, BrushKeys.Red4);
                border.Margin = new Thickness(0, 2, 0, 2);
                string tips = "主动买入";
                // Zero or positive amounts keep the red buy look; negative ones get the sell text
                // and green brushes.
                if (money < 0)
                {
                    tips = "主动卖出";
                    BorderExtension.SetBackgroundKey(border, BrushKeys.Green2);
                    BorderExtension.SetBorderBrushKey(border, BrushKeys.Green4);
                }
                // The shown number is the absolute value with no decimals, so -1234.6 shows 1235.
                string number = Math.Abs(money).ToString("F0");
                string space = " ";
                string texttipd = $"{tips}{space}{number}万元";
                // The built text passes through the current-language lookup before display.
                texttipd = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(texttipd, true, false);
                TextBlock txt = new TextBlock()
                {
                    Text = texttipd,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(4, -1, 6, -1),
                };
                TextBlockExtension.SetForegroundKey(txt, BrushKeys.C1);
                TextBlockExtension.SetFontSizeKey(txt, FontKeys.Smaller);
                txt.TextWrapping = TextWrapping.NoWrap;
                border.Child = txt;

                UserControl box_control = new UserControl();//每个文本盒子都要有用户控件来装着
                box_control.Content = border;
                border.HorizontalAlignment = HorizontalAlignment.Left;//激进
                box_panel.Children.Add(box_control);
                // With Dock.Bottom, the first box sits at the bottom and each later one stacks
                // above it. LastChildFill false keeps the last box from stretching.
                DockPanel.SetDock(box_control, Dock.Bottom);

                #region 倒拿一个用户控件的高度，计算主来计算scrollView的高度

                // Forces a layout pass so the border's ActualHeight and ActualWidth are measured
                // now rather than after the next render.
                UpdateLayout();//.5.18核心代码，刷新block大小，立即生成大小
                // Box height plus its 2 + 2 vertical margin. It is overwritten on each pass, so
                // the last box's height serves as the row height, while totalWidth keeps the
                // widest box.
                totalHeight = border.ActualHeight + 4;///.5.18.适配了自选股中立即显示问题（高度太小）
                totalWidth = Math.Max(totalWidth, border.ActualWidth);//适应长度，自动变长，最后一个的Left设置太小会太靠左
                index++;

                #endregion
            }
            #endregion

            #region 伸缩盒子的处理，用动画的组结束，所以从最后一个推送开始求解

            double scroll_begin = item.top;
            double scroll_end = 0;
            // Whole rows that fit in the free space less 15. With 200 free and 25-high rows, (200
            // - 15) / 25 = 7.4 gives 7 rows and a MaxHeight of 175, so ten amounts would turn the
            // vertical bar on.
            int item_count = (int)((max_show_heigh - 15) / totalHeight);
            scrollView.MaxHeight = item_count * totalHeight;
            // Height the list really takes, capped at item_count rows.
            double scrollHeight = index * totalHeight;
            if (index > item_count)
            {
                scrollHeight = item_count * totalHeight;
            }
            if (show_on_the_top == false)
            {
                // Below the anchor the list starts 15 under it, so a top of 100 gives a canvas top
                // of 115.
                int start = (int)item.top + 15;
                scroll_end = start + index * totalHeight + 4;
                scroll_begin = start;
                if (index > item_count)
                {
                    //1.5如果在下面的时候，在最小化界面，导致上下导大小都不能占满，滚动条会没有调整过来，所以要加上一个判断大小，调整滚动条
                    scrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;//.5.18设置滚动条显示，iscrollviewer能接受事件
                }
                UpdateLayout();///.5.18核心代码，刷新scroll大小，立即生成大小
                // Fixes the panel to the height the preceding UpdateLayout measured.
                box_panel.Height = box_panel.ActualHeight;///.5.18.核心代码，设置dockpanel用来装故事的盒子的高度
            }
            else
            {
                // Above the anchor the list's top sits its own height plus 7 above it: a top of
                // 250 and scrollHeight 175 give 68.
                scroll_end = item.top - scrollHeight - 7;
                if (index > item_count)
                {
                    scrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                    ishandleed = true;//核心代码，设置能让其接受鼠标滚轮事件，主要是因为判定滚条大小有问题的初次生成
                }
                UpdateLayout();
                box_panel.Height = box_panel.ActualHeight;
            }

            //在生成动效时，对整个scrollViewer进行位移处理，调整一个动效曲线
            DoubleAnimation slide_animation = null;
            if (show_on_the_top)
            {
                // Slides 30 with a quintic ease-out. Above the anchor it goes from 98 to 68 in the
                // example, moving up; below, from 85 to 115, moving down. FillBehavior.Stop drops
                // the animated value at the end, and the Canvas.SetTop below holds the same spot.
                slide_animation = new DoubleAnimation(scroll_end + 30, scroll_end, new Duration(TimeSpan.FromSeconds(1.5)), FillBehavior.Stop);
            }
            else
            {
                slide_animation = new DoubleAnimation(scroll_begin - 30, scroll_begin, new Duration(TimeSpan.FromSeconds(1.5)), FillBehavior.Stop);
            }
            list_click_item.Add(scrollView);
            QuinticEase ease_out = new QuinticEase { EasingMode = EasingMode.EaseOut };//缓动效果，由快及慢
            slide_animation.EasingFunction = ease_out;
            storyboard.Children.Add(slide_animation);
            Storyboard.SetTargetProperty(slide_animation, new PropertyPath(Canvas.TopProperty));
            Storyboard.SetTarget(slide_animation, scrollView);
            Storyboard.SetTargetName(scrollView, "label_rolling");

            #endregion

            #endregion

            // Shifted left by the widest box so the list ends at the anchor, unless that would
            // pass the left edge. A left of 300 and width 120 give 180, while a left of 80 stays
            // 80.
            item.left = item.left - totalWidth < 0 ? item.left : item.left - totalWidth;//.5.29让故事框完全显示，字符串太长被截断的问题！
            if (show_on_the_top)
            {
                Canvas.SetTop(scrollView, scroll_end);
            }
            else
            {
                Canvas.SetTop(scrollView, scroll_begin);
            }

            Canvas.SetLeft(scrollView, (int)item.left);
            storyboard.Begin();

        }

        /// <summary>
        /// 自选股推送故事图会有逐渐向上或者向下移动的画面
        /// </summary>
        /// <param name="show_on_the_top"></param>
        /// <param name="item"></param>
        /// <param name="totalheight"></param>
        /// <param name="max_show_heigh"></param>
        private void AddPushItem(bool show_on_the_top, AnimationItem item, double totalheight, double max_show_heigh)
        {
            // Puts each amount on the canvas as its own border and measures it. It then works out
            // the final top on the chosen side, drops the border if it will not fit and makes room
            // by moving older push labels. Finally it slides the border from the anchor to that
            // top in 1 s and registers it for expiry.
            Storyboard storyboard = new Storyboard();
            int index = 0;
            double down_left = item.left;
            foreach (var money in item.list_money)
            {
                Border border = new Border()
                {
                    CornerRadius = new CornerRadius(2),
                    MinWidth = 110,
                };
                border.BorderThickness = new Thickness(1);
                BorderExtension.SetBackgroundKey(border, BrushKeys.Red2);
                BorderExtension.SetBorderBrushKey(border, BrushKeys.Red4);
                string tips = "主动买入";
                if (money < 0)
                {
                    tips = "主动卖出";
                    BorderExtension.SetBackgroundKey(border, BrushKeys.Green2);
                    BorderExtension.SetBorderBrushKey(border, BrushKeys.Green4);
                }
                string number = Math.Abs(money).ToString("F0");
                string space=" ";
                string texttipd= $"{tips}{space}{number}万元";
                texttipd = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(texttipd, true, false);
                TextBlock txt = new TextBlock()
                {
                    Text = texttipd,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(4, -1, 6, -1),
                };
                TextBlockExtension.SetForegroundKey(txt, BrushKeys.C1);
                TextBlockExtension.SetFontSizeKey(txt, FontKeys.Smaller);
                txt.TextWrapping = TextWrapping.NoWrap;
                border.Child = txt;
                // The border has to be on the canvas before UpdateLayout can measure it.
                iContainer.GetFloatElementMask().AsCanvas().Children.Add(border);
                UpdateLayout();

                double down_top = item.top;
                double up_top = 0;
                // Row step is the measured height plus 2; a NaN or negative height falls back to
                // m_label_height + 2, which is 23.
                double followingtick = border.ActualHeight + 2;
                if (followingtick < 0 || double.IsNaN(followingtick))
                {
                    followingtick = m_label_height + 2;
                }
                /////1.5避免盒子有可能之前被占用位置了，导致新的直接能超过自选股上下范围！
                if (true == show_on_the_top)
                {
                    // A top of 200, step 23 and index 0 give 200 - 7 - 0 - 4 - 23 = 166. The label
                    // is dropped when one more step above it comes within 5 of the top edge: a top
                    // of 40 gives 6, and 6 - 23 < 5.
                    up_top = (int)item.top - 7 - index * followingtick - 4 - followingtick;
                    if (up_top - followingtick < 5)///下影线和上影线都会超出范围则不处理故事图
                    {
                        iContainer.GetFloatElementMask().AsCanvas().Children.Remove(border);
                        continue;
                    }
                }
                else
                {
                    // A top of 100 and index 0 give 100 + 15 + 4 = 119; the label is dropped if
                    // 119 plus the step passes the canvas height.
                    up_top = (int)item.top + 15 + index * followingtick + 4;
                    if (up_top + followingtick > totalheight)
                    {
                        iContainer.GetFloatElementMask().AsCanvas().Children.Remove(border);
                        continue;
                    }
                }


                // The new border joins list_push_item only after this call, so it is not shifted
                // itself. max_count is the number of label heights that fit in the free space: 200
                // / 21 gives 9.
                if (item.IsPushItem && list_push_item.Count > 0)
                {
                    MoveBorderUpward(show_on_the_top, (int)(max_show_heigh / m_label_height));
                }

                // Starts at the anchor and ends at up_top; with FillBehavior.Stop the SetTop below
                // keeps it there afterwards.
                DoubleAnimation slide_animation = new DoubleAnimation(down_top, up_top, new Duration(TimeSpan.FromSeconds(1)), FillBehavior.Stop);

                list_push_item.Add(border);
                // The indexer overwrites any earlier time for the same border instead of throwing.
                dic_border_to_time[border] = DateTime.Now;

                QuinticEase ease_out = new QuinticEase { EasingMode = EasingMode.EaseOut };
                slide_animation.EasingFunction = ease_out;
                storyboard.Children.Add(slide_animation);
                Storyboard.SetTargetProperty(slide_animation, new PropertyPath(Canvas.TopProperty));
                Storyboard.SetTarget(slide_animation, border);
                Storyboard.SetTargetName(border, "label_rolling");

                if (item.IsPushItem)
                {
                    boder_Items bs = new boder_Items()
                    {
                        storyboard = storyboard,
                    };
                    // Stored so RemovePushItem and MoveBorderUpward can stop this storyboard.
                    DicPushItemToStory[border] = bs;
                }

                // Same left rule as the click list: the border moves left by its width unless that
                // crosses the left edge. down_left keeps the last result.
                item.left = item.left - border.ActualWidth < 0 ? item.left : item.left - border.ActualWidth;///.5.13更新left的值，被截断的故事图
                down_left = item.left;
                Canvas.SetTop(border, up_top);
                Canvas.SetLeft(border, (int)item.left);

                index++;
            }

            if (item.IsPushItem)
            {
                // Clears other labels within 120 of the new left; the new border sits at exactly
                // (int)down_left, which CleanNearByBoard leaves in place.
                CleanNearByBoard((int)down_left);
            }
            storyboard.Begin();
        }

        #endregion

        #region 必要接口
        /// <summary>
        /// Backs ISecuritySettable; the setter only stores the value.
        /// </summary>
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;
            }
        }

        /// <summary>
        /// Request passed from the public entry points into add_one_uesr_message. It holds the
        /// amounts, the anchor's left and top on the float canvas, and whether it is a push.
        /// </summary>
        public class AnimationItem
        {
            public List<double> list_money = new List<double>();
            public double left;
            /// <summary>
            ///.5.19.不传入 first_top,0xffffff ;小于0 from top ;大于0 form bot
            /// </summary>
            public double top = -1;
            public bool IsPushItem;//是否是推送消息
            public DateTime time;//发生时间
        }


        /// <summary>
        /// Value type of DicPushItemToStory, holding the storyboard of one push border.
        /// </summary>
        public class boder_Items
        {
            public Storyboard storyboard;
        }

        /// <summary>
        /// Set by the constructor. It supplies the mask canvas whose clicks clear the lists and the
        /// float canvas where labels are drawn.
        /// </summary>
        public IGetContainer iContainer { get; set; } // 实例
        #endregion
    }
}
