/*
 * Builds a WPF page that shows captured network packages from the shared MonitorService in a
 * scrolling list, with a detail pane for the selected package's request and response. The list is
 * virtual: _data_table holds only as many rows as fit on screen, and L_Manger's value picks which
 * absolute package index lands in row 0, so every scroll, resize or service change refills those
 * rows through update_value. Clicking a row stores its absolute index and rebuilds the detail
 * pane, which uses a second 20-row window driven by R_Manger for multi-record responses. Filter
 * changes go to the service on a background task, and the page redraws when the service raises
 * NetworkChanged. Loaded starts the speed timer, status polling and service handlers, and Unloaded
 * stops them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Weldalio;
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Data;
using System.Timers;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The page hands all package storage and filtering to the service and keeps only view state:
    /// the visible row window, the selected absolute index and the filter flags.
    /// </summary>
    class MonitorNetworkPage : UserControl
    {
        #region 私有属性

        /// <summary>
        /// MainPanel is set as the page Content at the end of the constructor. InitView docks the
        /// control bar and status box on top, the counters at the bottom, the package list on the
        /// left and the detail view on the right.
        /// </summary>
        private DockPanel MainPanel = new DockPanel();
        /// <summary>
        /// Holds only ViewRowCount rows, which on_list_size_changed resizes. The rows are reused as
        /// a window over the service's packages rather than one row per package.
        /// </summary>
        private DataTable _data_table = new DataTable();
        private ScrollBar L_ScrollBar = new ScrollBar();
        /// <summary>
        /// Shared by L_ScrollBar through data binding. Its value is the absolute index of the
        /// package shown in list row 0, and its maximum follows the service's package count.
        /// </summary>
        private MonitorScrollBarManger L_Manger = new MonitorScrollBarManger();
        private Label _reply_total_time;
        private Label _reply_average_time;
        private DataGrid PackageList;
        /// <summary>
        /// A single shared instance, so the counts, filters and packages seen here are the same
        /// ones other users of MonitorService see.
        /// </summary>
        private MonitorService _service = MonitorService.instance;
        /// <summary>
        /// Absolute package index of the selected row, not a grid row number. -1 means nothing is
        /// selected, and Filter and the clear button reset it to that.
        /// </summary>
        private int _selected_index = -1;
        /// <summary>
        /// Number of list rows that fit in the grid's height, set in on_list_size_changed. Until
        /// the first resize it is 0, so update_value and ClearData touch no rows.
        /// </summary>
        private int ViewRowCount;
        /// <summary>
        /// Non-null only while a polling loop runs. StartStatusPolling checks it to avoid a second
        /// loop, and Unloaded cancels it and sets it back to null.
        /// </summary>
        private System.Threading.CancellationTokenSource _status_polling;

        private Label ReplyCountLab = new Label
        {
            Content = "0",
            Margin = new Thickness(0, 0, 5, 0),
            VerticalAlignment = VerticalAlignment.Center,
        };

        private Label PushCountLab = new Label
        {
            Content = "0",
            Margin = new Thickness(0, 0, 5, 0),
            VerticalAlignment = VerticalAlignment.Center,
        };

        private Label ResponseTotalSizeLab = new Label
        {
            Content = "0 KB",
            Margin = new Thickness(0, 0, 5, 0),
            VerticalAlignment = VerticalAlignment.Center,
        };

        private Label SpeedLab = new Label
        {
            Content = "0 kbps",
            Margin = new Thickness(0, 0, 5, 0),
            VerticalAlignment = VerticalAlignment.Center,
        };

        //保存总数据包的大小，用来计算下载速度
        private UInt64[] _total_size = new UInt64[3];

        ComboBox FilterCombo;
        WeldalioWindow sub_window;
        TextBox sub_box = new TextBox { IsReadOnly = true };
        List<string> info_list = new List<string>();
        /// <summary>
        /// Cleared by the subscription window's stop button to freeze appending. It is reset to
        /// true when that window closes.
        /// </summary>
        bool IsCanUpdate = true;
        /// <summary>
        /// At most one of IsCheckedReq and IsCheckedPush is true, because each checkbox's click
        /// handler clears the other flag before toggling its own. Both are passed to DoFilter.
        /// </summary>
        bool IsCheckedReq = false;
        bool IsCheckedPush = false;
        /// <summary>
        /// Static, so the checkbox on any one page sets the value that the static
        /// BratenorSendRightNow property returns for every caller.
        /// </summary>
        static bool _BratenorSendRightNow = false;
        // 请求包信息[表格]
        DataGrid ReqInfoDataGrid = new DataGrid
        {
            Margin = new Thickness(0, 0, 0, 10),
            IsReadOnly = true,
            MinColumnWidth = 120,
            HeadersVisibility = DataGridHeadersVisibility.None,
        };

        // 回应包信息[表格]
        UserControl DetailResponseView = new UserControl();
        // 回应包信息[表格]
        DataGrid ResponseDataGrid = new DataGrid { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Disabled };
        /// <summary>
        /// Has RMaxCount placeholder rows whose columns are rebuilt for each selected response.
        /// UpdateResponseData copies records from ResponseDataList into these rows as R_Manger
        /// scrolls.
        /// </summary>
        DataTable ResponseDataTable = new DataTable();
        List<Dictionary<uint, object>> ResponseDataList = new List<Dictionary<uint, object>>();
        MonitorScrollBarManger R_Manger = new MonitorScrollBarManger();
        ScrollBar R_ScrollBar = new ScrollBar();
        /// <summary>
        /// Row count of the response window. It matches R_Manger.viewport_size, which
        /// InitRseponseManger sets to 20.
        /// </summary>
        int RMaxCount = 20;
        Label ResponseCountLab = new Label { Content = "" };

        // 当前状态
        TextBox status_box = new TextBox { Height = 64, IsReadOnly = true };

        // 请求与回应分类
        Dictionary<int, string> ReplyTypeStrDic = new Dictionary<int, string>
        {
            {-1, "全部"},
            {200, "基础实时"},
            {201, "财务实时"},
            {202, "计算实时"},
            {4, "成交明细"},
            {220, "逐笔明细"},
            {6, "市场排名"},
            {7, "板块排名"},
            {8, "键盘精灵"},
            {9, "模块查找"},
            {10, "价量分布"},
            {1505, "埋点C10"},
            {1507, "埋点行为"},
            {1508, "埋点硬件"},
            {1600, "爱问财"},
            {1701, "短线精灵"},
            {210, "日k基础"},
            {213, "日k特殊"},
            {212, "日k计算"},
            {207, "基础分时"},
            {209, "时间轴"},
            {260, "市场检查"},
            {30, "资金流向"},
            {31, "集合竞价"},
            {101, "资讯文件"},
            {102, "板块"},
            {1000, "资讯树"},
            {1001, "资讯列表"},
            {1002, "地雷历表"},
            {1003, "地雷实表"},
            {1005, "地雷历详"},
            {1006, "地雷实详"},
            {1007, "URL资讯"},
            {1008, "利空股票"},
            {32, "静态数据"},
        };

        //推送分类
        Dictionary<string, int> PushTypeStrDic = new Dictionary<string, int>
        {
            {"实时", 10001},
            {"分时", 10101},
            {"成交明细", 10121},
            {"逐笔明细", 10201},
            {"集合竞价", 10122},
            {"短线精灵", 1700},
            {"市场通知", 10124},
        };

        #endregion
        public MonitorNetworkPage()
        {
            // InitView must run before anything can raise Filter or size events, because they use
            // FilterCombo, PackageList and _data_table, which it creates.
            InitView();
            InitRseponseManger();
            Task.Factory.StartNew(() =>
            {
                // Starts the service with no request or push flag and -1 ids, the same values
                // Filter sends for the "全部" entry with both checkboxes off.
                _service.DoFilter(IsCheckedReq, IsCheckedPush, -1, -1);
            });

            // loaded reads the current package count, starts polling and attaches the service
            // handlers. It runs again on every later Loaded, which is why those steps undo
            // themselves first.
            Loaded += loaded;

            //计算当前下载速度
            Timer timer = new Timer { Interval = 1000 };
            timer.Elapsed += (object sender, ElapsedEventArgs e) => 
            {
                _total_size[0] = _total_size[1];
                _total_size[1] = _total_size[2];
                _total_size[2] = _service.network_response_total_size;
                // The three samples are one second apart, so [2] minus [0] covers two seconds:
                // divide by 2.0 for bytes per second, times 8 for bits, over 1024 for kbps.
                // Example: samples 0, 10240, 20480 give 20480 / 2 * 8 / 1024 = 80 kbps. If the
                // total dropped, for example after a clear, the speed shows 0 instead of a
                // negative value.
                double speed = _total_size[2] > _total_size[0] ? (_total_size[2] - _total_size[0]) / 2.0 * 8 / 1024 : 0;

                // Elapsed runs on a thread-pool thread, so the label is set through the
                // dispatcher. The value is computed first and captured by the posted action.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    SpeedLab.Content = speed.ToString("F3") + " kbps";
                }));


            };
            // The timer and the status polling stop on Unloaded and start again on Loaded.
            Loaded += (object sender, RoutedEventArgs args) =>
                {
                    // The timer is also enabled right after the handlers are attached, so it
                    // already runs before the first Loaded; this handler turns it back on after an
                    // Unloaded.
                    timer.Enabled = true;
                };
            Unloaded += (object sender, RoutedEventArgs args) =>
                {
                    timer.Enabled = false;
                    // Cancel only sets the flag that the polling loop checks, so the loop may
                    // finish one more sleep and post one more status update before it stops.
                    _status_polling?.Cancel();
                    _status_polling = null;
                    // Detaching these lets the service stop calling into a page that has left the
                    // visual tree, and loaded attaches them again.
                    _service.NetworkChanged -= on_network_changed;
                    _service.SubscriChanged -= on_subscri_changed;
                };
            timer.Enabled = true;

            Content = MainPanel;
        }

        /// <summary>
        /// Starts at most one background loop per loaded period. Each loop holds its own token
        /// source, so a later loop started after Unloaded and Loaded does not revive an old one,
        /// and cancelling one never touches another.
        /// </summary>
        private void StartStatusPolling()
        {
            if (_status_polling != null)
                return;
            var polling = new System.Threading.CancellationTokenSource();
            _status_polling = polling;
            Task.Factory.StartNew(() =>
            {
                // The loop polls status while the page is loaded. Each pass queues its text
                // update on the UI thread.
                while (!polling.IsCancellationRequested)
                {
                    // Sleeping before the first read means the status box stays empty for the
                    // first half second after Loaded.
                    System.Threading.Thread.Sleep(500);//0.5秒刷新
                    // GetStatusInfo runs on the background thread. Only the resulting string
                    // crosses to the UI thread.
                    var status_string = DataService.Current.Provider.GetStatusInfo();
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        status_box.Text = status_string;
                    }));
                }
            });
        }

        // 初始化回应包逻辑
        private void InitRseponseManger()
        {
            // Sets up the response-table scroll bar the same way InitView sets up L_ScrollBar:
            // visibility, value, viewport and maximum are bound to R_Manger, and value is two-way
            // so dragging the bar updates the manager.
            R_ScrollBar.DataContext = R_Manger;
            R_ScrollBar.Orientation = Orientation.Vertical;
            R_ScrollBar.SmallChange = 1;

            Binding sb = new Binding("visibility");
            R_ScrollBar.SetBinding(ScrollBar.VisibilityProperty, sb);

            sb = new Binding("value") { Mode = BindingMode.TwoWay };
            R_ScrollBar.SetBinding(ScrollBar.ValueProperty, sb);

            sb = new Binding("viewport_size");
            R_ScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, sb);

            sb = new Binding("maximum");
            R_ScrollBar.SetBinding(ScrollBar.MaximumProperty, sb);
            R_ScrollBar.ValueChanged += (object sender, RoutedPropertyChangedEventArgs<double> e) => 
            {
                // Any value change, from dragging or from R_Manger.prior/next on the wheel,
                // refills the 20 response rows starting at the new record index.
                UpdateResponseData((int)e.NewValue);
            };
            // Matches RMaxCount, so the bar's thumb covers the 20 rows the response table shows.
            R_Manger.viewport_size = 20;
        }

        /// <summary>
        /// Copies up to RMaxCount records, starting at record begin, into the fixed rows of
        /// ResponseDataTable. Example: with RMaxCount 20, begin 40 and actual_maximum 50, ishow is
        /// 10, so rows 0 to 9 get records 40 to 49. A negative begin does nothing.
        /// </summary>
        private void UpdateResponseData(int begin)
        {
            if (begin < 0)
                return;
            var ishow = Math.Min(RMaxCount, R_Manger.actual_maximum - begin);
            for (int i = 0; i < ishow; i++)
            {
                // Extra guard against running past the record list if actual_maximum is larger
                // than what ishow was computed from.
                if (i + begin >= R_Manger.actual_maximum)
                    break;
                var dic = ResponseDataList[i + begin];
                foreach (DataColumn column in ResponseDataTable.Columns)
                    ResponseDataTable.Rows[i][column] = DBNull.Value;
                foreach(var key in dic.Keys)
                {
                    // The row is blanked first, so a field that a record lacks shows empty.
                    ResponseDataTable.Rows[i][key.ToString()] = dic[key];
                }
            }
        }

        /// <summary>
        /// Builds the whole page layout once. Several handlers here capture local controls, such as
        /// the two checkboxes, so they stay reachable only through those closures.
        /// </summary>
        private void InitView()
        {
            #region 控制面板

            var ControlPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };

            var btn1 = new NomalBtn
            {
                Content = "停止",
                Margin = new Thickness(5, 0, 5, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };

            btn1.Click += (object sender, RoutedEventArgs e) =>
            {
                // The button text doubles as its state. "停止" means capture is on and a click turns
                // it off; any other text turns capture on again.
                NomalBtn btn = sender as NomalBtn;

                if ((btn.Content as string) == "停止")
                {
                    _service.enable_network_monitor(false);
                    btn.Content = "开启";
                }
                else
                {
                    _service.enable_network_monitor(true);
                    btn.Content = "停止";
                }
            };
            ControlPanel.Children.Add(btn1);

            var btn2 = new NomalBtn
            {
                Content = "清空",
                Margin = new Thickness(5, 0, 5, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };

            btn2.Click += (object sender, RoutedEventArgs e) =>
            {
                // After clearing the service, the selection is reset and the visible rows are
                // blanked, because _data_table keeps its last values until it is written again.
                _service.clear_network_package();
                _selected_index = -1;
                ClearData(ViewRowCount);
            };
            ControlPanel.Children.Add(btn2);

            var btn3 = new NomalBtn
            {
                Content = "内部订阅",
                Margin = new Thickness(5, 0, 5, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };

            // Opens or re-shows the single subscription window; see SubScirbeBtn_Click.
            btn3.Click += SubScirbeBtn_Click;
            ControlPanel.Children.Add(btn3);

            CheckBox ReqCheck = new CheckBox
            {
                Content = "请求",
                Margin = new Thickness(5, 0, 5, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };

            CheckBox PushCheck = new CheckBox
            {
                Content = "推送",
                Margin = new Thickness(5, 0, 5, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };


            ReqCheck.Click += (object sender, RoutedEventArgs args)=>
            {
                // The WPF CheckBox toggles its own IsChecked on click. The handler keeps the bool
                // field in step and unticks the other box so only one kind of package is filtered
                // at a time.
                if (IsCheckedPush)
                {
                    IsCheckedPush = false;
                    PushCheck.IsChecked = false;
                }
                // Filter then sends the new flags to the service and clears the list until the
                // filtered data arrives.
                IsCheckedReq = !IsCheckedReq;
                Filter();
            };

            PushCheck.Click += (object sender, RoutedEventArgs args) =>
            {
                if (IsCheckedReq)
                {
                    IsCheckedReq = false;
                    ReqCheck.IsChecked = false;
                }
                IsCheckedPush = !IsCheckedPush;
                Filter();
            };


            ControlPanel.Children.Add(ReqCheck);
            ControlPanel.Children.Add(PushCheck);

            CheckBox TopCheck = new CheckBox
            {
                Content = "窗口置顶",
                Margin = new Thickness(5, 0, 5, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                IsChecked = true
            };

            TopCheck.Checked += (object sender, RoutedEventArgs e) =>
            {
                // Both Checked and Unchecked send the new state to whoever set TopmostHandler. The
                // initial IsChecked = true is set before the handlers are attached, so no call is
                // made for it.
                if (TopmostHandler != null)
                    TopmostHandler(this, TopCheck.IsChecked.Value);
            };
            TopCheck.Unchecked += (object sender, RoutedEventArgs e) =>
            {
                if (TopmostHandler != null)
                    TopmostHandler(this, TopCheck.IsChecked.Value);
            };
            ControlPanel.Children.Add(TopCheck);

            CheckBox QuickBratenorBox = new CheckBox
            {
                Content = "埋点实时发送",
                Margin = new Thickness(5, 0, 5, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };
            // Writes the static flag, so the setting is shared by every caller of
            // BratenorSendRightNow.
            QuickBratenorBox.Checked += (object sender, RoutedEventArgs args) => _BratenorSendRightNow = true;
            QuickBratenorBox.Unchecked += (object sender, RoutedEventArgs args) => _BratenorSendRightNow = false;
            ControlPanel.Children.Add(QuickBratenorBox);


            var label4 = new Label
            {
                Content = "过滤:",
                Margin = new Thickness(5, 0, 0, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            FilterCombo = new ComboBox
            {
                Focusable = false,
                Margin = new Thickness
                {
                    Left = 0,
                    Top = 0,
                    Right = 5,
                    Bottom = 0
                },
                Width = 90,
            };
            FilterCombo.SetForegroundKey(@"Brush.Macro");


            // Each entry becomes a combo item whose Tag is the request type id from
            // ReplyTypeStrDic, with -1 for the "全部" entry. Filter reads that Tag back as the
            // request id and matches the item text against PushTypeStrDic for the push id.
            foreach (var kv in ReplyTypeStrDic)
            {
                FilterCombo.Items.Add(new ComboBoxItem
                {
                    Content = kv.Value,
                    Focusable = false,
                    IsTabStop = false,
                    Width = 90,
                    Tag = kv.Key,
                });
            }
            // Selecting index 0 here raises no filter, because the SelectionChanged handler is
            // attached only afterward.
            FilterCombo.SelectedIndex = 0;

            FilterCombo.SelectionChanged += (object sedner, SelectionChangedEventArgs e) =>
            {
                Filter();
            };



            ControlPanel.Children.Add(label4);
            ControlPanel.Children.Add(FilterCombo);

            var btn4 = new NomalBtn
            {
                Content = "刷新数据",
                Margin = new Thickness(5, 0, 5, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            btn4.Click += (object sender, RoutedEventArgs e) =>
            {
                // Redraws the list rows starting at the scroll manager's maximum as the first
                // index.
                update_value((int)this.L_Manger.maximum);
            };
            ControlPanel.Children.Add(btn4);

            var label5 = new Label
            {
                Content = GetServerInformation(),
                Padding = new Thickness(0),
                Margin = new Thickness(5, 0, 0, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            label5.SetForegroundKey(@"Brush.Macro");
            ControlPanel.Children.Add(label5);

            var passport_btn = new NomalBtn
            {
                Content = "通行证",
                Margin = new Thickness(5, 0, 5, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            passport_btn.Click += (sender, e) =>
             {
                 // Shows the message only when SavePassportText returns true.
                 if (DataService.Current.service_manager.FindServiceFromType<AuthService>().SavePassportText())
                     MessageBox.Show(@"已保存在用户目录下:passport.txt");
             };
            ControlPanel.Children.Add(passport_btn);


            DockPanel.SetDock(ControlPanel, Dock.Top);
            MainPanel.Children.Add(ControlPanel);

            #endregion

            DockPanel.SetDock(status_box, Dock.Top);

            MainPanel.Children.Add(status_box);

            #region 抓包界面

            var InformationPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left
            };

            var label1 = new Label
            {
                Content = "请求:",
                Margin = new Thickness(5, 0, 0, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            InformationPanel.Children.Add(label1);
            InformationPanel.Children.Add(ReplyCountLab);

            var label2 = new Label
            {
                Content = "推送:",
                Margin = new Thickness(5, 0, 0, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            InformationPanel.Children.Add(label2);
            InformationPanel.Children.Add(PushCountLab);

            var label3 = new Label
            {
                Content = "流量:",
                Margin = new Thickness(5, 0, 0, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            InformationPanel.Children.Add(label3);
            InformationPanel.Children.Add(ResponseTotalSizeLab);

            var label6 = new Label
            {
                Content = "速率:",
                Margin = new Thickness(5, 0, 0, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            InformationPanel.Children.Add(label6);
            InformationPanel.Children.Add(SpeedLab);

            DockPanel.SetDock(InformationPanel, Dock.Bottom);
            MainPanel.Children.Add(InformationPanel);

            DockPanel GridListPanel = new DockPanel();
            PackageList = new DataGrid
            {
                MinWidth = 400,
                HeadersVisibility = DataGridHeadersVisibility.None,
                EnableRowVirtualization = true,
            };

            // Every column is a plain string column. The "index" column holds the absolute package
            // index for each row, and update_selected_index reads it back.
            _data_table.Columns.Add("instance_id");
            _data_table.Columns.Add("type");
            _data_table.Columns.Add("type_id");
            _data_table.Columns.Add("status");
            _data_table.Columns.Add("response_data_type");
            _data_table.Columns.Add("size");
            _data_table.Columns.Add("time");
            _data_table.Columns.Add("index");

            PackageList.AutoGeneratingColumn += (object sender, DataGridAutoGeneratingColumnEventArgs e) =>
            {
                var columns = new DataGridTextColumn
                {
                    Binding = new Binding(e.PropertyName)
                };
                var style = new Style(typeof(TextBlock));
                style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 0, 6, 0)));
                switch (e.PropertyName)
                {
                    case "instance_id":
                        columns.Width = 50;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "type":
                        columns.Width = 36;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "type_id":
                        columns.Width = 70;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "status":
                        columns.Width = 56;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "response_data_type":
                        columns.Width = 65;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "size":
                        columns.Width = 65;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                        break;
                    case "time":
                        columns.Width = 65;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                        break;
                    case "index":
                        columns.Visibility = Visibility.Visible;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                        break;
                }




                columns.ElementStyle = style;
                e.Column = columns;
            };

            PackageList.IsReadOnly = true;
            // The grid's own scroll bar is hidden because the table only ever holds one screen of
            // rows; L_ScrollBar scrolls through the packages instead.
            PackageList.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            PackageList.ItemsSource = _data_table.DefaultView;

            PackageList.SizeChanged += on_list_size_changed;
            PackageList.SelectionMode = DataGridSelectionMode.Single;

            // Changing the selection stores the row's absolute index and rebuilds the detail view,
            // unless it is the same package.
            PackageList.SelectionChanged += (object sender, SelectionChangedEventArgs args) => update_selected_index();
            PackageList.PreviewKeyDown += (object sender, KeyEventArgs e) =>
            {
                if (e.Key == Key.Up)
                {
                    // Arrow Up on the first visible row scrolls the window up one package instead
                    // of leaving the grid. The same absolute index is then read again from the row
                    // that now sits under the cursor.
                    if (PackageList.SelectedIndex == 0)
                    {
                        L_Manger.prior(1);
                        update_selected_index();
                        e.Handled = true;
                    }
                }
                else if (e.Key == Key.Down)
                {
                    // Arrow Down on the last visible row scrolls down one package. ViewRowCount -
                    // 1 is the last row index because the table holds exactly ViewRowCount rows.
                    if (PackageList.SelectedIndex == ViewRowCount - 1)
                    {
                        L_Manger.next(1);
                        update_selected_index();
                        e.Handled = true;
                    }
                }
            };

            DockPanel.SetDock(PackageList, Dock.Left);
            GridListPanel.Children.Add(PackageList);

            //scroll bar

            DockPanel.SetDock(L_ScrollBar, Dock.Right);
            GridListPanel.Children.Add(L_ScrollBar);
            // Same binding set as R_ScrollBar. The two-way value binding lets wheel and key
            // scrolling through L_Manger move the bar, and dragging the bar move L_Manger.
            L_ScrollBar.DataContext = L_Manger;
            L_ScrollBar.Orientation = Orientation.Vertical;
            L_ScrollBar.SmallChange = 1;

            Binding b = new Binding("visibility");
            L_ScrollBar.SetBinding(ScrollBar.VisibilityProperty, b);

            b = new Binding("value") { Mode = BindingMode.TwoWay };
            L_ScrollBar.SetBinding(ScrollBar.ValueProperty, b);


            b = new Binding("viewport_size");
            L_ScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, b);

            b = new Binding("maximum");
            L_ScrollBar.SetBinding(ScrollBar.MaximumProperty, b);

            // Every change of the bar's value refills the visible rows from that absolute index.
            L_ScrollBar.ValueChanged += (object sender, RoutedPropertyChangedEventArgs<double> e) => update_value((int)e.NewValue);
            // The wheel is caught on the panel around the grid, before the grid handles it, so it
            // moves L_Manger rather than the grid's own scroll.
            GridListPanel.PreviewMouseWheel += list_panel_on_preview_mouse_wheel;
            DockPanel.SetDock(GridListPanel, Dock.Left);
            MainPanel.Children.Add(GridListPanel);

            #endregion



            #region detail右侧界面

            var detail_view = new ScrollViewer
            {
                VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto
            };
            var DetailPanel = new StackPanel();

            //请求包信息
            var reqInfoLabel = new Label
            {
                Content = "请求"
            };
            DetailPanel.Children.Add(reqInfoLabel);
            DetailPanel.Children.Add(new Separator());
            DetailPanel.Children.Add(ReqInfoDataGrid);
            //中间放一个表格

            ReqInfoDataGrid.PreviewMouseWheel += (object sender, MouseWheelEventArgs e)=>{
                // The grid would otherwise take the wheel even with nothing to scroll. Marking it
                // handled and raising a fresh MouseWheel on the parent lets the enclosing
                // ScrollViewer scroll the detail pane.
                e.Handled = true;
                MouseWheelEventArgs mouseArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                mouseArg.RoutedEvent = UIElement.MouseWheelEvent;
                mouseArg.Source = sender;
                (((Control)sender).Parent as UIElement).RaiseEvent(mouseArg);
            };

            //回应包信息
            var response_info_dockpanel = new DockPanel
            {
                LastChildFill = false
            };
            var responseInfoLabel = new Label
            {
                Content = "回应"
            };
            //总数量
            DockPanel.SetDock(responseInfoLabel, Dock.Left);
            DockPanel.SetDock(ResponseCountLab, Dock.Left);
            response_info_dockpanel.Children.Add(responseInfoLabel);
            response_info_dockpanel.Children.Add(ResponseCountLab);
            var btn7 = new NomalBtn
            {
                Content = "保存原始数据包"
            };
            btn7.Click += (object sender, RoutedEventArgs args) =>
            {
                SaveRawPackage();
            };
            DockPanel.SetDock(btn7, Dock.Right);
            response_info_dockpanel.Children.Add(btn7);
            DetailPanel.Children.Add(response_info_dockpanel);
            DetailPanel.Children.Add(new Separator());

            // Replaces the instance created in the field initializer. update_detail_view sets its
            // Content to a table view, a text box, a message or null, depending on the response
            // kind.
            DetailResponseView = new UserControl { Margin = new Thickness(0, 0, 0, 30) };
            DetailPanel.Children.Add(DetailResponseView);

            detail_view.Content = DetailPanel;
            DockPanel.SetDock(detail_view, Dock.Right);
            MainPanel.Children.Add(detail_view);

            #endregion
            MainPanel.SetBackgroundKey(@"Brush.Mask");
        }


        private void loaded(object sender, RoutedEventArgs e)
        {
            // Re-reads the count on each load and scrolls to the newest package, which also
            // redraws through the value binding.
            L_Manger.maximum = _service.network_package_count;
            L_Manger.value = L_Manger.maximum;

            StartStatusPolling();

            // These handlers are attached on Loaded and removed on Unloaded, so the service
            // holds at most one of each.
            _service.NetworkChanged -= on_network_changed;
            // Removing before adding keeps a single subscription even if Loaded fires twice
            // without an Unloaded between.
            _service.NetworkChanged += on_network_changed;
            _service.SubscriChanged -= on_subscri_changed;
            _service.SubscriChanged += on_subscri_changed;
        }

        private void on_network_changed()
        {
            // The service event may come from another thread, so the refresh is posted to the UI
            // thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                UpDateDataToUI();
            }));
        }

        private void on_subscri_changed(string info)
        {
                // Text is collected only while the subscription window is visible and not paused.
                // Anything that arrives while it is hidden or paused is dropped, not queued.
                if (sub_box.IsVisible && IsCanUpdate)
                {
                    info_list.Add(info);
                    // Past 100 entries the list is cut to its last 10 and the box text is rebuilt
                    // from them. Example: at 101 entries, RemoveRange(0, 91) leaves entries 91 to
                    // 100. Below that limit each message is appended and the box scrolls to the
                    // end.
                    if (info_list.Count > 100)
                    {
                        string info_ss = string.Empty;
                        info_list.RemoveRange(0, info_list.Count - 10);
                        foreach (var item in info_list)
                        {
                            info_ss += "\n=====================分隔线==========================";
                            info_ss += item;
                        }
                        sub_box.Text = info_ss;
                        sub_box.AppendText(" ");
                    } 
                    else
                    {
                        sub_box.AppendText("\n=====================分隔线==========================");
                        sub_box.AppendText(info);
                        sub_box.ScrollToEnd();
                    }
                }
        }

        // 刷新值
        private void UpDateDataToUI()
        {
            //回调
            bool is_bottom = (int)L_Manger.value == (int)L_Manger.maximum;

            // Follows the newest package: if the view was at the bottom before the count changed,
            // it moves to the new bottom, otherwise it stays put and the same window is redrawn.
            var count = _service.network_package_count;  //在过滤之后，数据可能为0
            L_Manger.maximum = count;
            if (is_bottom)
            {
                L_Manger.value = L_Manger.maximum;
                // When the count is 0 the value may not change, so no ValueChanged would fire to
                // redraw the rows. update_value(0) is called directly instead.
                if ((int)L_Manger.value == 0)
                {
                    update_value(0);
                }
            }
            else
            {
                update_value((int)L_Manger.value);
            }
        }

        //过滤器能是场景
        private void Filter()
        {
            // Resets the scroll range and blanks the rows first, so packages from the old filter
            // are not shown while the service filters on a background task.
            L_Manger.maximum = 0;
            ClearData(ViewRowCount);
            _selected_index = -1;

            int requestid = -1;
            int pushid = -1;
            var comb = FilterCombo.SelectedItem as ComboBoxItem;
            var comboStr = comb.Content.ToString();
            // Example: the "成交明细" item gives request id 4 and, through PushTypeStrDic, push id
            // 10121. "基础实时" gives 200 and -1, since that text is not a push key. "全部" gives -1 and
            // -1.
            requestid = (int)comb.Tag;
            // TryGetValue sets pushid to 0 on a miss, so it is set back to -1 explicitly.
            if (!PushTypeStrDic.TryGetValue(comboStr, out pushid))
            {
                pushid = -1;
            }

            Task.Factory.StartNew(() =>
            {
                _service.DoFilter(IsCheckedReq, IsCheckedPush, requestid, pushid);
            });
        }

        private void ClearData(int Rowcount)
        {
            // Rowcount must not exceed the table's row count. Callers pass ViewRowCount, which
            // on_list_size_changed keeps equal to it.
            for (int i = 0; i < Rowcount; i++)
            {
                _data_table.Rows[i]["instance_id"] = "";
                _data_table.Rows[i]["type"] = "";
                _data_table.Rows[i]["type_id"] = "";
                _data_table.Rows[i]["status"] = "";
                _data_table.Rows[i]["response_data_type"] = "";
                _data_table.Rows[i]["size"] = "";
                _data_table.Rows[i]["time"] = "";
                _data_table.Rows[i]["index"] = "";
            }
        }

        private void SubScirbeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only one subscription window exists at a time. Its Closed handler sets sub_window
            // back to null, so the next click builds a new window instead of showing a closed one.
            if (sub_window == null)
            {
                var dockpanel = new DockPanel();

                var btn = new NomalBtn { Content = "终止" };
                btn.Click += (object sender2, RoutedEventArgs e2) =>
                {
                    // The button pauses or resumes appending in on_subscri_changed, and its text
                    // shows the action the next click will take.
                    IsCanUpdate = !IsCanUpdate;
                    var pbtn = sender2 as NomalBtn;
                    if (pbtn != null)
                    {
                        pbtn.Content = IsCanUpdate ? "终止" : "启动";
                    }
                };
                dockpanel.Children.Add(btn);
                DockPanel.SetDock(btn, Dock.Top);
                // A new box replaces the field, so on_subscri_changed writes into the box in the
                // current window.
                sub_box = new TextBox { IsReadOnly = true };

                dockpanel.Children.Add(sub_box);
                DockPanel.SetDock(sub_box, Dock.Top);
                sub_window = new WeldalioWindow(false, false)
                {
                    Height = 385,
                    Width = 460,
                    Title = "内部订阅",
                    Owner = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this),
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    ResizeMode = ResizeMode.NoResize,
                    Content = dockpanel
                };


                sub_window.Closed += (object sender2, EventArgs e2) =>
                {
                    sub_window = null;
                    // Resets the pause, so a window opened later starts appending right away.
                    IsCanUpdate = true;
                };
            }

            sub_window.Show();
        }

        //list 滚轮事件
        private void list_panel_on_preview_mouse_wheel(object sender, MouseWheelEventArgs e)
        {
            // Positive delta (wheel up) moves the window 3 packages toward the start, negative
            // moves 3 toward the end. The rows are redrawn through the bound value's ValueChanged.
            if (e.Delta > 0)
                L_Manger.prior(3);
            else if (e.Delta < 0)
                L_Manger.next(3);


            // When the value equals actual_maximum, the selection is left as it is and the event
            // is not marked handled.
            if (L_Manger.value == L_Manger.actual_maximum)
                return;

            // Maps the stored absolute index back to a grid row. Example: _selected_index 42,
            // value 40 and ViewRowCount 10 select row 2. An index outside the window clears the
            // grid selection but keeps _selected_index.
            if (_selected_index >= L_Manger.value &&
                _selected_index < L_Manger.value + ViewRowCount)
            {
                PackageList.SelectedIndex = (int)(_selected_index - L_Manger.value);
            }
            else
            {
                PackageList.SelectedIndex = -1;
            }
            e.Handled = true;
        }

        //行高确定
        private void on_list_size_changed(object sender, SizeChangedEventArgs e)
        {
            // Uses 20 as the row height until a DataGridRow exists in the visual tree, then the
            // real height of the first row found.
            double row_height = 20;
            var row = Helpers.get_first_visual_child<DataGridRow>(this);
            if (row != null)
            {
                row_height = row.ActualHeight;
            }

            // Truncates, so a partly visible row is not counted. Example: 410 pixels with 20-pixel
            // rows give 20 rows.
            ViewRowCount = (int)(e.NewSize.Height / row_height);

            // Adds or removes rows so _data_table holds exactly ViewRowCount rows, which
            // update_value, ClearData and the arrow-key handler rely on.
            while (_data_table.Rows.Count < ViewRowCount)
            {
                _data_table.Rows.Add();
            }

            while (_data_table.Rows.Count > ViewRowCount)
            {
                _data_table.Rows.RemoveAt(_data_table.Rows.Count - 1);
            }

            L_Manger.viewport_size = ViewRowCount;
            // The viewport follows the new row count and the rows are refilled from the current
            // first index.
            update_value((int)L_Manger.value);
        }

        /// <summary>
        /// Maps the selected grid row to an absolute package index through its "index" cell. A
        /// blank row fails to parse and is ignored, as is a re-selection of the same package, so
        /// the detail pane is not rebuilt needlessly.
        /// </summary>
        private void update_selected_index()
        {
            if (PackageList.SelectedIndex < 0)
                return;
            var pSelectedItem = PackageList.SelectedItem as DataRowView;
            var str = pSelectedItem["index"].ToString();
            int index = -1;
            if (!int.TryParse(str, out index))
                index = -1;
            if (index == -1 || index == _selected_index)
                return;

            _selected_index = index;
            update_detail_view(_selected_index);
        }


        //更新组件信息
        private void update_value(int begin)
        {
            // Fills list row i with package begin + i and writes that absolute index into the
            // "index" column. Example: ViewRowCount 10, begin 95 and actual_maximum 100 give iShow
            // 5, so rows 0 to 4 show packages 95 to 99.
            if (begin < 0)
                return;

            var iShow = Math.Min(ViewRowCount, L_Manger.actual_maximum - begin);
            int i = 0;
            for (; i < iShow; i++)
            {
                if (i + begin >= L_Manger.actual_maximum)
                    break;
                var pft = _service.get_network_package_at(i + begin);

                _data_table.Rows[i]["instance_id"] = pft.instance_id;
                _data_table.Rows[i]["type"] = pft.type_string;
                _data_table.Rows[i]["type_id"] = pft.type_id_string;
                _data_table.Rows[i]["status"] = pft.status_string;
                _data_table.Rows[i]["response_data_type"] = pft.response_data_type_string;
                _data_table.Rows[i]["size"] = pft.size_string;
                _data_table.Rows[i]["time"] = pft.time_string;
                _data_table.Rows[i]["index"] = (i + begin).ToString();
            }

            for (; i < iShow; i++)
            {
                _data_table.Rows[i]["instance_id"] = "";
                _data_table.Rows[i]["type"] = "";
                _data_table.Rows[i]["type_id"] = "";
                _data_table.Rows[i]["status"] = "";
                _data_table.Rows[i]["response_data_type"] = "";
                _data_table.Rows[i]["size"] = "";
                _data_table.Rows[i]["time"] = "";
                _data_table.Rows[i]["index"] = "";
            }

            // The counters are refreshed on every redraw. The size divides by 1000, truncating,
            // before " KB" is added.
            ReplyCountLab.Content = _service.network_reply_package_count;
            PushCountLab.Content = _service.network_push_package_count;
            ResponseTotalSizeLab.Content = _service.network_response_total_size / (UInt64)1000 + " KB";
        }

        private void update_detail_view(int index)
        {
            // An index at or past the current package count, possible after a clear or refilter,
            // leaves the detail pane as it was.
            if (index >= _service.network_package_count)
                return;
            monitor_network_package pft = null;

            pft = _service.get_network_package_at(index);

            //更新请求包
            if (pft.request_package != null)
            {
                // The request table always starts with instance_id and type_id, then one Key/Value
                // row for each entry in the request data.
                var request_table = new DataTable();
                request_table.Columns.Add("Key");
                request_table.Columns.Add("Value");

                var item = request_table.Rows.Add();
                item["Key"] = "instance_id";
                item["Value"] = pft.instance_id;

                item = request_table.Rows.Add();
                item["Key"] = "type_id";
                item["Value"] = pft.type_id;

                foreach (var kv in pft.request_package.data)
                {
                    var _rowitem = request_table.Rows.Add();
                    _rowitem["Key"] = kv.Key;
                    _rowitem["Value"] = kv.Value;
                }

                ReqInfoDataGrid.HeadersVisibility = DataGridHeadersVisibility.All;
                ReqInfoDataGrid.ItemsSource = request_table.DefaultView;
            }
            else
            {
                ReqInfoDataGrid.HeadersVisibility = DataGridHeadersVisibility.None;
                ReqInfoDataGrid.ItemsSource = null;
            }

            if (pft.response_package != null)
            {
                if (pft.response_package is monitor_network_hxfile_response_package)
                {
                    var pdtInfo = (monitor_network_hxfile_response_package)pft.response_package;

                    var ResponseView = new StackPanel();

                    var tableP = new DockPanel { Margin = new Thickness(0, 0, 20, 0) };

                    // A new grid is made for each selection, and the shared R_ScrollBar is moved
                    // into a new DockPanel. A WPF element can have only one parent, so the bar is
                    // taken out of the previous one first.
                    ResponseDataGrid = new DataGrid { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Disabled };

                    DockPanel.SetDock(R_ScrollBar, Dock.Right);
                    DockPanel.SetDock(ResponseDataGrid, Dock.Right);

                    if (R_ScrollBar.Parent != null)
                        (VisualTreeHelper.GetParent(R_ScrollBar) as DockPanel).Children.Remove(R_ScrollBar);

                    if (ResponseDataGrid.Parent != null)
                        (VisualTreeHelper.GetParent(ResponseDataGrid) as DockPanel).Children.Remove(ResponseDataGrid);

                    tableP.Children.Add(R_ScrollBar);
                    tableP.Children.Add(ResponseDataGrid);

                    ResponseDataGrid.PreviewMouseWheel += (object sender, MouseWheelEventArgs e) =>
                    {
                        if (e.Delta > 0)
                            R_Manger.prior(3);
                        else if (e.Delta < 0)
                            R_Manger.next(3);

                        e.Handled = true;
                    };

                    ResponseDataGrid.AutoGeneratingColumn += (object sender, DataGridAutoGeneratingColumnEventArgs e) =>
                    {
                        var columns = new DataGridTextColumn
                        {
                            Binding = new Binding(e.PropertyName),
                        };

                        // Each column name is a field id written as text, because
                        // ResponseDataTable columns are created from uint keys, so it converts
                        // back to a number. The header shows the field's UniqueName followed by
                        // the id in brackets.
                        var intValue = Convert.ToUInt32(e.PropertyName);
                        var style = new Style(typeof(TextBlock));
                        style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 0, 6, 0)));
                        // Ids 5, 55, 3516 and 3517 are left-aligned; every other field is
                        // right-aligned.
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, intValue == 5 || intValue == 55 || intValue == 3516 || intValue == 3517 ? TextAlignment.Left : TextAlignment.Right));



                        columns.Header = string.Format("{0}[{1}]", QuoteField.FromID(intValue).UniqueName, intValue);
                        columns.ElementStyle = style;
                        e.Column = columns;
                    };

                    // Rows, columns and records from the previous response are cleared before the
                    // new layout is built.
                    ResponseDataTable.Rows.Clear();
                    ResponseDataTable.Columns.Clear();
                    ResponseDataList.Clear();

                    var field_list = new List<uint>();
                    foreach (Dictionary<uint, object> dicTemp in pdtInfo.data)
                    {
                        field_list.AddRange(dicTemp.Keys);
                    }
                    // Columns are the union of keys over all records, in first-seen order. A
                    // record lacking a field leaves that cell empty, because UpdateResponseData
                    // blanks each row first.
                    field_list = field_list.Distinct().ToList();
                    ResponseDataList = pdtInfo.data.ToList();

                    foreach (uint i in field_list)
                    {
                        ResponseDataTable.Columns.Add(i.ToString());
                    }
                    // Always adds RMaxCount rows, even for fewer records. Rows past the record
                    // count stay blank.
                    for (int i = 0; i < RMaxCount; i++)
                    {
                        ResponseDataTable.Rows.Add();
                    }

                    // Setting the maximum sizes R_ScrollBar to the record count. The first window
                    // is filled directly from record 0 before the grid is bound to the table.
                    R_Manger.maximum = ResponseDataList.Count;
                    ResponseCountLab.Content = "总数：" + ResponseDataList.Count.ToString();
                    UpdateResponseData(0);
                    ResponseDataGrid.ItemsSource = ResponseDataTable.DefaultView;

                    ResponseView.Children.Add(tableP);

                    // Extra fields appear below the record table as a Field/Value grid, labelled
                    // like the column headers.
                    if (pdtInfo.extra_data.Count > 0)
                    {
                        DataGrid extraGrid = new DataGrid { IsReadOnly = true, Margin = new Thickness(0, 10, 0, 0) };
                        extraGrid.PreviewMouseWheel += (object sender, MouseWheelEventArgs e) =>
                        {
                            // Passes the wheel to the parent in the same way as ReqInfoDataGrid,
                            // so the detail ScrollViewer scrolls over this grid.
                            e.Handled = true;
                            MouseWheelEventArgs mouseArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                            mouseArg.RoutedEvent = UIElement.MouseWheelEvent;
                            mouseArg.Source = sender;
                            (((Control)sender).Parent as UIElement).RaiseEvent(mouseArg);
                        };
                        DataTable extra_table = new DataTable();
                        extra_table.Columns.Add("Field");
                        extra_table.Columns.Add("Value");

                        foreach (var kv in pdtInfo.extra_data)
                        {
                            var item = extra_table.Rows.Add();
                            item["Field"] = string.Format("{0}[{1}]", QuoteField.FromID(kv.Key).UniqueName, kv.Key);
                            item["Value"] = kv.Value;
                        }


                        extraGrid.ItemsSource = extra_table.DefaultView;

                        ResponseView.Children.Add(extraGrid);

                    }

                    DetailResponseView.Content = ResponseView;
                }
                else if (pft.response_package is monitor_network_text_response_package)
                {
                    var text = pft.response_package as monitor_network_text_response_package;
                    TextBox pTextBox = new TextBox
                    {
                        Text = text.text,
                        FontSize = 12,
                        BorderThickness = new Thickness(0, 0, 0, 0)
                    };
                    // Plain text responses are shown in a text box. The record count label is
                    // cleared, since there are no records to count.
                    DetailResponseView.Content = pTextBox;
                    ResponseCountLab.Content = "";
                }
                else if (pft.response_package is monitor_network_binary_response_package)
                {

                }
                else
                {
                    // The count label is cleared for unknown formats, text and empty responses.
                    DetailResponseView.Content = "未知格式";
                    // The count label is cleared for unknown formats, text and empty responses
                    // alike.
                    ResponseCountLab.Content = "";
                }
            }
            else
            {
                // With no response package, the detail area and count label are both emptied.
                DetailResponseView.Content = null;
                ResponseCountLab.Content = "";
            }

        }

        /// <summary>
        /// Does nothing when no package is selected, the package has no response, or the dialog is
        /// cancelled. Otherwise it writes each raw chunk in order into one file, replacing any
        /// existing file at that path.
        /// </summary>
        private void SaveRawPackage()
        {
            if (_selected_index < 0)
                return;

            var pft = _service.get_network_package_at(_selected_index);
            if (pft.response_package == null)
                return;

            var sfd = new Microsoft.Win32.SaveFileDialog
            {
                DefaultExt = ".bin",
                Filter = "binary file|*.bin"
            };
            if (sfd.ShowDialog() != true)
                return;

            string path = sfd.FileName;
            try
            {
                using (System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    foreach (var raw in pft.response_package.raw)
                    {
                        file.Write(raw, 0, raw.Length);
                    }
                }
            }
            catch (Exception e)
            {
                // Any I/O failure, such as a locked path or missing rights, is reported in a
                // message box and not rethrown.
                System.Windows.MessageBox.Show("保存失败: " + e.Message);
            }
        }

        private object GetServerInformation()
        {
            var info = DataService.Current.GetServerInfo();

            // A null or empty IP is shown as "网络已断开"; otherwise the label reads IP:port after the
            // prefix.
            if (info.Ip == null || info.Ip == "")
            {
                return "网络已断开";
            }
            return "行情服务器：" + info.Ip + ":" + info.Port;
        }

        public static bool BratenorSendRightNow
        {
            get { return _BratenorSendRightNow; }
        }

        /// <summary>
        /// Set by the host. It is called with this page and the new checkbox state each time the
        /// topmost box changes, and nothing is called while it is null.
        /// </summary>
        public CheckHandler TopmostHandler;

        /// <summary>
        /// Moves the response window 3 records per wheel notch in either direction and marks the
        /// event handled.
        /// </summary>
        private void response_grid_on_preview_mouse_wheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
                R_Manger.prior(3);
            else if (e.Delta < 0)
                R_Manger.next(3);

            e.Handled = true;
        }
    }
}
