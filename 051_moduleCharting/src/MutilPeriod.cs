/*
 * Builds and runs a multi-period chart view made of a 2×2 grid of chart cells. Each cell holds two
 * chart widgets in the same grid position: a trend chart and a candle chart, with only one of them
 * visible at a time. Every widget is registered in two dictionaries. One maps each widget to its
 * partner in the same cell, so a period change can swap the visible chart. The other maps each
 * widget to its cell number, which drives border highlighting and the per-cell INI sections
 * written by save and read by load. A popup layout picker switches between four-chart,
 * side-by-side and stacked modes by zeroing grid rows or columns. MutilRightWidget is a separate
 * widget that shows its right-hand panel only for some markets and passes its security on to two
 * child widgets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
namespace Module.Charting
{
    //组合多周期图
    public class MutilPeirodStock : WeakEventUserControl, IWeekEventListenerNode
    {
        /// <summary>
        /// The header tab for this view; its content is the split button, and choosing a layout in
        /// the picker sets IsChecked on it.
        /// </summary>
        public Weldalio.Sdk.Controls.WeldalioTopTag tab_item;  //对应的标签项
        public Weldalio.Sdk.Split_Button Combox;
        /// <summary>
        /// The 2×2 grid that holds the chart borders. Its row heights and column widths also record
        /// the current layout mode: save reads them back, and the layout picker and load write
        /// them.
        /// </summary>
        private Grid gird;

        /// <summary>
        /// These three delegates get their handler methods attached once, during the first build.
        /// The same delegate instances are then handed to every chart widget, so a widget can call
        /// back into this control.
        /// </summary>
        private delegate_change_trend_candle delegate_change_trend_candle_event;
        private delegate_move_cross delegate_move_cross_event; 
        private delegate_show_hide_cross delegate_show_hide_cross_event;

        //存储相应的分时和分周期的group，Keys-Value
        private Dictionary<Widget, Widget> _dic_chart_group_to_group;

        //存储相应对应的左边分时和右边分周期所对应的index
        private Dictionary<Widget, int> _dic_chart_group_to_index;

        //存储所有的widget
        private List<Widget> list_all_widget;

        //存储所有的border
        private List<Border> list_all_border;

        /// <summary>
        /// 是否第一初始化
        /// </summary>
        private bool is_first_init = true;

        /// <summary>
        /// 第一个分时图表
        /// </summary>
        private Widget first_trend_widget;

        /// <summary>
        /// Read during the first build: its CandleIndicator sets the candle charts' indicators, and
        /// its security is given to every chart.
        /// </summary>
        private ChartGridWidget _parent_widget;

        private ChartGridWidget parent_widget { get { return _parent_widget; } }

        //保存当前选定的index
        private int cur_sel_index;

        /// <summary>
        /// All UI objects are created here, but the eight chart widgets are built only the first
        /// time the control's visibility changes. The timer and popup field initializers run before
        /// this body, so the lambdas below can use them.
        /// </summary>
        public MutilPeirodStock(ChartGridWidget parent_widget)
        {
            tab_item = new WeldalioTopTag() { VerticalAlignment = VerticalAlignment.Stretch };
            Combox = new Weldalio.Sdk.Split_Button("多周期图", "Charting.MutilPeirod");
            gird = new Grid();
            
            this.array_widget = new Widget[2][];

            // Load uses this list to turn a stored candle period name back into a Period object. A
            // saved period that is not in the list is ignored, and the widget keeps its current
            // period.
            this.perod_list = new List<Period>
            {
                Periods.trend, Periods.day, Periods.week, Periods.month,Periods.season, Periods.year, 
                Periods.sixty_min, Periods.thirty_min, Periods.fifteen_min, Periods.five_min, Periods.one_min
            };

            //绑定了相应的组
            _dic_chart_group_to_group = new Dictionary<Widget, Widget>();

            //绑定相应的index
            _dic_chart_group_to_index = new Dictionary<Widget, int>();

            //所有的widget
            list_all_widget = new List<Widget>(); 

            //所有的border
            list_all_border = new List<Border>();

            this._parent_widget = parent_widget;

            this.tab_item.Width = double.NaN;
            this.tab_item.Content = this.Combox;

            this.Combox.VerticalAlignment = VerticalAlignment.Center;
            this.Combox.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            this.tab_item.Padding = new Thickness(0);
            this.tab_item.BorderThickness = new Thickness(1, 0, 1, 0);
            this.tab_item.SetBorderBrushKey("Brush.Module");
            this.SetBackgroundKey("Brush.Module");

            this.BorderThickness = new Thickness(1);
            this.BorderBrush = Weldalio.Sdk.QuickBrushes.ModuleBorder;
            // Registers this control for theme colour events; they arrive through
            // ForwardWeakEvent, which re-applies the border brush.
            Weldalio.Sdk.ThemeColorEventMananger.AddListener(Weldalio.UI.Theme.current, this);

            // Later code indexes RowDefinitions[1] and ColumnDefinitions[1], so it relies on this
            // call giving the grid two rows and two columns.
            controls_helper.set_grid_column_row(this.gird, 2, 2);

            // The grid becomes the whole content of the control, so every chart border added to it
            // later appears here.
            this.Content = this.gird;

            // System.Timers.Timer raises Elapsed on a worker thread, so the popup change is
            // marshalled through the Dispatcher. About 250 ms after the picker opens, StaysOpen
            // becomes false, and from then on a click outside closes the popup. Stopping the timer
            // makes it a one-shot.
            this.timer.Elapsed += (timer_sender, timer_e) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() => { popup.StaysOpen = false; }));
                timer.Stop();
            };

            // The handler stays attached, but is_first_init makes it build only once. Later
            // visibility changes are handled by the grid's handler, which loads or saves.
            this.IsVisibleChanged += (sender1, e1) =>
            {
                if (this.is_first_init)
                {
                    // The grid handler is attached inside the first build, so load and save run
                    // only after the widgets and dictionaries exist.
                    this.gird.IsVisibleChanged += MutilPeirodStockGird_IsVisibleChanged;


                    //无足轻重的事件，监听改变周期事件
                    delegate_change_trend_candle_event += new delegate_change_trend_candle(trend_and_candle_change);

                    //无足轻重的事件，监听改变十字
                    delegate_move_cross_event += new delegate_move_cross(move_cross);

                    //无足轻重的事件，监听显示和隐藏十字
                    delegate_show_hide_cross_event += new delegate_show_hide_cross(show_hide_cross);

                    // Holds the visible trend chart of cell (0,0) so that it can take keyboard
                    // focus after all eight widgets exist.
                    Widget charting_widget1 = null;
                    // i is the grid row, j the grid column and k the chart kind: 0 for trend, 1
                    // for candle. Each cell therefore gets two widgets, eight in all.
                    for(int i=0;i<2;i++)
                    {
                        for(int j=0;j<2;j++)
                        {
                            Widget charting_widget_trend = null, charting_widget_candle = null;
                            //创建2*2的widget图表
                            for (int k = 0; k < 2; k++)
                            {
                                // Every chart comes from the chart-group module and is switched to
                                // multi-period mode before its family and indicators are set.
                                Widget charting_widget = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
                                charting_widget.CastGroup = WidgetGroups.InLayout;
                                (charting_widget as IChartGroupConfigurable).chart_style_type = ChartGroupType.MULTI_PERIOD_MODE;

                                // k == 0 makes the trend chart, with fixed trend and volume
                                // indicator packs and the trend period.
                                if (k == 0)
                                {
                                    (charting_widget as IChartFamilySettable).family = chart_family.FamilyTraditional;
                                    (charting_widget as i_indictorKeys_settable).indicatorKeys = new List<string> { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
                                    (charting_widget as IPeriodSettable).module_period = Periods.trend;
                                    (charting_widget as IFunctionSettable).weldalio_func = weldalio_function.FunctionHistory;
                                   

                                    // Only cell (0,0) starts with its trend chart visible; the
                                    // other three cells start on their candle chart.
                                    if ((i == 0) && (j == 0))
                                    {
                                        charting_widget.Visibility = Visibility.Visible;
                                        charting_widget1 = charting_widget;//因为第一个分时图表必须是显示的，为了第一次进行Focus的处理

                                        this.first_trend_widget = charting_widget;
                                    }
                                    else
                                    {
                                        charting_widget.Visibility = Visibility.Collapsed;
                                    }

                                    charting_widget_trend = charting_widget; //添加相应的分时图
                                }
                                else
                                {
                                    (charting_widget as IChartFamilySettable).family = chart_family.FamilyCandle;
                                    // Candle charts take the parent's candle indicator list when
                                    // it has one, and otherwise fall back to the candle and volume
                                    // packs.
                                    if (parent_widget.CandleIndicator != null)
                                    {
                                        (charting_widget as i_indictorKeys_settable).indicatorKeys = parent_widget.CandleIndicator;
                                    }
                                    else
                                    {
                                        (charting_widget as i_indictorKeys_settable).indicatorKeys = new List<string> { indictorskeys.CandlePack, indictorskeys.candle_volume_pack };
                                    }

                                    //隐藏K线图
                                    if ((i == 0) && (j == 0))
                                    {
                                        
                                        charting_widget.Visibility = Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        charting_widget.Visibility = Visibility.Visible;
                                    }
                                    // The visible candle charts start at 15, 30 and 60 minutes for
                                    // cells (0,1), (1,0) and (1,1). The hidden candle chart in
                                    // cell (0,0) gets no period here.
                                    if ((i == 0) && (j == 1))
                                    {
                                        (charting_widget as IPeriodSettable).module_period = Periods.fifteen_min;
                                    }
                                    else if ((i == 1) && (j == 0))
                                    {
                                        (charting_widget as IPeriodSettable).module_period = Periods.thirty_min;
                                    }
                                    else if ((i == 1) && (j == 1))
                                    {
                                        (charting_widget as IPeriodSettable).module_period = Periods.sixty_min;
                                    }
                                    (charting_widget as IChartGroupConfigurable).is_quotation_chart_group = false;

                                    charting_widget_candle = charting_widget;//添加相应的日K图
                                }

                                // list_all_widget keeps creation order: cell 0 trend, cell 0
                                // candle, cell 1 trend and so on. Load relies on this order to
                                // pick the first visible chart. The delegate fields are copied
                                // into each widget only after the += lines above have run.
                                // Delegates are immutable, so copying them earlier would hand the
                                // widgets instances without these handlers.
                                this.list_all_widget.Add(charting_widget);
                                (charting_widget as IChartGroupConfigurable).is_can_be_foucs = true;
                                (charting_widget as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;

                                (charting_widget as IChangeTrendCanldeSettable).Change_Trend_Candle = this.delegate_change_trend_candle_event;
                                (charting_widget as IChangeTrendCanldeSettable).event_move_cross = this.delegate_move_cross_event;
                                (charting_widget as IChangeTrendCanldeSettable).event_show_hide_cross = this.delegate_show_hide_cross_event;

                                // The security is copied only when a parent exists, although
                                // CandleIndicator above is read from the parent without this
                                // check.
                                if (this.parent_widget != null)
                                {
                                    (charting_widget as ISecuritySettable).security = this.parent_widget.security;
                                }
                                // Both widgets of a cell share the number i*2+j. For example, row
                                // 1, column 0 gives 2, and both charts there use the section
                                // MutilPeriod_2.
                                this._dic_chart_group_to_index.Add(charting_widget, i * 2 + j);

                                // Each widget gets its own Border, so each grid cell holds two
                                // borders stacked on top of each other. The highlight code walks
                                // these borders.
                                Border border_charting_widget = new Border();
                                border_charting_widget.SetBorderBrushKey("Brush.Border");
                                // The margins leave a 3-pixel gap around the outside and between
                                // cells without doubling it. Cell (0,0) has no right margin
                                // because cell (0,1) supplies that gap, and the bottom row has no
                                // top margin for the same reason. Cell (0,0) starts highlighted,
                                // which matches cur_sel_index starting at 0.
                                if (i == 0 && j == 0)
                                {
                                    border_charting_widget.Margin = new Thickness(3, 3, 0, 3);
                                    border_charting_widget.SetBorderBrushKey("PalleteBrush.9");
                                }
                                else if (i == 0 && j == 1)
                                {
                                    border_charting_widget.Margin = new Thickness(3);
                                }
                                else if (i == 1 && j == 0)
                                {
                                    border_charting_widget.Margin = new Thickness(3, 0, 0, 3);
                                }
                                else
                                {
                                    border_charting_widget.Margin = new Thickness(3, 0, 3, 3);
                                }
                                border_charting_widget.BorderThickness = new Thickness(1);
                                border_charting_widget.Child = charting_widget;
                                this.list_all_border.Add(border_charting_widget);

                                // A Preview handler sees the click before the chart itself does,
                                // so clicking anywhere in a chart selects its cell.
                                charting_widget.PreviewMouseLeftButtonDown += charting_widget_PreviewMouseLeftButtonDown;

                                this.gird.Children.Add(border_charting_widget);
                                Grid.SetRow(border_charting_widget, i);
                                Grid.SetColumn(border_charting_widget, j);
                            }

                            //绑定相应的图表组，即束缚
                            this._dic_chart_group_to_group.Add(charting_widget_trend, charting_widget_candle);  //Keys-Value映射
                            // The reverse entry lets trend_and_candle_change swap in either
                            // direction, candle to trend as well as trend to candle.
                            this._dic_chart_group_to_group.Add(charting_widget_candle, charting_widget_trend); //Value-Keys映射
                        }
                    }

                    // Focus is given only after all cells are built, and only to the initially
                    // visible trend chart.
                    if (charting_widget1 != null)
                    {
                        charting_widget1.Focus();
                    }

                    this.is_first_init = false;
                }
            };


            //改变多周期图的列数
            this.Combox.BtnToggle.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    // The layout picker and its handler are created on the first click only; later
                    // clicks reuse them.
                    if (this.layout == null)
                    {
                        this.layout = new layoutSelector(false, 2);
                        layout.layoutchanged += (o, e2) =>
                        {
                            // The picker reports columns and rows. 2×1 means two charts side by
                            // side, 1×2 means two charts stacked, and anything else is treated as
                            // four charts.
                            int col = layout.layout.col;
                            int row = layout.layout.row;
                            string acc = DataService.Current.auth_info.UserAccount;
                            // The same per-user settings folder is used by save and load. It is
                            // created on demand so that the INI write has a target.
                            string index_setting_path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + acc + "\\index_setting\\";
                            if (!System.IO.Directory.Exists(index_setting_path))
                            {
                                System.IO.Directory.CreateDirectory(index_setting_path);
                            }

                            string file_name_path = index_setting_path + "MutilPeriod.ini";

                            // Side-by-side mode sets row 1 to zero height and gives both columns
                            // equal star widths. Save later detects this mode by that zero row.
                            if (col == 2 && row == 1)
                            {
                                ini_file.WritePrivateProfileString("Config", "MutilCount", "2", file_name_path);

                                this.gird.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Pixel);
                                this.gird.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Star);
                                this.gird.ColumnDefinitions[1].Width = new GridLength(50, GridUnitType.Star);

                                Bratenor.Current.SendAction("", "", "多周期图.二图模式", Bratenor.input_mode_type.click, "左右");
                                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.MouseLeft, BratenorUserInput.Button,
                                    BratenorBurying.WeldalioBuryingModule_MariginalModuleKline_Button_KlineMinute, "2", "多周期图");
                            }
                            else if (col == 1 && row == 2)
                            {
                                // Stacked mode restores both rows and sets column 1 to zero width.
                                // Column 0 is not reset here.
                                ini_file.WritePrivateProfileString("Config", "MutilCount", "1_2", file_name_path);

                                this.gird.RowDefinitions[0].Height = new GridLength(50, GridUnitType.Star);
                                this.gird.RowDefinitions[1].Height = new GridLength(50, GridUnitType.Star);
                                this.gird.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);

                                Bratenor.Current.SendAction("", "", "多周期图.二图模式", Bratenor.input_mode_type.click, "上下");
                                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.MouseLeft, BratenorUserInput.Button,
                                    BratenorBurying.WeldalioBuryingModule_MariginalModuleKline_Button_KlineMinute, "2", "多周期图");
                            }
                            else
                            {
                                // Four-chart mode restores every row and column to equal 50*
                                // shares. The INI value "4" is also load's default.
                                this.gird.RowDefinitions[0].Height = new GridLength(50, GridUnitType.Star);
                                this.gird.RowDefinitions[1].Height = new GridLength(50, GridUnitType.Star);
                                this.gird.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Star);
                                this.gird.ColumnDefinitions[1].Width = new GridLength(50, GridUnitType.Star);

                                ini_file.WritePrivateProfileString("Config", "MutilCount", "4", file_name_path);

                                Bratenor.Current.SendAction("", "", "多周期图.四图模式", Bratenor.input_mode_type.click, "");
                                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.MouseLeft, BratenorUserInput.Button,
                                    BratenorBurying.WeldalioBuryingModule_MariginalModuleKline_Button_KlineMinute, "4", "多周期图");
                            }

                            // Appends the settings file to the upload list. Any exception is
                            // swallowed, so a failure here never stops the popup from closing.
                            try
                            {
                                UsersDirectoryManager.instance.uploadfiles += "index_setting\\MutilPeriod.ini";
                            }
                            catch (System.Exception)
                            {
                            	
                            }
                           
                            // Marks the tab as chosen and closes the popup once a layout is
                            // applied.
                            this.tab_item.IsChecked = true;
                            popup.IsOpen = false;
                        };
                        // Positions the popup just below the toggle button, shifted 55 pixels left
                        // and 2 pixels down. This runs once, when the picker is created.
                        popup.Child = this.layout;
                        popup.VerticalOffset += 2;
                        popup.HorizontalOffset += -55;
                        popup.PlacementTarget = this.Combox.BtnToggle;
                        popup.Placement = PlacementMode.Bottom;
                    }

                    // Each time it opens, the picker is reset to show a 2×2 selection, whatever
                    // layout is currently active.
                    this.layout.layout = new layoutInfo(2, 2);

                    // StaysOpen starts true and is set back to false by the timer, so the popup
                    // does not close straight away.
                    popup.StaysOpen = true;
                    popup.IsOpen = true;

                    // Restarting the timer gives a full 250 ms from every open.
                    timer.Stop();
                    timer.Start();
                    // Marking the event handled keeps the toggle button from processing this click
                    // itself.
                    e.Handled = true;
                };

            //Cbas用户行为分析
            this.Combox.title.MouseLeftButtonDown += new MouseButtonEventHandler(delegate(object sender, MouseButtonEventArgs e)
            {
                // The user-behaviour action is sent only when the title's parent split button is
                // not already selected.
                Split_Button pagelist = (sender as Label).Parent as Split_Button;
                if (pagelist != null && false == pagelist.is_selected)
                {
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.MouseLeft, BratenorUserInput.Button,
                        BratenorBurying.WeldalioBuryingModule_MariginalModuleKline_Button_KlineMinute, "多周期图");
                }
            });
        }

        /// <summary>
        /// The grid becoming visible restores settings from the INI file; the grid becoming hidden
        /// writes them back.
        /// </summary>
        void MutilPeirodStockGird_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.load(); 
            }
            else
            {
                this.save();
            }
        }

        /// <summary>
        /// A theme colour change re-reads the module border brush and copies the resources to the
        /// button. A language change only copies the resources. Every event is reported as handled.
        /// </summary>
        bool IWeekEventListenerNode.ForwardWeakEvent(Type managerType, object source, EventArgs e)
        {
            if (managerType == typeof(ThemeColorEventMananger))
            {
                base.BorderBrush = Weldalio.Sdk.QuickBrushes.ModuleBorder;
                this.Combox.Resources = this.Resources;
            }
            else if (managerType == typeof(ThemeLanguageEventManager))
            {
                this.Combox.Resources = this.Resources;
            }
            return true;
        }

        /// <summary>
        /// Used only to delay the popup's StaysOpen reset; each open restarts it.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer() { Interval = 250 };
        private Popup popup = new Popup();
        private layoutSelector layout;

        private Widget[][] array_widget;

        public List<Period> perod_list;

        /// <summary>
        /// The trend and candle charts of one cell share the section MutilPeriod_&lt;cell&gt;. The
        /// trend chart writes its indicator and whether it is visible, and the candle chart writes
        /// its period and indicator. The layout mode goes under Config/MutilCount. Any exception is
        /// swallowed.
        /// </summary>
        public void save()
        {
            try
            {
                string acc = DataService.Current.auth_info.UserAccount;
                string index_setting_path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + acc + "\\index_setting\\";
                if (!System.IO.Directory.Exists(index_setting_path))
                {
                    System.IO.Directory.CreateDirectory(index_setting_path);
                }

                string file_name_path = index_setting_path + "MutilPeriod.ini";

                // Only widgets that have a cell number are saved. That covers all eight created in
                // the first build.
                foreach (var one_widget in this.list_all_widget)
                {
                    int index = -1;
                    if (this._dic_chart_group_to_index.TryGetValue(one_widget, out index))
                    {
                        string str_header = "MutilPeriod_" + index.ToString();
                        // The family decides which keys a widget writes. A widget of any other
                        // family writes nothing.
                        if ((one_widget as IChartFamilySettable).family == chart_family.FamilyTraditional)
                        {
                            //存储相应的特征
                            ini_file.WritePrivateProfileString(str_header, "TrendSelectIndex", (one_widget as IChartGroupConfigurable).select_index_name, file_name_path);
                            // IsShowTrend is written only by the trend chart, and load uses its
                            // inverse for the candle chart of the same cell.
                            if (one_widget.IsVisible)
                            {
                                ini_file.WritePrivateProfileString(str_header, "IsShowTrend", "True", file_name_path);
                            }
                            else
                            {
                                ini_file.WritePrivateProfileString(str_header, "IsShowTrend", "False", file_name_path);
                            }
                        }
                        else if ((one_widget as IChartFamilySettable).family == chart_family.FamilyCandle)
                        {
                            // The period is stored as the text from ToString(). Load matches it
                            // against each Period's name in perod_list.
                            ini_file.WritePrivateProfileString(str_header, "CandlePeriod", (one_widget as IPeriodSettable).module_period.ToString(), file_name_path);
                            ini_file.WritePrivateProfileString(str_header, "CandleSelectIndex", (one_widget as IChartGroupConfigurable).select_index_name, file_name_path);
                        }
                    }
                }

                //存储相应的行列个数
                if (this.gird.RowDefinitions[1].Height == new GridLength(0))
                {
                    // A zero-height row 1 means side-by-side mode. This test runs before the
                    // column test, and GridLength(0) compares equal to a zero pixel length.
                    ini_file.WritePrivateProfileString("Config", "MutilCount", "2", file_name_path);
                }
                else if (this.gird.ColumnDefinitions[1].Width == new GridLength(0))
                {
                    ini_file.WritePrivateProfileString("Config", "MutilCount", "1_2", file_name_path);
                }
                else
                {
                    ini_file.WritePrivateProfileString("Config", "MutilCount", "4", file_name_path);
                }

                // Adds the settings file to the upload list, as the layout picker does.
                UsersDirectoryManager.instance.uploadfiles += "index_setting\\MutilPeriod.ini";
            }
            catch (System.Exception)
            {
            	
            }
            
        }


        /// <summary>
        /// Restores the layout mode and then the per-cell settings. Nothing happens when the file
        /// is missing, and any exception leaves the current state as it is.
        /// </summary>
        public void load()
        {
            try
            {
                string acc = DataService.Current.auth_info.UserAccount;
                string file_name_path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + acc + "\\index_setting\\MutilPeriod.ini";
                if (!System.IO.File.Exists(file_name_path))
                {
                    return;
                }


                StringBuilder various_val9 = new StringBuilder(1024);
                // The buffer holds 1024 characters. A missing MutilCount key reads as "4".
                ini_file.GetPrivateProfileString("Config", "MutilCount", "4", various_val9, 1024, file_name_path);

                //读取相应的行列个数
                if (various_val9.ToString() == "2")
                {
                    // For "2", only row 1 is collapsed and columns are left as they are. "1_2"
                    // restores both rows and collapses column 1. Any other value, including the
                    // default "4", restores both rows but does not touch the column widths.
                    this.gird.RowDefinitions[1].Height = new GridLength(0);
                }
                else if (various_val9.ToString() == "1_2")
                {
                    this.gird.RowDefinitions[0].Height = new GridLength(50, GridUnitType.Star);
                    this.gird.RowDefinitions[1].Height = new GridLength(50, GridUnitType.Star);
                    this.gird.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
                }
                else
                {
                    this.gird.RowDefinitions[0].Height = new GridLength(50, GridUnitType.Star);
                    this.gird.RowDefinitions[1].Height = new GridLength(50, GridUnitType.Star);
                }

                string[] keys = null;
                string[] values = null;

                // MutilPeriod_0 is used as a probe. If it has no keys, no cell settings were ever
                // saved, and only the initial trend chart is flagged to take focus.
                ini_file.GetAllKeyValues("MutilPeriod_0", ref keys, ref values, file_name_path);
                if ((keys == null || values == null) || (keys.Length == 0 && values.Length == 0))//为第一次进入此模式或者原先保存的配置文件没有为此模式保存加载设置
                {
                    if (this.first_trend_widget != null)
                    {
                        //强制第一个表格组Focus 分笔框，这样和窗体指标保持了同步
                        (this.first_trend_widget as IChartGroupConfigurable).foucs_return_to_chart_group = true;
                    }
                }
                else
                {
                    // The first chart that ends up visible, in list_all_widget order, gets the
                    // focus flag.
                    Widget first_show_widget = null;
                    foreach (var one_widget in this.list_all_widget)
                    {
                        int index = -1;
                        if (this._dic_chart_group_to_index.TryGetValue(one_widget, out index))
                        {
                            string str_header = "MutilPeriod_" + index.ToString();
                            if ((one_widget as IChartFamilySettable).family == chart_family.FamilyTraditional)
                            {
                                StringBuilder various_val2 = new StringBuilder(1024);
                                ini_file.GetPrivateProfileString(str_header, "TrendSelectIndex", "", various_val2, 1024, file_name_path);
                                // An empty stored indicator name keeps the widget's current
                                // indicator.
                                if (!string.IsNullOrEmpty(various_val2.ToString()))
                                {
                                    (one_widget as IChartGroupConfigurable).select_index_name = various_val2.ToString();
                                }

                                various_val2 = new StringBuilder(1024);
                                ini_file.GetPrivateProfileString(str_header, "IsShowTrend", "", various_val2, 1024, file_name_path);

                                // "True" shows the trend chart; any other value, including a
                                // missing key, hides it.
                                if (various_val2.ToString() == "True")
                                {
                                    one_widget.Visibility = Visibility.Visible;

                                    if (first_show_widget == null)
                                    {
                                        first_show_widget = one_widget;
                                    }
                                }
                                else
                                {
                                    one_widget.Visibility = Visibility.Collapsed;
                                }
                            }
                            else if ((one_widget as IChartFamilySettable).family == chart_family.FamilyCandle)
                            {
                                StringBuilder v2 = new StringBuilder(1024);
                                ini_file.GetPrivateProfileString(str_header, "CandleSelectIndex", "", v2, 1024, file_name_path);
                                if (!string.IsNullOrEmpty(v2.ToString()))
                                {
                                    (one_widget as IChartGroupConfigurable).select_index_name = v2.ToString();
                                }

                                v2 = new StringBuilder(1024);
                                ini_file.GetPrivateProfileString(str_header, "CandlePeriod", "", v2, 1024, file_name_path);
                                // A missing period text leaves the current period. A text that
                                // matches no name in perod_list also changes nothing.
                                if (!string.IsNullOrEmpty(v2.ToString()))
                                {
                                    string period_str = v2.ToString();
                                    foreach (var item in this.perod_list)
                                    {
                                        if (item.name.ToString() == period_str)
                                        {
                                            (one_widget as IPeriodSettable).module_period = item;
                                            break;
                                        }
                                    }
                                }
                                v2 = new StringBuilder(1024);
                                ini_file.GetPrivateProfileString(str_header, "IsShowTrend", "", v2, 1024, file_name_path);
                                // The candle chart reads its cell's trend flag and does the
                                // opposite. For example, MutilPeriod_2 with IsShowTrend=False
                                // collapses cell 2's trend chart and shows its candle chart, so
                                // exactly one chart per cell is visible.
                                if (v2.ToString() == "True")//存储的时候为相反的存储
                                {
                                    one_widget.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    one_widget.Visibility = Visibility.Visible;

                                    if (first_show_widget == null)
                                    {
                                        first_show_widget = one_widget;
                                    }
                                }
                            }
                        }
                    }

                    // Only one chart gets foucs_return_to_chart_group. If no chart was shown, none
                    // is flagged.
                    if (first_show_widget != null)
                    {
                        (first_show_widget as IChartGroupConfigurable).foucs_return_to_chart_group = true;
                    }
                }
            }
            catch (System.Exception)
            {
            	
            }
            
        }

        /// <summary>
        /// 当切换到分周期图时候，需要查找相对应的分周期图，
        /// </summary>
        /// <param name="wg"></param>
        /// <param name="period"></param>
        private void trend_and_candle_change(Widget wg, Period period)
        {
            // A widget with no partner in the map is ignored. Otherwise the widget that raised the
            // event is hidden, and its partner in the same cell is shown and given the period. The
            // partner gets the period in both directions, trend chart as well as candle chart.
            Widget widget_find = null;
            if (this._dic_chart_group_to_group.TryGetValue(wg, out widget_find))
            {
                //先隐藏当前的图表
                wg.Visibility = Visibility.Collapsed;

                //在显示相对应的图表
                widget_find.Visibility = Visibility.Visible;

                //改变相应的周期的改变，只有K线图才和对应
                (widget_find as IPeriodSettable).module_period = period;
            }
        }

        /// <summary>
        /// 移动十字
        /// </summary>
        /// <param name="start_datetime"></param>
        /// <param name="end_datetime"></param>
        private void move_cross(DateTime start_datetime, DateTime end_datetime, Period mouse_over_pack_period, bool can_equal)
        {
            // Only visible charts are updated. Every chart the mouse is not over receives the
            // given date range unchanged.
            foreach (var one_wg in this.list_all_widget)
            {
                if (one_wg.IsVisible)
                {
                    if (one_wg.IsMouseOver)
                    {
                        // The chart under the mouse receives the range only when the start year is
                        // 1. Otherwise it gets the fixed date new DateTime(2, 2, 1) as both start
                        // and end. The last argument passed is always false.
                        if (start_datetime.Year == 1)
                        {
                            (one_wg as IChangeTrendCanldeSettable).move_to_datetime(start_datetime, end_datetime, mouse_over_pack_period, false);
                        }
                        else
                        {
                            (one_wg as IChangeTrendCanldeSettable).move_to_datetime((new DateTime(2, 2, 1)), new DateTime(2, 2, 1), mouse_over_pack_period, false);
                        }
                    }
                    else
                    {
                        (one_wg as IChangeTrendCanldeSettable).move_to_datetime(start_datetime, end_datetime, mouse_over_pack_period, false);
                    }
                }
            }
        }


        /// <summary>
        /// 十字消失和显示
        /// </summary>
        /// <param name="is_show"></param>
        private void show_hide_cross(bool is_show)
        {
            // The cross-line setting goes only to visible charts the mouse is not over, so the
            // chart under the mouse keeps its own state.
            foreach (var one_wg in this.list_all_widget)
            {
                if (one_wg.IsVisible && !one_wg.IsMouseOver)
                {
                    (one_wg as IChartGroupConfigurable).menu_is_show_cross_line = is_show;
                }
            }
        }

        /// <summary>
        /// 选择用户选定的图表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void charting_widget_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int index = -1;
            // A sender that has no cell number, or a click on the cell that is already selected,
            // changes nothing.
            if (this._dic_chart_group_to_index.TryGetValue(sender as Widget, out index))
            {
                if (index >= 0 && index != this.cur_sel_index)
                {
                    // Both borders of the selected cell share its number, so both get the
                    // highlight brush. For example, a click in cell 3 highlights the two borders
                    // of cell 3 and resets the other six.
                    foreach (var one_wg in this.gird.Children)
                    {
                        if (one_wg is Border)
                        {
                            Border border = one_wg as Border;
                            int cur_index = -1;
                            if (this._dic_chart_group_to_index.TryGetValue(border.Child as Widget, out cur_index))
                            {
                                if (cur_index == index)
                                {
                                    border.SetBorderBrushKey("PalleteBrush.9");
                                }
                                else
                                {
                                    border.SetBorderBrushKey("Brush.Border");
                                }
                            }
                        }
                    }

                    // The event is not marked handled, so the chart still receives the click after
                    // the selection changes.
                    this.cur_sel_index = index;
                }
            }
        }

    }

    /// <summary>
    /// Shows the right-hand panel only for securities from a fixed set of exchange markets and
    /// passes each new security on to its two child widgets.
    /// </summary>
    public class MutilRightWidget : Widget, ISecuritySettable
    {
        private Widget bidAskWidget;
        private Widget TransactionWidget;
        /// <summary>
        /// The getter returns Security.bad_value until a security is assigned.
        /// </summary>
        private Security _security = Security.bad_value;

        private DockPanel rightpanel = new DockPanel();

        public MutilRightWidget(ViewableModule parent_module)
            : base(parent_module)
        {
        }

        public Security security
        {
            get
            {
                return this._security;
            }
            set
            {
                // The market test sets the panel's visibility before the value is stored. Listed
                // markets show the panel, and every other market collapses it.
                if (value.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA,
                Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond))
                { rightpanel.Visibility = Visibility.Visible; }
                else
                {
                    rightpanel.Visibility = Visibility.Collapsed;
                }
                // The new value is stored and then assigned to both child widgets through
                // ISecuritySettable.
                this._security = value;
                (bidAskWidget as ISecuritySettable).security = value;
                (TransactionWidget as ISecuritySettable).security = value;
            }
        }

        public override void MarketChanged(string market)
        {

        }

        public override void StartDataFeed()
        {

        }

        public override void StopDataFeed()
        {

        }

    }
}
