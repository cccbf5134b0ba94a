/*
 * Builds a WPF chart control: a header row (top_panel inside grid) docked above a layered area
 * (stack_grid) that holds the ChartCanvas and optional overlay canvases. The constructor only
 * creates the shared elements; assigning _BasicChartType then calls one of the layout builders,
 * which parents those elements and adds type-specific header buttons. The multi-period layout
 * fills cb_period_menu from the available periods, and CheckListBox rebuilds it when that period
 * list changes. After the main layout exists, RegisteredMulityTrend wires the add, reduce and
 * restore buttons to the owning ChartGroupWidget. The lookup helpers scan stack_grid for specific
 * overlay types.
 */
using Brushes = System.Windows.Media.Brushes;
using PageNames = Weldalio.Context.Misc.PageNames;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Widgets;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.UI.Theme;
using Weldalio.Sdk.Controls;

namespace Weldalio.Widgets
{
    public class Chart : UserControl
    {
        /// <summary>
        /// Handlers of call_back_func receive a single string; nothing in this class raises the
        /// event.
        /// </summary>
        public delegate void Call_back(string str);

        /// <summary>
        /// Owning group widget. When it is null, the button handlers fall back to searching the
        /// visual parents for the nearest ChartGroupWidget.
        /// </summary>
        public ChartGroupWidget p_chart_Widget;
        /// <summary>
        /// Header row. The layout builders add the buttons and top_bar to it in a set order,
        /// because a DockPanel places docked children in the order they were added.
        /// </summary>
        public DockPanel top_panel;
        public chart_bar top_bar;
        public ChartCanvas canvas;
        public Border limit_border;
        public bool is_show_limit_analysis;

        public Label set_button;
        public Label edit_button;

        public Label BottomIndexSetBtn;

        public Label del_button;
        /// <summary>
        /// Layer grid. All its children share one cell, so later children draw over earlier ones
        /// unless a ZIndex says otherwise.
        /// </summary>
        public Grid stack_grid;
        public DockPanel root_panel;
        /// <summary>
        /// Holds top_panel and, in the main layout, the centred tag canvas, so the tags can float
        /// above the header row.
        /// </summary>
        private Grid grid;
        public TitleBarConfig titleConfig;
        public Canvas unusual_changes_canvas;
        public Button unusual_action_button;
        public Canvas danmaku_canvas;
        public Canvas animation_canvas;
        public Canvas Extra_Canvas;
        public F10_box simple_F10 = null;
        public PromptTag LimitUpTag;
        public PromptTag LimitLowTag;
        public PromptTag BreakingNewsTag;
        public ComboBox volume_combo;
        public Label clear_data_button;
        public Label chufuquan_button;
        public Label lock_zoom_button;
        public Label add_button;
        public Label reduce_button;
        public Label refresh_button;
        public Label IndexCombox;
        public Label WarnLineTip;
        BasicChartType m_BasicChartType = BasicChartType.index;
        /// <summary>
        /// The chosen value selects the layout. Every branch except mulit parents the shared
        /// top_panel, grid and stack_grid. WPF throws when an element that already has a parent is
        /// added again, and set_button is also re-added here, so this can be assigned only once per
        /// instance.
        /// </summary>
        public BasicChartType _BasicChartType
        {
            get { return m_BasicChartType; }
            set
            {
                // Added before any other header child with Dock.Right, so set_button sits at the
                // far right edge. Later right-docked buttons line up to its left.
                top_panel.Children.Add(set_button);
                switch (value)
                {                    
                    case BasicChartType.main_trend_candle:
                    case BasicChartType.main_trend_with_danmaku:
                        set_main_chart_content(value);                        
                        break;
                    case BasicChartType.index:
                        set_index_chart_cobtent();
                        break;
                    // mulit builds no further layout. Only set_button and the background keys are
                    // applied.
                    case BasicChartType.mulit:
                        break;
                    case BasicChartType.mulit_period:   //2019-01-25单图多周期
                        set_mulit_period_chart_content();
                        break;
                    default:
                        break;
                }
                // The background is applied after the content is built, so the header bar and row
                // use the same theme brush in every layout.
                top_bar.SetBackgroundKey(BrushKeys.F2);
                top_panel.SetBackgroundKey(BrushKeys.F2);
            }
        }
        /// <summary>
        /// Index layout. From left to right the header reads: BottomIndexSetBtn, IndexCombox,
        /// top_bar, then a gap, then del_button and set_button on the right. The chart canvas fills
        /// the area below.
        /// </summary>
        void set_index_chart_cobtent()
        {
            IndexCombox = new Label()
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            del_button = new Label()
            {
                Margin = new Thickness(2, 0, 2, 0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            del_button.Content = new WeldalioIcon("DrawingGroup.Deleted");
            // Dock values are attached properties, so it makes no difference whether they are set
            // before or after the element is added. Only the order of addition decides placement.
            DockPanel.SetDock(set_button, Dock.Right);
            DockPanel.SetDock(BottomIndexSetBtn, Dock.Left);
            DockPanel.SetDock(IndexCombox, Dock.Left);
            DockPanel.SetDock(top_bar, Dock.Left);
            DockPanel.SetDock(del_button, Dock.Right);

            top_panel.Children.Add(del_button);
            top_panel.Children.Add(BottomIndexSetBtn);
            top_panel.Children.Add(IndexCombox);

            top_panel.Children.Add(top_bar);
            // The last child (top_bar) is not stretched, which keeps the right-docked buttons at
            // the edge instead of pushing them.
            top_panel.LastChildFill = false;
            grid.Children.Add(top_panel);
            root_panel.Children.Add(grid);
            DockPanel.SetDock(grid, Dock.Top);

            //放在这里
            DockPanel.SetDock(stack_grid, Dock.Bottom);
            // This z-order applies inside grid, where top_panel is the first child.
            Panel.SetZIndex(top_panel, 10);
            root_panel.Children.Add(stack_grid);
            stack_grid.Children.Add(canvas);
            // Marking the double-click handled keeps it from being treated as a double-click by
            // the elements that contain the button.
            BottomIndexSetBtn.MouseDoubleClick += (sender, e) =>
            {
                e.Handled = true;
            };
            // Handling the tunnelling preview as well stops the double-click before it reaches the
            // button's own handlers.
            BottomIndexSetBtn.PreviewMouseDoubleClick += (sender, e) =>
            {
                e.Handled = true;
            };

        }
        /// <summary>
        /// Main trend/candle layout. stack_grid holds canvas, Extra_Canvas and the F10 box, then
        /// the optional danmaku and animation canvases, then the unusual-changes canvas on top. The
        /// header holds the right-hand tool buttons and a centred tag strip.
        /// </summary>
        void set_main_chart_content(BasicChartType value)
        {
            top_panel.LastChildFill = false;
            grid.Children.Add(top_panel);
            root_panel.Children.Add(grid);
            DockPanel.SetDock(grid, Dock.Top);
            DockPanel.SetDock(stack_grid, Dock.Bottom);
            Panel.SetZIndex(top_panel, 10);
            root_panel.Children.Add(stack_grid);
            stack_grid.Children.Add(canvas);
            stack_grid.Children.Add(Extra_Canvas);
            //显示F10小页
            simple_F10 = new F10_box(canvas);
            stack_grid.Children.Add(simple_F10);
            //设置背景填充
            Extra_Canvas.Background = null; //设置成Transparent报错

            // Only the danmaku variant gets an animation canvas. For the other type
            // animation_canvas stays unset, and the null check further down skips it.
            if (value == BasicChartType.main_trend_with_danmaku)
            {
                animation_canvas = new Canvas();
                // Clipping keeps animated content from drawing outside the chart area.
                animation_canvas.ClipToBounds = true;
                // Space is consumed during the tunnelling phase at this canvas. Its descendants
                // and the bubbling KeyDown handlers never see it as unhandled.
                animation_canvas.PreviewKeyDown += (sender, e) =>
                {
                    if (e.Key == Key.Space)
                    {
                        e.Handled = true;
                    }
                };
            }
            unusual_changes_canvas = new Canvas();
            // The header labels all start collapsed and take top_bar's height, so showing one
            // keeps the header row the same height.
            WarnLineTip = new Label()
            {
                Margin = new Thickness(2, 0, 4, 0),
                BorderThickness = ThickNessHelper.zero,
                Padding = ThickNessHelper.zero,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                Content = "预警线已隐藏",
                Height = top_bar.Height,
                Visibility = Visibility.Collapsed
            };
            WarnLineTip.SetForegroundKey(IndexedPalette.IndexToBrushKey(12));

            chufuquan_button = new Label()
            {
                Margin = new Thickness(2, 0, 4, 0),
                BorderThickness = ThickNessHelper.zero,
                Padding = ThickNessHelper.zero,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                Content = "除权",
                Height = top_bar.Height,
                Visibility = Visibility.Collapsed
            };

            // Hover feedback switches the foreground between theme keys C4 and C2. Both handlers
            // cast the sender, so they only suit Label senders.
            chufuquan_button.MouseEnter += (sender, e) =>
            {
                (sender as Label).SetForegroundKey(BrushKeys.C4);
            };
            chufuquan_button.Cursor = System.Windows.Input.Cursors.Hand;
            chufuquan_button.MouseLeave += (sender, e) =>
            {
                (sender as Label).SetForegroundKey(BrushKeys.C2);
            };

            clear_data_button = new Label()
            {

                Margin = new Thickness(2, 0, 4, 0),
                BorderThickness = ThickNessHelper.zero,
                Padding = ThickNessHelper.zero,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                Content = "重载",
                Height = top_bar.Height,
                Visibility = Visibility.Collapsed
            };
            clear_data_button.MouseEnter += (sender, e) =>
            {
                (sender as Label).SetForegroundKey(BrushKeys.C4);
            };
            clear_data_button.MouseLeave += (sender, e) =>
            {
                (sender as Label).SetForegroundKey(BrushKeys.C2);
            };

            // Set on the whole control, so elements that inherit font size use the smaller theme
            // size.
            this.SetFontSizeKey(FontKeys.Smaller);

            lock_zoom_button = new Label()
            {
            
                Margin = new Thickness(2, 0, 2, 0),
                BorderThickness = ThickNessHelper.zero,            
                Background = Brushes.Transparent,               
                Visibility = Visibility.Collapsed,
                VerticalAlignment = VerticalAlignment.Center,
                Content = new WeldalioIcon("DrawingGroup.lock_zoom_button_unlock")

            };
            lock_zoom_button.ToolTip = "锁定当前K线的缩放级别";

            // Each time the button becomes visible, its icon and tooltip are re-read from the
            // shared candle lock state. A lock change made while it was hidden is then shown
            // correctly. Nothing updates it while it stays visible.
            lock_zoom_button.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (candle_instance.get_instance().lock_candle_zoom_info.is_lock())
                    {
                        lock_zoom_button.Content = new WeldalioIcon("DrawingGroup.lock_zoom_button_lock");
                        lock_zoom_button.ToolTip = "解除锁定K线的缩放级别";
                    }
                    else
                    {
                        lock_zoom_button.Content = new WeldalioIcon("DrawingGroup.lock_zoom_button_unlock");
                        lock_zoom_button.ToolTip = "锁定当前K线的缩放级别";
                    }
                }
            };

            add_button = new Label()
            {
                Margin = new Thickness(2, 0, 2, 0),
                BorderThickness = ThickNessHelper.zero,                
                Background = Brushes.Transparent,
                Visibility = Visibility.Collapsed,
                VerticalAlignment = VerticalAlignment.Center,
                Content = new WeldalioIcon("DrawingGroup.WhiteCircleAdd")
            };
            add_button.ToolTip = "增加多日分时(↓)";

            reduce_button = new Label()
            {
                Margin = new Thickness(2, 0, 2, 0),
                BorderThickness = ThickNessHelper.zero,               
                Background = Brushes.Transparent,
                Visibility = Visibility.Collapsed,
                VerticalAlignment = VerticalAlignment.Center,
                Content = new WeldalioIcon("DrawingGroup.WhiteCircleMinus")
            };
            reduce_button.ToolTip = "减少多日分时(↑)";

            // One popup is shared by the add and reduce handlers, which overwrite tip_txt's text
            // and width. It is anchored above add_button and closes on any click outside it.
            tip_Pop = new Popup();
            tip_txt.SetBackgroundKey(BrushKeys.F1);
            tip_txt.SetBorderBrushKey(BrushKeys.L2);
            tip_txt.SetFontSizeKey("FontSize.Smaller");
            tip_Pop.PlacementTarget = add_button;
            tip_Pop.Child = tip_txt;
            tip_Pop.Placement = PlacementMode.Top;
            tip_Pop.StaysOpen = false;

            refresh_button = new Label()
            {
                Margin = new Thickness(2, 0, 2, 0),
                BorderThickness = ThickNessHelper.zero,               
                Background = Brushes.Transparent,
                Visibility = Visibility.Collapsed,
                VerticalAlignment = VerticalAlignment.Center,
                Content = new WeldalioIcon("DrawingGroup.Recover")
            };
            refresh_button.ToolTip = "恢复";

            // Created collapsed. Neither this button nor unusual_changes_canvas has a click
            // handler here.
            unusual_action_button = new Button()
            {
                Content = "大盘异动",
                Width = 64,
                Visibility = Visibility.Collapsed,
                ToolTip = "空格键快速调用",
                FontSize = Theme.Fonts.Smaller
            };

            // Only LimitUpTag and BreakingNewsTag go into tag_panel. As the last child,
            // BreakingNewsTag fills whatever space LimitUpTag leaves.
            LimitUpTag = new PromptTag(" 涨停分析");
            LimitLowTag = new PromptTag(" 跌停分析");
            BreakingNewsTag = new PromptTag(" 重大事项");
            DockPanel.SetDock(LimitUpTag, Dock.Right);
            DockPanel.SetDock(LimitLowTag, Dock.Right);
            DockPanel.SetDock(BreakingNewsTag, Dock.Left);
            BreakingNewsTag.Margin = new Thickness(0, 0, 5, 0);
            DockPanel tag_panel = new DockPanel();
            tag_panel.Children.Add(LimitUpTag);
            tag_panel.Children.Add(BreakingNewsTag);

            unusual_changes_canvas.Visibility = Visibility.Collapsed;
            // Right-docked buttons are placed inward from set_button in order of addition. From
            // the right edge the row reads: set_button, reduce, add, refresh, lock_zoom,
            // clear_data, chufuquan, WarnLineTip.
            top_panel.Children.Add(reduce_button);
            DockPanel.SetDock(reduce_button, Dock.Right);
            top_panel.Children.Add(add_button);
            DockPanel.SetDock(add_button, Dock.Right);

            top_panel.Children.Add(refresh_button);
            DockPanel.SetDock(refresh_button, Dock.Right);

            top_panel.Children.Add(lock_zoom_button);
            DockPanel.SetDock(lock_zoom_button, Dock.Right);

            top_panel.Children.Add(clear_data_button);
            top_panel.Children.Add(chufuquan_button);
            top_panel.Children.Add(WarnLineTip);

            DockPanel.SetDock(clear_data_button, Dock.Right);
            DockPanel.SetDock(chufuquan_button, Dock.Right);
            DockPanel.SetDock(WarnLineTip, Dock.Right);

            Grid center_grid = new Grid()
            {
                VerticalAlignment = VerticalAlignment.Center
            };
            center_grid.Children.Add(tag_panel);
            DockPanel.SetDock(center_grid, Dock.Left);
            // A Canvas does not stretch or align its children, so the tag grid keeps its natural
            // size and is placed by hand in the SizeChanged handler below.
            Canvas canvas_center_grid = new Canvas()
            {
                Opacity = 1.0
            };
            canvas_center_grid.Children.Add(center_grid);
            // ZIndex 999 draws the tag strip above top_panel, which has 10, within the shared
            // header grid.
            Panel.SetZIndex(canvas_center_grid, 999);
            grid.Children.Add(canvas_center_grid);
            // Centres the tag strip horizontally. For example, a canvas 600 wide and a strip 200
            // wide gives Left = (600 − 200) / 2 = 200. The position is recalculated only when the
            // canvas itself resizes.
            canvas_center_grid.SizeChanged += (sender, e) =>
            {
                if (!double.IsNaN(e.NewSize.Width))
                {
                    Canvas.SetLeft(center_grid, (canvas_center_grid.ActualWidth - center_grid.ActualWidth) / 2.0);
                    Canvas.SetTop(center_grid, 0);
                }
            };
            if (danmaku_canvas != null)
                stack_grid.Children.Add(danmaku_canvas);
            if (animation_canvas != null)
                stack_grid.Children.Add(animation_canvas);
            // Added last and given ZIndex 50, so the unusual-changes overlay draws above every
            // other layer in stack_grid.
            stack_grid.Children.Add(unusual_changes_canvas);
            Panel.SetZIndex(unusual_changes_canvas, 50);

            // top_bar is added last, after the right-docked buttons, so it takes the left end of
            // the row without being stretched.
            DockPanel.SetDock(top_bar, Dock.Left);
            top_panel.Children.Add(top_bar);
        }
        /// <summary>
        /// Candle plus volume layout: a volume selector to the left of top_bar over a single chart
        /// canvas. The selector starts collapsed.
        /// </summary>
        void set_candle_volume_chart_content()
        {
            DockPanel.SetDock(top_bar, Dock.Left);
            top_panel.LastChildFill = false;
            grid.Children.Add(top_panel);
            root_panel.Children.Add(grid);
            DockPanel.SetDock(grid, Dock.Top);
            DockPanel.SetDock(stack_grid, Dock.Bottom);
            Panel.SetZIndex(top_panel, 10);
            root_panel.Children.Add(stack_grid);
            stack_grid.Children.Add(canvas);

            // Not focusable, so opening it does not take keyboard focus away from the chart.
            volume_combo = new ComboBox()
            {
                Focusable = false,
                Visibility = Visibility.Collapsed,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            volume_combo.Items.Add(new ComboBoxItem()
            {
                Content = "成交量",
                Focusable = false,
                IsTabStop = false,
                FontSize = Theme.Fonts.Smaller
            });
            // The second volume option is listed but disabled, so only the first one can be
            // chosen.
            volume_combo.Items.Add(new ComboBoxItem()
            {
                Content = "虚拟成交量",
                Focusable = false,
                IsTabStop = false,
                IsEnabled = false,
                FontSize = Theme.Fonts.Smaller
            });
            volume_combo.SetForegroundKey(BrushKeys.C2);
            volume_combo.FontSize = Theme.Fonts.Smaller;
            // Selecting index 0 makes the plain volume option show when the combo becomes visible.
            volume_combo.SelectedIndex = 0;
            DockPanel.SetDock(volume_combo, Dock.Left);
            top_panel.Children.Add(volume_combo);
            top_panel.Children.Add(top_bar);
        }
        /// <summary>
        /// 1个周期的图表（目前周线月线）,可用其他的周期，取另外图表，将其添加在上方
        /// </summary>
        void set_mulit_period_chart_content()
        {
            top_panel.LastChildFill = false;
            grid.Children.Add(top_panel);
            root_panel.Children.Add(grid);
            DockPanel.SetDock(grid, Dock.Top);
            DockPanel.SetDock(stack_grid, Dock.Bottom);
            Panel.SetZIndex(top_panel, 10);
            root_panel.Children.Add(stack_grid);
            stack_grid.Children.Add(canvas);
            // The period selector docks left of top_bar. It is filled by init_Combox and then made
            // non-focusable so the chart keeps keyboard focus.
            cb_period_menu = new ComboBox();
            cb_period_menu.SetFontSizeKey("FontSize.Smaller");
            cb_period_menu.VerticalContentAlignment = VerticalAlignment.Center;
            top_panel.Children.Add(cb_period_menu);
            DockPanel.SetDock(cb_period_menu, Dock.Left);
            DockPanel.SetDock(top_bar, Dock.Left);
            top_panel.Children.Add(top_bar);

            init_Combox();
            cb_period_menu.Focusable = false;
        }
        /// <summary>
        /// (异动使用)在图表渲染前进行检查，数据变了则发生变化
        /// </summary>
        public void CheckListBox()
        {
            // Built the same way as All_perod_list in init_Combox (helper order, tick removed) so
            // the two can be compared item by item. If init_Combox has not run yet, All_perod_list
            // is null and nothing happens.
            List<Weldalio.Core.Period> period_list = Helpers.GetAllPeiods(true, true);
            period_list.Remove(Periods.tick);
            if(All_perod_list!=null)
            {
                // Any difference triggers a full rebuild. For example, stored [1m, 5m, day]
                // against current [1m, 5m, day, week] differ in count (3 vs 4), so the items are
                // cleared and refilled.
                if (period_list.Count != All_perod_list.Count)
                {
                    cb_period_menu.Items.Clear();
                    init_Combox();
                    return;
                }
                else
                {
                    int i = 0;
                    foreach (Weldalio.Core.Period period in All_perod_list)
                    {
                        // Same count but a different period at any position also rebuilds, then
                        // returns at once. When every position matches, the menu is kept as it is.
                        if (period != period_list[i])
                        {
                            cb_period_menu.Items.Clear();
                            init_Combox();
                            return;
                        }
                        i++;
                    }
                }
            }

        }
        /// <summary>
        /// Appends one item per period and does not clear existing items. A caller that refills the
        /// menu must clear it first, as CheckListBox does. Each item's Tag holds its Period so
        /// selection code can read the period directly.
        /// </summary>
        public void init_Combox()
        {
            // The unsorted list is stored for CheckListBox. The combo items follow the sorted
            // list.
            All_perod_list = Helpers.GetAllPeiods(true, true);
            All_perod_list.Remove(Periods.tick);
            List<Weldalio.Core.Period> period_list = Helpers.sort_list_period(All_perod_list);
            // Trend is always offered, placed first if the available periods do not contain it.
            if (period_list.IndexOf(Periods.trend) < 0)
            {
                period_list.Insert(0, Periods.trend);
            }
            foreach (Weldalio.Core.Period period in period_list)
            {
                // Trend is shown with its own translated label. Every other period uses the
                // translation of its ToString text.
                if (period == Periods.trend)
                {
                    ComboBoxItem p_item = new ComboBoxItem()
                    {
                        Tag = period,
                        Content = Languages.GetCurrentLanguageText("分时", false),
                        Focusable = false,
                        IsTabStop = false,
                    };
                    cb_period_menu.Items.Add(p_item);
                }
                else
                {
                    ComboBoxItem p_item = new ComboBoxItem()
                    {
                        Tag = period,
                        Content = Languages.GetCurrentLanguageText(period.ToString(), false),
                        Focusable = false,
                        IsTabStop = false,
                    };
                    cb_period_menu.Items.Add(p_item);
                }
            }
        }
        /// <summary>
        /// A single tip label is shared by the add and reduce handlers, which resize it to fit
        /// their message. It only appears through tip_Pop, which is created in the main layout.
        /// </summary>
        private Label tip_txt = new Label()
        {
            Width = 120,
            Height = 25,
            BorderThickness = new Thickness(1)
        };

        public Popup tip_Pop;

        public ComboBox cb_period_menu;
        public bool is_user_open_unusual_canvas;
        List<Period> All_perod_list;
        /// <summary>
        /// Appends an item styled with the small theme font and the C2 foreground to the given
        /// combo.
        /// </summary>
        private void AddComboxItemTop(ComboBox IndexSetCombox, String str)
        {
            ComboBoxItem p_item = new ComboBoxItem()
            {
                Content = str,
                FontSize = Theme.Fonts.Smaller,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            p_item.SetForegroundKey(BrushKeys.C2);
            IndexSetCombox.Items.Add(p_item);
        }

        public Widget unusual_changes_widget;

        /// <summary>
        /// Runs in the preview phase, so the message is set and the click handled before the
        /// button's own bubbling handlers run.
        /// </summary>
        private void OnAddButtonDown(object sender, MouseButtonEventArgs e)
        {
            tip_txt.Width = 112;
            tip_txt.Content = "最多只显示5日分时"; ;
            ChartGroupWidget widget = this.p_chart_Widget;
            
            if(widget==null)
            {
                // The search starts from the logical Parent. If neither the field nor the search
                // yields a widget, the call below has no target.
                widget = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(this.Parent);
            }
            // Mode 0 asks the group widget to add a trend day. The button is passed along as the
            // anchor.
            widget.add_mulity_trend(0, add_button);
            // Reports the click through WeldalioBratenor with a fixed action id and name.
            WeldalioBratenor.Current.SendActionOnce(
                118406,
                "trend_button_add",
                PageNames.QuotationPage,
                BratenorInputDevice.IT_Click,
                BratenorUserInput.UT_Common,
                BratenorBurying.Default,
                "多日分时增加"
            );
            // Handled here, so the bubbling MouseLeftButtonDown is treated as handled by the label
            // and its ancestors.
            e.Handled = true;
        }
        private void OnReduceButtonDown(object sender, MouseButtonEventArgs e)
        {
            tip_txt.Width = 80;
            tip_txt.Content = "无法再减少了";
            ChartGroupWidget widget = this.p_chart_Widget;
            if(widget == null)
            {
                widget = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(this.Parent);
            }
            // Mode 1 asks the group widget to remove a trend day.
            widget.add_mulity_trend(1, reduce_button);
            WeldalioBratenor.Current.SendActionOnce(
                118888,
                "trend_button_remove",
                PageNames.QuotationPage,
                BratenorInputDevice.IT_Click,
                BratenorUserInput.UT_Common,
                BratenorBurying.Default,
                "多日分时减少"
            );
            e.Handled = true;
        }
        private void OnRefreshButtonDown(object sender, MouseButtonEventArgs e)
        {
            ChartGroupWidget widget = this.p_chart_Widget;
            if (widget == null)
            {
                widget = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(this.Parent);
            }
            // Mode 2 restores the default trend view. No anchor button is passed, and this handler
            // does not mark the event handled, so ancestors still receive the click.
            widget.add_mulity_trend(2, null);
            WeldalioBratenor.Current.SendActionInPage(
                118504,
                 BratenorInputDevice.IT_Click,
                 BratenorUserInput.UT_Common,
                 BratenorBurying.Default,
                 "恢复"
            );
        }
        /// <summary>
        /// Requires the main layout to have created the three buttons first. Each call adds another
        /// set of handlers, so calling it twice makes every click act twice.
        /// </summary>
        public void RegisteredMulityTrend()
        {
            add_button.PreviewMouseLeftButtonDown += OnAddButtonDown;
            reduce_button.PreviewMouseLeftButtonDown += OnReduceButtonDown;
            refresh_button.MouseLeftButtonDown += OnRefreshButtonDown;
        }

        /// <summary>
        /// Creates only the elements shared by all layouts and makes root_panel the content.
        /// Nothing is arranged until _BasicChartType is assigned, and that setter relies on these
        /// fields being non-null.
        /// </summary>
        public Chart()
        {
            // LastChildFill starts true, but each layout builder sets it to false before adding
            // its header children.
            top_panel = new DockPanel() { LastChildFill = true, VerticalAlignment = VerticalAlignment.Center };
            top_bar = new chart_bar();
            limit_border = new Border() { HorizontalAlignment = HorizontalAlignment.Left };
            canvas = new ChartCanvas();

            set_button = new Label()
            {
                Visibility = Visibility.Collapsed,
                Margin = new Thickness(2, 0, 2, 0),
                BorderThickness = ThickNessHelper.zero,
                Background = Brushes.Transparent,               
                VerticalAlignment = VerticalAlignment.Center
            };
            edit_button = new Label()
            {
                Visibility = Visibility.Collapsed,
                Margin = new Thickness(2, 0, 2, 0),
                Background = Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Center
            };
            BottomIndexSetBtn = new Label()
            {
                Margin = new Thickness(2, 0, 2, 0),
                Background = Brushes.Transparent,
                Focusable = false,
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };           
            stack_grid = new Grid();
            root_panel = new System.Windows.Controls.DockPanel() { LastChildFill = true };
            grid = new Grid();
            Extra_Canvas = new Canvas();
            this.Content = root_panel;
        }

        /// <summary>
        /// 只管大A 因为只有大A会有上涨下跌的覆盖物
        /// </summary>
        /// <returns></returns>
        public UIElement find_stack_grid_nogrid()
        {
            // Returns the first candle_event layer in stack_grid, or null when there is none.
            foreach (var child in this.stack_grid.Children)
            {
                if (child is candle_event)
                {
                    return child as UIElement;
                }
            }
            return null;
        }

        public UIElement FindNineControl()
        {
            // Returns the first NineControl layer in stack_grid, or null when there is none.
            foreach (var child in this.stack_grid.Children)
            {
                if (child is NineControl)
                {
                    return child as UIElement;
                }
            }
            return null;
        }
        public event Chart.Call_back call_back_func;
    }
}
