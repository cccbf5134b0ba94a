/*
 * Builds a chart page widget that runs in one of two layouts chosen by set_column_row. In single
 * mode, one tab bar switches a trend chart group, a candle chart group at a chosen period, a
 * multi-period page and two web pages. In grid mode, each cell has its own small tab bar with
 * trend and candle groups, and the cells page through a list of securities. The lists tab_list,
 * trend_list, candle_list and right_list share indices, and most members read entry 0, so
 * set_column_row must run before them. Period tags are rebuilt from checkboxes held in a shared
 * settings singleton and fold into a combo box when the bar gets too narrow. Saved personal
 * settings switch overlays on the first chart groups, and drawing canvases created on first load
 * turn mouse input into line drawing and range statistics.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Sdk.Quotes;
using Weldalio.Core;
using System.Linq;
using System.Windows.Input.StylusPlugIns;
using Weldalio.Sdk.Misc;
using Weldalio.UI.Controls;

namespace Module.Charting
{
    /// <summary>
    /// Implements the host-facing settable and listener interfaces, so the page can receive a
    /// security, a security list, theme events and chart commands. Most interface members forward
    /// to candle_list[0] or trend_list[0], so they throw on an empty list until set_column_row has
    /// created the chart groups.
    /// </summary>
    public class ChartGridWidget : Widget, ISecuritySettable, IQuotationEvent, i_jeton_control_setable, IQuotationChartSet,ISecuritiesSettable, IWeekEventListenerNode
    {
        /// <summary>
        /// Gets one WidgetLayout item per CreateDefaultLayout call. set_column_row sets the first
        /// item's Content to main_grid, guarded by is_added_grid_to_layout so this happens once.
        /// </summary>
        public readonly WidgetLayoutSlider LayoutSlider = new WidgetLayoutSlider();
        /// <summary>
        /// Raised from the tab bar's RadioChanged handler with a boxed bool as the sender. It is
        /// true when 个股资料 or 诊股 is selected and false for every other tab.
        /// </summary>
        public event EventHandler CollapsRightBottomButtonNotify;
        public event DependencyPropertyChangedEventHandler QuotationTrendNotify;
        /// <summary>
        /// Re-raised from CandleChartGroup's IsVisibleChanged with that group as the sender, so
        /// listeners see each time the single-mode candle chart is shown or hidden.
        /// </summary>
        public event DependencyPropertyChangedEventHandler QuotationCandleNotify;

        /// <summary>
        /// Created in the first Loaded handler, and only in single-chart mode. Until then this
        /// field and _candle_drawing_canvas are null, and the getters that return them
        /// (trend_drawing_canvas, get_DrawingCanvas, get_trend_DrawingCanvas) return null too.
        /// </summary>
        public DrawingCanvas _trend_drawing_canvas;
        public DrawingCanvas _candle_drawing_canvas;
        /// <summary>
        /// Backing value for ShowRightModule. set_lastSecurities and change_selected_code read it
        /// before showing a cell's right-side widget.
        /// </summary>
        bool _ShowRightModule;
        /// <summary>
        /// Optional indicator key lists, set through TrendIndicator and CandleIndicator.
        /// MakeMainChartContainer reads them once, while building the single-mode groups, and uses
        /// built-in packs when they are null, so they must be set before set_column_row.
        /// </summary>
        List<string> _TrendIndicator;
        List<string> _CandleIndicator;

        /// <summary>
        /// Root grid whose rows and columns set_column_row defines. It holds either the single tab
        /// bar with its content grid, or one grid_with_bidask cell per chart container plus
        /// focus_border.
        /// </summary>
        Grid main_grid = new Grid();
        /// <summary>
        /// Holds one tab bar per chart container. In single mode it contains only
        /// security_chart_tab_bar; in grid mode it has one bar per cell. Key, wheel, period and
        /// pointer-selection code uses Count &gt; 1 to tell the two modes apart.
        /// </summary>
        List<QuotationBar> tab_list = new List<QuotationBar>();
        /// <summary>
        /// right_list, trend_list and candle_list run parallel to tab_list: entry i of each belongs
        /// to container i. right_list stays empty in single mode, which is why code that uses it
        /// checks i &lt; right_list.Count first.
        /// </summary>
        List<Widget> right_list = new List<Widget>();
        /// <summary>
        /// trend_list[0] and candle_list[0] are the main groups in single mode. They are also the
        /// groups that menu toggles, overlay settings and drawing code address, whatever the mode.
        /// </summary>
        List<Widget> trend_list = new List<Widget>();
        List<Widget> candle_list = new List<Widget>();
        /// <summary>
        /// Kept as a field so the tools menu's visibility handler can find the moving-average item
        /// by reference and relabel it. The other items are found by their Header text instead.
        /// </summary>
        MenuItem averige_item = new MenuItem();
        /// <summary>
        /// Outline drawn over the focused grid cell. set_focus moves it by setting its Grid row and
        /// column, and set_column_row adds it to main_grid only once.
        /// </summary>
        Border focus_border = new Border()
        {
            BorderThickness = new Thickness(1),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
        };
        /// <summary>
        /// Full security list paged through in grid mode, where cell i shows
        /// chart_securities[CurrentSecurityIndex + i]. set_lastSecurities replaces this list and
        /// change_selected_code edits or extends it.
        /// </summary>
        List<Security> chart_securities = new List<Security>();
        /// <summary>
        /// Read by each chart group as it is created, through chart_grid_name.
        /// </summary>
        string _chart_grid_name = string.Empty;

        /// <summary>
        /// Cleared only after the Loaded setup finishes. The drawing canvases are therefore created
        /// once per widget, even though Loaded fires again each time the widget re-enters the
        /// visual tree.
        /// </summary>
        private bool is_first_init = true;
        /// <summary>
        /// Pushes a security into the single-mode candle group. This happens only when that group
        /// implements both interfaces, is flagged as the quotation group, and the current _security
        /// is not bad. The security setter passes _security itself.
        /// </summary>
        private void ResetKChartGroupSecrity(Security security)
        {
            if (!_security.IsBad && CandleChartGroup is ISecuritySettable && CandleChartGroup is IChartGroupConfigurable)
            {
                var cgc_widget = CandleChartGroup as IChartGroupConfigurable;
                if (cgc_widget.is_quotation_chart_group == true)
                    (CandleChartGroup as ISecuritySettable).security = security;
            }
        }

        #region buttons
        /// <summary>
        /// The constructor replaces this button's text content with an icon label. The content is
        /// rebuilt again on each visibility change and theme change, with a brush that shows
        /// whether the draw-line tools window is open.
        /// </summary>
        readonly Label _drawline_button = new Label()
        {
            BorderThickness = new Thickness(0),
            Background = Brushes.Transparent,
            Content = "画线",
            Padding = new Thickness(7, 0, 7, 0),
            FontSize = 13,
            VerticalContentAlignment = VerticalAlignment.Center

        };

        /// <summary>
        /// Read-only access to the draw-line button, so a host can place it in its own header.
        /// </summary>
        public Label drawline_button { get { return _drawline_button; } }

        /// <summary>
        /// Clicking it opens the tools context menu. MakeToolsMenu builds that menu on the first
        /// click, and later clicks reuse it.
        /// </summary>
        readonly ComboxButton _tool_button = new ComboxButton()
        {
            BorderThickness = new Thickness(0),
            Background = Brushes.Transparent,
            Content = "工具",
            Name = "工具",
            Padding = new Thickness(7, 0, 0, 0),
            FontSize = 13,
            VerticalContentAlignment = VerticalAlignment.Center

        };

        /// <summary>
        /// Exposed as a Button; RadioChanged shows or hides it together with the draw-line button.
        /// </summary>
        public Button tool_button { get { return _tool_button; } }

        /// <summary>
        /// Starts with no content; the constructor sets a 14x14 icon and a tooltip.
        /// </summary>
        readonly Label _fullscreen_button = new Label()
        {
            BorderThickness = new Thickness(0),
            Background = Brushes.Transparent,
            Content = null,
            Padding = new Thickness(7, 0, 7, 0),
            VerticalContentAlignment = VerticalAlignment.Center

        };

        public Label fullscreen_button { get { return _fullscreen_button; } }
        #endregion

        /// <summary>
        /// Tab bar for single-chart mode, filled by MakeMainChartContainer. Grid-mode containers
        /// build their own local QuotationBar instead, so in that mode this bar stays empty and is
        /// never added to main_grid.
        /// </summary>
        readonly QuotationBar security_chart_tab_bar = new QuotationBar();
        /// <summary>
        /// Holds the checked periods that do not fit as separate tags. It sits inside
        /// tab_all_period, update_security_tab_by_list_box rebuilds its items, and each
        /// ComboBoxItem carries its Period in Tag.
        /// </summary>
        readonly ComboBox MiniPeriodComboBox = new ComboBox()
        {
            Padding = new Thickness(7, 0, 0, 0),
            FontSize = 13,
            Height = 24
        };

        /// <summary>
        /// When false, the combo box's SelectionChanged handler and OnPeriodComboboxClick return at
        /// once. Code that sets SelectedItem itself switches this off around the assignment, so the
        /// candle chart does not change period as a side effect.
        /// </summary>
        bool is_sel_period_item = true;
        /// <summary>
        /// Maps every period to the tag made for it on the last rebuild. change_page looks a period
        /// up here to decide between checking a visible tag and picking the period inside the combo
        /// box, and forces a rebuild when the map is empty.
        /// </summary>
        Dictionary<Period, WeldalioTopTag> dic_period_to_tab_index = new Dictionary<Period, WeldalioTopTag>();
        /// <summary>
        /// Wires the buttons, the theme listener, and the Loaded and IsVisibleChanged handlers. No
        /// chart group exists yet at this point: set_column_row creates them after construction,
        /// and the handlers wait for them.
        /// </summary>
        public ChartGridWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            if (_fullscreen_button != null)
            {
                // Full-screen icon sized to 14x14; its tooltip names the Ctrl+W shortcut.
                var icon_fullscreen = new WeldalioIcon("DrawingGroup.FullScreenOpen")
                {
                     Width = 14,
                     Height = 14
                };
                _fullscreen_button.Content = icon_fullscreen;
                _fullscreen_button.Name = "全屏展开";
                _fullscreen_button.ToolTip = "全屏展开(Ctrl+W)";
                _drawline_button.Content = new ThemeDraingImageLabel(
                    "DrawingGroup.DrawLineButton",
                    "画线",
                    null,
                    true)
                { label_text_key = "Common.DrawLine" };
                _drawline_button.Name = "画线";
                // Registers this page's button with the drawing tools singleton, so that singleton
                // can reach the draw-line buttons of every chart page.
                DrawLineTools_instance.instance.list_drawline_button.Add(_drawline_button);
                // Each time the button becomes visible, its label is rebuilt: with the highlight
                // brush if the draw-line tools window is showing, and with no brush otherwise. The
                // button thus reflects a window that was opened or closed from another page.
                _drawline_button.IsVisibleChanged += 
                    (s, e) => 
                    {
                        var new_value = (bool)e.NewValue;
                        if(new_value)
                        {
                            if (DrawLineTools_instance.instance.m_draw_line_tools_window.IsVisible)
                            {
                                var highlight_brush = Theme.ResourceAs<Brush>("Brush.ExtraHighLight");
                                _drawline_button.Content =
                                    new ThemeDraingImageLabel(
                                        "DrawingGroup.DrawLineButton",
                                        "画线",
                                        highlight_brush,
                                        true)
                                    {
                                        label_text_key = "Common.DrawLine"
                                    };
                            }
                            else
                            {
                                _drawline_button.Content =
                                    new ThemeDraingImageLabel(
                                        "DrawingGroup.DrawLineButton",
                                        "画线",
                                        null,
                                        true)
                                    {
                                        label_text_key = "Common.DrawLine"
                                    };
                            }
                        }
                    };
            }


            // Registers for theme changes, which arrive as weak events through
            // IWeekEventListenerNode.ForwardWeakEvent.
            ThemeColorEventMananger.AddListener(Theme.current, this);
            // One-time setup of the drawing layer over the single-mode charts. It needs the chart
            // groups that set_column_row creates, so it runs on Loaded rather than in the
            // constructor.
            this.Loaded += (s, e) =>
            {
                if (is_first_init)
                {
                    // In grid mode, or before any chart group exists, this returns with
                    // is_first_init still true. A later Loaded can then still do the setup, once
                    // exactly one trend group exists.
                    if (1 != trend_list.Count)
                        return;
                    // The canvases exist only from here on; statistic and drawing code that runs
                    // before the first Loaded finds the fields null.
                    _trend_drawing_canvas = new DrawingCanvas();
                    _candle_drawing_canvas = new DrawingCanvas();
                    // init_candle_index adds the event bar and NineControl to the candle chart's
                    // stack grid before the drawing canvas is added below. The canvas therefore
                    // comes after them in the grid's child order.
                    init_candle_index();
                    // get_main_chart is cast to Chart; the handlers below use its stack_grid,
                    // canvas.plot_area and size events.
                    var main_trend_chart = (trend_list[0] as IChartGroupConfigurable).get_main_chart  as Chart;
                    var main_candle_chart = (candle_list[0] as IChartGroupConfigurable).get_main_chart as Chart;
                    main_trend_chart.stack_grid.Children.Add(trend_drawing_canvas);
                    main_candle_chart.stack_grid.Children.Add(candle_drawing_canvas);
                    // On resize, the current page's drawing canvas (taken from the drawline
                    // singleton) is clipped to the plot area. Saved lines are reloaded only when
                    // the old size was non-zero in both dimensions. For example, the first layout
                    // from 0x0 to 800x400 only clips, while a change from 800x400 to 900x400 also
                    // reloads.
                    main_trend_chart.SizeChanged += (sender1, e1) =>
                    {
                        // Once grid mode has added more trend groups, this handler does nothing.
                        if (trend_list.Count > 1) return;
                        var clip_rect = main_trend_chart.canvas.plot_area;
                        drawline_instance.get_instance().get_cur_page_DrawingCanvas().Clip = new RectangleGeometry(clip_rect);
                        if (drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas().IsVisible)
                        {
                            if (e1.PreviousSize.Width != 0)
                            {
                                if (e1.PreviousSize.Height != 0)
                                {
                                    drawline_instance.get_instance()._Widget.load_cur_securtiy_and_period_draw_line();
                                }
                            }
                        }
                    };

                    // Same clip and reload rule as the trend handler, checked against the candle
                    // canvas and candle_list.
                    main_candle_chart.SizeChanged+= (sender1, e1)=>
                    {
                        if (candle_list.Count > 1) return;
                        var rl = main_candle_chart.canvas.plot_area;
                        drawline_instance.get_instance().get_cur_page_DrawingCanvas().Clip = new RectangleGeometry(rl);
                        if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
                        {
                            if (e1.PreviousSize.Width != 0)
                            {
                                if (e1.PreviousSize.Height != 0)
                                {
                                    drawline_instance.get_instance()._Widget.load_cur_securtiy_and_period_draw_line();
                                }
                            }
                        }
                    };
                    // Links each range-statistic widget to its canvas. Adding both canvases to the
                    // singleton's list lets drawing code reach the canvases of every page.
                    trend_statistic.releated_module = _trend_drawing_canvas;
                    candle_statistic.releated_module = _candle_drawing_canvas;
                    drawline_instance.get_instance().list_all_DrawingCanvas.Add(_trend_drawing_canvas);
                    drawline_instance.get_instance().list_all_DrawingCanvas.Add(_candle_drawing_canvas);
                    // Clipping to bounds keeps drawn shapes inside the canvas area.
                    _trend_drawing_canvas.ClipToBounds = true;
                    _candle_drawing_canvas.ClipToBounds = true;
                    // Routes mouse input on each main chart to its canvas, for drawing, range
                    // selection and statistics.
                    this.add_drawing_canvas_mouse_handler(main_trend_chart, _trend_drawing_canvas);
                    this.add_drawing_canvas_mouse_handler(main_candle_chart, candle_drawing_canvas);
                    is_first_init = false;
                }
            };
            // Each time the widget is shown with charts, the float-drag and info-mine settings are
            // reloaded and the crosshair is turned off on both first chart groups. candle_list[0]
            // exists whenever trend_list has an entry, because the two lists are filled together.
            this.IsVisibleChanged += (sender, e) =>
            {
                if (this.IsVisible && trend_list.Count > 0)
                {
                    on_aync_applied();
                    (trend_list[0] as IChartGroupConfigurable).menu_is_show_cross_line = false;
                    (candle_list[0] as IChartGroupConfigurable).menu_is_show_cross_line = false;
                }
            };
        }
        /// <summary>
        /// Hooks keyboard and wheel handling and sets up the shared auction timer. Each call adds
        /// one more empty item to LayoutSlider and one more Tick handler to that timer.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            var grid_layout = new WidgetLayout() {Content = LayoutSlider};
            LayoutSlider.Items.Add(new WidgetLayout());
            this.PreviewKeyDown += HandlePreviewKeyDown;
            this.PreviewMouseWheel += HandlePreviewMouseWheel;
            this.Focusable = true;
            // The timer ticks every 5 seconds and passes true to update_acution_state. With true,
            // that method can show the auction overlay but never hides it; hiding happens only on
            // calls made with false.
            DrawLineTools_instance.instance.acution_timer.Interval = new TimeSpan(0, 0, 0, 5);
            DrawLineTools_instance.instance.acution_timer.Tick += (sender, e) =>
            {
                update_acution_state(true);
            };

            return grid_layout;
        }

        /// <summary>
        /// On a theme change, the range-selection menu is dropped so that get_selected_menu
        /// rebuilds it with the new theme resources, and the draw-line label is rebuilt with the
        /// matching brush. Returns true for every manager type.
        /// </summary>
        bool IWeekEventListenerNode.ForwardWeakEvent(Type managerType, object source, EventArgs e)
        {
            if (managerType == typeof(ThemeColorEventMananger))
            {
                selected_menu = null;
                if (_fullscreen_button != null)
                {
                    if (DrawLineTools_instance.instance.m_draw_line_tools_window.IsVisible)
                    {
                        var highlight_brush = Theme.ResourceAs<Brush>("Brush.ExtraHighLight");
                        _drawline_button.Content =
                            new ThemeDraingImageLabel(
                                "DrawingGroup.DrawLineButton",
                                "画线",
                                highlight_brush,
                                true)
                            {
                                label_text_key = "Common.DrawLine"
                            };
                    }
                    else
                    {
                        _drawline_button.Content =
                            new ThemeDraingImageLabel(
                                "DrawingGroup.DrawLineButton",
                                "画线",
                                null,
                                true)
                            {
                                label_text_key = "Common.DrawLine"
                            };
                    }
                }
            }
            return true;
        }
        public override void MarketChanged(string market)
        {

        }

        /// <summary>
        /// Creates the shared draw-line tools window on the first start in single mode. Grid mode,
        /// with more than one trend group, returns without creating it.
        /// </summary>
        public override void StartDataFeed()
        {
            if (1 < trend_list.Count)
                return;
            // Skipped when no chart group exists yet, or when another page has already created the
            // window.
            if ((null == DrawLineTools_instance.instance.m_draw_line_tools_window) && trend_list.Count > 0)
                DrawLineTools_instance.instance.init_draw_line_tools_window();

        }

        public override void StopDataFeed()
        {
        }

        /// <summary>
        /// Tags created by MakeMainChartContainer and update_security_tab_by_list_box. change_page,
        /// update_security_chart_tag and set_chart_info use candle_chart_tag and trend_chart_tag
        /// directly.
        /// </summary>
        WeldalioTopTag candle_chart_tag;
        WeldalioTopTag trend_chart_tag;
        WeldalioTopTag chart_tag_60_mini;
        WeldalioTopTag chart_tag_30_mini;

        WeldalioTopTag mutil_period_tag;
        WeldalioTopTag f10_tag;
        WeldalioTopTag diagonostic_tag;
        WeldalioTopTag more_period_tag;
        /// <summary>
        /// A PeriodTag whose content is MiniPeriodComboBox. It is placed in the bar's period panel
        /// only when some periods are shown through the combo box.
        /// </summary>
        WeldalioTopTag tab_all_period;
        

        /// <summary>
        /// Multi-period page, shown by the 多周期图 tag; it is given this widget at construction.
        /// </summary>
        MutilPeirodStock m_mutil_period_page;
        /// <summary>
        /// The single-mode candle group; in that mode it is the same widget as candle_list[0].
        /// </summary>
        Widget CandleChartGroup;

        /// <summary>
        /// Builds single-chart mode: the trend and candle groups, the 分时 and 日线 tags, the period
        /// panel, the ▪▪▪ popup for choosing periods, the multi-period, 个股资料 and 诊股 pages, and the
        /// handlers for tab switches and console commands. Its only caller is set_column_row with
        /// IsMainChart set.
        /// </summary>
        private void MakeMainChartContainer()
        {
            tab_list.Add(security_chart_tab_bar);
                
            // Each CreateWidget call returns a new chart group. The interface casts below are not
            // checked, so the group must implement every one of them.
            var trend_chart_group = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();

			// InLayout cast group, as for every widget created here.
			trend_chart_group.CastGroup = WidgetGroups.InLayout;
            if (trend_chart_group is IChartGroupConfigurable)
            {
                (trend_chart_group as IChartGroupConfigurable).page_name = chart_grid_name;
            }

            // Added first, so it becomes trend_list[0], the entry most later code addresses.
            trend_list.Add(trend_chart_group);
            (trend_chart_group as IChartGroupConfigurable).chart_style_type = ChartGroupType.trend;
            (trend_chart_group as IChartFamilySettable).family = chart_family.trend;

            // A caller-supplied list replaces the default trend-and-MA and volume packs.
            if(null != _TrendIndicator)
            {
                (trend_chart_group as i_indictorKeys_settable).indicatorKeys = _TrendIndicator;
            }
            else
            {
                (trend_chart_group as i_indictorKeys_settable).indicatorKeys = new List<string>() { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
            }
            
            (trend_chart_group as IChartGroupConfigurable).set_is_in_quotation = true;

            (trend_chart_group as IChartGroupConfigurable).is_show_bid_message = true;
            (trend_chart_group as IChartGroupConfigurable).show_unusual_button = true;
            (trend_chart_group as IFunctionSettable).weldalio_func = weldalio_function.quotation;
            (trend_chart_group as IChartGroupConfigurable).is_can_be_foucs = true;
            (trend_chart_group as IDoubleClick).WeldalioDoubleClick += change_page;
            trend_chart_group.BorderThickness = new Thickness(1);
            trend_chart_group.SetBorderBrushKey("Brush.ContainerBorder");
            trend_chart_group.Margin = new Thickness(0);
            // Docked to the top of whatever DockPanel hosts it.
            DockPanel.SetDock(trend_chart_group, Dock.Top);
            // Tags appear in the bar in the order they are added. Checking 分时 makes the trend
            // chart the starting view.
            trend_chart_tag = security_chart_tab_bar.AddButton("Common.TimeSharing",
                                                               "分时",
                                                               QuotationBarCommand.Trend,
                                                               Periods.trend);
            trend_chart_tag.IsChecked = true;
            
            // Content objects registered here are what change_show_wigdet switches between when a
            // tag is selected.
            security_chart_tab_bar.AddToContentObjectList(trend_chart_group);
            trend_chart_group.Visibility = System.Windows.Visibility.Visible;

            // Kept in the CandleChartGroup field as well, because handlers and
            // ResetKChartGroupSecrity address it directly.
            CandleChartGroup = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
            if (CandleChartGroup is IChartGroupConfigurable)
            {
                (CandleChartGroup as IChartGroupConfigurable).page_name = chart_grid_name;
            }

            // Becomes candle_list[0], matching trend_list[0].
            candle_list.Add(CandleChartGroup);
            CandleChartGroup.CastGroup = WidgetGroups.InLayout;

            (CandleChartGroup as IChartGroupConfigurable).chart_style_type = ChartGroupType.candle;
            (CandleChartGroup as IChartFamilySettable).family = chart_family.candle;
            (CandleChartGroup as IChartGroupConfigurable).set_is_in_quotation = true;
            // A caller-supplied list replaces the default candle, volume and moving-average packs.
            if(null != _CandleIndicator)
            {
                (CandleChartGroup as i_indictorKeys_settable).indicatorKeys = _CandleIndicator;
            }
            else
            {
                (CandleChartGroup as i_indictorKeys_settable).indicatorKeys = new List<string>() { indictorskeys.CandlePack,
                                                                                               indictorskeys.candle_volume_pack,
                                                                                               indictorskeys.CandleMaPack };
            }
           
            (CandleChartGroup as IChartGroupConfigurable).is_can_be_foucs = true;
            CandleChartGroup.BorderThickness = new Thickness(1);
            CandleChartGroup.SetBorderBrushKey("Brush.ContainerBorder");
            CandleChartGroup.Margin = new Thickness(0);
            DockPanel.SetDock(CandleChartGroup, Dock.Top);
            // 日线 starts the candle chart at Periods.day; a period can be chosen later through the
            // period tags.
            candle_chart_tag = security_chart_tab_bar.AddButton("Common.DailyCandle",
                                                                "日线",
                                                                QuotationBarCommand.Peirod,
                                                                Periods.day);
            security_chart_tab_bar.AddToContentObjectList(CandleChartGroup);
            // Period tags built later by update_security_tab_by_list_box go into this panel, so
            // they sit after 日线 and before the tags added below.
            security_chart_tab_bar.AddPeriodPanel();
            // Rebuilds the period tags whenever the bar becomes visible, reloading the checkboxes
            // from saved settings. The rebuild itself does nothing unless bNeedResetTablist is
            // set.
            security_chart_tab_bar.IsVisibleChanged += (s1, e1) =>
                {
                    if ((bool)e1.NewValue)
                    {
                        update_security_tab_by_list_box(true, is_show_period_combobox(false), false);
                    }
                };


            // more_period_tag is still null at this point, so the popup's placement target is set
            // again once that tag exists.
            pop.Child = panel;
            pop.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            pop.PlacementTarget = more_period_tag;
            pop.Width = 80;
            // The ▪▪▪ handlers open the popup with StaysOpen true and start this timer. 200 ms
            // later StaysOpen turns false, so the click that opened the popup cannot close it, but
            // a later click outside can.
            DispatcherTimer tip_timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 200) };
            tip_timer.Tick += (sender, e) =>
                {
                    pop.StaysOpen = false;
                    tip_timer.Stop();
                };
            btn_ok.SetBackgroundKey("Brush.HighLight");
            // Apply forces a rebuild from the checkboxes as the user left them (is_reset false),
            // with the need for the combo box recomputed. It then closes the popup and re-runs the
            // width layout for the bar's current width.
            btn_ok.Click += (sender, e) =>
            {
                // Must be set first: update_security_tab_by_list_box returns at once while this
                // flag is false.
                bNeedResetTablist = true;
                update_security_tab_by_list_box(false,is_show_period_combobox(false),true);
                pop.IsOpen = false;
                OnSecurityChartTabSizeChanged(security_chart_tab_bar.ActualWidth,panel.Content as StackPanel,pop);
            };

            // Opens the custom-period dialog modally; ShowDialog returns only after the dialog
            // closes.
            btn_diy.Click += (sender, e) =>
            {
                var w = new WeldalioWindow(true, false)
                    {
                        Title = "自定义周期",
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        ResizeMode = System.Windows.ResizeMode.NoResize
                    }; 
                var ctrl = new Weldalio.Sdk.Controls.CustomPeriodSetCtrol();
                w.Content = ctrl;
                // The dialog is owned by the nearest enclosing window, so it centres over that
                // window.
                w.Owner = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
                w.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                w.EnableEscapeQuit();
                w.EnableDragging();
                w.ShowInTaskbar = false;
                w.Loaded += (sender1, e1) =>
                {
                    WeldalioWindow win = sender1 as WeldalioWindow;
                    win.CaptionBar.BorderThickness = new Thickness(0);
                    win.ResizeMode = System.Windows.ResizeMode.NoResize;
                    win.SetTitleContent("自定义周期");
                    win.MinimizeButton.Visibility = Visibility.Collapsed;
                    win.MaximizeButton.Visibility = Visibility.Collapsed;
                };
                w.ShowDialog();
                // After a change, the checkboxes are rebuilt from the saved periods, and the
                // periods reported by the dialog are also ticked by matching display names. The
                // tags are then rebuilt from that state.
                if (ctrl.isChanged)
                {
                    reset_period_list_box(panel, pop);
                    foreach (var item1 in MultiPageSettingInstance.get_instance().list_check_box)
                    {
                        foreach (var item2 in ctrl.CurrentPeriod)
                        {
                            if (item2.name == item1.Content.ToString())
                            {
                                item1.IsChecked = true;
                                item1.BorderThickness = new Thickness(1);
                            }
                        }
                    }
                    // is_reset false keeps the ticks just made, instead of reloading them from
                    // saved settings.
                    bNeedResetTablist = true;
                    update_security_tab_by_list_box(false, is_show_period_combobox(false), false);
                }
            };

            (trend_chart_group as IChartGroupConfigurable).is_quotation_chart_group = true;
            (CandleChartGroup as IChartGroupConfigurable).is_quotation_chart_group = true;

            // Danmaku display is turned on only for these two layouts.
            if (chart_grid_name == QuotationLayoutKeys.INDEX || chart_grid_name == QuotationLayoutKeys.SHSZ)
            {
                ((trend_chart_group as IChartGroupConfigurable)).is_show_danmaku = true;
            }
            
            // When settings change, the overlay options are reapplied through on_applied.
            ViewableModule.SettingsApplied += this.on_applied;
            CandleChartGroup.IsVisibleChanged += (sender, e) => 
            {
                QuotationCandleNotify?.Invoke(sender, e);
            };

            // When the candle group appears, focus goes back to it, unless the switch came from a
            // list. In that case the FocusState flag is consumed: it is set back to false and
            // focus is left alone.
            CandleChartGroup.IsVisibleChanged += (sender, e) =>
                {
                    if ((bool)e.NewValue && CandleChartGroup is IChartGroupConfigurable)
                    {
                        if (FocusState.is_form_list)
                        {
                            FocusState.is_form_list = false;
                            return;
                        }
                        (CandleChartGroup as IChartGroupConfigurable).foucs_return_to_chart_group = true;
                    }
                };

            // Same focus rule for the trend group, checked once when it loads.
            trend_chart_group.Loaded += (sender, e) =>
                {
                    if (trend_chart_group.IsVisible && trend_chart_group is IChartGroupConfigurable)
                    {
                        if (FocusState.is_form_list)
                        {
                            FocusState.is_form_list = false;
                            return;
                        }
                        (trend_chart_group as IChartGroupConfigurable).foucs_return_to_chart_group = true;
                    }
                };

            // Animation is switched off for the tag that hosts the combo box, and the combo box is
            // fixed at 63 px wide.
            tab_all_period = new PeriodTag();
            (tab_all_period as PeriodTag).ForceDisableAnimation = true;
            tab_all_period.VerticalAlignment = VerticalAlignment.Stretch;
            MiniPeriodComboBox.Width = 63;
            (tab_all_period as PeriodTag).Content = MiniPeriodComboBox;
            // A click on the combo tag outside the combo box selects the combo box's current
            // period. Clicks made while the pointer is over the candle group are left alone.
            tab_all_period.PreviewMouseDown += new MouseButtonEventHandler((sender, e) =>
            {
                if (!MiniPeriodComboBox.IsMouseOver)
                {
                    if (CandleChartGroup.IsMouseOver) return;
                    OnPeriodComboboxClick(false);
                    e.Handled = true;
                }
            });
            // A click on the combo box body selects its current period and is marked handled, so
            // the dropdown stays closed. Clicks on the template parts named arrow or splitBorder
            // pass through and open the list.
            MiniPeriodComboBox.PreviewMouseDown += new MouseButtonEventHandler((sender, e) =>
            {
                IInputElement input = MiniPeriodComboBox.InputHitTest(e.GetPosition(MiniPeriodComboBox));
                if (input != null)
                {
                    if (input is FrameworkElement)
                    {
                        var name = ((FrameworkElement)input).Name;
                        if (name != "arrow" && name != "splitBorder")
                        {
                            OnPeriodComboboxClick(false);
                            e.Handled = true;
                        }
                    }
                }
            });

            // Captured by the handler below to remember the last period it applied. It starts at
            // day, matching the default 日线 tag.
            Period last_period = Periods.day;
            // While the combo box is on screen, a new selection takes effect at once through
            // OnPeriodComboboxClick. While it is hidden, only a period that differs from
            // last_period checks candle_chart_tag and switches the candle group.
            MiniPeriodComboBox.SelectionChanged += new SelectionChangedEventHandler((sender, e) =>
            {
                // Programmatic selections made with the flag off stop here.
                if (!is_sel_period_item) return;
                if(null == MiniPeriodComboBox.SelectedItem)
                {
                    return;
                }
                tab_all_period.IsChecked = true;
                if (MiniPeriodComboBox.IsVisible)//from other change
                {
                    OnPeriodComboboxClick(false);
                    return;
                }
                var item = MiniPeriodComboBox.SelectedItem as ComboBoxItem;
                if (item.Tag is Period)
                {
                    if (!((Period)item.Tag).Equals(last_period))
                    {
                        candle_chart_tag.IsChecked = true;
                        OnPeriodComboboxClick(true);
                        last_period = (Period)item.Tag;
                    }
                }
            });
            
            // Any change in the bar's width re-decides which periods fit as separate tags and
            // which go into the combo box.
            this.security_chart_tab_bar.SizeChanged += new SizeChangedEventHandler((sender, e) =>
                {
                    bNeedResetTablist = true;
                    OnSecurityChartTabSizeChanged(e.NewSize.Width,panel.Content as StackPanel,pop);
                });

            // Both web pages dock to the top, like the chart groups, so change_show_wigdet can
            // swap them in the same content area.
            var m_f10_page = new F10WebPage() { CastGroup = WidgetGroups.InLayout};
            DockPanel.SetDock(m_f10_page, Dock.Top);

            var diagonostic_page = new DiagnosticWebPage() { CastGroup = WidgetGroups.InLayout };
            DockPanel.SetDock(diagonostic_page, Dock.Top);
            
            // The ▪▪▪ tag opens the period popup. Its handlers uncheck it, so it does not stay the
            // selected tab.
            more_period_tag = security_chart_tab_bar.AddButton("Common.MorePeriod",
                                                                "▪▪▪",
                                                               QuotationBarCommand.more_period,
                                                               Periods.day);
            pop.PlacementTarget = more_period_tag;
            m_mutil_period_page = new MutilPeirodStock(this);
            // The multi-period page supplies its own tab item, labelled and named 多周期图.
            mutil_period_tag = security_chart_tab_bar.AddTabItem(m_mutil_period_page.tab_item,
                                                                  "多周期图",
                                                                  QuotationBarCommand.multiperiod,
                                                                 Periods.day);

            mutil_period_tag.Name = "多周期图";
            DockPanel.SetDock(m_mutil_period_page, Dock.Top);

            #region 个股资料、诊股
            f10_tag = security_chart_tab_bar.AddButton("Common.StockProfile",
                                                                "个股资料",
                                                              QuotationBarCommand.F10,
                                                              Periods.day);

            diagonostic_tag = security_chart_tab_bar.AddButton("Common.StockDiagnostic",
                                                               "诊股",
                                                              QuotationBarCommand.Diagnosis,
                                                              Periods.day);

            // When 个股资料 becomes visible, it collapses itself again for index, futures, gold,
            // precious-metal and foreign markets.
            if (f10_tag != null)
            {
                f10_tag.IsVisibleChanged += (s1, e1) =>
                {
                    if ((bool)e1.NewValue)
                    {
                        if (security.market.IsOneOf(Markets.UsaIndex,
                                                    Markets.JalsavanIndex,
                                                    Markets.IndexFuture,
                                                    Markets.ShangHaiGold,
                                                    Markets.HongkongIndex,
                                                    Markets.ShangHaiFutures,
                                                    Markets.DaLianFutures,
                                                    Markets.ZhengZhouFutures,
                                                    Markets.ForeignFutures,
                                                    Markets.PreciousMetal) || security.market.IsOneOfForeign)
                        {
                            f10_tag.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                };
            }
            // 诊股 uses a longer market list that also excludes Hong Kong stocks, funds, US markets
            // and NewThree markets.
            if (diagonostic_tag != null)
            {
                diagonostic_tag.IsVisibleChanged += (s1, e1) =>
                {
                    if ((bool)e1.NewValue)
                    {
                        if (security.market.IsOneOf(Markets.UsaIndex,
                                                    Markets.JalsavanIndex,
                                                    Markets.IndexFuture,
                                                    Markets.ShangHaiGold,
                                                    Markets.HongkongIndex,
                                                    Markets.HongkongStock,
                                                    Markets.ShanghaiFund,
                                                    Markets.ShenzhenFund,
                                                    Markets.ShangHaiFutures,
                                                    Markets.DaLianFutures,
                                                    Markets.ZhengZhouFutures,
                                                    Markets.ForeignFutures,
                                                    Markets.PreciousMetal)
                            || security.market.IsOneOfUsa
                            || security.market.IsOneOfNewThree
                            || security.market.IsOneOfForeign)
                        {
                            diagonostic_tag.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                };
            }
            #endregion

            // Content objects for the three pages, registered in the same order as their tags.
            security_chart_tab_bar.AddToContentObjectList(m_mutil_period_page);
            security_chart_tab_bar.AddToContentObjectList(m_f10_page);
            security_chart_tab_bar.AddToContentObjectList(diagonostic_page);

            // Rebuilds the checkbox panel from saved settings each time, so ticks left unapplied
            // in an earlier opening are dropped, and then opens the popup. The press is marked
            // handled and the tag unchecked, so the current tab stays selected.
            more_period_tag.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    tip_timer.Stop();
                    reset_period_list_box(panel,pop);
                    pop.StaysOpen = true;
                    pop.IsOpen = true;
                    tip_timer.Start();
                    e.Handled = true;
                    more_period_tag.IsChecked = false;
                };

            // Last tab selected other than ▪▪▪; it is restored when ▪▪▪ ends up selected.
            WeldalioTag last_sel_tab_item = this.trend_chart_tag;
            // Main tab-switch handler. It shows the content for the selected command, shows or
            // hides the drawing buttons, raises the right-bottom notification, reports mouse
            // selections and keeps ▪▪▪ from staying selected.
            security_chart_tab_bar.RadioChanged += (sender, e) =>
            {
                var arg = e;
                QuotationBarEventArgs quota_bar_event_arg = arg;
                // Switching to 分时 also turns off the trend crosshair and puts the overlap control
                // into trend mode.
                if (quota_bar_event_arg.type == QuotationBarCommand.Trend)
                {
                    (trend_chart_group as IChartGroupConfigurable).menu_is_show_cross_line = false;
                    security_chart_tab_bar.change_show_wigdet(trend_chart_group);

                    DrawLineTools_instance.instance.m_overlap_control.is_trend = true;
                    #region BRATENOR
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.LeftButton, BratenorBurying.Click, new string[] { "分时", "周期" });
                    #endregion
                }
                else if (quota_bar_event_arg.type == QuotationBarCommand.multiperiod)
                {
                    this.security_chart_tab_bar.change_show_wigdet(m_mutil_period_page);
                }
                else if (quota_bar_event_arg.type == QuotationBarCommand.F10)
                {
                    this.security_chart_tab_bar.change_show_wigdet(m_f10_page);
                    #region BRATENOR
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.LeftButton, BratenorBurying.Click, new string[] { "个股资料" });
                    #endregion
                }
                else if (quota_bar_event_arg.type == QuotationBarCommand.Diagnosis)
                {
                    this.security_chart_tab_bar.change_show_wigdet(diagonostic_page);
                    #region BRATENOR
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.LeftButton, BratenorBurying.Click, new string[] { "诊股" });
                    #endregion
                }
                else if (quota_bar_event_arg.type == QuotationBarCommand.more_period)
                {
                    // Selecting ▪▪▪ by keyboard or code opens the popup the same way a mouse press
                    // does.
                    tip_timer.Stop();
                    reset_period_list_box(panel,pop);
                    pop.StaysOpen = true;
                    pop.IsOpen = true;
                    tip_timer.Start();
                }
                else if (quota_bar_event_arg.type == QuotationBarCommand.Peirod)
                {
                    // A period tag sets the candle period only when it differs from the current
                    // one, then shows the candle group and turns its crosshair off.
                    var ipt = CandleChartGroup as IPeriodSettable;
                    if (null == ipt)
                        return;
                    (CandleChartGroup as IChartGroupConfigurable).foucs_return_to_chart_group = true;
                    if (ipt.module_period != quota_bar_event_arg.period)
                    {
                        ipt.module_period = quota_bar_event_arg.period;
                    }
                    this.security_chart_tab_bar.change_show_wigdet(CandleChartGroup);
                    (CandleChartGroup as IChartGroupConfigurable).menu_is_show_cross_line = false;

                    DrawLineTools_instance.instance.m_overlap_control.is_trend = false;
                    #region BRATENOR
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.LeftButton, BratenorBurying.Click, new string[] { quota_bar_event_arg.period.name, "周期" });
                    #endregion
                }
                // The drawing tools apply only to the chart views, so both buttons are hidden on
                // the multi-period page and the web pages.
                if (quota_bar_event_arg.type == QuotationBarCommand.multiperiod ||
                    quota_bar_event_arg.type == QuotationBarCommand.F10 ||
                    quota_bar_event_arg.type == QuotationBarCommand.Diagnosis)
                {
                    m_mutil_period_page.Combox.is_selected = true;
                    this.tool_button.Visibility = Visibility.Collapsed;
                    this._drawline_button.Visibility = Visibility.Collapsed;
                }
                else
                {
                    m_mutil_period_page.Combox.is_selected = false;
                    this.tool_button.Visibility = Visibility.Visible;
                    this._drawline_button.Visibility = Visibility.Visible;
                }
                // On the web pages the widget itself takes focus and the bar is made unfocusable,
                // so keyboard input does not stay on the tabs.
                if (quota_bar_event_arg.type == QuotationBarCommand.F10 ||
                    quota_bar_event_arg.type == QuotationBarCommand.Diagnosis)
                {
                    if (null != CollapsRightBottomButtonNotify)
                        CollapsRightBottomButtonNotify(true, e);
                    security_chart_tab_bar.Focusable = false;
                    _tool_button.Visibility = Visibility.Collapsed;
                    _drawline_button.Visibility = Visibility.Collapsed;
                    this.Focusable = true;
                    this.Focus();
                }
                else
                {
                    if (null != CollapsRightBottomButtonNotify)
                        CollapsRightBottomButtonNotify(false, e);
                }
				// With nothing selected, the handler stops before the last-selection bookkeeping.
				if (security_chart_tab_bar.SelectedItem == null)
					return;
			    // Only selections made with the mouse over the tag are reported.
			    if (security_chart_tab_bar.SelectedItem.IsMouseOver)
			    {
				    string parament = "";
					parament = security_chart_tab_bar.SelectedItem.Content.ToString();
					Bratenor.Current.SendAction("", "", "个股导航条.content",Bratenor.input_mode_type.mouse,parament);
			    }
                // ▪▪▪ never stays selected: the selection goes back to the previous tab, and
                // last_sel_tab_item keeps its value.
                if (security_chart_tab_bar.SelectedItem == this.more_period_tag && null != last_sel_tab_item)
                {
                    security_chart_tab_bar.SelectedItem = last_sel_tab_item;
                    return;
                }
                last_sel_tab_item = security_chart_tab_bar.SelectedItem;

                // Clears the shared zoom key flag on every tab switch, as the security setter also
                // does.
                candle_instance.get_instance().lock_candle_zoom_info.is_key_raised = false;
            };

            (ConsoleCommands.F10_url_change_cast as ConsoleCommand).command_binding.Executed +=
                (sender, e) =>
            {
                // Selects 个股资料 first. A parameter containing .html navigates the page there. Any
                // other non-empty value loads the page for the candle group's security. A null or
                // empty value leaves the page as it is.
                if ((f10_tag as WeldalioTag) != null)
                    (f10_tag as WeldalioTag).IsChecked = true;
                security_chart_tab_bar.SelectedItem = f10_tag;
                var url = e.Parameter as string;

                if (string.IsNullOrEmpty(url))
                {
                    return;
                }
                if (url.Contains(".html"))
                {
                    m_f10_page.NavigateUrl = url;
                }
                else
                    m_f10_page.security = (CandleChartGroup as ISecuritySettable).security;
            };

            (ConsoleCommands.quotation_active_sub_page_tabitem as ConsoleCommand).command_binding.Executed +=
                (sender, e) =>
                {
                    // Checks the first tag whose text equals args.primary_key. The text is read
                    // from Label content, from the combo box's selected item, or from plain string
                    // content. If no tag matches, nothing changes.
                    sub_page_path_args args = e.Parameter as sub_page_path_args;
                    foreach (var item in security_chart_tab_bar.list_tab_control)
                    {
                        string PrimaryKey = "";
                        if (item.Content is Label)
                        {
                            PrimaryKey = (item.Content as Label).Content.ToString();
                        }
                        else if (item.Content is ComboBox)
                        {
                            PrimaryKey = (((item.Content as ComboBox)).SelectedItem as ComboBoxItem).Content.ToString();
                        }
                        else
                        {
                            PrimaryKey = item.Content as string;
                        }
                        if (PrimaryKey == args.primary_key)
                        {
                            item.IsChecked = true;
                            return;
                        }
                    }

                };

            (ConsoleCommands.quotation_period_change_command as ConsoleCommand).command_binding.Executed +=
                (sender, e) =>
            {
                // The parameter must be a boxed Period. The change goes through
                // change_period_and_button so that its re-entry guard applies, and focus then
                // returns to this widget.
                var period = (Period)e.Parameter;
                this.change_period_and_button(period, "");
                this.Focus();
            };

            // Toggles the draw-line tools window and reports the action.
            this._drawline_button.MouseLeftButtonDown += (sender, e) =>
            {
                draw_line_click();
                #region BRATENOR
                Bratenor.Current.SendAction("", "", "画线.open", Bratenor.input_mode_type.mouse, "");
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.LeftButton, BratenorBurying.Click, new string[] { "画线" });
                #endregion
            };
            // Built on the first click and reused afterwards, so MakeToolsMenu runs once per
            // widget; its items refresh their state each time the menu opens.
            ContextMenu ToolsMenu = null;
            this.tool_button.Click += (sender, e) =>
                {
                    if (null == ToolsMenu)
                    {
                        ToolsMenu = MakeToolsMenu();
                    }
                    ToolsMenu.PlacementTarget = tool_button;
                    ToolsMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    ToolsMenu.IsOpen = true;
                };
            UiTextExtension.set_ui_text(tool_button, "Charting.Tool");

            // Collapses any period tag whose period is not among the saved show periods, using the
            // same rule the rebuild applies.
            List<Period> list_show_period = Helpers.GetShowPeriods(false);
            foreach (var item in security_chart_tab_bar.list_tab_control)
            {
                if (item is PeriodTag)
                {
                    var period = (item as PeriodTag).Tag;
                    if ((period != null) && (!list_show_period.Contains((period as QuotationBarCommandInfo).period)))
                    {
                        (item as PeriodTag).Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// Returns true when the bar is too narrow to show every checked period as its own tag.
        /// needed = 174 + widths of all current tags + 53 for each checked period that has no tag
        /// yet − 74. Example: a bar of 600, tags of 300 and four periods missing give 174 + 300 +
        /// 212 − 74 = 612, which exceeds 600, so the result is true.
        /// </summary>
        bool is_show_period_combobox(bool re_cal_is_need_show_period_tab)
        {
            // A bar that is not laid out yet reports false, so the periods become separate tags.
            if (security_chart_tab_bar.ActualWidth <= 0)
            {
                return false;
            }
            double width = 174;
            List<Period> list_need_combox = new List<Period>(MultiPageSettingInstance.get_instance().list_show_period);//const size 174
            // With no checked periods there is nothing to put in a combo box.
            if (list_need_combox.Count == 0)
            {
                return false;
            }
            foreach (var item in security_chart_tab_bar.list_tab_control)
            {
                if (item != null)
                {
                    // Tags that have no measured width yet add nothing.
                    if (!double.IsNaN(item.ActualWidth))
                    {
                        width = width + item.ActualWidth;
                    }
                    // Periods already shown as tags are removed from the list, so they are not
                    // counted twice.
                    if (item is PeriodTag)
                    {
                        var period = (item as PeriodTag).Tag;
                        if (period != null)
                        {
                            Period cur_period = (period as QuotationBarCommandInfo).period;
                            if (list_need_combox.Contains(cur_period))
                            {
                                list_need_combox.Remove(cur_period);
                            }
                        }
                    }
                }
            }
            var need_width = false;
            // Example: width 700 and two missing periods need 700 + 106 − 74 = 732; a bar of 720
            // then gives true.
            if (security_chart_tab_bar.ActualWidth < (width + list_need_combox.Count * 53 - 74 /*pandding + text*/ ))
            {
                need_width = true;
            }
            return need_width;
        }
        /// <summary>
        /// Makes the combo tag the selected tab. When asked to set content, or when the combo box
        /// is showing, it also shows the candle group at the combo box's selected period.
        /// </summary>
        void OnPeriodComboboxClick(bool is_set_content = false)
        {
            if (!is_sel_period_item) return;
            this.tab_all_period.IsChecked = true;
            // Selection goes to the combo tag even when the content is not switched, so the bar
            // marks the combo box as active.
            this.security_chart_tab_bar.SelectedItem = this.tab_all_period;
            if (is_set_content || MiniPeriodComboBox.IsVisible)
            {
                this.security_chart_tab_bar.change_show_wigdet(CandleChartGroup);
                var ipt = CandleChartGroup as IPeriodSettable;
                if (null == ipt)
                    return;
                (CandleChartGroup as IChartGroupConfigurable).foucs_return_to_chart_group = true;
                // The combo box needs a selected item here, whose Tag is a Period.
                ipt.module_period = (Period)((MiniPeriodComboBox.SelectedItem as ComboBoxItem).Tag);
            }
        }
        /// <summary>
        /// Rebuilds the period tags. It removes all PeriodTags, refills the shared show list from
        /// the checkboxes, puts each period either in the combo box or on its own tag, restores the
        /// previous selection by name, and saves the list. It runs only when bNeedResetTablist is
        /// set, and clears that flag on success.
        /// </summary>
        void update_security_tab_by_list_box(bool is_reset, bool show_period_tab, bool re_cal_is_need_show_period_tab = false)
        {
            // Any exception skips the remaining steps, including clearing bNeedResetTablist, so
            // the next call rebuilds again.
            try
            {
                if (!bNeedResetTablist) return;
                // is_reset reloads the checkboxes from saved settings; otherwise the user's
                // current ticks are kept and only sorted below.
                if (is_reset)
                {
                    reset_period_list_box(panel,pop);
                }
                //i should save current selet tab month=》day
                string cur_period_key = "";
                // Captured before the tags are removed, so the old selection can be matched by
                // name after the rebuild.
                WeldalioTag cur_sel_item = security_chart_tab_bar.SelectedItem;
                if (cur_sel_item != null && cur_sel_item.Content != null)
                {
                    // For the combo tag, the selected period's name is what identifies the
                    // selection.
                    if (cur_sel_item == tab_all_period)
                    {
                        if (cur_sel_item.Content is System.Windows.Controls.ComboBox && (cur_sel_item.Content as System.Windows.Controls.ComboBox).SelectedItem != null)
                        {
                            cur_period_key = ((cur_sel_item.Content as System.Windows.Controls.ComboBox).SelectedItem as System.Windows.Controls.ComboBoxItem).Content.ToString();
                        }
                    }
                }

                // The panel is emptied here; the loop below refills it through AddPeriodButton,
                // and the combo tag is added after that.
                security_chart_tab_bar.period_panel.Children.Clear();

                //clear period
                //need remove old period chart tab header ex
                List<WeldalioTopTag> new_tab_control = new List<WeldalioTopTag>();
                // Keeps every tag that is not a period tag. tab_all_period is also a PeriodTag, so
                // it is dropped here and added back below only when needed.
                foreach (var item in security_chart_tab_bar.list_tab_control)
                {
                    if (!(item is PeriodTag))
                    {
                        new_tab_control.Add(item);
                    }
                }
                security_chart_tab_bar.list_tab_control = new_tab_control;

                // Name of the combo box's current selection, used to pick the same period again
                // after the items are rebuilt.
                string last_period = "";
                if (MiniPeriodComboBox.SelectedItem != null)
                {
                    last_period = (MiniPeriodComboBox.SelectedItem as ComboBoxItem).Content.ToString();
                }
                MiniPeriodComboBox.Items.Clear();
                // The reset path already sorts, inside reset_period_list_box.
                if (!is_reset)
                {
                    sort_list_check_box();
                }
                // Periods are visited in the order sort_list_period gives, which becomes both the
                // tag order and the combo box order.
                List<Period> all_period = Helpers.GetAllPeiods(false);
                all_period = Helpers.sort_list_period(all_period);
                // Cleared so that entries for periods from the previous rebuild do not linger.
                dic_period_to_tab_index.Clear();

                // The singleton's list is cleared and refilled in place, so anyone holding the
                // same list sees the new contents.
                var list_show_period = MultiPageSettingInstance.get_instance().list_show_period;
                list_show_period.Clear();
                foreach (var item in MultiPageSettingInstance.get_instance().list_check_box)
                {

                    var value = item.IsChecked;
                    if (value.Value)
                    {
                        list_show_period.Add((Period)item.Tag);
                    }
                }   
                // Recomputed now that the show list is refilled and the period tags are gone, so
                // every checked period counts at 53.
                if (re_cal_is_need_show_period_tab)
                {
                    show_period_tab = is_show_period_combobox(re_cal_is_need_show_period_tab);
                }

                int index = 2;//has trend and day
                foreach (var item in all_period)
                {
                    WeldalioTopTag tt = new WeldalioTopTag();
                    // Checked periods go into the combo box when show_period_tab is set. Every
                    // other period gets its own tag, and unchecked ones are collapsed below.
                    // Example: with {5分, 周线} checked and show_period_tab true, both go into the
                    // combo box, and only the combo tag stays visible in the period panel.
                    if (show_period_tab && list_show_period.Contains(item))
                    {
                        ComboBoxItem comboBoxItem = new ComboBoxItem();
                        comboBoxItem.FontSize = 13;
                        comboBoxItem.Padding = new Thickness(7, 0, 7, 0);
                        comboBoxItem.Tag = item;
                        comboBoxItem.Content = item.name;
                        MiniPeriodComboBox.Items.Add(comboBoxItem);
                        // Selects again the period that was selected before the rebuild.
                        if (last_period == item.name)
                        {
                            MiniPeriodComboBox.SelectedItem = comboBoxItem;
                        }
                    }
                    else
                    {
                        // With show_period_tab false, every period, checked or not, ends up here
                        // as a tag.
                        tt = security_chart_tab_bar.AddPeriodButton(item.name,
                              QuotationBarCommand.Peirod, item);
                    }
                    // Every period gets an entry. Periods placed in the combo box map to a bare
                    // WeldalioTopTag that is never added to the bar, so callers must check IsVisible
                    // before using the tag.
                    dic_period_to_tab_index[item] = tt;

                    if (item.Equals(Periods.fifteen_min))
                    {
                        chart_tag_30_mini = tt;
                    }
                    if (item.Equals(Periods.sixty_min))
                    {
                        chart_tag_60_mini = tt;
                    }
                    index++;
                }

                // The combo tag is added only when the combo box actually holds periods.
                if (show_period_tab && list_show_period.Count > 0)
                {
                    security_chart_tab_bar.period_panel.Children.Add(tab_all_period);
                    security_chart_tab_bar.list_tab_control.Add(tab_all_period);
                    // With nothing selected, the first item is picked. is_sel_period_item is
                    // switched off for that pick unless a period tag was selected before, so an
                    // automatic pick does not switch the chart.
                    if (null == this.MiniPeriodComboBox.SelectedItem)
                    {
                        bool old_value = cur_sel_item is PeriodTag;
                        if (!(cur_sel_item is PeriodTag))
                        {                                                                                  
                            is_sel_period_item = false;
                        }
                        MiniPeriodComboBox.SelectedIndex = 0;
                        if (!old_value)
                        {
                            is_sel_period_item = true;
                        }
                    }
                }

                //period that not allowed to show id
                foreach (var item in security_chart_tab_bar.list_tab_control)
                {
                    // Hides the tags of unchecked periods, leaving only the user's choices
                    // visible.
                    if (item is PeriodTag)
                    {
                        var period = (item as PeriodTag).Tag;
                        if ((period != null) && (!list_show_period.Contains((period as QuotationBarCommandInfo).period)))
                        {
                            (item as PeriodTag).Visibility = Visibility.Collapsed;
                        }
                    }
                }

                // Restores the selection: an old combo-tag selection is matched by period name, an
                // old period tag by its period's name, and any other tag by reference.
                if (cur_sel_item != null)
                {
                    bool is_chk = false;
                    if (cur_sel_item == tab_all_period)
                    {
                        foreach (var item in security_chart_tab_bar.list_tab_control)
                        {
                            if (item is PeriodTag)
                            {
                                string cur_key = "";
                                if ((item as PeriodTag).Tag != null)
                                {
                                    cur_key = ((item as PeriodTag).Tag as QuotationBarCommandInfo).name;
                                }
                                else if ((item as PeriodTag).Content is ComboBox)
                                {
                                    cur_key = (((item as PeriodTag).Content as ComboBox).SelectedItem as ComboBoxItem).Content.ToString();
                                }
                                // Only the first tag whose name matches is checked.
                                if (cur_key == cur_period_key)
                                {
                                    (item as WeldalioTopTag).IsChecked = true;
                                    is_chk = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        string cur_sel_pri_key = "";
                        // A period tag is read from its command info, or from the combo box it
                        // contains.
                        if (cur_sel_item is PeriodTag)
                        {
                            if ((cur_sel_item as PeriodTag).Tag != null)
                            {
                                cur_sel_pri_key = ((cur_sel_item as PeriodTag).Tag as QuotationBarCommandInfo).name;
                            }
                            else if ((cur_sel_item as PeriodTag).Content is ComboBox)
                            {
                                cur_sel_pri_key = (((cur_sel_item as PeriodTag).Content as ComboBox).SelectedItem as ComboBoxItem).Content.ToString();
                            }
                            if (!string.IsNullOrEmpty(cur_sel_pri_key))
                            {
                                foreach (var item in security_chart_tab_bar.list_tab_control)
                                {
                                    if (item is PeriodTag)
                                    {
                                        string cur_key = "";
                                        if ((item as PeriodTag).Tag != null)
                                        {
                                            cur_key = ((item as PeriodTag).Tag as QuotationBarCommandInfo).name;
                                        }
                                        else if ((item as PeriodTag).Content is ComboBox)
                                        {
                                            cur_key = (((item as PeriodTag).Content as ComboBox).SelectedItem as ComboBoxItem).Content.ToString();
                                        }
                                        if (cur_key == cur_sel_pri_key)
                                        {
                                            // The combo tag is unchecked, so that only the
                                            // restored period tag is marked.
                                            this.tab_all_period.IsChecked = false;
                                            (item as WeldalioTopTag).IsChecked = true;
                                            is_chk = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-period tags survive the rebuild as the same objects, so they are
                            // found by reference.
                            foreach (var item in security_chart_tab_bar.list_tab_control)
                            {
                                if (cur_sel_item == item)
                                {
                                    this.tab_all_period.IsChecked = false;
                                    (item as WeldalioTopTag).IsChecked = true;
                                    is_chk = true;
                                    break;
                                }
                            }
                        }
                    }
                    // If no tag matched, the old tag's label text is looked up in the combo box,
                    // and the old tag is checked again.
                    if (!is_chk)
                    {
                        foreach (var item in MiniPeriodComboBox.Items)
                        {
                            if (((Period)((item as ComboBoxItem).Tag)).name == ((cur_sel_item as WeldalioTag).Content as System.Windows.Controls.Label).Content.ToString())
                            {
                                MiniPeriodComboBox.SelectedItem = item;
                                (cur_sel_item as WeldalioTag).IsChecked = true;
                                break;
                            }
                        }
                    }
                }
                // Saved as "id|name," pairs; two periods give "id1|name1,id2|name2,".
                string parament = string.Empty;
                foreach (var item in list_show_period)
                {
                    parament += string.Format("{0}|{1},", item.Id(), item.name);
                }
                // An empty selection is saved as day alone, so the stored setting names at least
                // one period, while the list in memory stays empty.
                if (list_show_period.Count == 0)
                {
                    var day = Periods.day;
                    parament += string.Format("{0}|{1},", day.Id(), day.name);
                }
                personal_center.instance.SetValue("periods/show_period", parament, true);
                bNeedResetTablist = false;
            }
            catch (Exception ix)
            {
                
            }
        }

        /// <summary>
        /// Starts true. Callers that need a rebuild set it first. The visibility path does not, so
        /// it repeats only a rebuild that never completed.
        /// </summary>
        bool bNeedResetTablist = true;
        /// <summary>
        /// Content of the period popup; reset_period_list_box rebuilds its StackPanel.
        /// </summary>
        UserControl panel = new UserControl() { BorderThickness = new Thickness(1), Content = new StackPanel() };
        /// <summary>
        /// Placed below more_period_tag; tip_timer switches StaysOpen off after it opens.
        /// </summary>
        System.Windows.Controls.Primitives.Popup pop = new System.Windows.Controls.Primitives.Popup();
        /// <summary>
        /// btn_diy and btn_ok are added back to the popup after each clear, so the same instances,
        /// with their handlers, stay in use.
        /// </summary>
        Button btn_diy = new NomalBtn("")
        {
            Content = "自定义",
            Margin = new Thickness(0, 0, 0, 0),
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center
        };

        Button btn_ok = new Button()
        {
            Content = "应 用",
            Width = 62,
            Height = 24,
            BorderThickness = new Thickness(1),
            BorderBrush = Brushes.Black,
            Margin = new Thickness(0, 4, 0, 4),
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
        };

        /// <summary>
        /// Separator shown only while the 超级盘口 item is visible.
        /// </summary>
        Separator menu_sep = new System.Windows.Controls.Separator();
        /// <summary>
        /// Range-statistic widgets that handle_statistic places in the statistic windows the first
        /// time it runs.
        /// </summary>
        RangeStatisticWidget trend_statistic = new RangeStatisticWidget();
        RangeStatisticWidget candle_statistic = new RangeStatisticWidget();
        /// <summary>
        /// Rebuilds the shared checkbox list with one box per period and ticks those among the
        /// saved show periods, matched by name. It then sorts the list and lays it out in the
        /// popup, followed by 自定义, a separator and 应 用.
        /// </summary>
        void reset_period_list_box(UserControl panel, System.Windows.Controls.Primitives.Popup pop)
        {
            // The shared list is emptied, so checkboxes made for an earlier opening are discarded.
            MultiPageSettingInstance.get_instance().list_check_box.Clear();
            List<Period> all_period = Helpers.GetAllPeiods(false);
            foreach (var item in all_period)
            {
                CheckBox cb = new CheckBox() { Content = item.name.ToString(), Tag = item };
                MultiPageSettingInstance.get_instance().list_check_box.Add(cb);
                cb.Margin = new Thickness(10, 0, 0, 0);
                cb.BorderThickness = new Thickness(1);
            }
            // Ticks are matched by display name.
            List<Period> list_show_period = Helpers.GetShowPeriods(false);
            foreach (var item1 in MultiPageSettingInstance.get_instance().list_check_box)
            {
                foreach (var item2 in list_show_period)
                {
                    if(item2.name == item1.Content.ToString())
                    {
                        item1.IsChecked = true;
                    }
                }
            }
            // Sorted before the labels are built, so the popup order matches the sorted list.
            sort_list_check_box();
            (panel.Content as StackPanel).Children.Clear();
            foreach (var item in MultiPageSettingInstance.get_instance().list_check_box)
            {
                Label lb_color = new Label() { Content = item };
                // Each checkbox is wrapped in a Label that highlights on hover and reverts to the
                // module background.
                lb_color.MouseEnter += new MouseEventHandler((sender, e) =>
                    {
                        lb_color.SetBackgroundKey("Brush.HighLight");
                    });
                lb_color.MouseLeave += new MouseEventHandler((sender, e) =>
                {
                    lb_color.SetBackgroundKey("Brush.Module");
                });
                (panel.Content as StackPanel).Children.Add(lb_color);
            }
            // The panel takes its border and background from theme keys and is fixed at 80 px
            // wide, matching pop.Width.
            panel.SetBorderBrushKey( "Brush.Border");
            panel.SetBackgroundKey("Brush.Module");
            (panel.Content as StackPanel).Children.Add(btn_diy);
            Separator sep = new Separator()
            {
                Foreground = Brushes.Black,
                Background = Brushes.Black
            };
            (panel.Content as StackPanel).Children.Add(sep);
            (panel.Content as StackPanel).Children.Add(btn_ok);
            panel.Width =  80;
        }

        /// <summary>
        /// Reorders the shared checkbox list into two groups by GetRealId: ids at or above 0x4000
        /// come first, then the rest, each group in ascending order. Example: ids 0x4001, 5,
        /// 0x4000, 1 become 0x4000, 0x4001, 1, 5. When two boxes share an id, only the later one is
        /// kept.
        /// </summary>
        public void sort_list_check_box()
        {
            SortedDictionary<int, CheckBox> day_list = new SortedDictionary<int, CheckBox>();
            SortedDictionary<int, CheckBox> quaters_list = new SortedDictionary<int, CheckBox>();
            foreach (var item in MultiPageSettingInstance.get_instance().list_check_box)
            {
                Period temp_period = (Period)item.Tag;
                if (temp_period.GetRealId() >= 0x4000)
                {
                    day_list[temp_period.GetRealId()] = item;
                }
                else
                {
                    quaters_list[temp_period.GetRealId()] = item;
                }
            }
            // The list is refilled from the two sorted dictionaries, first group first.
            MultiPageSettingInstance.get_instance().list_check_box.Clear();
            foreach (var item in day_list)
            {
                MultiPageSettingInstance.get_instance().list_check_box.Add(item.Value);
            }
            foreach (var item in quaters_list)
            {
                MultiPageSettingInstance.get_instance().list_check_box.Add(item.Value);
            }
        }

        /// <summary>
        /// Builds one grid-mode container: a collapsed right-side widget, its own tab bar, and mini
        /// trend and candle groups wrapped in UserControls and docked into the bar's
        /// grid_with_bidask. One entry is appended to each of the four lists, which keeps their
        /// indices aligned.
        /// </summary>
        void MakeChartContainer()
        {
            // Hidden until set_lastSecurities gives it a security while ShowRightModule is on.
            MutilRightWidget right_region = new MutilRightWidget(this.ParentModule);
            right_region.Visibility = Visibility.Collapsed;
            right_list.Add(right_region);

            // A local bar, separate from the security_chart_tab_bar field.
            QuotationBar security_chart_tab_bar = new QuotationBar();
            tab_list.Add(security_chart_tab_bar);

            Widget trend_chart_group = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
            // Borderless, because the cell border is drawn by grid_with_bidask.
            trend_chart_group.BorderThickness = new Thickness(0);
			trend_chart_group.CastGroup = WidgetGroups.InLayout;
            if (trend_chart_group is IChartGroupConfigurable)
            {
                (trend_chart_group as IChartGroupConfigurable).page_name = chart_grid_name;
            }
            // Appended at the same index as the right widget and the tab bar.
            trend_list.Add(trend_chart_group);
            (trend_chart_group as IChartGroupConfigurable).chart_style_type = ChartGroupType.mini_trend;
            (trend_chart_group as IChartFamilySettable).family = chart_family.trend;

            (trend_chart_group as i_indictorKeys_settable).indicatorKeys = new List<string> { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
            (trend_chart_group as IChartGroupConfigurable).is_show_bid_message = true;

            (trend_chart_group as IChartGroupConfigurable).show_unusual_button = true;
            (trend_chart_group as IFunctionSettable).weldalio_func = weldalio_function.quotation;
            (trend_chart_group as IChartGroupConfigurable).is_can_be_foucs = true;
            (trend_chart_group as IDoubleClick).WeldalioDoubleClick += change_page;
            DockPanel.SetDock(trend_chart_group, Dock.Top);
            // The wrappers, not the groups, become the bar's trend_chart and candle_chart;
            // MultiPeriodChanged switches between them with change_show_wigdet.
            UserControl tg = new UserControl();
            tg.SetBackgroundKey("Brush.Module");
            tg.Content = trend_chart_group;
            tg.Visibility = System.Windows.Visibility.Visible;
            security_chart_tab_bar.trend_chart = tg;

            // Grid candle groups get a wider default set of indicator packs than the single-mode
            // group, and ignore CandleIndicator.
            var candle_chart_group = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
            if (candle_chart_group is IChartGroupConfigurable)
            {
                (candle_chart_group as IChartGroupConfigurable).page_name = chart_grid_name;
            }
            candle_list.Add(candle_chart_group);
            candle_chart_group.CastGroup = WidgetGroups.InLayout;

            (candle_chart_group as IChartGroupConfigurable).chart_style_type = ChartGroupType.mini_trend;
            (candle_chart_group as IChartFamilySettable).family = chart_family.candle;
            (candle_chart_group as i_indictorKeys_settable).indicatorKeys = 
                new List<string>() { indictorskeys.CandlePack, 
                                     indictorskeys.candle_volume_pack, 
                                     indictorskeys.CandleMaPack,
                                     indictorskeys.CandleBollPack,
                                     indictorskeys.CandleBbiPack,
                                     indictorskeys.Candle9ZhuanPack,
                                     indictorskeys.CandleDkxPack,
                                     indictorskeys.CandleExpmaPack,
                                     indictorskeys.CandleEnePack                                 
                                  };

            (candle_chart_group as IChartGroupConfigurable).is_can_be_foucs = true;
            // hide_head_tab acts only when its sender is a WidgetContainer.
            security_chart_tab_bar.Loaded += new RoutedEventHandler(hide_head_tab);

            security_chart_tab_bar.Margin = new Thickness(1);
            (trend_chart_group as IChartGroupConfigurable).show_tag = false;
            (trend_chart_group as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;

            (candle_chart_group as IChartGroupConfigurable).show_tag = false;
            (trend_chart_group as IChartGroupConfigurable).menu_is_show_jihe = false;
            (candle_chart_group as IChartGroupConfigurable).is_candle_db_click = false;
            // Double-clicking a cell opens the quotation page for that cell's security.
            trend_chart_group.MouseDoubleClick += goto_quotation_page;
            candle_chart_group.MouseDoubleClick += goto_quotation_page;

            (candle_chart_group as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
            (trend_chart_group as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;

            (candle_chart_group as IChartGroupConfigurable).is_show_deputy_bar = false;
            (candle_chart_group as IChartGroupConfigurable).is_quotation_chart_group = false;

            // New containers take on the current crosshair mode of their chart family.
            if (multi_trend_show_cross_line)
            {
                (trend_chart_group as IChartGroupConfigurable).menu_is_show_cross_line = true;
            }
            if (multi_candle_show_cross_line)
            {
                (candle_chart_group as IChartGroupConfigurable).menu_is_show_cross_line = true;
            }
            DockPanel.SetDock(candle_chart_group, Dock.Top);

            security_chart_tab_bar.AddToContentObjectList(tg);

            // The same variable is then reused for the candle wrapper.
            tg.Visibility = System.Windows.Visibility.Visible;
            tg = new UserControl();
            tg.SetBackgroundKey("Brush.Module");
            tg.Content = candle_chart_group;
            security_chart_tab_bar.candle_chart = tg;
            security_chart_tab_bar.AddToContentObjectList(tg);

            // The right widget docks right and the bar's content grid fills the left.
            var content_dock_panel = new DockPanel();
            content_dock_panel.Children.Add(right_region);
            content_dock_panel.Children.Add(security_chart_tab_bar.security_chart_tab_bar_content_grid);

            
            // Presses on a cell border go to handle_mouse_down, which reads that border's Grid row
            // and column.
            security_chart_tab_bar.grid_with_bidask.PreviewMouseDown += handle_mouse_down;
            security_chart_tab_bar.grid_with_bidask.Child = content_dock_panel;
            security_chart_tab_bar.grid_with_bidask.SetBorderBrushKey("Brush.ContainerBorder");
            DockPanel.SetDock(security_chart_tab_bar.security_chart_tab_bar_content_grid, Dock.Left);
            DockPanel.SetDock(right_region, Dock.Right);
        }

        /// <summary>
        /// Opens the quotation page for a grid cell. The cell index is found by matching the
        /// sender's security in trend_list; then the whole list, that cell's security, and either
        /// 分时 or the cell's candle period are sent through console commands.
        /// </summary>
        void goto_quotation_page(object sender,MouseButtonEventArgs e)
        {
            int index = 0;
            if (chart_securities == null)
                return;
            // A sender that is not a chart group leaves index at 0; a security that matches no
            // cell leaves index equal to trend_list.Count.
            if(sender is ISecuritySettable)
            {
                var sec = (sender as ISecuritySettable).security;
                foreach (var item in trend_list)
                {
                    if ((item as ISecuritySettable).security == sec)
                    {
                        break;
                    }
                    index++;
                }
            }
            // Example: a match at cell 2 with only 2 securities in the list returns here.
            if (index >= chart_securities.Count)
                return;
            // The whole list goes along, so the quotation page can step through the same
            // securities.
            var result = new KeyboardElfResultCastArgs()
            {
                new_security = (trend_list[index] as ISecuritySettable).security,
                block = new Block(Blocks.local_securities.id, "多股同列"),
                securities = chart_securities,
                from_type = where_from_type.chart_dbclick,
                total_count = chart_securities.Count,
            };
            // A bad security stops before any navigation.
            if (result.new_security.IsBad)
                return;
            // A null e means the Enter-key path, which reports its own action. After the page
            // switch, a trend multi period selects 分时; any other applies the matched cell's candle
            // period.
            if (e != null)
            {
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Mouse, BratenorUserInput.DoubleClick);
            }
            //switch to quotation page

            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null); //default show quoatation page
            (ConsoleCommands.keyboard_elf_result_cast as ConsoleCommand).command.Execute(result, Application.Current.MainWindow);
            //才能设置周期
            if (multiPeriod == Periods.trend)
            {
                (ConsoleCommands.quotation_active_sub_page_tabitem as ConsoleCommand).command.Execute(new sub_page_path_args("分时", "", ""), this.ParentWindow);
            }
            else
            {
                (ConsoleCommands.quotation_period_change_command as ConsoleCommand).command.Execute((candle_list[index] as IPeriodSettable).module_period, Application.Current.MainWindow);
            }
            if (e != null)
            {
                e.Handled = true;//双击避免触发两次事件
            }
        }
        /// <summary>
        /// Handles presses on grid cells. Cell index = row × columns + column; row 1, column 2 in a
        /// 3-column grid gives 5. A press on another cell moves focus and is swallowed unless
        /// crosshair mode is on for that chart family. A press on the already focused cell turns
        /// crosshair mode on for every cell of that family.
        /// </summary>
        void handle_mouse_down(object sender, MouseButtonEventArgs e)
        {
            Border border = sender as System.Windows.Controls.Border;
            int border_row = Grid.GetRow(border);
            int border_column = Grid.GetColumn(border);
            bool is_trend = false;
            // The visible wrapper tells whether the cell is showing a trend chart or a candle
            // chart.
            foreach (var item in (border.Child as DockPanel).Children)
            {
                if (item is UserControl)
                {
                    var content = (item as UserControl).Content;
                    if ((item as UserControl).IsVisible && (content is chart_group_Widget))
                    {
                        is_trend = (content as chart_group_Widget).family == chart_family.trend;
                        break;
                    }
                }
            }
            int cur_focus_index = border_row * main_grid.ColumnDefinitions.Count + border_column;
            if (cur_focus_index != this.focus_index)
            {
                // Swallowing the first press means it only focuses the cell and does not reach the
                // chart.
                set_focus(cur_focus_index);
                if (is_trend)
                {
                    if (!multi_trend_show_cross_line)
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    if (!multi_candle_show_cross_line)
                    {
                        e.Handled = true;
                    }
                }
            }
            else
            {
                if (is_trend)
                {
                    // The flag is shared, so every trend cell switches to crosshair mode together.
                    multi_trend_show_cross_line = true;
                    foreach (var item in trend_list)
                    {
                        (item as IChartGroupConfigurable).menu_is_show_cross_line = multi_trend_show_cross_line;
                    }
                }
                else
                {
                    multi_candle_show_cross_line = true;
                    foreach (var item in candle_list)
                    {
                        (item as IChartGroupConfigurable).menu_is_show_cross_line = multi_candle_show_cross_line;
                    }
                }
            }
        }
      
        /// <summary>
        /// Crosshair mode for each chart family, shared by all grid cells; handle_esc clears both
        /// flags.
        /// </summary>
        bool multi_trend_show_cross_line=false;
        bool multi_candle_show_cross_line = false;

        /// <summary>
        /// In grid mode the wheel pages through the security list; wheel down (negative Delta)
        /// moves forward.
        /// </summary>
        void HandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (tab_list.Count > 1)
            {
                go_next_page(e.Delta < 0);
                e.Handled = true;
            }
        }

		/// <summary>
		/// Moves the first shown index by one page of cells. Example: 10 securities in a 2x2 grid
		/// at index 4: down gives 8, showing 8 and 9 with two cells collapsed; down again stops,
		/// because 8 + 4 &gt; 9; up from 2 clamps to 0.
		/// </summary>
		void go_next_page(bool isDown)
		{
			// No securities, no paging.
			if (chart_securities == null || chart_securities.Count <= 0)
				return;
			var page_count = main_grid.RowDefinitions.Count * main_grid.ColumnDefinitions.Count;
			int totalCount = chart_securities.Count - 1;
			if (isDown && (CurrentSecurityIndex + page_count > totalCount))
			{
				return;
			}
			int skip = isDown ? page_count : -page_count;
			int newIndex = Math.Min(totalCount, Math.Max(0, CurrentSecurityIndex + skip));
			// Cells are reloaded only when the index actually moves.
			if (CurrentSecurityIndex != newIndex)
			{
				CurrentSecurityIndex = newIndex;
				set_lastSecurities(chart_securities, CurrentSecurityIndex);
			}
		}

        /// <summary>
        /// Grid-mode keys: F5 switches all cells between trend and day, Enter opens the focused
        /// cell, PageDown and PageUp page through the list, and the arrow keys move focus. Single
        /// mode ignores them here.
        /// </summary>
        void HandlePreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (tab_list.Count <= 1)
                return;

            if (e.Key == Key.F5)
            {
                // F5 toggles on the shared multiPeriod, not on each cell's own tag.
                if (multiPeriod == Periods.trend)
                {
                    MultiPeriodChanged(Periods.day);
                }
                else
                {
                    MultiPeriodChanged(Periods.trend);
                }
                this.Focus();
            }
            else if (e.Key == Key.Return)
            {
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Hotkey, BratenorUserInput.Enter);
                // Passes the focused cell's trend group as the sender, so goto_quotation_page
                // matches by that cell's security.
                goto_quotation_page(trend_list[this.focus_index], null);
            }
            else if (e.Key == Key.Next || e.Key == Key.Prior) //pageup and pagedown
            {
                go_next_page(e.Key == Key.Next);
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right) //arrow key
            {
                // The arrow keys are left to the chart while its crosshair is on.
                if (trend_list[focus_index].IsVisible && (trend_list[focus_index] as IChartGroupConfigurable).menu_is_show_cross_line)
                {
                    return;
                }
                if (candle_list[focus_index].IsVisible && (candle_list[focus_index] as IChartGroupConfigurable).menu_is_show_cross_line)
                {
                    return;
                }
                // Up and Down move by one row; Left and Right move by one cell and can wrap to the
                // neighbouring row. Example in a 2x3 grid: Down from 4 gives 7, which is ≥ 6, so
                // focus stays; Left from 3 gives 2, the end of the row above.
                int next_focus_index_skip = main_grid.ColumnDefinitions.Count;
                if (e.Key == Key.Down)
                {
                    if (this.focus_index + next_focus_index_skip >= main_grid.RowDefinitions.Count * main_grid.ColumnDefinitions.Count)
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else if (e.Key == Key.Up)
                {
                    next_focus_index_skip = -next_focus_index_skip;
                    if (this.focus_index + next_focus_index_skip < 0)
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else if (e.Key == Key.Left)
                {
                    next_focus_index_skip = -1;
                }
                else if (e.Key == Key.Right)
                {
                    next_focus_index_skip = 1;
                }
                // Clamped to the cells of the page, so Right on the last cell does nothing.
                int new_focus_index = Math.Min(Math.Max(0, focus_index + next_focus_index_skip), main_grid.RowDefinitions.Count * main_grid.ColumnDefinitions.Count - 1);
                if (new_focus_index != this.focus_index)
                {
                    set_focus(new_focus_index);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Index of the focused cell within the current page, not an index into chart_securities.
        /// </summary>
        int focus_index = 0;

        /// <summary>
        /// Moves focus to a grid cell. The outline goes to row = index / columns and column = index
        /// % columns (index 4 with 3 columns gives row 1, column 1). The cell's security, if it has
        /// one, is sent to the application, and keyboard focus goes to the cell's trend or candle
        /// group depending on its selected tag.
        /// </summary>
        void set_focus(int new_focus_index)
        {
            this.focus_index = new_focus_index;
            int row = this.focus_index / main_grid.ColumnDefinitions.Count;
            int column = this.focus_index % main_grid.ColumnDefinitions.Count;
            Grid.SetRow(focus_border, row);
            Grid.SetColumn(focus_border, column);
            // A cell past the end of the list sends no security.
            if (CurrentSecurityIndex + this.focus_index < chart_securities.Count)
            {
                var sec = chart_securities[CurrentSecurityIndex + this.focus_index];
                var args = new KeyboardElfResultCastArgs() { new_security = sec };
                (ConsoleCommands.app_setf1f2_Secutity as ConsoleCommand).command.Execute(args, this.ParentWindow);
            }
            if (tab_list[new_focus_index].GetSelItemTagName() == "分时")
            {
                trend_list[new_focus_index].Focus();
            }
            else
            {
                candle_list[new_focus_index].Focus();
            }
        }

        /// <summary>
        /// Re-entry guard for change_period_and_button.
        /// </summary>
        bool is_changing_period = false;

        /// <summary>
        /// Makes sure main_grid is set as the layout content only once.
        /// </summary>
        bool is_added_grid_to_layout = false;
        /// <summary>
        /// Collapses the container's header panel, which it finds by calling the protected
        /// GetTemplateChild through reflection. Once the panel is found, the handler detaches
        /// itself; if the template part is not available yet, it stays attached and tries again on
        /// the next Loaded.
        /// </summary>
        private void hide_head_tab(object sender, RoutedEventArgs e)
        {
            WidgetContainer container = sender as WidgetContainer;
            if (container != null)
            {
                var header_panel = typeof(WidgetContainer).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(container.InnerTab, new object[] { "headerPanel" }) as FrameworkElement;
                if (header_panel != null)
                {
                    header_panel.Visibility = System.Windows.Visibility.Collapsed;
                    // A new delegate for the same method and target compares equal, so this
                    // removes the handler added earlier.
                    container.Loaded -= new RoutedEventHandler(hide_head_tab);
                }
            }
        }
        /// <summary>
        /// Shows securities[index + i] in cell i for every cell of the page, and collapses and
        /// clears the cells past the end. Example: 6 securities, a 2x2 grid and index 4 put
        /// securities 4 and 5 in cells 0 and 1 and collapse cells 2 and 3. A negative index is
        /// reset to 0.
        /// </summary>
        public void set_lastSecurities(ICollection<Security> securities, int index)
        {
            if (index < 0)
            {
                index = 0;
                this.CurrentSecurityIndex = 0;
            }
            int rows = this.main_grid.RowDefinitions.Count;
            int columns = this.main_grid.ColumnDefinitions.Count;
            chart_securities = securities as List<Security>;

            if (index >= 0)
            {
                // Assumes the lists hold at least rows × columns entries, which set_column_row
                // ensures in grid mode.
                for (int i = 0; i < rows * columns; ++i)
                {
                    if ((i + index) < securities.Count)
                    {
                        this.trend_list[i].Visibility = System.Windows.Visibility.Visible;
                        this.candle_list[i].Visibility = System.Windows.Visibility.Visible;
                        if (i < this.right_list.Count)
                        {
                            // The right widget gets the security in any case, but is shown only
                            // while ShowRightModule is on.
                            if (ShowRightModule)
                                right_list[i].Visibility = Visibility.Visible;
                            (right_list[i] as ISecuritySettable).security = chart_securities[i + index];
                        }
                        (this.trend_list[i] as ISecuritySettable).security = chart_securities[i + index];
                        (this.candle_list[i] as ISecuritySettable).security = chart_securities[i + index];
                    }
                    else
                    {
                        if (i < this.right_list.Count)
                        {
                            (this.right_list[i] as ISecuritySettable).security = Security.bad_value;
                            // Emptied cells get Security.bad_value, so their right widget stops
                            // showing the old security.
                            this.right_list[i].Visibility = Visibility.Collapsed;
                        }
                        this.trend_list[i].Visibility = Visibility.Collapsed;
                        this.candle_list[i].Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Starts paging at the current security. If no grid exists yet, a 2x2 grid is built first.
        /// A null list becomes an empty one. A current security missing from the list gives -1,
        /// which the other overload turns into 0.
        /// </summary>
        public void set_lastSecurities(ICollection<Security> securities, Security currentsecurity)
        {
            if (this.main_grid.RowDefinitions.Count <= 0)
            {
                this.set_column_row(2, 2, false);
            }
            if (securities == null)
                securities = new List<Security>();

            chart_securities = securities as List<Security>;
            CurrentSecurityIndex = chart_securities == null
                                   ? 0
                                   : chart_securities.IndexOf(currentsecurity);

            set_lastSecurities(securities, CurrentSecurityIndex);
        }

        /// <summary>
        /// Index into chart_securities of the security shown in cell 0.
        /// </summary>
        int CurrentSecurityIndex;

        /// <summary>
        /// Gives the first trend and candle groups the grid used for floating windows, and applies
        /// the saved drag setting, which is on only for the exact string true.
        /// </summary>
        public void set_dock_grid(Grid grid)
        {
            (trend_list[0] as i_set_dock_grid).dock_grid = grid;
            (candle_list[0] as i_set_dock_grid).dock_grid = grid;
            var value = personal_center.instance.GetValue("function_set/float_window/allow_drop");
            var is_allow_drop = value == "true";
            (trend_list[0] as i_set_dock_grid).is_can_move_float = is_allow_drop;
            (candle_list[0] as i_set_dock_grid).is_can_move_float = is_allow_drop;
        }

        /// <summary>
        /// Called on settings changes and after single-mode setup.
        /// </summary>
        public void on_applied()
        {
            on_applied_show_jihe_and_info_mine_bar_set();
        }

        /// <summary>
        /// Reloads the float-drag and info-mine settings into the first chart groups. In grid mode
        /// the info-mine step is skipped, while the drag setting still goes to the first cell.
        /// </summary>
        public void on_aync_applied()
        {
            {
                var value2 = personal_center.instance.GetValue("function_set/float_window/allow_drop");
                var is_allow_drop = value2 == "true";
                (trend_list[0] as i_set_dock_grid).is_can_move_float = is_allow_drop;
                (candle_list[0] as i_set_dock_grid).is_can_move_float = is_allow_drop;
            }
            {
                var personal_value_trend = personal_center.instance.GetValue("function_set/information/show_informine_trend");
                var personal_value_candle = personal_center.instance.GetValue("function_set/information/show_informine_candle");
                var is_show_info_trend = personal_value_trend == "true";
                var is_show_info_candle = personal_value_candle == "true";
                if (candle_list.Count > 1)
                    return;
                (trend_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar = is_show_info_trend;
                (candle_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar = is_show_info_candle;
            }
        }

        /// <summary>
        /// Applies the saved overlay settings. show_action true shows the auction overlay, auto
        /// checks the time now and then on every timer tick, and any other value hides it. The
        /// timer is stopped first, so it runs only in auto mode.
        /// </summary>
        private void on_applied_show_jihe_and_info_mine_bar_set()
        {
            on_aync_applied();
            var show_action = personal_center.instance.GetValue("function_set/information/show_action");
            DrawLineTools_instance.instance.acution_timer.Stop();
            if (show_action == "true")
            {
                (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = true;
            }
            else if (show_action == "auto")
            {
                update_acution_state(false);
                DrawLineTools_instance.instance.acution_timer.Start();
            }
            else
            {
                (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = false;
            }
            // show_gap is passed on as a string; MakeShowCapMenu lists the values it writes.
            var show_gap = personal_center.instance.GetValue("function_set/information/show_gap");
            var is_show_limit_analysis = personal_center.instance.GetValue("function_set/information/limit_analysis") == "true";
            var is_show_limitlow_analysis = personal_center.instance.GetValue("function_set/information/limitlow_analysis") == "true";
            var is_show_important_event = personal_center.instance.GetValue("function_set/information/important_event") == "true";
            (trend_list[0] as IChartGroupConfigurable).is_show_limit_analysis = is_show_limit_analysis;
            (trend_list[0] as IChartGroupConfigurable).is_show_limitlow_analysis = is_show_limitlow_analysis;
            (trend_list[0] as IChartGroupConfigurable).is_show_important_event = is_show_important_event;
            // The gap value goes both to candle_cap and to the first candle group.
            candle_cap.is_show_cap = show_gap;
            (candle_list[0] as IChartGroupConfigurable).is_show_cap = show_gap;
        }

        /// <summary>
        /// Builds the tools menu. The visibility handler at the end refreshes each item whenever
        /// the menu opens, mostly matching items by their literal Header text, so those headers and
        /// that handler must change together.
        /// </summary>
        ContextMenu MakeToolsMenu()
        {
            ContextMenu display_menu = new ContextMenu();
            if (display_menu.Items.Count > 0)
            { 
                display_menu.Items.Clear();
            }
            do
            {
                MenuItem action_item = new MenuItem();
                display_menu.Items.Add(action_item);
                action_item.Header = "信息地雷";
                UiTextExtension.set_header_text(action_item, "Charting.InfoMine");
                // Toggles info mines on the visible chart, trend first, and saves true or false
                // under the key for that chart type.
                action_item.Click += (sender, e) =>
                {
                    if (trend_list.Count > 0 && trend_list[0].IsVisible)
                    {
                        var is_show_info_trend = (trend_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar;
                        (trend_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar = !is_show_info_trend;
                        // (!x).ToString().ToLower() gives true or false, the strings the settings
                        // readers compare against.
                        personal_center.instance.SetValue("function_set/information/show_informine_trend", (!is_show_info_trend).ToString().ToLower(), true);
                        if (is_show_info_trend)
                        {
                            Bratenor.Current.SendAction("", "", "信息地雷.close", Bratenor.input_mode_type.menu, "分时图");
                        }
                        else
                        {
                            Bratenor.Current.SendAction("", "", "信息地雷.open", Bratenor.input_mode_type.menu, "分时图");
                        }
                    }
                    else if (candle_list.Count > 0 && candle_list[0].IsVisible)
                    {
                        var is_show_info_candle = (candle_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar;
                        (candle_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar = !is_show_info_candle;
                        personal_center.instance.SetValue("function_set/information/show_informine_candle", (!is_show_info_candle).ToString().ToLower(), true);
                        if (is_show_info_candle)
                        {
                            Bratenor.Current.SendAction("", "", "信息地雷.close", Bratenor.input_mode_type.menu, "K线图");
                        }
                        else
                        {
                            Bratenor.Current.SendAction("", "", "信息地雷.open", Bratenor.input_mode_type.menu, "K线图");
                        }

                    }
                };

                // Auction submenu with three modes, saved as auto, true or false under
                // show_action.
                MenuItem acution_item = new MenuItem();
                display_menu.Items.Add(acution_item);
                MenuItem acution_auto_hide = new MenuItem()
                {
                    Header = "开盘前显示，开盘后隐藏"
                };
                MenuItem acution_show = new MenuItem()
                {
                    Header = "始终显示"
                };
                MenuItem acution_hide = new MenuItem()
                {
                    Header = "始终隐藏"
                };
                UiTextExtension.set_header_text(acution_item, "Charting.Acution");
                UiTextExtension.set_header_text(acution_auto_hide, "Charting.AcutionAutoHide");
                UiTextExtension.set_header_text(acution_show, "Charting.AcutionShow");
                UiTextExtension.set_header_text(acution_hide, "Charting.AcutionHide");
                acution_item.Items.Add(acution_auto_hide);
                acution_item.Items.Add(acution_show);
                acution_item.Items.Add(acution_hide);
                // Show and hide stop the timer, so auto mode cannot override the fixed choice.
                // Both act only while the trend group is visible.
                acution_show.Click += (sender, e) =>
                {
                    DrawLineTools_instance.instance.acution_timer.Stop();
                    if (trend_list[0] != null && trend_list[0].IsVisible)
                    {
                        (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = true;
                        personal_center.instance.SetValue("function_set/information/show_action", "true", true);
                        Bratenor.Current.SendAction("", "", "集合竞价.open", Bratenor.input_mode_type.menu, "分时图");
                    }
                };

                acution_hide.Click += (sender, e) =>
                {
                    DrawLineTools_instance.instance.acution_timer.Stop();
                    if (trend_list[0] != null && trend_list[0].IsVisible)
                    {
                        (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = false;
                        personal_center.instance.SetValue("function_set/information/show_action", "false", true);
                        Bratenor.Current.SendAction("", "", "集合竞价.close", Bratenor.input_mode_type.menu, "分时图");
                    }
                };

                // Auto checks the current time once, then restarts the 5-second timer.
                acution_auto_hide.Click += (sender, e) =>
                {
                    if (trend_list[0] != null && trend_list[0].IsVisible)
                    {
                        DrawLineTools_instance.instance.acution_timer.Stop();
                        update_acution_state(false);
                        DrawLineTools_instance.instance.acution_timer.Start();
                        personal_center.instance.SetValue("function_set/information/show_action", "auto", true);
                        Bratenor.Current.SendAction("", "", "集合竞价.auto", Bratenor.input_mode_type.menu, "分时图");
                    }
                };

                // The check marks are read from the saved setting each time the items appear. 始终隐藏
                // is checked for any value other than true or auto, including a missing one.
                acution_show.IsVisibleChanged += (sender, e) =>
                {
                    if (personal_center.instance.GetValue("function_set/information/show_action") == "true")
                    {
                        acution_show.IsChecked = true;
                    }
                    else
                    {
                        acution_show.IsChecked = false;
                    }
                };
                acution_hide.IsVisibleChanged += (sender, e) =>
                {
                    var val_str = personal_center.instance.GetValue("function_set/information/show_action");
                    if (val_str != "true" && val_str != "auto")
                    {
                        acution_hide.IsChecked = true;
                    }
                    else
                    {
                        acution_hide.IsChecked = false;
                    }
                };

                acution_auto_hide.IsVisibleChanged += (sender, e) =>
                {
                    var val_str = personal_center.instance.GetValue("function_set/information/show_action");
                    if (val_str == "auto")
                    {
                        acution_auto_hide.IsChecked = true;
                    }
                    else
                    {
                        acution_auto_hide.IsChecked = false;
                    }
                };

                // averige_item is a field and the menu is built only once, so it is added only
                // once.
                display_menu.Items.Add(averige_item);
                averige_item.Click += (sender, e) =>
                {
                    change_ma_show();
                };
                MenuItem up = new MenuItem()
                {
                    Header = "涨停分析"
                };
                MenuItem down = new MenuItem()
                {
                    Header = "跌停分析"
                };
                MenuItem import = new MenuItem()
                {
                    Header = "重大事项"
                };
                UiTextExtension.set_header_text(up, "Charting.FluctuationAnalysis");
                UiTextExtension.set_header_text(down, "Charting.FallStopAnalysis");
                UiTextExtension.set_header_text(import, "Charting.ImportantThing");
                // Toggles limit-up analysis on the visible chart and saves it; both chart types
                // share one settings key.
                up.Click += (sender, e) =>
                {
                    if (trend_list[0] != null && trend_list[0].IsVisible)
                    {
                        var is_show_limit_analysis = (trend_list[0] as IChartGroupConfigurable).is_show_limit_analysis;
                        (trend_list[0] as IChartGroupConfigurable).is_show_limit_analysis = !is_show_limit_analysis;
                        personal_center.instance.SetValue("function_set/information/limit_analysis", (!is_show_limit_analysis).ToString().ToLower(), true);
                        if (is_show_limit_analysis)
                        {
                            Bratenor.Current.SendAction("", "", "涨停分析.close", Bratenor.input_mode_type.menu, "分时图");
                        }
                        else
                        {
                            Bratenor.Current.SendAction("", "", "涨停分析.open", Bratenor.input_mode_type.menu, "分时图");
                        }
                    }
                    else if (candle_list[0] != null && candle_list[0].IsVisible)
                    {

                        var is_show_limit_analysis = (candle_list[0] as IChartGroupConfigurable).is_show_limit_analysis;
                        (candle_list[0] as IChartGroupConfigurable).is_show_limit_analysis = !is_show_limit_analysis;
                        personal_center.instance.SetValue("function_set/information/limit_analysis", (!is_show_limit_analysis).ToString().ToLower(), true);
                        if (is_show_limit_analysis)
                        {
                            Bratenor.Current.SendAction("", "", "涨停分析.close", Bratenor.input_mode_type.menu, "K线图");
                        }
                        else
                        {
                            Bratenor.Current.SendAction("", "", "涨停分析.open", Bratenor.input_mode_type.menu, "K线图");
                        }

                    }
                };
                // Same toggle and save for limit-down analysis.
                down.Click += (sender, e) =>
                {
                    if (trend_list[0] != null && trend_list[0].IsVisible)
                    {
                        var is_show_limit__low_analysis = (trend_list[0] as IChartGroupConfigurable).is_show_limitlow_analysis;
                        (trend_list[0] as IChartGroupConfigurable).is_show_limitlow_analysis = !is_show_limit__low_analysis;
                        personal_center.instance.SetValue("function_set/information/limitlow_analysis", (!is_show_limit__low_analysis).ToString().ToLower(), true);
                        if (is_show_limit__low_analysis)
                        {
                            Bratenor.Current.SendAction("", "", "跌停分析.close", Bratenor.input_mode_type.menu, "分时图");
                        }
                        else
                        {
                            Bratenor.Current.SendAction("", "", "跌停分析.open", Bratenor.input_mode_type.menu, "分时图");
                        }

                    }
                    else if (candle_list[0] != null && candle_list[0].IsVisible)
                    {

                        var is_show_limit__low_analysis = (candle_list[0] as IChartGroupConfigurable).is_show_limitlow_analysis;
                        (candle_list[0] as IChartGroupConfigurable).is_show_limitlow_analysis = !is_show_limit__low_analysis;
                        personal_center.instance.SetValue("function_set/information/limitlow_analysis", (!is_show_limit__low_analysis).ToString().ToLower(), true);
                        if (is_show_limit__low_analysis)
                        {
                            Bratenor.Current.SendAction("", "", "跌停分析.close", Bratenor.input_mode_type.menu, "K线图");
                        }
                        else
                        {
                            Bratenor.Current.SendAction("", "", "跌停分析.open", Bratenor.input_mode_type.menu, "K线图");
                        }

                    }
                };
                import.Click += (sender, e) =>
                {
                    // Same toggle and save for important events.
                    if (trend_list[0] != null && trend_list[0].IsVisible)
                    {
                        var is_show_important_event = (trend_list[0] as IChartGroupConfigurable).is_show_important_event;
                        (trend_list[0] as IChartGroupConfigurable).is_show_important_event = !is_show_important_event;
                        personal_center.instance.SetValue("function_set/information/important_event", (!is_show_important_event).ToString().ToLower(), true);
                        if (is_show_important_event)
                        {
                            Bratenor.Current.SendAction("", "", "重大事项.close", Bratenor.input_mode_type.menu, "分时图");
                        }
                        else
                        {
                            Bratenor.Current.SendAction("", "", "重大事项.open", Bratenor.input_mode_type.menu, "分时图");
                        }

                    }
                    else if (candle_list[0] != null && candle_list[0].IsVisible)
                    {
                        var is_show_important_event = (candle_list[0] as IChartGroupConfigurable).is_show_important_event;
                        (candle_list[0] as IChartGroupConfigurable).is_show_important_event = !is_show_important_event;
                        personal_center.instance.SetValue("function_set/information/important_event", (!is_show_important_event).ToString().ToLower(), true);
                        if (is_show_important_event)
                        {
                            Bratenor.Current.SendAction("", "", "重大事项.close", Bratenor.input_mode_type.menu, "K线图");
                        }
                        else
                        {
                            Bratenor.Current.SendAction("", "", "重大事项.open", Bratenor.input_mode_type.menu, "K线图");
                        }

                    }
                };
                display_menu.Items.Add(up);
                display_menu.Items.Add(import);

                MenuItem can_move_float = new MenuItem();
                display_menu.Items.Add(can_move_float);
                can_move_float.Header = "浮窗拖动";
                UiTextExtension.set_header_text(can_move_float, "Charting.SideWindowDragging");
                // Toggles float dragging for both first groups, based on the trend group's current
                // value, and saves the result.
                can_move_float.Click += (sender, e) =>
                {
                    var is_can_move_float = (trend_list[0] as i_set_dock_grid).is_can_move_float;
                    (trend_list[0] as i_set_dock_grid).is_can_move_float = !is_can_move_float;
                    (candle_list[0] as i_set_dock_grid).is_can_move_float = !is_can_move_float;
                    personal_center.instance.SetValue("function_set/float_window/allow_drop", (!is_can_move_float).ToString().ToLower(), true);
                };
                // Extra items depend on the user group that RuntimeMonitor reports.
                if (RuntimeMonitor.Current.IsCompanyUsers())
                {
                    MenuItem focus_quota = new MenuItem();
                    display_menu.Items.Add(focus_quota);
                    focus_quota.Header = "全市场大单监控";
                    UiTextExtension.set_header_text(focus_quota, "Charting.FullMarketMonitoring");
                    focus_quota.Click += (sender, e) =>
                    {
                        // Each click opens a new window; its content is released when the window
                        // unloads.
                        WeldalioWindow module_window = new WeldalioWindow(true, true);
                        var Item = ModuleHost.GetViewableModule(InternalKeys.MarketTradeAnlysis).CreateWidget();
                        module_window.Content = Item;
                        module_window.Width = 807;
                        module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        module_window.Focus();
                        module_window.Height = 540;
                        module_window.Owner = Application.Current.MainWindow;
                        module_window.EnableEscapeQuit();
                        module_window.Loaded += (sender1, e1) =>
                        {
                            module_window.SetResourceReference(Window.TitleProperty, "Charting.FullMarketMonitoring");
                            module_window.SetTitleContentByKey("Charting.FullMarketMonitoring");
                            module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                            module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                        };
                        module_window.Unloaded += (s1, e1) =>
                            {
                                module_window.Content = null;
                            };
                        module_window.Show();
                    };

                }
                if (RuntimeMonitor.Current.IsSuperUsers())
                {
                    MenuItem super_trade = new MenuItem();
                    display_menu.Items.Add(super_trade);
                    super_trade.Header = "超级资金（测试）";
                    super_trade.Click += (sender, e) =>
                    {
                        (trend_list[0] as i_set_dock_grid).is_show_supertrade = true;
                    };
                    MenuItem hot_bk_menu = new MenuItem();
                    display_menu.Items.Add(hot_bk_menu);
                    hot_bk_menu.Header = "超级板块（测试）";
                    hot_bk_menu.Click += (sender, e) =>
                    {
                        HotBlockList _hot_block_list = new HotBlockList();
                        WeldalioWindow window = new WeldalioWindow(true, false)
                                { 
                                ShowInTaskbar = true,
                                Title =  "超级板块(测试)" ,
                                ResizeMode = ResizeMode.CanResize ,
                                Height = 386 , 
                                Width = 680, 
                                WindowStartupLocation = WindowStartupLocation.Manual, 
                                Content = _hot_block_list,
                                };
                        window.Loaded+=
                            (sender1,e1)=>
                            {
                                WeldalioWindow hw = sender1 as WeldalioWindow;
                                hw.CaptionBar.BorderThickness = new Thickness(0) ;
                                hw.ResizeMode = ResizeMode.NoResize ;
                                hw.SetTitleContent("远航版——超级板块");
                            };
                        window.Show();
                    };
                }
                // Adds the gap submenu; see MakeShowCapMenu.
                MakeShowCapMenu(ref display_menu);

                menu_sep.Background = QuickBrushes.BorderGridLine;
                display_menu.Items.Add(menu_sep);
                MenuItem show_super_trade = new MenuItem();
                display_menu.Items.Add(show_super_trade);
                show_super_trade.SetResourceReference(MenuItem.HeaderProperty, "Common.SuperHandicap");
                // Opens the super-trade page for this widget's security, unless that security is
                // bad.
                show_super_trade.Click += (sender, e) =>
                {
                    if (_security.IsBad)
                        return;
                    var result = new KeyboardElfResultCastArgs()
                    {
                        new_security = _security,
                    };
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.LeftButton, BratenorBurying.Click, new string[] { "超级盘口" });
                    ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.SuperTradePage, result);
                };
                MenuItem show_summary_rank_window = new MenuItem();
                display_menu.Items.Add(show_summary_rank_window);
                show_summary_rank_window.Header = "综合排名    80";
                UiTextExtension.set_header_text(show_summary_rank_window, "Charting.Ranking");
                show_summary_rank_window.Click += (sender, e) =>
                    {
                        command_delegate_class.open_summary_rank_window?.Invoke();
                    };
                if (RuntimeMonitor.Current.IsSuperUsers())
                {
                    MenuItem hot_bk_menu = new MenuItem();
                    display_menu.Items.Add(hot_bk_menu);
                    hot_bk_menu.Header = "涨停分析器(测试)";
                    hot_bk_menu.Click += (sender, e) =>
                    {
                        WeldalioWindow window = new WeldalioWindow(true, false);
                        window.ShowInTaskbar=true;
                        window.Title = "涨停分析器(测试)";
                        window.ResizeMode = ResizeMode.CanResize;
                        window.Height = 386;
                        window.Width = 680;
                        window.WindowStartupLocation = WindowStartupLocation.Manual;
                        window.Content = new Weldalio.Sdk.Test.LimitStockAnalysis();
                        window.ShowInTaskbar = true;
                        window.Show();
                    };
                }
                if (RuntimeMonitor.Current.IsCompanyUsers())
                {
                    MenuItem relase_memory = new MenuItem();
                    display_menu.Items.Add(relase_memory);
                    relase_memory.Header = "释放内存";
                    UiTextExtension.set_header_text(relase_memory, "Charting.FreeMemory");
                    relase_memory.Click += (sender, e) =>
                    {
                        // Asks the runtime to run a garbage collection at once.
                        System.GC.Collect();
                    };
                }
                // Each time the menu opens, its items are shown, hidden, enabled and checked
                // according to the current security's market and to which chart is visible.
                display_menu.IsVisibleChanged += (sender, e) =>
                {
                    if ((bool)e.NewValue)
                    {
                        // Info mines apply to A shares, B shares and markets that support a lead
                        // index.
                        bool is_show_info_mine = security.market.IsOneOfShanghaiShenzhenStockA || security.market.CanSupportLeadIndex || security.market.IsOneOfStockB;
                        foreach (var item in display_menu.Items)
                        {
                            if (item is MenuItem)
                            {
                                if (averige_item == item as MenuItem)
                                {
                                    // The moving-average item is hidden on the candle view and for
                                    // these index and foreign markets. Otherwise its label becomes
                                    // the lead line or the MA line, depending on the market.
                                    if (!trend_list[0].IsVisible || security.market.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex, Markets.NewThreeBoardIndex) || security.market.IsOneOfForeign)
                                    {
                                        averige_item.Visibility = Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        averige_item.Visibility = Visibility.Visible;
                                        ((MenuItem)item).IsChecked = (trend_list[0] as IChartGroupConfigurable).menu_is_show_ma_line;
                                        if (security.market.CanSupportLeadIndex)
                                        {
                                            UiTextExtension.set_header_text(averige_item, "Charting.LeadingLine");
                                        }
                                        else
                                        {
                                            UiTextExtension.set_header_text(averige_item, "Charting.MALine");
                                        }
                                    }
                                }
                                else if (((MenuItem)item).Header.ToString() == "信息地雷")
                                {
                                    if (is_show_info_mine)
                                    {
                                        ((MenuItem)item).Visibility = Visibility.Visible;
                                        if (trend_list[0].IsVisible)
                                        {
                                            ((MenuItem)item).IsChecked = (trend_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar;
                                        }
                                        else
                                        {
                                            ((MenuItem)item).IsChecked = (candle_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar;
                                        }
                                    }
                                    else
                                    {
                                        ((MenuItem)item).Visibility = Visibility.Collapsed;
                                    }

                                }
                                else if (((MenuItem)item).Header.ToString() == "集合竞价")
                                {
                                    ((MenuItem)item).Visibility = (security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShanghaiRisk, Markets.ShenzhenStockA, Markets.ShenzhenStockB)) ? Visibility.Visible : Visibility.Collapsed;
                                    // On the trend view the auction item is disabled for
                                    // multi-trend charts; on the candle view it is hidden.
                                    if (trend_list[0].IsVisible)
                                    {
                                        if ((trend_list[0] as IChartGroupConfigurable).is_mulity_trend)
                                        {
                                            ((MenuItem)item).IsEnabled = false;
                                        }
                                        else
                                        {
                                            ((MenuItem)item).IsEnabled = true;
                                        }
                                    }
                                    else
                                    {
                                        ((MenuItem)item).Visibility = Visibility.Collapsed;
                                    }
                                }
                                else if (((MenuItem)item).Header.ToString() == "涨停分析")
                                {
                                    if (trend_list[0].IsVisible)
                                    {
                                        ((MenuItem)item).Visibility = security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk) ? Visibility.Visible : Visibility.Collapsed;
                                        ((MenuItem)item).IsChecked = (trend_list[0] as IChartGroupConfigurable).is_show_limit_analysis;
                                    }
                                    else
                                    {
                                        ((MenuItem)item).Visibility = Visibility.Collapsed;
                                    }
                                }
                                else if (((MenuItem)item).Header.ToString() == "跌停分析")
                                {
                                    if (trend_list[0].IsVisible)
                                    {
                                        ((MenuItem)item).Visibility = security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk) ? Visibility.Visible : Visibility.Collapsed;
                                        ((MenuItem)item).IsChecked = (trend_list[0] as IChartGroupConfigurable).is_show_limitlow_analysis;
                                    }
                                    else
                                    {
                                        ((MenuItem)item).Visibility = Visibility.Collapsed;
                                    }
                                }
                                else if (((MenuItem)item).Header.ToString() == "重大事项")
                                {
                                    if (trend_list[0].IsVisible)
                                    {
                                        ((MenuItem)item).Visibility = security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk) ? Visibility.Visible : Visibility.Collapsed;
                                        ((MenuItem)item).IsChecked = (trend_list[0] as IChartGroupConfigurable).is_show_important_event;
                                    }
                                    else
                                    {
                                        ((MenuItem)item).Visibility = Visibility.Collapsed;
                                    }
                                }
                                else if (((MenuItem)item).Header.ToString() == "浮窗拖动")
                                {
                                    if (trend_list[0].IsVisible)
                                    {
                                        if ((trend_list[0] as i_set_dock_grid).is_can_move_float)
                                        {
                                            (item as MenuItem).IsChecked = true;
                                        }
                                        else
                                        {
                                            (item as MenuItem).IsChecked = false;
                                        }
                                    }
                                    else
                                    {
                                        if ((candle_list[0] as i_set_dock_grid).is_can_move_float)
                                        {
                                            (item as MenuItem).IsChecked = true;
                                        }
                                        else
                                        {
                                            (item as MenuItem).IsChecked = false;
                                        }
                                    }

                                }
                                else if (((MenuItem)item).Header.ToString() == "显示缺口")
                                {
                                    ((MenuItem)item).Visibility = candle_list[0].IsVisible ? Visibility.Visible : Visibility.Collapsed;
                                }
                                else if (((MenuItem)item).Header.ToString() == "超级盘口")
                                {
                                    // 超级盘口 needs the trend view and an A-share or B-share
                                    // security.
                                    if ((trend_list[0].IsVisible && security.market.IsOneOfShanghaiShenzhenStockA) || (trend_list[0].IsVisible && security.market.IsOneOfStockB))
                                    {
                                        ((MenuItem)item).Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        ((MenuItem)item).Visibility = Visibility.Collapsed;
                                    }
                                    // The separator follows 超级盘口's visibility.
                                    if ((((MenuItem)item).Visibility) == System.Windows.Visibility.Visible)
                                    {
                                        menu_sep.Visibility = System.Windows.Visibility.Visible;
                                    }
                                    else
                                    {
                                        menu_sep.Visibility = System.Windows.Visibility.Collapsed;
                                    }
                                }
                            }
                        }
                    }
                };

            } while (false);
            return display_menu;
        }

        /// <summary>
        /// Adds the event bar and NineControl over the main candle chart. On each canvas resize the
        /// bar is kept at the bottom of the plot area: top margin = plot bottom − bar height, for
        /// example 300 − 20 = 280.
        /// </summary>
        void init_candle_index()
        {
            var main_candle_chart = (candle_list[0] as IChartGroupConfigurable).get_main_chart as Chart;
            var event_bar = new candle_event();
            event_bar.parent_canvas = main_candle_chart.canvas;
            var nine = new NineControl() { ParentCanvas = main_candle_chart.canvas};
            main_candle_chart.canvas.SizeChanged += (sender, e) =>
                {
                    event_bar.Margin = new Thickness(
                                        0,
                                        main_candle_chart.canvas.plot_area.BottomLeft.Y - event_bar.Height,
                                        0,
                                        0);
                };
            main_candle_chart.stack_grid.Children.Add(event_bar);
            main_candle_chart.stack_grid.Children.Add(nine);
            event_bar.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// On a security change, the visible canvases drop any statistic they were keeping. Returns
        /// early when the draw-line widget or the trend canvas does not exist yet.
        /// </summary>
        void reset_canvas_state()
        {
            if (DrawLineTools_instance.instance.draw_line_Widget == null || drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas() == null)
                return;
            if (trend_list[0].IsVisible)
            {
                drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas().stay_statistic = false;
            }
            if (candle_list[0].IsVisible)
            {
                // The candle statistic widget is made visible again for the new security.
                candle_statistic.Visibility = Visibility.Visible;
                drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().stay_statistic = false;
            }
        }
        /// <summary>
        /// Toggles the shared draw-line tools window. The first time it opens, it is placed at the
        /// visible chart's top-left plus 24 px down, with a negative window coordinate counted as
        /// 0. For example, a main window at (-8, 100) and a chart at (0, 30) give left 0 and top
        /// 154.
        /// </summary>
        void draw_line_click()
        {
            if (null == DrawLineTools_instance.instance.m_draw_line_tools_window)
                return;
            if (DrawLineTools_instance.instance.m_draw_line_tools_window.IsVisible)
            {
                DrawLineTools_instance.instance.m_draw_line_tools_window.Hide();
            }
            else
            {
                // The position is computed only once; later openings reuse wherever the window was
                // last.
                if (!DrawLineTools_instance.instance.is_has_set_drawline_window)
                {
                    Point point = new Point(0, 0);
                    if (((chart_group_Widget)(trend_list[0])).IsVisible)
                    {
                        point = ((chart_group_Widget)(trend_list[0])).chart_grid.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
                    }
                    else if (((chart_group_Widget)(candle_list[0])).IsVisible)
                    {
                        point = ((chart_group_Widget)(candle_list[0])).chart_grid.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
                    }
                    DrawLineTools_instance.instance.m_draw_line_tools_window.Left = (Application.Current.MainWindow.Left >= 0) ? Application.Current.MainWindow.Left : 0;
                    DrawLineTools_instance.instance.m_draw_line_tools_window.Left += point.X;
                    DrawLineTools_instance.instance.m_draw_line_tools_window.Top = (Application.Current.MainWindow.Top >= 0) ? Application.Current.MainWindow.Top : 0;
                    DrawLineTools_instance.instance.m_draw_line_tools_window.Top += point.Y + 24;
                    DrawLineTools_instance.instance.is_has_set_drawline_window = true;
                }
                // After the window is shown, keyboard focus returns to the main window.
                DrawLineTools_instance.instance.m_draw_line_tools_window.Owner = Application.Current.MainWindow;
                DrawLineTools_instance.instance.m_draw_line_tools_window.Show();
                DrawLineTools_instance.instance.is_draw_line_window_show_by_user = true;
                Application.Current.MainWindow.Focus();
            }
        }
        /// <summary>
        /// Wires a main chart's mouse events to its drawing canvas: clearing the selection
        /// highlight, double-click text editing, drawing, panning during pointer drags, range
        /// selection on release, and statistic updates.
        /// </summary>
        public void add_drawing_canvas_mouse_handler(Chart main_chart, Canvas main_canvas)
        {
            // Every press clears any selection highlight.
            main_chart.PreviewMouseDown += (sender, e) =>
            {
                (main_canvas as DrawingCanvas).plot_series(System.Windows.Rect.Empty);
            };

            main_chart.PreviewMouseDoubleClick += (sender, e) =>
            {
                if (main_canvas.IsVisible)
                {
                    (main_canvas as DrawingCanvas).DrawingCanvas_text_double_click(e);
                }
            };

            main_chart.MouseDown += (sender, e) => 
            {
                if (main_canvas.IsVisible)
                {
                    // A press that the canvas consumes sets is_candle_db_click on the first candle
                    // group.
                    if ((main_canvas as DrawingCanvas).DrawingCanvas_MouseDown(sender, e))
                    {
                        (candle_list[0] as IChartGroupConfigurable).is_candle_db_click = true;
                    }
                }
            };

            // Hiding the chart removes any statistic shown on its canvas.
            main_chart.IsVisibleChanged += (sender, e) => 
            {
                if (!((bool)e.NewValue))
                {
                    (main_canvas as DrawingCanvas).remove_statistic();
                }
            };

            // With the pointer tool, a drag on the canvas is also passed to the current main chart
            // widget.
            main_chart.MouseMove += (sender, e) => 
            {
                if (main_canvas.IsVisible)
                {
                    (main_canvas as DrawingCanvas).DrawingCanvas_MouseMove(sender, e);
                    if ((main_canvas as DrawingCanvas).Tool == ToolType.Pointer)
                    {
                        if ((main_canvas as DrawingCanvas).is_drag())
                        {
                            ((chart_group_Widget)get_cur_main_chart_widget()).ChartMouseMove(sender, e);
                        }
                    }
                }
            };

            // On release, drawing state 0 saves any newly added line for the current security and
            // period and resets the tool buttons. Then, with the pointer tool in single mode, a
            // selection wider than 5 px becomes selected_rect and opens the selection menu,
            // provided the visible group accepts it. A 3 px drag does nothing.
            main_chart.PreviewMouseUp += (sender, e) => 
            {
                if (main_canvas.IsVisible)
                {
                        if ((int)DrawingCanvas_instance.get_instance()._drawline_state == 0)
                        {
                            if (drawline_instance.get_instance()._is_add_drawline)
                            {
                                drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
                            }
                            drawline_instance.get_instance()._Widget.reset_wencai_btn_state();
                            drawline_instance.get_instance()._Widget.reset_tool_btn_state_with_lianxu();
                            drawline_instance.get_instance()._Widget.reset_tool_btn_state();
                        }
                        if ((main_canvas as DrawingCanvas).Tool == ToolType.Pointer)
                        {
                            System.Windows.Rect rect_data = (main_canvas as DrawingCanvas).get_pointer_rect();
                            if (rect_data.Width > 5 && tab_list.Count == 1)
                            {
                                selected_rect = rect_data;
                                
                                // A visible group that refuses the range stops the handler before
                                // the menu opens.
                                if (candle_list[0].IsVisible)
                                {
                                    if (!(candle_list[0] as i_can_selecteable).is_can_selected(rect_data))
                                    {
                                        return;
                                    }
                                }
                                if (trend_list[0].IsVisible)
                                {
                                    if (!(trend_list[0] as i_can_selecteable).is_can_selected(rect_data))
                                    {
                                        return;
                                    }
                                }
                                // The highlight is drawn before the menu opens; the menu's Closed
                                // handler clears it.
                                var selected_menu = get_selected_menu();
                                (main_canvas as DrawingCanvas).plot_series(rect_data); //plot select data
                                (main_canvas as DrawingCanvas).DrawingCanvas_MouseUp(sender, e);
                                selected_menu.IsOpen = true;
                                e.Handled = true;
                                return;
                            }
                        }
                    if (e.ChangedButton == MouseButton.Right && DrawingCanvas_instance.get_instance().is_continue_when_draw_finish)
                    {
                        //画最后一个线段时默认按了右键，需要阻止
                        if (((IDrawlingConfigurable)DrawLineTools_instance.instance.draw_line_Widget).has_zizhu_btn_checked)
                        {
                            e.Handled = true;
                        } 
                    }
                }
            };



            (main_canvas as DrawingCanvas).statistic_handler += (type, behaivior)=>
                {
                    // When the statistic rectangle is moved or resized, statistics are recomputed
                    // only if its left or right edge changed, so a purely vertical move is
                    // ignored.
                    if (main_canvas.IsVisible && type == ToolType.interval_statistics)
                    {
                        if (behaivior == graphic_behavior.size_changed || behaivior == graphic_behavior.move)
                        {
                            System.Windows.Rect rect_data = (main_canvas as DrawingCanvas).get_statistic_rect();
                            if (!rect_data.IsEmpty)
                            {
                                if (rect_data.Left != selected_rect.Left || rect_data.Right != selected_rect.Right)
                                {
                                    selected_rect = rect_data;
                                    handle_statistic(behaivior == graphic_behavior.size_changed);
                                }
                            }
                        }
                    }
                };
        }

        /// <summary>
        /// Computes and shows interval statistics for selected_rect on the visible chart, checking
        /// candle first. The statistic window is created lazily. The first time it is filled, its
        /// close button and removal handler are hooked, so these handlers are added once per
        /// canvas. is_size_changed selects get_start_statistic_data instead of get_statistic_data.
        /// </summary>
        void handle_statistic(bool is_size_changed)
        {
            if (candle_list[0].IsVisible)
            {
                var draw_canvas = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas();
                if (null == draw_canvas.result_statistic_window)
                {
                    draw_canvas.create_statistic_window();
                }
                // The selection highlight and any earlier statistic shape are cleared before the
                // new one is drawn.
                draw_canvas.plot_series(System.Windows.Rect.Empty);
                draw_canvas.remove_statistic();
                if (null == draw_canvas.result_statistic_window.Content)
                {
                    draw_canvas.result_statistic_window.Content = candle_statistic;
                    // Closing hides the window that holds the statistic and removes the shape from
                    // the current canvas.
                    candle_statistic.bar.close_button.Click += (sender1, e1) =>
                    {
                        DrawingCanvas draw_canvas_cur = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas();
                        if (null != draw_canvas_cur)
                        {
                            WeldalioWindow hw = Helpers.get_nearest_parent_with_type<WeldalioWindow>(sender1 as DependencyObject);
                            draw_canvas_cur.remove_statistic();
                            if (null != hw)
                                hw.Hide();
                        }
                    };
                    // When the canvas removes its statistic shape, the candle group drops its
                    // statistic too.
                    draw_canvas.statistic_handler += (type, behaivior)=>
                        {
                            if (type == ToolType.interval_statistics && behaivior == graphic_behavior.remove)
                            {
                                (candle_list[0] as IStatisticConfigurable).remove_statistic();           
                            }
                        };
                }
                base_statistic_data data = null;
                if(is_size_changed)
                {
                    // Passed by ref, so the group may adjust selected_rect before it is drawn.
                    data = (candle_list[0] as IStatisticConfigurable).get_start_statistic_data(ref selected_rect);
                }
                else
                {
                    data = (candle_list[0] as IStatisticConfigurable).get_statistic_data(ref selected_rect);
                }
                
                // With no data, nothing is drawn and the canvas keeps the mouse.
                if (null != data)
                {
                    candle_statistic.set_data(data);
                    draw_canvas.add_statistic_graphi(selected_rect);
                    (candle_list[0] as IStatisticConfigurable).statistic += selected_rect;
                    // Releasing capture means further mouse moves no longer drag the statistic
                    // shape.
                    if(draw_canvas.IsMouseCaptured)
                    {
                        draw_canvas.ReleaseMouseCapture();
                    }
                }
            }
            else
            {
                // Trend path: same steps with the trend canvas, widget and group.
                var draw_canvas = drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas();
                if (null == draw_canvas.result_statistic_window)
                {
                    draw_canvas.create_statistic_window();
                }
                draw_canvas.remove_statistic();
                draw_canvas.plot_series(System.Windows.Rect.Empty);
                if (null == draw_canvas.result_statistic_window.Content)
                {
                    draw_canvas.result_statistic_window.Content = trend_statistic;
                    trend_statistic.bar.close_button.Click += (sender1, e1) =>
                    {
                         DrawingCanvas draw_canvas_cur = drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas();
                         if (null != draw_canvas_cur)
                         {
                             WeldalioWindow hw = Helpers.get_nearest_parent_with_type<WeldalioWindow>(sender1 as DependencyObject);
                             draw_canvas_cur.remove_statistic();
                             if (null != hw)
                                 hw.Hide();
                         }
                     };
                    draw_canvas.statistic_handler += (type, behaivior)=>
                        {
                             if (type == ToolType.interval_statistics && behaivior == graphic_behavior.remove)
                             {
                                 (trend_list[0] as IStatisticConfigurable).remove_statistic();
                             }
                         };
                }
                base_statistic_data data = null;
                if (is_size_changed)
                {
                    data = (trend_list[0] as IStatisticConfigurable).get_start_statistic_data(ref selected_rect);
                }
                else
                {
                    data = (trend_list[0] as IStatisticConfigurable).get_statistic_data(ref selected_rect);
                }
                if (null != data)
                {
                    trend_statistic.set_data(data);
                    draw_canvas.add_statistic_graphi(selected_rect);
                    (trend_list[0] as IStatisticConfigurable).statistic += selected_rect;
                    if (draw_canvas.IsMouseCaptured)
                    {
                        draw_canvas.ReleaseMouseCapture();
                    }
                }
            }
        }

        /// <summary>
        /// Last selected range, shared by the selection menu, the statistic handler and
        /// handle_statistic.
        /// </summary>
        System.Windows.Rect selected_rect;
        /// <summary>
        /// Built lazily by get_selected_menu and set back to null on a theme change.
        /// </summary>
        ContextMenu selected_menu;
        Security _security;
        /// <summary>
        /// Menu shown after a range selection. 区间统计 is always present; 区间放大 appears only on the
        /// candle chart, enabled according to the group.
        /// </summary>
        private ContextMenu get_selected_menu()
        {
            if (null == selected_menu)
            {
                selected_menu = new ContextMenu();
                MenuItem statistic_item = new MenuItem();
                selected_menu.Items.Add(statistic_item);
                statistic_item.Header = "区间统计";
                Separator separator = new System.Windows.Controls.Separator();
                selected_menu.Items.Add(separator);
                statistic_item.Click += (sender, e) =>
                    {
                        handle_statistic(true);
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.LeftButton, BratenorBurying.Click, new string[] { "区间统计" });
                    };

                MenuItem zoomin_item = new MenuItem();
                selected_menu.Items.Add(zoomin_item);
                zoomin_item.Header = "区间放大";
                zoomin_item.Click += (sender, e) =>
                    {
                        if (candle_list[0].IsVisible)
                        {
                            drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().plot_series(System.Windows.Rect.Empty);
                            (candle_list[0] as i_zoominable).zoom_in(selected_rect);
                            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.LeftButton, BratenorBurying.Click, new string[] { "区间放大" });
                        }
                    };
                // Whether zooming is possible is asked again each time the item is shown.
                zoomin_item.IsVisibleChanged += (sender, e) =>
                    {
                        var item = sender as MenuItem;
                        if ((bool)e.NewValue)
                        {
                            item.IsEnabled = (candle_list[0] as i_zoominable).is_can_zoom_in();
                        }
                    };

                // The zoom item and its separator show only on the candle chart.
                selected_menu.Opened += (sender, e) =>
                    {
                        zoomin_item.Visibility = candle_list[0].IsVisible ? Visibility.Visible : Visibility.Collapsed;
                        separator.Visibility = candle_list[0].IsVisible ? Visibility.Visible : Visibility.Collapsed;
                    };
                // Closing the menu clears the selection highlight on both canvases.
                selected_menu.Closed += (sender, e) =>
                    {
                        var draw_canvas = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas();
                        if (draw_canvas.IsVisible)
                        {
                            draw_canvas.plot_series(System.Windows.Rect.Empty);
                        }
                        var trend_canvas = drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas();
                        if (trend_canvas.IsVisible)
                        {
                            trend_canvas.plot_series(System.Windows.Rect.Empty);
                        }
                    };
            }

            return selected_menu;
        }

        /// <summary>
        /// Maps a label to a Period; any label not listed gives day.
        /// </summary>
        Period get_period_with_expr(string expr)
        {
            switch (expr)
            {
                case "日K":
                    return Periods.day;
                case "60分":
                    return Periods.sixty_min;
                case "30分":
                    return Periods.thirty_min;
                case "15分":
                    return Periods.fifteen_min;
                case "5分":
                    return Periods.five_min;
                case "1分":
                    return Periods.one_min;
                case "周线":
                    return Periods.week;
                case "月线":
                    return Periods.month;
                case "季线":
                    return Periods.season;
                case "年线":
                    return Periods.year;
                default:
                    break;
            }
            return Periods.day;
        }

        /// <summary>
        /// Setting the security updates dependent state in order: the zoom key flag, the draw-line
        /// widget, the trend group (only while the single bar has no tags yet), the candle group
        /// through ResetKChartGroupSecrity, the canvas state, the tag visibility, and then the
        /// overlap control and the auction state.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set
            {
                _security = value;
                candle_instance.get_instance().lock_candle_zoom_info.is_key_raised = false;
                if (null != DrawLineTools_instance.instance.draw_line_Widget)
                {
                    ((ISecuritySettable)DrawLineTools_instance.instance.draw_line_Widget).security = value;
                }
                if (security_chart_tab_bar != null)
                {
                    if (1 == this.trend_list.Count)
                    {
                        if (security_chart_tab_bar.list_tab_control.Count <= 0)
                        {
                            (this.trend_list[0] as ISecuritySettable).security = value;
                        }
                    }
                }
                ResetKChartGroupSecrity(_security);
                reset_canvas_state();
                // update_security_chart_tag runs before ClearStock_B and ClearHongKongStock, so
                // their collapse of 诊股 wins over its visibility reset. All three index
                // tab_list[0], so set_column_row must have run.
                update_security_chart_tag();

                ClearStock_B(_security);
                ClearHongKongStock(_security);
                DrawLineTools_instance.instance.m_overlap_control.cur_security = value;

                // In auto mode the auction overlay is checked again for the new security.
                if (personal_center.instance.GetValue("function_set/information/show_action") == "auto")
                {
                    update_acution_state(false);
                }
            }
        }

        /// <summary>
        /// Collapses any tag whose text contains 诊股 for B shares; it never makes a tag visible
        /// again.
        /// </summary>
        private void ClearStock_B(Security security)
        {
            foreach (var item in this.tab_list[0].list_tab_control)
            {
                if ((item as WeldalioTag).Content.ToString().Contains("诊股"))
                {
                    if (security.market == Markets.ShanghaiStockB || security.market == Markets.ShenzhenStockB)
                        (item as WeldalioTag).Visibility = System.Windows.Visibility.Collapsed;
                }

            }
        }

        /// <summary>
        /// Same rule for Hong Kong markets.
        /// </summary>
        private void ClearHongKongStock(Security security)
        {
            foreach (var item in this.tab_list[0].list_tab_control)
            {
                if ((item as WeldalioTag).Content.ToString().Contains("诊股"))
                {
                    if (security.market.IsOneOfHongkong)
                        (item as WeldalioTag).Visibility = System.Windows.Visibility.Collapsed;
                }

            }
        }

        /// <summary>
        /// Shows the auction overlay on a trading day between 9:14 and 9:32 server time, using the
        /// session of one fixed security. Outside that window it hides the overlay, except on timer
        /// calls, which can only show it. Example: a call at 9:33 with is_from_timer false hides
        /// it, while a timer tick at 9:33 leaves it as it is. If the session is not cached yet, it
        /// is requested and the same check runs in the reply.
        /// </summary>
        private void update_acution_state(bool is_from_timer)
        {
            if (trend_list.Count <= 0)
            {
                return;
            }
            var sec = new Security((Market)"USHI", (Code)"1A0001");
            var state = time_zone_market_info_service.instance.GetSession(sec);
            if (string.IsNullOrEmpty(state))
            {
                var args = new BlockServerRequestReleatedBlockIdArgs(sec, BlockServerFuncType.Session);
                var request = DataService.Current.Provider.SendRequest(args);
                request.DoneUI(
                    (sender, e) =>
                    {
                        BlockServerIndustyReplyData block_reply = e as BlockServerIndustyReplyData;
                        var old_sec = (sender.request_args as BlockServerRequestReleatedBlockIdArgs).security;
                        // The finished request is handed to GC_Timer_Instance and the reply is
                        // cached, so later calls take the synchronous path below.
                        GC_Timer_Instance.GetInstance().AddNewRequest(sender);
                        time_zone_market_info_service.instance.SaveData(old_sec, block_reply._data);
                        DateTime date;
                        // If parsing fails, date keeps its default value, which never equals
                        // today, so the hide path runs.
                        DateTime.TryParseExact(time_zone_market_info_service.instance.GetTradeDate(sec), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out date);
                        var now = DateTime.Now;
                        if (date.Date.CompareTo(now.Date) == 0)
                        {
                            var now_time = converter.to_datetime(DataService.Current.FindService<BratenorService>().GetServerTime());
                            if (now_time.Hour == 9 && now_time.Minute >= 14 && now_time.Minute < 33)
                            {
                                if (!(trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe)
                                {
                                    (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = true;
                                }
                                // Inside the window the method returns, so the hide step below is
                                // skipped.
                                return;
                            }
                        }
                        if (!is_from_timer)
                        {
                            if ((trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe)
                            {
                                (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = false;
                            }
                        }
                    });
                return;
            }
            // Cached path: the same date and time check, done synchronously.
            DateTime date_time = DateTime.ParseExact(time_zone_market_info_service.instance.GetTradeDate(sec), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
            DateTime now2 = DateTime.Now;
            if (date_time.Date.CompareTo(now2.Date) == 0)
            {
                var now_time = converter.to_datetime(DataService.Current.FindService<BratenorService>().GetServerTime());
                if (now_time.Hour == 9 && now_time.Minute >= 14 && now_time.Minute < 33)
                {
                    if (!(trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe)
                    {
                        (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = true;
                    }
                    return;
                }
            }
            if (!is_from_timer)
            {
                if ((trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe)
                {
                    (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = false;
                }
            }
        }
        /// <summary>
        /// Forwarded to the first candle group.
        /// </summary>
        public jeton_control get_jeton_control
        {
            get
            {
                {
                    return (candle_list[0] as i_jeton_control_setable).get_jeton_control;
                }
            }
            set
            {
                {
                    (candle_list[0] as i_jeton_control_setable).get_jeton_control = value;
                }
            }
        }



        /// <summary>
        /// The getter reads the first candle group. In single mode the setter targets whichever
        /// group is visible, candle first; otherwise it targets the first candle group.
        /// </summary>
        public bool foucs_return_to_chart_group
        {
            get
            {
                {
                    return (candle_list[0] as chart_group_Widget).foucs_return_to_chart_group;
                }
            }
            set
            {
                {
                    if (1 == candle_list.Count && 1 == trend_list.Count)
                    {
                        if (candle_list[0].IsVisible)
                        {
                            (candle_list[0] as chart_group_Widget).foucs_return_to_chart_group = value;
                        }
                        else if (trend_list[0].IsVisible)
                        {
                            (trend_list[0] as chart_group_Widget).foucs_return_to_chart_group = value;
                        }
                    }
                    else
                    {
                        (candle_list[0] as chart_group_Widget).foucs_return_to_chart_group = value;
                    }

                }
            }
        }
        /// <summary>
        /// True when the first bar's selected tag is 分时; CandleVisibility uses the group's actual
        /// visibility instead.
        /// </summary>
        public bool TrendVisibility
        {
            get { return tab_list[0].GetSelItemTagName() == "分时"; }
        }

        public bool CandleVisibility
        {
            get { return candle_list[0].IsVisible; }
        }

        /// <summary>
        /// False while a web-page tag (个股资料, 基金资料 or 诊股) is selected. A null selection has already
        /// returned true before the name checks.
        /// </summary>
        public bool IsArroundContainerSupport
        {
            get
            {
                var tbc = this.tab_list[0];
                if (null == tbc.SelectedItem) return true;
                if (null != tbc.SelectedItem && tbc.SelectedItem.Content.ToString() == "个股资料" || tbc.SelectedItem.Content.ToString() == "基金资料" || tbc.SelectedItem.Content.ToString() == "诊股")
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Stored for the interface; paging uses chart_securities instead.
        /// </summary>
        ICollection<Security> _securities;
        public ICollection<Security> securities
        {
            get { return _securities; }
            set { _securities = value; }
        }

        /// <summary>
        /// Refreshes the F10 and 诊股 tags for the current security. Each is hidden for unsupported
        /// markets, and if the tag being hidden was checked, 分时 is checked instead. The F10 tag's
        /// text switches between 基金资料 for fund markets and 个股资料 otherwise.
        /// </summary>
        void update_security_chart_tag()
        {
            foreach (var item in this.tab_list[0].list_tab_control)
            {
                if (null != item)
                {
                    WeldalioTag item_asd = item as WeldalioTag;
                    if (item_asd.Content.ToString() == "个股资料" || item_asd.Content.ToString() == "基金资料")
                    {
                        bool ischeck = true;
                        if (security.market.IsOneOf(Markets.UsaIndex,
                                                    Markets.JalsavanIndex,
                                                    Markets.IndexFuture,
                                                    Markets.ShangHaiGold,
                                                    Markets.HongkongIndex,
                                                    Markets.ShangHaiFutures,
                                                    Markets.DaLianFutures,
                                                    Markets.ZhengZhouFutures,
                                                    Markets.ForeignFutures,
                                                    Markets.PreciousMetal) || security.market.IsOneOfForeign)
                        {
                            ischeck = false;
                        }
                        if (((item_asd as WeldalioTag).IsChecked.Value) && (ischeck == false))
                        {
                            trend_chart_tag.IsChecked = true;
                        }
                        item_asd.Visibility = ischeck ? Visibility.Visible : Visibility.Collapsed;
                        // The text is replaced by a plain string. The match above accepts both
                        // names, so later calls still find the tag.
                        item_asd.Content = security.market.IsOneOf(Markets.ShenzhenFund,
                                                          Markets.ShanghaiFund) ? "基金资料" : "个股资料";
                    }
                    else if (item_asd.Content.ToString() == "诊股")
                    {
                        bool ischeck = true;
                        if (security.market.IsOneOf(Markets.UsaIndex,
                                                    Markets.JalsavanIndex,
                                                    Markets.IndexFuture,
                                                    Markets.ShangHaiGold,
                                                    Markets.HongkongIndex,
                                                    Markets.HongkongStock,
                                                    Markets.ShanghaiFund,
                                                    Markets.ShenzhenFund,
                                                    Markets.ShangHaiFutures,
                                                    Markets.DaLianFutures,
                                                    Markets.ZhengZhouFutures,
                                                    Markets.ForeignFutures,
                                                    Markets.PreciousMetal) || security.market.IsOneOfUsa || security.market.IsOneOfForeign)
                        {
                            ischeck = false;
                        }
                        if (((item_asd as WeldalioTag).IsChecked.Value) && (ischeck == false))
                        {
                            trend_chart_tag.IsChecked = true;
                        }
                        item_asd.Visibility = ischeck ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// Adds the gap submenu. Its six items store true, two_cap, three_cap, four_cap, five_cap
        /// or false under show_gap and pass the value to the first candle group; each acts only
        /// while that group is visible.
        /// </summary>
        void MakeShowCapMenu(ref ContextMenu display_menu)
        {
            MenuItem item_display_gap = new MenuItem();
            display_menu.Items.Add(item_display_gap);
            item_display_gap.Header = "显示缺口";
            MenuItem show_one_cap = new MenuItem()
            {
                Header = "显示1个缺口"
            };
            MenuItem show_two_cap = new MenuItem()
            {
                Header = "显示2个缺口"
            };
            MenuItem show_three_cap = new MenuItem()
            {
                Header = "显示3个缺口"
            };
            MenuItem show_four_cap = new MenuItem()
            {
                Header = "显示4个缺口"
            };
            MenuItem show_five_cap = new MenuItem()
            {
                Header = "显示5个缺口"
            };
            MenuItem show_hide_cap = new MenuItem()
            {
                Header = "隐藏缺口"
            };
            item_display_gap.Items.Add(show_one_cap);
            item_display_gap.Items.Add(show_two_cap);
            item_display_gap.Items.Add(show_three_cap);
            item_display_gap.Items.Add(show_four_cap);
            item_display_gap.Items.Add(show_five_cap);
            item_display_gap.Items.Add(show_hide_cap);
            show_one_cap.Click += (sender, e) =>
                {
                    if ((null != candle_list[0]) && candle_list[0].IsVisible)
                    {
                        var show_wigdet = "true";
                        personal_center.instance.SetValue("function_set/information/show_gap", show_wigdet.ToLower(), true);
                        (candle_list[0] as IChartGroupConfigurable).is_show_cap = show_wigdet;
                    }
                };
            show_two_cap.Click += (sender, e) =>
            {
                if ((null != candle_list[0]) && candle_list[0].IsVisible)
                {
                    var show_wigdet = "two_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", show_wigdet.ToLower(), true);
                    (candle_list[0] as IChartGroupConfigurable).is_show_cap = show_wigdet;
                }
            };
            show_three_cap.Click += (sender, e) =>
            {
                if ((null != candle_list[0]) && candle_list[0].IsVisible)
                {
                    var show_wigdet = "three_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", show_wigdet.ToLower(), true);
                    (candle_list[0] as IChartGroupConfigurable).is_show_cap = show_wigdet;
                }
            };
            show_four_cap.Click += (sender, e) =>
            {
                if ((null != candle_list[0]) && candle_list[0].IsVisible)
                {
                    var show_wigdet = "four_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", show_wigdet.ToLower(), true);
                    (candle_list[0] as IChartGroupConfigurable).is_show_cap = show_wigdet;
                }
            };
            show_five_cap.Click += (sender, e) =>
            {
                if ((null != candle_list[0]) && candle_list[0].IsVisible)
                {
                    var show_wigdet = "five_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", show_wigdet.ToLower(), true);
                    (candle_list[0] as IChartGroupConfigurable).is_show_cap = show_wigdet;
                }
            };
            show_hide_cap.Click += (sender, e) =>
            {
                if ((null != candle_list[0]) && candle_list[0].IsVisible)
                {
                    var show_wigdet = "false";
                    personal_center.instance.SetValue("function_set/information/show_gap", show_wigdet.ToLower(), true);
                    (candle_list[0] as IChartGroupConfigurable).is_show_cap = show_wigdet;
                }
            };
            // The check marks refresh when the first item appears: all are cleared, then the one
            // matching the group's value is checked. An unknown value leaves none checked.
            show_one_cap.IsVisibleChanged +=
                (sender, e) =>
                {
                    foreach (var item in item_display_gap.Items)
                    {
                        ((MenuItem)item).IsChecked = false;
                    }
                    var value = (candle_list[0] as IChartGroupConfigurable).is_show_cap;
                    if (value == "true")
                    {
                        show_one_cap.IsChecked = true;
                    }
                    else if (value == "two_cap")
                    {
                        show_two_cap.IsChecked = true;
                    }
                    else if (value == "three_cap")
                    {
                        show_three_cap.IsChecked = true;
                    }
                    else if (value == "four_cap")
                    {
                        show_four_cap.IsChecked = true;
                    }
                    else if (value == "five_cap")
                    {
                        show_five_cap.IsChecked = true;
                    }
                    else if (value == "false")
                    {
                        show_hide_cap.IsChecked = true;
                    }
                };
        }
        /// <summary>
        /// Toggles the average line on the visible chart, trend first, and reports the new state.
        /// </summary>
        void change_ma_show()
        {
            if (trend_list.Count > 0 && (trend_list[0]).IsVisible)
            {
                var show = (trend_list[0] as IChartGroupConfigurable).menu_is_show_ma_line;
                (trend_list[0] as IChartGroupConfigurable).menu_is_show_ma_line = !show;
                if (!show)
                {
                    Bratenor.Current.SendAction("", "", "均线.open", Bratenor.input_mode_type.menu, "分时图");
                }
                else
                {
                    Bratenor.Current.SendAction("", "", "均线.close", Bratenor.input_mode_type.menu, "分时图");
                }
            }
            else if (candle_list.Count > 0 && candle_list[0].IsVisible)
            {
                var show = (candle_list[0] as IChartGroupConfigurable).menu_is_show_ma_line;
                (candle_list[0] as IChartGroupConfigurable).menu_is_show_ma_line = !show;
                if (!show)
                {
                    Bratenor.Current.SendAction("", "", "均线.open", Bratenor.input_mode_type.menu, "K线图");
                }
                else
                {
                    Bratenor.Current.SendAction("", "", "均线.close", Bratenor.input_mode_type.menu, "K线图");
                }
            }
        }

        void IQuotationChartSet.change_ma_show()
        {
            change_ma_show();
        }
        /// <summary>
        /// Null when the first candle group does not implement IPeriodSettable.
        /// </summary>
        public IPeriodSettable get_period_settable()
        {
            return candle_list[0] as IPeriodSettable;
        }
        /// <summary>
        /// Dispatches a command code for a tab bar. Returns true when a draw-line command finds no
        /// draw-line widget, when Delete finds no trend canvas, or when Delete removed a drawing;
        /// it returns false in every other case.
        /// </summary>
        public bool change_page(QuotationBar tab, string code)
        {
            // 05 toggles between 分时 and 日线.
            if (code == "05")
            {
                if (tab.GetSelItemTagName() == "分时")
                {
                    tab.SetSelItemByTagName("日线");
                }
                else
                {
                    tab.SetSelItemByTagName("分时");
                }
            }
            else if (code == "10")
            {
                tab.SetSelItemByTagName("个股资料");
            }
            else if (Helpers.is_contans_period(code))
            {
                change_selectindex_of_tab(tab, code);
            }
            else if (code == "CANDLE")
            {
                tab.SetSelItemByTagName("日线");
            }
            else if (code == "TREND")
            {
                tab.SetSelItemByTagName("分时");
            }
            else if (code == "70" || code == "CYFX" || code == "YLFX" || code == "ZCFX")
            {
                if (null == DrawLineTools_instance.instance.draw_line_Widget)
                {
                    return true;
                }
                if (this.IsVisible && DrawLineTools_instance.instance.draw_line_Widget != null && tab.GetSelItemTagName() == "日线")
                {
                    (DrawLineTools_instance.instance.draw_line_Widget as IDrawlingConfigurable).add_drawline = 1;
                }
                else
                {
                    (DrawLineTools_instance.instance.draw_line_Widget as IDrawlingConfigurable).add_drawline = -1;
                }
            }
            else if (code == "71" || code == "HJFX" || code == "HJFG" || code == "HJFGX")
            {
                if (null == DrawLineTools_instance.instance.draw_line_Widget)
                {
                    return true;
                }
                if (this.IsVisible && DrawLineTools_instance.instance.draw_line_Widget != null && tab.GetSelItemTagName() == "日线")
                {
                    (DrawLineTools_instance.instance.draw_line_Widget as IDrawlingConfigurable).add_drawline = 2;
                }
                else
                {
                    (DrawLineTools_instance.instance.draw_line_Widget as IDrawlingConfigurable).add_drawline = -1;
                }
            }
            else if (code == "F10")
            {
                tab.SetSelItemByTagName("个股资料");
            }
            else if (code == "Delete")
            {
                if (null == drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas())
                {
                    return true;
                }
                // Delete acts on whichever canvas is visible, trend first.
                if (drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas().IsVisible)
                {
                    if (drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas().Delete(null))
                        return true;
                }
                else if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
                {
                    if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().Delete(null))
                        return true;
                }
            }
            else if (code == "F5" || code == "Enter" || code == "DoubleClick")
            {
                if (tab.GetSelItemTagName() == "分时")
                {
                    if (candle_chart_tag.Visibility == Visibility.Visible)
                        tab.SetSelItemByTagName("日线");
                    if (candle_list[0] is IChartGroupConfigurable)
                    {
                        (candle_list[0] as IChartGroupConfigurable).foucs_return_to_chart_group = true;
                    }
                }
                else
                {
                    // In single mode, a double-click while the candle crosshair is on is left to
                    // the crosshair.
                    if ((1 == this.tab_list.Count) && (string.Compare(code, "DoubleClick") == 0) && (candle_list[0] is IChartGroupConfigurable) && (candle_list[0] as IChartGroupConfigurable).menu_is_show_cross_line)
                    {
                        return false;
                    }
                    // Tags are made unfocusable while 分时 is selected, and focusable again
                    // afterwards.
                    foreach (var item in tab.list_tab_control)
                    {
                        item.Focusable = false;
                    }
                    tab.SetSelItemByTagName("分时");
                    foreach (var item in tab.list_tab_control)
                    {
                        item.Focusable = true;
                    }

                    if (trend_list[0] is IChartGroupConfigurable)
                    {
                        (trend_list[0] as IChartGroupConfigurable).foucs_return_to_chart_group = true;
                    }
                }
            }
            else//period which select
            {
                List<Period> all_period = Helpers.GetAllPeiods(true);
                foreach (var item in all_period)
                {
                    if (item.Key == code || item.name == code)
                    {
                        if (0 == dic_period_to_tab_index.Count)
                        {
                            update_security_tab_by_list_box(true, is_show_period_combobox(false), false);
                        }
                        WeldalioTopTag tab_to_set = null;
                        var ret = this.dic_period_to_tab_index.TryGetValue(item, out tab_to_set);
                        if (ret)
                        {
                            if ((tab_to_set as WeldalioTag).IsVisible)
                            {
                                (tab_to_set as WeldalioTag).IsChecked = true;
                            }
                            else
                            {
                                // The selection is cleared before the combo tag is checked.
                                security_chart_tab_bar.SelectedItem = null;
                                foreach (var item2 in tab.list_tab_control)
                                {
                                    if (item2.Content is ComboBox)
                                    {
                                        ComboBox cbx = (item2.Content as ComboBox);
                                        (item2 as WeldalioTag).IsChecked = true;
                                        foreach (var item3 in cbx.Items)
                                        {
                                            if (item3 is ComboBoxItem)
                                            {
                                                object tag = (item3 as ComboBoxItem).Tag;
                                                if (tag != null &&　tag is Period)
                                                {
                                                    if (item.CompareTo((Period)tag) == 0)
                                                    {
                                                        cbx.SelectedItem = item3 as ComboBoxItem;
                                                    }
                                                }
                                            }

                                        }
                                        break;
                                    }
                                }
                                tab.ChangePeriod(item);
                            }
                        }
                        else
                        {
                            // A period missing from the map still reaches the candle group below,
                            // shown under 日线.
                            tab.SetSelItemByTagName("日线");
                        }
                        (candle_list[0] as IPeriodSettable).module_period = item;
                        break;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Moves the first candle group's axis to the given date, when the group supports it.
        /// </summary>
        public void SetCandleDate(System.DateTime datetime)
        {
            if (candle_list[0] is IChangeTrendCanldeSettable)
            {
                (candle_list[0] as IChangeTrendCanldeSettable).datetime_axis_unloaded_location(datetime);
            }
        }

        /// <summary>
        /// Checks the tag whose label text equals code. Otherwise it selects the matching combo box
        /// item, clearing the selection first so that picking the same item again still raises
        /// SelectionChanged.
        /// </summary>
        private void change_selectindex_of_tab(QuotationBar tab, string code)
        {
            bool ischange = false;
            foreach (var item in tab.list_tab_control)
            {
                if (null != item)
                {
                    WeldalioTag item_hvo = item as WeldalioTag;
                    string key = "";

                    if (item_hvo.Content is Label)
                    {
                        key = (item_hvo.Content as Label).Content.ToString();
                    }
                    else
                    {
                        key = item_hvo.Content.ToString();
                    }
                    if (code == key)
                    {
                        item.IsChecked = true;
                        ischange = true;
                        break;
                    }
                }
            }
            //在多周期里面
            if (ischange == false)
            {
                foreach (var item in MiniPeriodComboBox.Items)
                {
                    if (((Period)((item as ComboBoxItem).Tag)).name == code)
                    {
                        MiniPeriodComboBox.SelectedItem = null;
                        MiniPeriodComboBox.SelectedItem = item as ComboBoxItem;
                        break;
                    }
                }
            }
            // Focus returns to the candle group unless the change came from a list.
            if (!FocusState.is_form_list)
            {
                (candle_list[0] as IChartGroupConfigurable).foucs_return_to_chart_group = true;
            }
        }
        /// <summary>
        /// Both overloads act on the first tab bar.
        /// </summary>
        public bool change_page(String code)
        {
            QuotationBar tab = this.tab_list[0];
            return change_page(tab, code);
        }

        public bool change_page(object sender, String code)
        {
            QuotationBar tab = this.tab_list[0];
            return change_page(tab, code);
        }

        /// <summary>
        /// Exposes the single bar's left or right header panel.
        /// </summary>
        public DockPanel GetPanelFromHeader(bool is_Left)
        {
            return is_Left ? security_chart_tab_bar.left_panel : security_chart_tab_bar.right_panel;
        }

        /// <summary>
        /// Null before any chart group exists.
        /// </summary>
        public IChartGroupConfigurable get_chart_group_configurable()
        {
            if (0 == candle_list.Count)
                return null;
            return candle_list[0] as IChartGroupConfigurable;
        }

        /// <summary>
        /// Changes the period from outside. In grid mode every cell switches and an optional pack
        /// name is applied; in single mode the period's name goes through change_page. The guard
        /// drops nested calls made while a change is in progress.
        /// </summary>
        public void change_period_and_button(Period period, string pack_name)
        {
            if (is_changing_period)
            {
                return;
            }
            is_changing_period = true;
            if (tab_list.Count > 1)
            {
                MultiPeriodChanged(period);
                is_changing_period = false;
                if (!string.IsNullOrEmpty(pack_name))
                {
                    MultiNameChanged(pack_name);
                }
                return;
            }
            var tab = this.tab_list[0];
            System.Windows.Forms.Cursor.Show();//need not hide pre
            change_page(period.name);
            is_changing_period = false;
        }

        /// <summary>
        /// Period shown by all grid cells; it starts as trend.
        /// </summary>
        Period multiPeriod = Periods.trend;
        /// <summary>
        /// For trend, every bar selects 分时 and shows its trend wrapper. Otherwise every candle
        /// group gets the period first, and then each bar shows its candle wrapper and selects 日线.
        /// </summary>
        public void MultiPeriodChanged(Period period)
        {
            multiPeriod = period;
            if (period == Periods.trend)
            {
                foreach (var tab in this.tab_list)
                {
                    tab.SetSelItemByTagName("分时");
                    tab.change_show_wigdet(tab.trend_chart);
                }
            }
            else
            {
                foreach (var item in candle_list)
                {
                    (item as IPeriodSettable).module_period = period;
                }
                foreach (var tab in this.tab_list)
                {
                    tab.change_show_wigdet(tab.candle_chart);
                    tab.SetSelItemByTagName("日线");
                }
            }
        }
        /// <summary>
        /// Sets the main indicator pack on every candle group.
        /// </summary>
        public void MultiNameChanged(string pack_name)
        {
            foreach (var item in candle_list)
            {
                (item as IChartGroupConfigurable).main_index_name = pack_name;
            }
        }

        /// <summary>
        /// Returns the first candle group's pack name, or an empty string when there is no candle
        /// group.
        /// </summary>
        public string get_main_index_name
        {
            get
            {
                foreach (var item in candle_list)
                {
                    return (item as IChartGroupConfigurable).main_index_name;
                }
                return "";
            }
        }

        /// <summary>
        /// Lays out the page; unchanged dimensions return at once. IsMainChart builds single mode,
        /// with the bar in row 0 (fixed at 23 px) and the content grid in row 1. Otherwise
        /// containers are created until there are Row × column of them, placed row by row, with
        /// extra ones collapsed and each added to main_grid once, and focus goes to cell 0. Example
        /// in 2x3: container 4 goes to row 1, column 1. Shrinking later to 1x2 collapses containers
        /// 2 to 5 without removing them.
        /// </summary>
        public void set_column_row(int Row, int column, bool IsMainChart)
        {
            if (Row == this.main_grid.RowDefinitions.Count && column == this.main_grid.ColumnDefinitions.Count)
                return;
            // The helper takes the column count first.
            controls_helper.set_grid_column_row(main_grid, column, Row);
            if (IsMainChart)
            {
                main_grid.Children.Add(security_chart_tab_bar);
                this.MakeMainChartContainer();
                Grid.SetRow(security_chart_tab_bar, 0);
                this.main_grid.RowDefinitions[0].Height = new GridLength(23);
                main_grid.Children.Add(security_chart_tab_bar.security_chart_tab_bar_content_grid);
                Grid.SetRow(security_chart_tab_bar.security_chart_tab_bar_content_grid, 1);
                controls_helper.set_grid_column_row(security_chart_tab_bar.security_chart_tab_bar_content_grid, 1, 1);
                if (!is_added_grid_to_layout)
                {
                    is_added_grid_to_layout = true;
                    (this.LayoutSlider.Items[0] as WidgetLayout).Content = this.main_grid;
                }
                // Applies the saved overlay settings to the new groups.
                this.on_applied();
            }
            else
            {
                int expect_count = column * Row;

                // Containers are only ever added, never removed, so tab_list can hold more than
                // one page's worth.
                for (int i = tab_list.Count; i < expect_count; ++i)
                {
                    this.MakeChartContainer();
                }
                int row_index = 0;
                for (int i = 0; i < tab_list.Count; ++i)
                {
                    var cur_tab_bar = tab_list[i];
                    cur_tab_bar.Visibility = i < expect_count ? Visibility.Visible : Visibility.Collapsed;
                    cur_tab_bar.grid_with_bidask.Visibility = i < expect_count ? Visibility.Visible : Visibility.Collapsed;
                    var cur_container_row = row_index / column;
                    var cur_container_column = row_index % column;
                    Grid.SetColumn(cur_tab_bar.grid_with_bidask, cur_container_column);
                    Grid.SetRow(cur_tab_bar.grid_with_bidask, cur_container_row);
                    ++row_index;
                }
                // New containers start on trend, so a non-trend multi period is applied to all of
                // them again.
                if (multiPeriod != Periods.trend)
                {
                    this.MultiPeriodChanged(multiPeriod);
                }
               

                for (int i = 0; i < this.tab_list.Count; i++)
                {
                    var child = tab_list[i];
                    // Added only once, since containers are reused across calls.
                    if (-1 == main_grid.Children.IndexOf(child.grid_with_bidask))
                    {
                        main_grid.Children.Add(child.grid_with_bidask);
                    }
                }
                focus_border.SetBorderBrushKey("PalleteBrush.9");
                if (-1 == main_grid.Children.IndexOf(focus_border))
                {
                    main_grid.Children.Add(focus_border);
                }
                if (!is_added_grid_to_layout)
                {
                    is_added_grid_to_layout = true;
                    (this.LayoutSlider.Items[0] as WidgetLayout).Content = this.main_grid;
                }
                // Focus goes to cell 0, which also sends that cell's security to the application.
                set_focus(0);
            }
        }

        /// <summary>
        /// Applies the current page of securities to the cells again.
        /// </summary>
        public void UpdateSecurities()
        {
            this.set_lastSecurities(chart_securities, this.CurrentSecurityIndex);
        }

        /// <summary>
        /// Puts a security into the focused cell. It replaces the list entry for that cell, or
        /// appends when the cell lies past the end of the list. Example: CurrentSecurityIndex 4,
        /// focus 1 and five securities: 5 is not below 5, so the security is appended as entry 5,
        /// matching the cell.
        /// </summary>
        public void change_selected_code(Security code)
        {
            int index = this.focus_index;
            if (chart_securities == null)
            {
                chart_securities = new List<Security>();
            }
            this.trend_list[index].Visibility = Visibility.Visible;
            this.candle_list[index].Visibility = Visibility.Visible;
            if ((index + this.CurrentSecurityIndex) < chart_securities.Count)
            {
                chart_securities[index + this.CurrentSecurityIndex] = code;
                if ((index >= 0) && (index < this.right_list.Count))
                {
                    if (ShowRightModule)
                        this.right_list[index].Visibility = Visibility.Visible;
                    (this.right_list[index] as ISecuritySettable).security = code;
                }
                (this.trend_list[index] as ISecuritySettable).security = code;
                (this.candle_list[index] as ISecuritySettable).security = code;
            }
            else
            {
                chart_securities.Add(code);
                if ((index >= 0) && (index < this.right_list.Count))
                {
                    if (ShowRightModule)
                        this.right_list[index].Visibility = Visibility.Visible;
                    (this.right_list[index] as ISecuritySettable).security = code;
                }
                (this.trend_list[index] as ISecuritySettable).security = code;
                (this.candle_list[index] as ISecuritySettable).security = code;

            }
        }

        /// <summary>
        /// Clears only the flags; the groups keep their crosshair until handle_mouse_down or
        /// another setter changes it.
        /// </summary>
        public void handle_esc()
        {
            multi_candle_show_cross_line = false;
            multi_trend_show_cross_line = false;
        }

        /// <summary>
        /// Removes and hides the statistic on each visible canvas whose statistic window is
        /// showing.
        /// </summary>
        public void hide_statistic_window()
        {
            var trend_draw_canvas = drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas();
            if (trend_draw_canvas.IsVisible && null != trend_draw_canvas.result_statistic_window && trend_draw_canvas.result_statistic_window.IsVisible)
            {
                trend_draw_canvas.remove_statistic();
                trend_draw_canvas.result_statistic_window.Hide();
            }
            var candle_draw_canvas = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas();
            if (candle_draw_canvas.IsVisible && null != candle_draw_canvas.result_statistic_window && candle_draw_canvas.result_statistic_window.IsVisible)
            {
                candle_draw_canvas.remove_statistic();
                candle_draw_canvas.result_statistic_window.Hide();
            }
        }
        /// <summary>
        /// Returns the trend group unless only the candle group is visible.
        /// </summary>
        public Widget get_cur_main_chart_widget()
        {
            if (trend_list[0].IsVisible || !candle_list[0].IsVisible)
            {
                return trend_list[0];
            }
            return candle_list[0];
        }
        /// <summary>
        /// Returns the candle canvas only when the trend canvas is hidden and the candle canvas
        /// visible; otherwise the trend canvas, which is null before the first Loaded.
        /// </summary>
        public Canvas get_DrawingCanvas()
        {
            if (null != _trend_drawing_canvas &&
                !_trend_drawing_canvas.IsVisible &&
                _candle_drawing_canvas.IsVisible)
            {
                return _candle_drawing_canvas;
            }
            else
                return _trend_drawing_canvas;
        }

        public Canvas trend_drawing_canvas
        {
            get { return _trend_drawing_canvas; }
        }

        public Canvas candle_drawing_canvas
        {
            get { return _candle_drawing_canvas; }
        }

        /// <summary>
        /// The chart groups read this when they are created, so it must be set before
        /// set_column_row.
        /// </summary>
        public string chart_grid_name
        {
            get { return _chart_grid_name; }
            set { _chart_grid_name = value; }
        }

        /// <summary>
        /// Applies to every right-side widget at once. set_lastSecurities and change_selected_code
        /// show them only while this is true.
        /// </summary>
        public bool ShowRightModule
        {
            get { return _ShowRightModule; }
            set
            {
                _ShowRightModule = value;
                foreach (var item in right_list)
                {
                    item.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public List<string> TrendIndicator
        {
            set { _TrendIndicator = value; }
        }

        public List<string> CandleIndicator
        {
            get { return _CandleIndicator; }
            set { _CandleIndicator = value; }
        }

        /// <summary>
        /// Returns the candle statistic widget when only the candle canvas is visible, the trend
        /// one otherwise, and null before the canvases exist.
        /// </summary>
        public UserControl get_cur_statistic()
        {
            if (null == _trend_drawing_canvas || null == _candle_drawing_canvas)
            {
                return null;
            }
            if (!_trend_drawing_canvas.IsVisible && _candle_drawing_canvas.IsVisible)
            {
                return candle_statistic;
            }
            return trend_statistic;
        }
        public Canvas get_candle_DrawingCanvas()
        {
            return _candle_drawing_canvas;
        }

        public Canvas get_trend_DrawingCanvas()
        {
            return _trend_drawing_canvas;
        }

        /// <summary>
        /// With is_move_cross, the candle group first steps from datetime to the next candle (by a
        /// page when is_page_up_or_down is set) and moves there; otherwise it moves to datetime
        /// directly.
        /// </summary>
        public void get_datetime(DateTime datetime, bool is_page_up_or_down, bool is_move_cross)
        {
            if (is_move_cross)
            {
                var next_datetime = (candle_list[0] as IChangeTrendCanldeSettable).get_candle_next_datetime(datetime, is_page_up_or_down);
                (candle_list[0] as IChangeTrendCanldeSettable).datetime_axis_unloaded_location(next_datetime);
                return;
            }
            (candle_list[0] as IChangeTrendCanldeSettable).datetime_axis_unloaded_location(datetime);
        }

        /// <summary>
        /// Describes the first bar's selection: the tag text, the combo box item, or 多周期图, plus a
        /// period. The period is trend for 分时, left unset for 个股资料 and 诊股, and the candle group's
        /// current period for any other name.
        /// </summary>
        public ChartInfo get_chart_info()
        {
            var chart_info = new ChartInfo();

            var curr_item = tab_list[0].SelectedItem;
            if (null == curr_item)
                return chart_info;
            if (curr_item is PeriodTag)
            {
                chart_info.SelectItemName = (curr_item as PeriodTag).Content.ToString();
            }
            else
            {
                var cur_sel_item = curr_item.Content;
                if (cur_sel_item is Split_Button)
                {
                    chart_info.SelectItemName = "多周期图";
                }
                else if (cur_sel_item is ComboBox)
                {
                    chart_info.SelectItemName = (((cur_sel_item as ComboBox)).SelectedItem as ComboBoxItem).Content.ToString();
                }
                else if (cur_sel_item is Label)
                {
                    chart_info.SelectItemName = (cur_sel_item as Label).Content.ToString();
                }
                else
                {
                    chart_info.SelectItemName = cur_sel_item.ToString();
                }
            }
            if (chart_info.SelectItemName == "分时")
            {
                chart_info.period = Periods.trend;
            }
            else if (!string.IsNullOrEmpty(chart_info.SelectItemName) && chart_info.SelectItemName != "分时" && chart_info.SelectItemName != "个股资料" && chart_info.SelectItemName != "诊股")
            {
                // This branch also covers 多周期图 and 基金资料, which therefore take the candle period.
                IPeriodSettable cur_kchart_keys = candle_list[0] as IPeriodSettable;
                chart_info.period = cur_kchart_keys.module_period;
            }

            return chart_info;
        }
        /// <summary>
        /// Forces a rebuild of the period tags, then selects the tag whose text matches info. For a
        /// candle selection it applies info.period through change_period_and_button.
        /// </summary>
        public void set_chart_info(ChartInfo info)
        {
            bNeedResetTablist = true;
            update_security_tab_by_list_box(true, is_show_period_combobox(false), true);
            foreach (var item in this.tab_list[0].list_tab_control)
            {
                if (item is PeriodTag)
                {
                    if ((item as PeriodTag).Content.ToString() != info.SelectItemName)
                        continue;
                    this.tab_list[0].SelectedItem = item as WeldalioTag;
                    break;
                }
                else if (null != item)
                {
                    if (item.Content is Split_Button && info.SelectItemName == "多周期图")
                    {
                        this.tab_list[0].SelectedItem = item as WeldalioTag;
                        break;
                    }
                    else if (item.Content is ComboBox && ((((item.Content as ComboBox)).SelectedItem as ComboBoxItem).Content.ToString() == info.SelectItemName))
                    {
                        this.tab_list[0].SelectedItem = item as WeldalioTag;
                        break;
                    }
                    else if (item.Content is Label)
                    {
                        String cur_key = (item.Content as Label).Content.ToString();
                        if (cur_key != info.SelectItemName)
                            continue;
                        this.tab_list[0].SelectedItem = item as WeldalioTag;
                        // 分时 is also checked explicitly, so the trend tag shows as active.
                        if (cur_key == "分时")
                        {
                            trend_chart_tag.IsChecked = true;
                        }
                        break;
                    }
                    else if (item.Content.ToString() == info.SelectItemName)
                    {
                        this.tab_list[0].SelectedItem = item as WeldalioTag;
                        break;
                    }
                }
            }
            if (info.SelectItemName != "分时" && info.SelectItemName != "多周期图" && info.SelectItemName != "个股资料" && info.SelectItemName != "诊股")
            {
                this.change_period_and_button(info.period, "");
            }
        }
        /// <summary>
        /// Bar width needed when the periods last folded into the combo box; -1 means no fold is
        /// pending. Unfolding back requires the bar to be wider than this.
        /// </summary>
        double last_all_width = -1;
        /// <summary>
        /// Moves periods between separate tags and the combo box as the bar resizes. needed = 174 +
        /// widths of the visible tags (39 for a tag not measured yet) + 53 per show period − 74,
        /// while the combo box is showing. Without the combo box, the periods fold into it when the
        /// bar is narrower than 174 + tag widths.
        /// </summary>
        void OnSecurityChartTabSizeChanged(double newSizeWidth,StackPanel panel,System.Windows.Controls.Primitives.Popup pop)
        {
            double width = 174;
            foreach (var item in security_chart_tab_bar.list_tab_control)
            {
                if ((null != item) && item.IsVisible)
                {
                    if (!double.IsNaN(item.ActualWidth))
                    {
                        if (item.ActualWidth <= 0)
                        {
                            width += 39;
                        }
                        else
                        {
                            width += item.ActualWidth;
                        }
                    }
                }
            }
            if (MiniPeriodComboBox.IsVisible)
            {
                // Unfolds back to tags when the bar fits every period and is wider than at the
                // last fold. Example: tags of 350 give 524; three periods give 524 + 159 − 74 =
                // 609; a bar of 650 with last_all_width at 600 unfolds.
                if (newSizeWidth > (width + MultiPageSettingInstance.get_instance().list_show_period.Count * 53 - 74 /*pandding + text*/) && newSizeWidth > last_all_width)
                {
                    // If the combo tag was selected, the tag for the same period is selected after
                    // the rebuild.
                    bool is_all_period_sel = (this.tab_all_period == this.security_chart_tab_bar.SelectedItem ? true : false);
                    if (MiniPeriodComboBox.SelectedItem != null)
                    {
                        Period temp_period = (Period)((MiniPeriodComboBox.SelectedItem as ComboBoxItem).Tag);
                        update_security_tab_by_list_box(false, false);
                        if (is_all_period_sel)
                        {
                            foreach (var item in this.security_chart_tab_bar.list_tab_control)
                            {
                                if (item is PeriodTag)
                                {
                                    PeriodTag cur_tab = (item as PeriodTag);
                                    string cur_name = "";
                                    if (cur_tab.Content is ComboBox)
                                        cur_name = (((cur_tab.Content as ComboBox)).SelectedItem as ComboBoxItem).Content.ToString();
                                    else if (cur_tab.Content is Label)
                                    {
                                        cur_name = (cur_tab.Content as Label).Content.ToString();
                                    }
                                    else
                                        cur_name = (((item as PeriodTag)).Content).ToString();
                                    if (cur_name == temp_period.name)
                                    {
                                        this.security_chart_tab_bar.SelectedItem = item as WeldalioTag;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    last_all_width = -1;
                    return;
                }
                else
                {
                    // When the bar is still too narrow, it is rebuilt with the combo box. If a
                    // period tag was selected, the item for its period (day for 日线) is selected
                    // with the flag on. For any other selection, the previous combo period is
                    // selected again with the flag off, so the chart does not switch.
                    var sel = this.security_chart_tab_bar.SelectedItem;
                    if (null != sel && MiniPeriodComboBox.SelectedItem != null)
                    {
                        Period temp_period = (Period)((MiniPeriodComboBox.SelectedItem as ComboBoxItem).Tag);
                        update_security_tab_by_list_box(false, true);
                        if (sel is PeriodTag)
                        {
                            PeriodTag cur_sel = sel as PeriodTag;
                            Period temp_period_type = Periods.day;
                            if (cur_sel.Content.ToString() != "日线")
                            {
                                if ((sel as PeriodTag).Tag != null)
                                    temp_period_type = ((sel as PeriodTag).Tag as QuotationBarCommandInfo).period;
                            }
                            foreach (var item in MiniPeriodComboBox.Items)
                            {
                                Period itemTemp_period = (Period)((item as ComboBoxItem).Tag);
                                if (itemTemp_period.name == temp_period_type.name)
                                {
                                    MiniPeriodComboBox.SelectedItem = item;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (var item in MiniPeriodComboBox.Items)
                            {
                                Period itemTemp_period = (Period)((item as ComboBoxItem).Tag);
                                if (itemTemp_period.name == temp_period.name)
                                {
                                    is_sel_period_item = false;
                                    MiniPeriodComboBox.SelectedItem = item;
                                    is_sel_period_item = true;
                                    break;
                                }
                            }
                        }
                        // Records the width at this fold, so that unfolding waits for a wider bar.
                        last_all_width = width;
                    }
                    return;
                }
            }
            // Without the combo box, a bar narrower than the tags (for example 650 against 700)
            // moves the show periods into the combo box and selects the matching item.
            if (width > 0 && newSizeWidth < width)//宽度小于最后一个tab
            {
                var sel = this.security_chart_tab_bar.SelectedItem;
                if (null != sel)
                {
                    var list_show = Helpers.GetShowPeriods(false);
                    update_security_tab_by_list_box(false, list_show.Count != 0);
                    if (sel is PeriodTag && sel != this.candle_chart_tag)
                    {
                        PeriodTag cur_sel = sel as PeriodTag;
                        foreach (var item in MiniPeriodComboBox.Items)
                        {
                            Period itemTemp_period = (Period)((item as ComboBoxItem).Tag);
                            if (itemTemp_period.name == cur_sel.Content.ToString())
                            {
                                MiniPeriodComboBox.SelectedItem = item;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Falls back to 周线 when no show periods are saved.
                        string name = "周线";
                        if (list_show.Count > 0)
                        {
                            name = list_show[0].name;
                        }
                        foreach (var item in MiniPeriodComboBox.Items)
                        {
                            Period itemTemp_period = (Period)((item as ComboBoxItem).Tag);
                            if (itemTemp_period.name == name)
                            {
                                is_sel_period_item = false;
                                MiniPeriodComboBox.SelectedItem = item;
                                is_sel_period_item = true;
                                break;
                            }
                        }
                    }
                    last_all_width = width;
                }
                return;
            }
            // Wide enough: no fold is pending.
            last_all_width = -1;
        }
    }
}
