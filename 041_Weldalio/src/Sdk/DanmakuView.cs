/*
 * Shows scrolling chat comments and centered announcements for the current security on a shared
 * canvas held by DanmakuInstance. A System.Timers timer ticks every few seconds, and each tick is
 * moved to the UI thread, which fetches a gzip JSON batch over HTTP and parses it into DanmakuItem
 * records. A pool task then walks the batch, drops repeats, the user's own posts and comments not
 * from the server's current day, and strips tagged spans. It hands each remaining text back to the
 * UI thread through the add_user_msg event, pausing one to three seconds between items.
 * add_one_uesr_message builds a Border for each item, picks a row and animates it, and finished
 * storyboards are recycled. The m_is_has_finish flag, written under _lock, marks whether a batch
 * is being shown (0), the view is ready (1) or it is hidden (-1).
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 展示用户互动弹幕。
    /// 展示系统推送通知。
    /// </summary>
    public class DanmakuView : UserControl, ISecuritySettable
    {
        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        /// <summary>
        /// Pixels taken off the top offset when a border is placed; set_size also subtracts it from
        /// the usable height before rows are counted.
        /// </summary>
        private const int min_offset = 5;
        /// <summary>
        /// These values match the states written to DanmakuInstance.m_is_has_finish: -1 after hide,
        /// 0 while a batch is being shown, 1 when a new request may start.
        /// </summary>
        private const int handle_hide = -1;
        private const int handle_running = 0;
        private const int handle_finish = 1;

        //请求弹幕数据的定时器
        private Timer request_danmaku_timer;

        //弹幕离canvas的顶部偏移
        public double m_min_to_top_height;

        //单行弹幕的总高度
        public double m_one_item_total_height;

        //弹幕的高度
        public double m_label_height;

        //同一时间切换的最大行数
        public int m_show_max_row;

        //控制是否能正常显示弹幕
        public bool m_is_can_show;

        //隐藏是因为页面切换
        public bool m_is_hide_by_page_change;

        private TextBox tb_output = new TextBox();
        //防止主窗口高度调整后,在弹幕显示过程中不停切换方块的位置
        private List<bool> ListQueueFull = new List<bool>();

        //保存所有显示过的弹幕的id
        public SortedSet<int> set_showed_danmu_id = new SortedSet<int>();
        //保存所有显示过的其他弹幕的id，为了处理某些弹幕没有time字段
        public SortedSet<string> set_showed_danmu_id_other_type = new SortedSet<string>();

        //两条弹幕最小间隔
        public int m_show_next_interval_min = 1000;
        //两条弹幕最大间隔
        public int m_show_next_interval_max = 3000;

        //防止多线程被锁卡死
        private object _lock = new object();

        //用户无任何信息时，默认从第一行开始
        public int m_user_cur_row_index = 1;

        //当上一次位置重复时，保存上一次的位置用于切换位置
        private int last_show_line = -1;

        //用于获取弹幕消失的事件
        private Queue StoryCaches = new Queue();
        //在后台,用于记录storyboard
        private Dictionary<Border, boder_Items> DicBorderToStory = new Dictionary<Border, boder_Items>();

        /// <summary>
        /// Day reference for filtering comments, taken from the server clock; request_message_data
        /// refreshes it on every request.
        /// </summary>
        private DateTime server_time = NewProtocol.DataCenter.ServerTimeV2;

        /// <summary>
        /// Host widget whose size and visibility changes reset this view's cached animations and
        /// state.
        /// </summary>
        private Widget _trend_navi;
        public Security _security = Security.BadSecurity;

        public DanmakuView(Widget trend_navi)
        {
            _trend_navi = trend_navi;
            // Height of one comment label in pixels; set_size adds 10 to it to get the row pitch.
            m_label_height = Math.Round(32d);

            // One specific account polls every 8 seconds and all others every 5; AutoReset keeps
            // the timer repeating until Stop is called.
            if (NewProtocol.UserName == "demo_user01")
            {
                request_danmaku_timer = new Timer(8000);
            }
            else
            {
                request_danmaku_timer = new Timer(5000);
            }
            request_danmaku_timer.Elapsed += on_danmu_timer;
            request_danmaku_timer.AutoReset = true;

            // The event is the path by which the pool thread's Dispatcher.Invoke in
            // thread_handle_show_message reaches add_one_uesr_message on the UI thread.
            add_user_msg += (args, item) =>
            {
                add_one_uesr_message(args, item);
            };
            m_show_next_interval_min = 1000;
            m_show_next_interval_max = 3000;
            // Cached storyboards are dropped when the size changes.
            _trend_navi.SizeChanged += (object sender, SizeChangedEventArgs e) =>
            {
                StoryCaches.Clear();
            };
            // Once the host becomes invisible, polling stops and the canvas, the seen-id sets and
            // the batch flag are reset, so the next show starts clean.
            _trend_navi.IsVisibleChanged += (object send, DependencyPropertyChangedEventArgs e) =>
            {
                if ((bool)e.NewValue == false)
                {
                    request_danmaku_timer.Stop();
                    StoryCaches.Clear();
                    ResetState();
                }
            };
        }

        /// <summary>
        /// Set once every row slot has been taken; row choice then only avoids repeating the last
        /// row instead of looking for a free one.
        /// </summary>
        private bool IsQueueAllFull = false;
        /// <summary>
        /// 主窗口高度调整的时候重绘弹幕高度
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void set_size(double width, double height)
        {
            //用时，时间行情区域
            height = height - 80;

            // Example: height 500 becomes 420, the row pitch is 10 + 32 = 42, and (420 - 18 - 5) /
            // 42 truncates to 9 rows.
            m_min_to_top_height = 18;
            m_one_item_total_height = 10 + m_label_height;
            // A resize resets the row bookkeeping so rows chosen for the old height are not
            // reused.
            IsQueueAllFull = false;
            last_show_line = -1;
            // When the area cannot fit even one row past the top offset, display is turned off
            // through m_is_can_show and the slot list is left as it was.
            if (height > m_min_to_top_height + m_one_item_total_height)
            {
                m_show_max_row = (int)((height - m_min_to_top_height - min_offset) / m_one_item_total_height);
                // Row slots start out free and are marked taken by add_one_uesr_message; they
                // return to false only when this method builds a new list.
                ListQueueFull = new List<bool>();
                for (int i = 0; i < m_show_max_row; i++)
                {
                    ListQueueFull.Add(false);
                }

                m_is_can_show = true;
            }
            else
            {
                m_is_can_show = false;
            }
        }

        /// <summary>
        /// 每5秒操作一次.
        /// </summary>
        public void on_danmu_timer(object obj, System.Timers.ElapsedEventArgs arg)
        {
            // Elapsed runs on a pool thread, so the call re-queues itself on the dispatcher and
            // the real work only runs on the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(() => on_danmu_timer(obj, arg)));
                return;
            }
            // Counts each tick in a shared diagnostic counter.
            BaseDotNetControlInstance.instance.AddCount("WeldalioTimer       on_danmu_timer");
            // Elapsed fires on a pool thread, so the tick is passed to the UI thread before it
            // reads dependency properties.
            if (this.Visibility == Visibility.Collapsed)
            {
                request_danmaku_timer.Stop();
                return;
            }

            //防止保存过多的id
            lock (_lock)
            {
                // The seen-id sets are emptied once together they exceed 50000 entries; after
                // that, comments already shown may be shown again.
                if (set_showed_danmu_id.Count + set_showed_danmu_id_other_type.Count > 50000)
                {
                    set_showed_danmu_id.Clear();
                    set_showed_danmu_id_other_type.Clear();
                }
            }

            // A poll fetches the current 5-second bucket only when comments are switched on and
            // both this view and the canvas are visible.
            if (is_show())
            {
                request_data_other_time();
            }

        }

        /// <summary>
        /// 添加用户切换页面的回调
        /// </summary>
        public void show_hide_by_page_change(bool is_show)
        {
        }

        /// <summary>
        /// 根据配置是否展示弹幕
        /// danmaku_open 默认开启弹幕
        /// </summary>
        public void show_danmaku(bool is_show)
        {
            // Any toggle resets row bookkeeping; hiding also stops polling, clears the canvas and
            // empties the seen-id sets.
            IsQueueAllFull = false;
            last_show_line = -1;
            // With no canvas there is nothing to show or hide, so the visibility stays unchanged.
            if (DanmakuInstance.get_instance().cur_danmaku_canvas == null)
            {
                return;
            }

            if (is_show == true)
            {
                this.Visibility = Visibility.Visible;
                DanmakuInstance.get_instance().cur_danmaku_canvas.Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
                DanmakuInstance.get_instance().cur_danmaku_canvas.Visibility = Visibility.Collapsed;

                hide();
                ResetState();
            }
        }

        public bool is_show()
        {
            // Needs the global on switch plus both this control and the shared canvas visible; the
            // canvas is read without a null check.
            return DanmakuInstance.get_instance().is_danmaku_open &&
                this.Visibility == Visibility.Visible && DanmakuInstance.get_instance().cur_danmaku_canvas.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// 添加一行用户信息
        /// </summary>
        /// <param name="str_msg"></param>
        /// <param name="item">弹幕数据，包含弹幕的字体颜色</param>
        /// <param name="is_uesr_self">HTML5页面添加的用户弹幕</param>
        public void add_one_uesr_message(string str_msg, DanmakuItem item, bool is_uesr_self = false)
        {
            // Drops the item when there is no canvas, or when it was tagged with a different
            // security than the one shown now; items posted by the user's own page skip the
            // security check.
            if (DanmakuInstance.get_instance().cur_danmaku_canvas == null || (!is_uesr_self && (item.security != null && item.security != _security)))
            {
                return;
            }

            if (DanmakuInstance.get_instance().is_danmaku_open == true &&  this.Visibility != Visibility.Visible )
            {
                return;
            }

            // Announcements are forced to the top-center placement whatever animate value the
            // server sent; other non-chat types keep theirs.
            if (!(item.type == "1" || item.type == "talk"))
            {
                if (item.type == "announcement")
                {
                    item.animate = "top-center";
                }
            }

            Random rd = new Random();

            // Without at least one row from set_size there is nowhere to place the comment.
            if (m_show_max_row < 1)
            {
                return;
            }

            // Only scrolling comments take a row; centered ones use fixed positions and leave row
            // state alone.
            if (item.animate != "top-center" && item.animate != "center")
            {
                // Random.Next excludes its upper bound, so rows 1 to m_show_max_row - 1 can be
                // drawn and row 0 is never picked here.
                m_user_cur_row_index = rd.Next(1, m_show_max_row);
                // While slots remain, a taken row is swapped for the first free one. Example with
                // 9 slots: draw 4, slot 4 taken, slots 1-3 taken and 5 free, so row 5 is used and
                // marked taken.
                if (!IsQueueAllFull && m_user_cur_row_index < ListQueueFull.Count)
                {
                    if (ListQueueFull[m_user_cur_row_index] == true)
                    {
                        bool is_find = false;
                        for (int i = 1; i < ListQueueFull.Count; i++)      //找第一个空的队列
                        {
                            if (i != m_user_cur_row_index && ListQueueFull[i] == false)
                            {
                                m_user_cur_row_index = i;
                                is_find = true;
                                break;
                            }
                        }

                        // No free slot: the all-full mode starts and the next row after the drawn
                        // one is used, wrapping from the last slot back to 1.
                        if (!is_find)
                        {
                            IsQueueAllFull = true;
                            if (m_user_cur_row_index == ListQueueFull.Count - 1)
                            {
                                m_user_cur_row_index = 1;
                            }
                            else
                            {
                                m_user_cur_row_index = m_user_cur_row_index + 1;
                            }

                        }
                    }
                    ListQueueFull[m_user_cur_row_index] = true;
                }
                else
                {
                    // In all-full mode the only rule left is not to use the same row twice in a
                    // row; the row after the last one is used instead.
                    if (m_user_cur_row_index == last_show_line)
                    {
                        m_user_cur_row_index = m_user_cur_row_index + 1;
                        if (m_user_cur_row_index > ListQueueFull.Count)
                        {
                            m_user_cur_row_index = 1;
                        }
                    }
                }

                // Remembers this row so the next comment can avoid it.
                last_show_line = m_user_cur_row_index;
            }

            // The corner radius is half the label height, which gives the likeable style a pill
            // shape.
            Border b = new Border() { CornerRadius = new CornerRadius(m_label_height / 2) };
            var d = new DockPanel();
            b.Child = d;
            //必须做初始化操作
            b.BorderThickness = ThickNessHelper.zero;
            b.BorderBrush = null;
            // Comments with a like key get a full 1-pixel outline and a tinted background; others
            // get only a bottom line. BoderMouseDown tests for that bottom-line thickness to
            // ignore clicks.
            if (!String.IsNullOrEmpty(item.agree_key))
            {
                b.BorderThickness = new Thickness(1);
                b.SetBackgroundKey(SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.DataTrendLine, OpacityKeys.Opacity2));
            }
            else
            {
                b.BorderThickness = new Thickness(0, 0, 0, 1);
                b.CornerRadius = new CornerRadius(0);
                b.Background = null;
                b.SetBorderBrushKey(BrushKeys.Blue6);
            }

            // Announcements always use the bottom-line style, so they cannot be clicked for likes.
            if (item.type == "announcement")
            {
                b.BorderThickness = new Thickness(0, 0, 0, 1);
                b.CornerRadius = new CornerRadius(0);
                b.SetBorderBrushKey(BrushKeys.Blue6);
            }

            b.Padding = new Thickness(10, 2, 10, 2);
            // Handlers are attached to every border and must be detached when it is removed; both
            // clear_one_user_message overloads do that.
            b.PreviewMouseDown += BoderMouseDown;
            b.MouseEnter += BoderMouseEnter;
            b.MouseLeave += BoderMouseLeave;

            // Text wider than 700 pixels is cut with an ellipsis; the tooltip keeps the full
            // message.
            TextBlock tb = new TextBlock() { Width = double.NaN, Text = str_msg, TextTrimming = TextTrimming.CharacterEllipsis, MaxWidth = 700, ToolTip = str_msg };
            string colorBrushKey = "";
            // The server's color code picks a theme brush key; codes outside 0 to 7 leave the text
            // in its default foreground.
            if (item.font_obj == "0")
            {
                colorBrushKey = BrushKeys.Gray8;
            }
            else if (item.font_obj == "1")
            {
                colorBrushKey = BrushKeys.Red6;
            }
            else if (item.font_obj == "2")
            {
                colorBrushKey = BrushKeys.Green6;
            }
            else if (item.font_obj == "3")
            {
                colorBrushKey = "Gradient.Danmu.VIP";
            }
            else if (item.font_obj == "4")
            {
                colorBrushKey = IndexedPalette.IndexToBrushKey("4");
            }
            else if (item.font_obj == "5")
            {
                colorBrushKey = IndexedPalette.IndexToBrushKey("5");
            }
            else if (item.font_obj == "6")
            {
                colorBrushKey = IndexedPalette.IndexToBrushKey("6");
            }
            else if (item.font_obj == "7")
            {
                colorBrushKey = IndexedPalette.IndexToBrushKey("7");
            }
            if (!String.IsNullOrEmpty(colorBrushKey))
            {
                tb.SetForegroundKey(colorBrushKey);
            }
            tb.SetFontSizeKey(FontKeys.Bigger);
            tb.TextWrapping = TextWrapping.NoWrap;
            d.Children.Add(tb);

            WeldalioIconConst agree = new WeldalioIconConst("DrawingGroup.thumbs.up")
            {
                Margin = new Thickness(4, 0, 4, 0),
                Width = 16,
                Height = 16,
                VerticalAlignment = VerticalAlignment.Center
            };

            d.Children.Add(agree);
            TextBlock agree_text = new TextBlock() { Text = item.agree_num, VerticalAlignment = VerticalAlignment.Center };
            d.Children.Add(agree_text);

            // A like count that is missing or not a number counts as none, so the icon shows only
            // for at least one like plus a key.
            if (int.TryParse(item.agree_num, out int agree_count) && agree_count >= 1 && !string.IsNullOrEmpty(item.agree_key))
            {
                agree.Visibility = Visibility.Visible;
                agree_text.Visibility = Visibility.Visible;
            }
            else
            {
                agree.Visibility = Visibility.Collapsed;
                agree_text.Visibility = Visibility.Collapsed;
            }

            // The border is added and laid out before it is positioned, so the ActualWidth and
            // ActualHeight read below hold real measured sizes.
            DanmakuInstance.get_instance().cur_danmaku_canvas.Children.Add(b);
            d.UpdateLayout();

            // Top-center items sit 13 pixels from the top (18 - 5), are centered horizontally, and
            // are removed after 5 seconds by their own DispatcherTimer.
            if (item.animate == "top-center")
            {
                double danmakuCanvasWidth = DanmakuInstance.get_instance().cur_danmaku_canvas.ActualWidth;
                double topY = m_min_to_top_height - min_offset;
                b.Background = null;
                Canvas.SetTop(b, topY);
                Canvas.SetLeft(b, danmakuCanvasWidth / 2 - d.ActualWidth / 2);

                DispatcherTimer danmu_timer = new DispatcherTimer();
                danmu_timer.Interval = new TimeSpan(0, 0, 5);
                danmu_timer.Tick += (object sender, EventArgs e) =>
                {
                    BaseDotNetControlInstance.instance.AddCount("WeldalioTimer       on_danmu_timer");
                    b.Visibility = Visibility.Collapsed;
                    //防止报错
                    clear_one_user_message(b);
                    danmu_timer.Stop();
                    danmu_timer = null;
                };
                danmu_timer.Start();
            }
            else if (item.animate == "center")
            {
                double danmakuCanvasWidth = DanmakuInstance.get_instance().cur_danmaku_canvas.ActualWidth;
                // Centered items are placed one item height above the canvas's vertical middle.
                double topY = DanmakuInstance.get_instance().cur_danmaku_canvas.ActualHeight / 2 - d.ActualHeight;
                Canvas.SetTop(b, topY);
                Canvas.SetLeft(b, danmakuCanvasWidth / 2 - d.ActualWidth / 2);
                DispatcherTimer danmu_timer = new DispatcherTimer();
                danmu_timer.Interval = new TimeSpan(0, 0, 5);
                danmu_timer.Tick += (object sender, EventArgs e) =>
                {
                    BaseDotNetControlInstance.instance.AddCount("WeldalioTimer       on_danmu_timer");
                    b.Visibility = Visibility.Collapsed;
                    //防止报错
                    clear_one_user_message(b);
                    danmu_timer.Stop();
                    danmu_timer = null;
                };
                danmu_timer.Start();
            }
            else
            {
                // Example: row 3 with a 42-pixel pitch gives 3 * 42 + 18 - 5 = 139 pixels from the
                // top.
                double topY = m_user_cur_row_index * m_one_item_total_height + m_min_to_top_height - min_offset; //垂直最上的偏移
                Canvas.SetTop(b, topY);
                // The animation runs from the canvas's right edge to minus the text width, so the
                // comment fully leaves the left edge before it is removed.
                Storyboard storyboard = GetStoryBoard(DanmakuInstance.get_instance().cur_danmaku_canvas.ActualWidth, -d.ActualWidth);

                DoubleAnimation anim1 = storyboard.Children.First(sub_child => sub_child is DoubleAnimation) as DoubleAnimation;

                // A rate of 0 or less leaves the storyboard at the default frame rate.
                if(DanmakuInstance.get_instance().damaku_rate > 0)
                {
                    Timeline.SetDesiredFrameRate(storyboard, DanmakuInstance.get_instance().damaku_rate); // 限定fps，1000/DesiredFrameRate = 间隔的ms数
                }
                // Targeting the border lets clear_one_user_message recover it from the animation
                // clock when the animation completes; reused storyboards are retargeted here to
                // the new border.
                Storyboard.SetTarget(anim1, b);
                Storyboard.SetTargetName(b, "label_rolling");

                boder_Items items = new boder_Items() { storyboard = storyboard, agree = agree, agree_text = agree_text, agree_key = item.agree_key };

                // Only scrolling comments are recorded here, so hover pausing and likes work only
                // for them.
                DicBorderToStory[b] = items;
                storyboard.Begin();
            }

        }

        /// <summary>
        /// 获取右左滚动的弹幕移动轨迹
        /// </summary>
        /// <param name="right_start"></param>
        /// <param name="left_end"></param>
        /// <returns></returns>
        private Storyboard GetStoryBoard(double right_start, double left_end)
        {
            // A reused storyboard keeps the duration it was built with. Its start and end X are
            // set again from the current canvas width and text width.
            if (StoryCaches.Count > 0)
            {
                Storyboard cached = StoryCaches.Dequeue() as Storyboard;
                DoubleAnimation cached_move = cached.Children.First(sub_child => sub_child is DoubleAnimation) as DoubleAnimation;
                cached_move.From = right_start;
                cached_move.To = left_end;
                return cached;
            }
            // 根据需求生成不同的弹幕动画
            int time_run = new Random().Next(11, 13);
            // Each new animation lasts 11 or 12 seconds (Next excludes 13); FillBehavior.Stop
            // drops the animated value once it ends.
            Func<double, double, DoubleAnimation> func = (x, y) => new DoubleAnimation(x, y, new Duration(TimeSpan.FromSeconds(time_run)), FillBehavior.Stop);
            DoubleAnimation move_X = func(right_start, left_end);
            // The Completed handler is attached only when the animation is first built and stays
            // with it through reuse, so every cached storyboard still removes its border when it
            // finishes.
            move_X.Completed += clear_one_user_message;
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(move_X);
            // The animation drives Canvas.Left, the horizontal position of the target border.
            Storyboard.SetTargetProperty(move_X, new PropertyPath(Canvas.LeftProperty));
            return storyboard;
        }

        private async void BoderMouseDown(object sender, MouseEventArgs e)
        {
            // Marking the preview event handled keeps the click from reaching elements under or
            // around the comment.
            e.Handled = true;

            Border b = sender as Border;
            if (b == null || b.BorderThickness == new Thickness(0, 0, 0, 1))
            {
                return;
            }

            // When the like button feature is on, guests get an information dialog instead of
            // liking.
            if (Helpers.GetSpecialConfig(Functions.Enable_Danmaku_Button, true) && NewProtocol.CurrentToken.IsGuest)
            {
                List<string> list = new List<string>()
                   {
                        "尊敬的用户：",
                        "    您好，慧沃小秘提醒您正式注册登录之后可获得“弹幕点赞”，“弹幕字体颜色”等更多看盘特权，提升看盘体验\r\n",
                        "用户特权：",
                        "1.毫秒级的行情数据传输速度",
                        "2.慧沃深一度特色指标牛熊线、神奇九转等",
                        "3.新增核心功能抢先体验。",
                        "......",
                    };
                Helpers.ShowGuestUserMessageBox(list, 518, 516);
                return;
            }

            boder_Items items;
            // has_agree limits likes to one per displayed comment; a border with no entry in
            // DicBorderToStory does nothing here.
            if (DicBorderToStory.TryGetValue(b, out items) && !items.has_agree)
            {
                // The shown count goes up by one before the request is sent, whatever its result.
                items.agree_text.Text = (Convert.ToInt32(items.agree_text.Text) + 1).ToString();

                items.has_agree = true;
                string userCookie = CookieManager.GetOfficialSiteCookie();
                // The like is sent as a GET carrying the user's site cookie and the comment's
                // agree_key.
                var response = await Weldalio.Core.Globals.HttpGetStringAsync("http://click.bbs.example/inc?field=likes&key=" + items.agree_key + "&app=sns&parent=pid&return=json", userCookie);
                // A null response ends the like there; any other response records a click event in
                // the analytics tracker.
                if (response == null)
                {
                    return;
                }
                WeldalioBratenor.Current.SendActionInPage(24862, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, "弹幕", "点赞成功");
            }
        }

        private void BoderMouseEnter(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            if (border == null)
            {
                return;
            }

            boder_Items items;
            // Hovering pauses the scroll so the comment can be read or clicked, and shows the like
            // controls when the comment has a like key.
            if (DicBorderToStory.TryGetValue(border, out items))
            {
                if (items.storyboard != null)
                {
                    items.storyboard.Pause();
                }

                if (!String.IsNullOrEmpty(items.agree_key))
                {
                    items.agree.Visibility = Visibility.Visible;
                    items.agree_text.Visibility = Visibility.Visible;
                    border.SetBorderBrushKey(BrushKeys.Blue6);
                }
            }
        }
        private void BoderMouseLeave(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            if (border == null)
            {
                return;
            }
            boder_Items items;

            if (DicBorderToStory.TryGetValue(border, out items))
            {
                // Bottom-line borders keep their brush; outlined ones lose the hover highlight.
                if (border.BorderThickness != new Thickness(0, 0, 0, 1))
                {
                    border.BorderBrush = null;
                }
                if (items.storyboard != null)
                {
                    // Resume continues the storyboard from where MouseEnter paused it.
                    items.storyboard.Resume();
                }

                items.agree.Height = 16;
                items.agree.Width = 16;
                try
                {
                    // The like controls stay visible only while the shown count is non-zero; text
                    // that does not parse as a number throws and leaves them as they are.
                    if (Convert.ToInt32(items.agree_text.Text) == 0)
                    {
                        items.agree.Visibility = Visibility.Collapsed;
                        items.agree_text.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception)
                {

                }
            }


        }
        /// <summary>
        /// 消除storyboard动画结束的弹幕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void clear_one_user_message(object sender, EventArgs e)
        {
            // The sender is the AnimationClock of the scroll animation, because this overload is
            // attached to its Completed event.
            AnimationClock animClock = (AnimationClock)sender;

            if (animClock != null)
            {
                Border border = (Border)Storyboard.GetTarget(animClock.Timeline);
                if (border != null)
                {
                    // Handlers are detached so the canvas and this view hold no references to a
                    // border that is no longer shown.
                    border.PreviewMouseDown -= BoderMouseDown;
                    border.MouseEnter -= BoderMouseEnter;
                    border.MouseLeave -= BoderMouseLeave;

                    boder_Items storyboard;
                    if (DicBorderToStory.TryGetValue(border, out storyboard))
                    {
                        // The finished storyboard goes back to the queue for GetStoryBoard to
                        // reuse, and the border's entry is removed.
                        StoryCaches.Enqueue(storyboard.storyboard);
                        DicBorderToStory.Remove(border);
                    }
                    DanmakuInstance.get_instance().cur_danmaku_canvas.Children.Remove(border);
                }
            }
        }

        /// <summary>
        /// Removal for centered items, which have no storyboard entry to recycle.
        /// </summary>
        public void clear_one_user_message(Border border)
        {
            if (border != null)
            {
                border.PreviewMouseDown -= BoderMouseDown;
                border.MouseEnter -= BoderMouseEnter;
                border.MouseLeave -= BoderMouseLeave;
                DanmakuInstance.get_instance().cur_danmaku_canvas.Children.Remove(border);
            }
        }


        /// <summary>
        /// 消除所有的用户提示信息（被动清除），主动清除用户提示信息
        /// </summary>
        public void clear_all_user_message()
        {
            // Removes every child of the shared canvas and sends the next scrolling comment back
            // to row 1.
            DanmakuInstance.get_instance().clear_all_canvas_child();
            m_user_cur_row_index = 1;
        }

        public void clear_one_system_message()
        {

        }
        public void clear_all_system_message()
        {

        }

        public void on_mouse_down(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it from going further up the element tree.
            e.Handled = true;
        }

        public void request_data_first_time()
        {
            // A request only starts when the view is ready (1), not while a batch is shown (0) or
            // after hide (-1).
            if (DanmakuInstance.get_instance().m_is_has_finish != 1)
            {
                return;
            }

            //没有指数的话不去请求了;
            //行业个股不请求弹幕;
            if (_security.Market.IsBad || _security.Code.IsBad)
            {
                return;
            }
            // A first request clears the canvas and the seen ids so the new security starts with
            // an empty screen.
            ResetState();
            try
            {
                request_message_data(true, _security);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Timer path: same gates as the first request, but the canvas and history are kept and the
        /// current 5-second bucket is fetched.
        /// </summary>
        public void request_data_other_time()
        {
            if (DanmakuInstance.get_instance().m_is_has_finish != 1)
            {
                return;
            }

            //没有指数的话不去请求了
            if (_security.Market.IsBad || _security.Code.IsBad)
            {
                return;
            }
            request_message_data(false, _security);
        }

        /// <summary>
        /// 请求用户数据
        /// </summary>
        /// <param name="request_lastest">是否请求最新的数据</param>
        /// <param name="sec">分股字段，shzs sh999999， shag sh600000， szag sz000001， szcy sz399290，hkzs hk00001</param>
        public async void request_message_data(bool request_lastest, Security sec)
        {
            if (this.Visibility != Visibility.Visible)
            {
                return;
            }

            // The latest.json address is used for the first load; later polls replace it with a
            // per-bucket address.
            string uri_request = $"http://bi.danmaku.example/{sec.Code}_{sec.Market.Info.OldID}/latest.json";

            // The stored server_time is later used by thread_handle_show_message to drop
            // comments from other days. Every request refreshes it.
            server_time = NewProtocol.DataCenter.ServerTimeV2;
            //请求非最新的数据, 精确到5秒, 目前的时间都是服务器时间
            if (!request_lastest)
            {
                // 5秒，抓秒地址
                int interval_request = (server_time.Second / 5) * 5;
                uri_request = $"http://bi.danmaku.example/{sec.Code}_{sec.Market.Info.OldID}/{interval_request}.json";
            }

            var list_data_str = await Weldalio.Core.Globals.HttpByteArrayAsyncByGZip(uri_request, true);
            // The flag is checked again after the await because hide or another batch may have
            // changed it while the download ran.
            if (String.IsNullOrEmpty(list_data_str) || DanmakuInstance.get_instance().m_is_has_finish != 1)
            {
                return;
            }

            List<DanmakuItem> list_data = new List<DanmakuItem>();

            //防止弹幕消息id一样的bug,为每次请求加上自增ID
            DanmakuInstance.get_instance().set_next_index_id();
            int cur_index_id = DanmakuInstance.get_instance().get_cur_index_id();
            list_data.Add(new DanmakuItem { content = Convert.ToString(cur_index_id) });

            try
            {
                // A body that is not a JSON array is swallowed by the outer catch and gives a
                // batch holding only the counter item.
                JArray json = (JArray)JsonConvert.DeserializeObject(list_data_str);
                foreach (JToken node in json.Children())
                {
                    // Each node is parsed on its own; a node missing any field read below throws
                    // and is skipped, leaving the rest of the batch intact.
                    try
                    {
                        string version = node["version"].Value<string>();

                        JToken token_type = node["type"];
                        JToken token_id = node["id"];
                        JToken token_uid = node["uid"];
                        JToken token_content = node["content"];
                        // ctime is read as a Unix timestamp and stored as yyyyMMddHHmmss text,
                        // which the display loop parses back to compare dates.
                        DateTime ctime = WeldalioHelper.UnixTimeStampToDateTime(node["ctime"].Value<long>());
                        JToken token_font = node["font"];
                        JToken token_animate = node["animate"];
                        JToken token_agree_num = node["agree_num"];
                        JToken token_agree_key = node["agree_key"];
                        JToken token_ext = node["ext"];

                        list_data.Add(new DanmakuItem()
                        {
                            security = sec,
                            type = token_type.Value<string>(),
                            id = token_id.Value<string>(),
                            uid = token_uid.Value<string>(),
                            ctime = ctime.ToString("yyyyMMddHHmmss"),
                            content = token_content.Value<string>(),
                            agree_num = token_agree_num.Value<string>(),
                            agree_key = token_agree_key.Value<string>(),
                            font_obj = token_font.SelectToken("color").Value<string>(),
                            animate = token_animate.Value<string>(),
                        });
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception)
            {

            }

            if (list_data.Count <= 0)
            {
                return;
            }

            // Setting 0 marks a batch as being shown, which blocks new requests until the loop
            // sets 1 again. If the view is hidden or switched off here, the flag stays 1, and the
            // loop stops at its first displayable item.
            if (DanmakuInstance.get_instance().is_danmaku_open == true && this.Visibility == Visibility.Visible)
            {
                lock (_lock)
                {
                    DanmakuInstance.get_instance().m_is_has_finish = 0;
                }
            }


            if (Helpers.GetSpecialConfig(Functions.Enable_Danmaku_Button, true))
            {
                // The batch is walked on a pool thread because it sleeps between items; each item
                // is marshalled back to the UI thread for drawing.
                await Task.Run(() => { thread_handle_show_message(list_data); });
            }
        }

        public void thread_handle_show_message(List<DanmakuItem> data)
        {
            Random rd = new Random();
            // Item 0 holds the request counter, not a comment, which is why the loop starts at
            // index 1.
            int cur_danmu_index_id = Convert.ToInt32(data[0].content);
            string user_id = NewProtocol.CurrentToken.Info.UserID;
            for (int i = 1; i < data.Count; i++)
            {
                // A batch for a security other than the one now shown is abandoned at the first
                // such item.
                if (data[i].security.CompareTo(_security) != 0)
                {
                    return;
                }
                // The user's own comments are skipped.
                if (data[i].uid == user_id)
                {
                    continue;
                }

                //时间戳判断不是今天的数据舍弃
                int danmu_id = -1;
                try
                {
                    // An id that fails to convert stays -1; such items can still be shown but are
                    // never recorded, so they may repeat.
                    danmu_id = Convert.ToInt32(data[i].id);
                }
                catch (Exception)
                {

                }
                // Chat items are matched on their numeric id and must carry a ctime from the
                // server's current day; any other type is matched on its type text plus id.
                if (data[i].type == "1" || data[i].type == "talk")
                {
                    lock (_lock)
                    {
                        if (set_showed_danmu_id.Contains(danmu_id))
                        {
                            continue;
                        }
                    }
                    if (!DateTime.TryParseExact(data[i].ctime,
                         "yyyyMMddHHmmss",
                         CultureInfo.CurrentCulture,
                         DateTimeStyles.None,
                         out DateTime danmu_time))
                    {
                        continue;
                    }

                    if (danmu_time.Date.CompareTo(server_time.Date) != 0)
                    {
                        continue;
                    }

                }
                else
                {
                    //其他type
                    string new_str = data[i].type + danmu_id.ToString();
                    lock (_lock)
                    {
                        if (set_showed_danmu_id_other_type.Contains(new_str))
                        {
                            continue;
                        }
                    }
                }

                string msg = data[i].content;
                // At most 20 tagged spans are removed from one message.
                for (int count = 0; count < 20; count++)//去除<begin*****************************<end>
                {
                    int index_begin = msg.IndexOf("<begin>");
                    if (index_begin < 0)
                    {
                        break;
                    }
                    int index_end = msg.IndexOf("<end>", index_begin);
                    if (index_end >= 0)
                    {
                        // Removes from the first "<begin>" through the end of the first "<end>"
                        // after it; the +1+4 covers the five characters of "<end>". An "<end>"
                        // before "<begin>" is passed over. If "<begin>" has no "<end>", the pass
                        // changes nothing, and the 20-pass cap is what ends the loop.
                        string sub_sub_msg = msg.Substring(index_begin, index_end - index_begin + 1 + 4);
                        msg = msg.Replace(sub_sub_msg, "");
                    }
                }
                // A message that was only tagged content is dropped.
                if (String.IsNullOrEmpty(msg))
                {
                    continue;
                }

                // A switch-off, or any other change of the flag while the batch runs, ends the
                // batch and marks the view ready again.
                if (DanmakuInstance.get_instance().is_danmaku_open == false || DanmakuInstance.get_instance().m_is_has_finish != 0)
                {
                    lock (_lock)
                    {
                        DanmakuInstance.get_instance().m_is_has_finish = 1;
                    }
                    break;
                }

                if (data[i].type == "1" || data[i].type == "talk")
                {
                    lock (_lock)
                    {
                        // Only positive ids are recorded as shown.
                        if (danmu_id > 0)
                        {
                            set_showed_danmu_id.Add(danmu_id);
                        }
                    }
                }
                else
                {
                    string new_str = data[i].type + danmu_id.ToString();
                    lock (_lock)
                    {
                        if (danmu_id > 0)
                        {
                            set_showed_danmu_id_other_type.Add(new_str);
                        }
                    }
                }


                if (data[i].security != _security)
                {
                    return;
                }
                // Send priority runs the add_user_msg handler ahead of other queued UI work, and
                // Invoke waits until the comment is on the canvas.
                this.Dispatcher.Invoke(DispatcherPriority.Send, add_user_msg, msg, new object[] { data[i] });
                // The pause is between 1000 and 2999 milliseconds with the default settings, since
                // Next excludes its upper bound.
                System.Threading.Thread.Sleep(rd.Next(m_show_next_interval_min, m_show_next_interval_max));
            }

            // Reaching the end of the batch marks the view ready for the next request.
            lock (_lock)
            {
                DanmakuInstance.get_instance().m_is_has_finish = 1;
            }
        }

        public delegate void AddDataDelegate(string messgae, DanmakuItem item);
        public event AddDataDelegate add_user_msg;

        /// <summary>
        /// Per-border state for scrolling comments: the storyboard to pause and recycle, the like
        /// icon and count, whether this view already liked it, and the key used for the like
        /// request.
        /// </summary>
        public class boder_Items
        {
            public Storyboard storyboard;
            public WeldalioIconConst agree;
            public TextBlock agree_text;
            public bool has_agree;
            public string agree_key = "";
        }

        public void show()
        {
            // Starts from the ready state with no seen ids, loads the latest batch and then starts
            // polling.
            lock (_lock)
            {
                DanmakuInstance.get_instance().m_is_has_finish = 1;
            }
            lock (_lock)
            {
                set_showed_danmu_id.Clear();
                set_showed_danmu_id_other_type.Clear();
            }

            request_data_first_time();
            request_danmaku_timer.Start();
        }

        /// <summary>
        /// Stops polling and sets -1 so requests already downloading are dropped when they return;
        /// the canvas, seen ids and row index are reset too.
        /// </summary>
        public void hide()
        {
            request_danmaku_timer.Stop();
            lock (_lock)
            {
                DanmakuInstance.get_instance().m_is_has_finish = -1;
            }

            if (DanmakuInstance.get_instance().cur_danmaku_canvas != null)
            {
                DanmakuInstance.get_instance().cur_danmaku_canvas.Children.Clear();
            }
            lock (_lock)
            {
                set_showed_danmu_id.Clear();
                set_showed_danmu_id_other_type.Clear();
            }

            //默认滚动的行
            m_user_cur_row_index = 1;
        }

        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;
                // For markets outside the Shanghai/Shenzhen A-share check and without lead-index
                // support, the new security is stored but polling and the screen are left as they
                // were.
                if (!(_security.Market.IsOneOfShanghaiShenzhenStockA() || _security.Market.CanSupportLeadIndex()))
                {
                    return;
                }
                request_danmaku_timer.Stop();
                ResetState();
                // The latest batch is fetched and polling restarted only when comments are on and
                // this view is visible.
                if (DanmakuInstance.get_instance().is_danmaku_open == true && this.Visibility == Visibility.Visible)
                {
                    request_data_first_time();
                    request_danmaku_timer.Start();
                }
            }
        }

        /// <summary>
        /// Clears the canvas and the seen ids and marks the view ready; the system message clear
        /// has an empty body.
        /// </summary>
        private void ResetState()
        {
            clear_all_system_message();
            clear_all_user_message();
            lock (_lock)
            {
                DanmakuInstance.get_instance().m_is_has_finish = 1;
                set_showed_danmu_id.Clear();
                set_showed_danmu_id_other_type.Clear();
            }
        }
    }
}
