/*
 * Builds a packet-capture view that lists request, response and push packets raised by
 * NewProtocol.DataCenter and shows the selected packet's request text and decoded response.
 * Handlers attached in Start add NetworkPackage objects to Packages under _sync, and also to
 * FilterPackages when a filter is active. Scroll and traffic-counter updates are then posted to
 * the UI thread with Dispatcher.BeginInvoke. The left grid is paged by hand: PackageTable keeps
 * exactly ViewRowCount reusable rows, and setting FirstIndex rewrites them from the active list
 * starting at that offset, driven by the L_Manger model bound to L_ScrollBar. Selecting a row
 * reads its Index cell to load the package into the right pane, and export and import move packets
 * through .rq/.rs file pairs.
 */
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Jalsavan.Sdk;
using Weldalio.Bratenor;
using Weldalio.Core.Data;
using System.Windows.Data;
using System.IO;
using System.Windows.Media.Media3D;
using System.Text;
using BratenorData = Weldalio.Bratenor.BratenorData;

namespace Weldalio.Common
{
    /// <summary>
    /// The package lists are touched both by the DataCenter event handlers and by UI event
    /// handlers, and each shown access to them is wrapped in lock(_sync).
    /// </summary>
    class NetWorkPage:UserControl
    {
        /// <summary>
        /// Holds three tabs whose positions matter: 0 is the response table, 1 the Xml text and 2
        /// the timestamp-converted table. UpdateDetailView picks 0 or 1 by index.
        /// </summary>
        WeldalioTabControl ResponseTab { get; } = new WeldalioTabControl();
        /// <summary>
        /// All captured packages in arrival order. When IsFilterCombox is false, the grid's Index
        /// cell is a position in this list.
        /// </summary>
        List<NetworkPackage> Packages = new List<NetworkPackage>();
        /// <summary>
        /// Subset of Packages matching FilterString. It is rebuilt on each filter change and
        /// appended to by the capture handlers; while IsFilterCombox is true, Index cells refer to
        /// positions here instead.
        /// </summary>
        List<NetworkPackage> FilterPackages = new List<NetworkPackage>();
        /// <summary>
        /// Its own vertical scroll bar is hidden in InitDataGrid; paging goes through L_ScrollBar
        /// and FirstIndex instead.
        /// </summary>
        DataGridHotKeyControl PackageGrid = new DataGridHotKeyControl { MinWidth = 400, HeadersVisibility = DataGridHeadersVisibility.Column, EnableRowVirtualization = true, IsReadOnly = true};
        /// <summary>
        /// Always holds ViewRowCount rows, which are reused for each page rather than one row per
        /// package. Rows are added or removed only in PackageGrid_SizeChanged.
        /// </summary>
        readonly DataTable PackageTable = new DataTable();
        readonly ScrollBar L_ScrollBar = new ScrollBar();
        /// <summary>
        /// Scroll model used as L_ScrollBar's DataContext. Its value is treated as the list offset
        /// of the first shown row, and its maximum is set to the active list's count.
        /// </summary>
        readonly MonitorScrollBarManger L_Manger = new MonitorScrollBarManger(); 
        private NomalBtn btn_clear = new NomalBtn { Content = "清空", Margin = new Thickness(10,5,10,5), VerticalAlignment = VerticalAlignment.Center};
        private NomalBtn btn_Stop = new NomalBtn { Content = "停止", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Mirrors the check state into BratenorData.IsSendRightNow through the Checked and Unchecked
        /// handlers.
        /// </summary>
        private CheckBox btn_Bratenor = new CheckBox { Content = "C11立即发送", IsChecked = false, Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Unchecking sets IsFilterRequest, which makes HandleRequested drop new requests; packets
        /// already captured stay in the lists.
        /// </summary>
        private CheckBox btn_request = new CheckBox { Content = "抓取请求包", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center, IsChecked = true };
        /// <summary>
        /// Unchecking sets IsFilterPush, which makes HandlePushed drop new pushes; packets already
        /// captured stay in the lists.
        /// </summary>
        private CheckBox btn_push = new CheckBox { Content = "抓取推送包", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center, IsChecked = true };
        private NomalBtn btn_export = new NomalBtn { Content = "导出", Margin = new Thickness(6, 5, 6, 5), VerticalAlignment = VerticalAlignment.Center, ToolTip = "导出数据包" };
        private NomalBtn btn_import = new NomalBtn { Content = "导入", Margin = new Thickness(6, 5, 6, 5), VerticalAlignment = VerticalAlignment.Center, ToolTip = "导入数据包" };
        private Button SendBtnV2 = new Button { Content = "V2协议发送", Margin = new Thickness(6, 2, 6, 2), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };
        private Button SendBtnV3 = new Button { Content = "V3协议发送", Margin = new Thickness(6, 2, 6, 2), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };
        private ListBox RequestListBox = new ListBox { Width = 400};
        private TextBox RequestStringTextBox = new TextBox { Height = 100, AcceptsReturn = true };
        private TextBlock ReqFlowText = new TextBlock { Text = "--", Padding = new Thickness(5, 0, 5, 0) };
        private TextBlock PushFlowText = new TextBlock { Text = "--", Padding = new Thickness(5, 0, 5, 0) };
        private readonly DataGrid ResponseTableDataGrid = new DataGrid { IsReadOnly = true, };
        private readonly DataGrid responseTimeTableDataGrid = new DataGrid { IsReadOnly = true, };
        private TextBox ResponseXmlTextBox = new TextBox { TextWrapping = TextWrapping.Wrap, IsReadOnly = true };
        private Label FilterLab = new Label { Content = "过滤：", VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center};
        private ComboBox FilterBox = new ComboBox { MinWidth = 150, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 5, 0)};
        /// <summary>
        /// Number of data rows that fit the grid height, computed in PackageGrid_SizeChanged. It
        /// stays 0 until the first size change, so ShowDataToView writes nothing before layout.
        /// </summary>
        int ViewRowCount = 0;
        /// <summary>
        /// Guards Packages, FilterPackages and the FirstIndex redraw against concurrent use by
        /// capture handlers and UI handlers.
        /// </summary>
        private object _sync = new object();
        private string FilterString = string.Empty;
        /// <summary>
        /// Position, in the active list, of the package shown in the detail pane; -1 means none.
        /// UpdateSelectIndex skips reloading when the same position is selected again.
        /// </summary>
        private int CurrentSelectedIndex = -1;
        /// <summary>
        /// Running totals of DataNumberSize for matched responses and for pushes. They are changed
        /// only inside Dispatcher callbacks and are reset by Clear.
        /// </summary>
        private double ReqFlowCalc = 0;
        private double PushFlowCalc = 0;
        /// <summary>
        /// Toggled by btn_Stop; true means the DataCenter handlers are detached.
        /// </summary>
        private bool StopCatch = false;
        private int _FirstIndex = 0;
        /// <summary>
        /// True whenever FilterBox is on an item other than index 0. It decides whether
        /// FilterPackages or Packages is the active list for paging, selection and export.
        /// </summary>
        private bool IsFilterCombox = false;
        private bool IsFilterRequest = false;
        private bool IsFilterPush = false;

        ~NetWorkPage()
        {
            PackageTable.Dispose();
        }

        /// <summary>
        /// Offset into the active list of the first grid row. Setting it clamps and redraws under
        /// _sync. Since C# locks are reentrant, callers already holding _sync (filter change,
        /// Clear) can set it safely.
        /// </summary>
        int FirstIndex
        {
            get
            {
                return _FirstIndex;
            }
            set
            {
                lock (_sync)
                {
                    // Clamps to 0..count-ViewRowCount so the last page is always full. Example:
                    // 100 packages, ViewRowCount 20, value 95 gives Min(95, 80) = 80, so rows show
                    // packages 80..99. With 5 packages and 20 rows, Min gives -15 and Max lifts it
                    // to 0.
                    _FirstIndex = IsFilterCombox ? Math.Max(0, Math.Min(value, FilterPackages.Count - ViewRowCount)) : Math.Max(0, Math.Min(value, Packages.Count - ViewRowCount));
                    ShowDataToView(_FirstIndex, IsFilterCombox ? FilterPackages : Packages);
                }
            }
        }

        /// <summary>
        /// Lays out the page: a toolbar on top, traffic counters at the bottom, the paged package
        /// grid on the left and the request box, send buttons and response tabs on the right.
        /// </summary>
        public NetWorkPage()
        {
            //响应界面定义
            var JsonTabItem = new TabItem { Header = "以Xml展示", Content = ResponseXmlTextBox };
            var XmlTabItem = new TabItem { Header = "以表格展示", Content = ResponseTableDataGrid };
            var ResponseTimeTabItem = new TabItem { Header = "以表格展示（时间戳转换为时间显示）", Content = responseTimeTableDataGrid };
            // The timestamp table is built lazily, only when its tab becomes visible, because the
            // conversion copies and rewrites the whole response table.
            responseTimeTableDataGrid.IsVisibleChanged += TimerTagVisibleChanged;
            // The order of these Add calls fixes the tab indexes that UpdateDetailView relies on:
            // 0 for the table and 1 for the Xml text.
            ResponseTab.Items.Add(XmlTabItem);
            ResponseTab.Items.Add(JsonTabItem);
            ResponseTab.Items.Add(ResponseTimeTabItem);
            var RightDock = new DockPanel { LastChildFill = true};

            var controlDock = new DockPanel { LastChildFill = false };
            controlDock.SetResourceReference(BackgroundProperty, BrushKeys.F3);

            controlDock.AddChild(btn_Stop, Dock.Left);
            controlDock.AddChild(btn_clear, Dock.Left);
            controlDock.AddChild(btn_request,Dock.Left);
            controlDock.AddChild(btn_push, Dock.Left);
            controlDock.AddChild(btn_Bratenor, Dock.Left);
            controlDock.AddChild(btn_export, Dock.Left);
            controlDock.AddChild(btn_import, Dock.Left);
            controlDock.AddChild(FilterBox, Dock.Right);
            controlDock.AddChild(FilterLab, Dock.Right);

            btn_clear.Click += (sender, e) => { Clear(); };

            // Stop detaches the DataCenter handlers; Start detaches and then attaches them again.
            // The button label swaps to match the new state.
            btn_Stop.Click += (sender, e) => 
            {
                if (StopCatch)
                {
                    StopCatch = false;
                    Start();
                    btn_Stop.Content = "停止";
                }
                else
                {
                    StopCatch = true;
                    Stop();
                    btn_Stop.Content = "开启";
                }
            };

            btn_export.Click += BtnExportData;
            btn_import.Click += BtnImportData;
            btn_Bratenor.Checked += Btn_Bratenor_Checked;
            btn_Bratenor.Unchecked += Btn_Bratenor_Unchecked;
            btn_request.Checked += Btn_request_Checked;
            btn_request.Unchecked += Btn_request_Unchecked;
            btn_push.Checked += Btn_Push_Checked;
            btn_push.Unchecked += Btn_Push_Unchecked;
            var BtnV2Dock = new DockPanel { LastChildFill = false };
            // Both buttons dock right, so SendBtnV3, added first, ends up rightmost.
            BtnV2Dock.AddChild(SendBtnV3, Dock.Right);
            BtnV2Dock.AddChild(SendBtnV2, Dock.Right);
            SendBtnV2.Click += SendBtnV2_ClickAsync;
            SendBtnV3.Click += SendBtnV3_ClickAsync;

            // Index 0 means no filter. FilterBox_SelectionChanged compares each item's Content
            // text directly, so these labels double as the filter keys.
            var AllItem = new ComboBoxItem { Content = "全部" };
            var PostPullItem = new ComboBoxItem { Content = "请求" };
            var PushItem = new ComboBoxItem { Content = "推送" };
            var V3ProtocolItem = new ComboBoxItem { Content = "V3协议" };
            AllItem.SetForegroundKey(BrushKeys.DataFieldValue);
            PostPullItem.SetForegroundKey(BrushKeys.DataFieldValue);
            PushItem.SetForegroundKey(BrushKeys.DataFieldValue);
            FilterBox.Items.Add(AllItem);
            FilterBox.Items.Add(PostPullItem);
            FilterBox.Items.Add(PushItem);
            FilterBox.Items.Add(V3ProtocolItem);

            // Adds one item per V2 request type whose Remarks are not "待废弃", labelled
            // "RequestID=Remarks". Packages are matched against this text using their own
            // "RequestId=MarkName".
            foreach (var item in Constants.RequestTypeV2Dictionary)
            {
                if (item.Key.Info.Remarks != "待废弃")
                {
                    var RequestTypeV2Item = new ComboBoxItem { Content = string.Format("{0}={1}", item.Key.RequestID, item.Key.Info.Remarks) };
                    FilterBox.Items.Add(RequestTypeV2Item);
                }
            }
            // The selection is set before the handler is attached, so the initial choice does not
            // trigger a filter pass.
            FilterBox.SelectedIndex = 0;
            FilterBox.SelectionChanged += FilterBox_SelectionChanged;

            var LeftPanle = new DockPanel();
            LeftPanle.AddChild(PackageGrid, Dock.Left);
            LeftPanle.AddChild(L_ScrollBar, Dock.Right);
            // Attached to the panel holding both the grid and the bar, so the wheel pages the list
            // wherever the pointer is over it.
            LeftPanle.PreviewMouseWheel += LeftPanle_PreviewMouseWheel;

            var RightUpPanel = new DockPanel { LastChildFill = true };
            RightUpPanel.SetBackgroundKey(BrushKeys.F3);
            RightUpPanel.AddChild(RequestStringTextBox, Dock.Top);
            RightUpPanel.AddChild(BtnV2Dock, Dock.Top);
            RightUpPanel.AddChild(ResponseTab, Dock.Top);

            var FlowDock = new DockPanel() { LastChildFill = false, Margin = new Thickness(0, 5, 0, 5) };
            FlowDock.SetBackgroundKey(BrushKeys.F3);
            var txt_ReqFlow = new TextBlock { Text = "请求流量统计:", Margin = new Thickness(10, 0, 0, 0) };
            var txt_PushFlow = new TextBlock { Text = "推送流量统计:", Margin = new Thickness(10, 0, 0, 0) };
            txt_ReqFlow.SetForegroundKey(BrushKeys.C2); txt_PushFlow.SetForegroundKey(BrushKeys.C2);
            FlowDock.AddChild(txt_ReqFlow, Dock.Left);
            FlowDock.AddChild(ReqFlowText, Dock.Left);
            FlowDock.AddChild(txt_PushFlow, Dock.Left);
            FlowDock.AddChild(PushFlowText, Dock.Left);

            // Top and bottom children are added before the left and right ones so they span the
            // full width. With LastChildFill, RightUpPanel takes the remaining space.
            RightDock.AddChild(controlDock, Dock.Top);
            RightDock.AddChild(FlowDock, Dock.Bottom);
            RightDock.AddChild(LeftPanle, Dock.Left);
            RightDock.AddChild(RightUpPanel, Dock.Right);

            RightDock.SetResourceReference(BackgroundProperty, BrushKeys.F3);

            InitDataGrid();
            Content = RightDock;
        }

        /// <summary>
        /// Returns a copy of the table whose Field_1 column holds formatted date strings instead of
        /// Unix timestamps. Each Field_1 cell must be convertible to Int64.
        /// </summary>
        private DataTable UpdateDataTable(System.Data.DataTable dataTable)
        {
            // Clone copies only the schema, so Field_1's DataType can still be changed here; a
            // DataColumn's type cannot be changed once the table holds data. This is why the rows
            // are imported only afterwards.
            var tempDt = dataTable.Clone();
            tempDt.Columns["Field_1"].DataType = typeof(string);
            tempDt.Columns["Field_1"].ReadOnly = false;
            var index = tempDt.Columns.IndexOf(tempDt.Columns["Field_1"]);
            foreach (DataRow row in dataTable.Rows)
            {
                tempDt.ImportRow(row);
            }

            // Each cell now holds the timestamp as text. It is parsed back to Int64, converted
            // with WeldalioHelper.UnixTimeStampToDateTime and written over as "yyyy/MM/dd
            // HH:mm:ss".
            foreach (DataRow row in tempDt.Rows)
            {
                var result = WeldalioHelper.UnixTimeStampToDateTime(Convert.ToInt64(row[index])).ToString("yyyy/MM/dd HH:mm:ss");

                row.BeginEdit();
                row[index] = result;
                row.EndEdit();
            }
            return tempDt;
        }


        /// <summary>
        /// Rebuilds the timestamp tab when it becomes visible, from the package at
        /// CurrentSelectedIndex. UpdateDetailView does not touch this grid, so the table is
        /// refreshed only on this visibility change.
        /// </summary>
        private void TimerTagVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if ((bool)args.NewValue)
            {
                if (CurrentSelectedIndex == -1)
                {
                    return;
                }
                int index = CurrentSelectedIndex;
                NetworkPackage item;
                // The package is read under _sync because the capture handlers may change the list
                // concurrently. An index past the end leaves the grid as it is.
                lock (_sync)
                {
                    var currentList = IsFilterCombox ? FilterPackages : Packages;
                    if (index >= currentList.Count)
                    {
                        return;
                    }
                    item = currentList[index];
                }
                if (item.Response == null)
                {
                    responseTimeTableDataGrid.ItemsSource = null;
                    return;
                }
                // Copy keeps the renaming of columns from touching the table returned by the
                // response. Columns are shown under their captions, and a response without Field_1
                // clears the grid.
                var mergedSigleDataTable = item.Response.AsMergedSingleDataTable().Copy();
                if (mergedSigleDataTable.Columns.Contains("Field_1"))
                {
                    mergedSigleDataTable = UpdateDataTable(mergedSigleDataTable);
                    foreach (DataColumn col in mergedSigleDataTable.Columns)
                        col.ColumnName = col.Caption;
                    responseTimeTableDataGrid.ItemsSource = mergedSigleDataTable.DefaultView;
                }
                else
                {
                    responseTimeTableDataGrid.ItemsSource = null;
                }
            }
        }

        private void Btn_Bratenor_Unchecked(object sender, RoutedEventArgs e)
        {
            BratenorData.IsSendRightNow = false;
        }

        private void Btn_Bratenor_Checked(object sender, RoutedEventArgs e)
        {
            BratenorData.IsSendRightNow = true;
        }

        /// <summary>
        /// Rebuilds FilterPackages from all of Packages for the chosen item, then jumps to the end
        /// of the new list. "全部" (index 0) turns filtering off.
        /// </summary>
        private void FilterBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combox = e.Source as ComboBox;
            var item = combox.SelectedValue as ComboBoxItem;
            FilterString = item.Content.ToString();
            lock (_sync)
            {
                FilterPackages.Clear();
                if (FilterBox.SelectedIndex == 0)
                {
                    IsFilterCombox = false;
                    FilterString = string.Empty;
                    L_Manger.maximum = Packages.Count;
                }
                else
                {
                    // "V3协议" keeps packages whose response is DataResponseV3, "请求" keeps those
                    // with a request, and "推送" keeps those without one (pushes). Any other item
                    // keeps requests whose "RequestId=MarkName" text is contained in the item
                    // label; for example, RequestId 5 with MarkName X gives "5=X".
                    foreach (var pack in Packages)
                    {
                        if (FilterString == "V3协议" && pack.Response != null && pack.Response is DataResponseV3)
                        {
                            FilterPackages.Add(pack);
                        }

                        if (FilterString == "请求" && pack.Request != null)
                        {
                            FilterPackages.Add(pack);
                        }
                        else if (FilterString == "推送" && pack.Request == null)
                        {
                            FilterPackages.Add(pack);
                        }
                        else if (pack.Request != null)
                        {
                            if (FilterString.Contains(string.Format("{0}={1}", pack.RequestId, pack.MarkName)))
                            {
                                FilterPackages.Add(pack);
                            }
                        }
                    }
                    IsFilterCombox = true;
                    L_Manger.maximum = FilterPackages.Count;
                }
                // Setting FirstIndex to the maximum clamps it to the last full page. Moving the
                // bar value to the maximum keeps the bar in step, so the view ends on the newest
                // packets.
                FirstIndex = (int)L_Manger.maximum;
                L_Manger.value = L_Manger.maximum;
            }
        }

        private async void SendBtnV2_ClickAsync(object sender, RoutedEventArgs e)
        {
            await NewProtocol.DataCenter.RequestV2(RequestStringTextBox.Text);
        }

        private async void SendBtnV3_ClickAsync(object sender, RoutedEventArgs e)
        {
            // Pressing Enter in a WPF TextBox inserts "\r\n", so line breaks are turned into "\n"
            // before the V3 request is sent. The V2 path sends the text unchanged.
            var requestStr = RequestStringTextBox.Text.Replace("\r\n", "\n");
            await NewProtocol.DataCenter.RequestV3(requestStr);
        }

        private void Btn_request_Unchecked(object sender, RoutedEventArgs e)
        {
            IsFilterRequest = true;
        }

        private void Btn_request_Checked(object sender, RoutedEventArgs e)
        {
            IsFilterRequest = false;
        }

        private void Btn_Push_Unchecked(object sender, RoutedEventArgs e)
        {
            IsFilterPush = true;
        }

        private void Btn_Push_Checked(object sender, RoutedEventArgs e)
        {
            IsFilterPush = false;
        }

        /// <summary>
        /// A positive Delta (wheel up) calls prior and a negative one calls next, each with a step
        /// of 3. The event is left unhandled only when value reaches actual_maximum; otherwise
        /// Handled keeps the grid and bar from scrolling on their own as well.
        /// </summary>
        private void LeftPanle_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
                L_Manger.prior(3);
            if (e.Delta < 0)
                L_Manger.next(3);
            if (L_Manger.value == L_Manger.actual_maximum)
                return;
            e.Handled = true;//屏蔽掉了bar的事件
        }

        // 初始化消息列表
        private void InitDataGrid()
        {
            PackageTable.Columns.Add("ID");
            PackageTable.Columns.Add("类型");
            PackageTable.Columns.Add("业务");
            PackageTable.Columns.Add("状态");
            PackageTable.Columns.Add("结构");
            PackageTable.Columns.Add("大小");
            PackageTable.Columns.Add("回包时长");
            // Holds the package's position in the active list as text. UpdateSelectIndex and
            // BtnExportData read it back, and blank rows leave it empty.
            PackageTable.Columns.Add("Index");
            PackageGrid.AutoGeneratingColumn += (sender, e) =>
            {
                var HeadText = new DataGridColumnHeader { Content = e.PropertyName, HorizontalContentAlignment = HorizontalAlignment.Center, Height = 23 };
                var col = new DataGridTextColumn { Binding = new Binding(e.PropertyName), Header = HeadText };
                var txtstyle = new Style(typeof(TextBlock));
                txtstyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 2, 6, 2)));
                switch (e.PropertyName)
                {
                    case "ID":
                        col.Width = 50;
                        txtstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "类型": col.Width = 50; txtstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center)); break;
                    case "业务": col.Width = 120; txtstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left)); break;
                    case "状态": col.Width = 55; txtstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center)); break;
                    case "结构": col.Width = 60; txtstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center)); break;
                    case "大小": col.Width = 60; txtstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right)); break;
                    case "回包时长": col.Width = 65; txtstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right)); break;
                    case "Index": col.Visibility = Visibility.Visible; txtstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right)); break;
                }
                col.ElementStyle = txtstyle;
                e.Column = col;
            };
            // Row order must stay the page order. The key handler relies on the selected row being
            // at grid index 0 or ViewRowCount-1, and a sort would break that.
            PackageGrid.CanUserSortColumns = false;
            PackageGrid.IsReadOnly = true;
            PackageGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            PackageGrid.ItemsSource = PackageTable.DefaultView;
            PackageGrid.SizeChanged += PackageGrid_SizeChanged;
            PackageGrid.SelectionMode = DataGridSelectionMode.Single;
            PackageGrid.SelectionChanged += (sender, args) =>
            {
                UpdateSelectIndex();
            };
            PackageGrid.PreviewKeyDownAction += PackageGrid_PreviewKeyDownAction;

            // The bar's visibility, value, viewport size and maximum bind by name to L_Manger's
            // properties. Value is TwoWay, so dragging the bar writes back into L_Manger.value.
            L_ScrollBar.DataContext = L_Manger;
            L_ScrollBar.Orientation = Orientation.Vertical;
            L_ScrollBar.SmallChange = 1;
            Binding visibility = new Binding("visibility");
            L_ScrollBar.SetBinding(UIElement.VisibilityProperty, visibility);
            var Value_Binding = new Binding("value");
            Value_Binding.Mode = BindingMode.TwoWay;
            L_ScrollBar.SetBinding(ScrollBar.ValueProperty, Value_Binding);
            var size_Binding = new Binding("viewport_size");
            L_ScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, size_Binding);
            var maximum_Binding = new Binding("maximum");
            L_ScrollBar.SetBinding(ScrollBar.MaximumProperty, maximum_Binding);
            // Each change of the bar's value becomes the new FirstIndex, which clamps it and
            // redraws the page.
            L_ScrollBar.ValueChanged += (sender, e) =>
            {
                FirstIndex = (int)e.NewValue;
            };
        }

        /// <summary>
        /// 键盘上下键切换选中数据包的响应事件函数
        /// </summary>
        /// <param name="hotkeyEnum">无用入参</param>
        /// <param name="o">无用入参</param>
        /// <param name="e">输入键</param>
        private void PackageGrid_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            // At the top row, Up scrolls the list by one instead of moving the selection. The
            // selected row stays at 0, now showing the previous package, and UpdateSelectIndex
            // loads it. Handled stops the grid from also moving its selection.
            if (e.Key == Key.Up && PackageGrid.SelectedIndex == 0)
            {
                L_Manger.prior(1);
                UpdateSelectIndex();
                e.Handled = true;
                return;
            }

            // This is the mirror case at the last visible row: Down scrolls by one and reloads the
            // package now shown in that row.
            if (e.Key == Key.Down && PackageGrid.SelectedIndex == ViewRowCount - 1)
            {
                L_Manger.next(1);
                UpdateSelectIndex();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Recomputes how many rows fit and resizes PackageTable to match. For example, height 483
        /// minus the fixed 23 header leaves 460; with the fallback row height of 23, that gives 20
        /// rows. It then re-clamps FirstIndex so the page is redrawn at the new size.
        /// </summary>
        private void PackageGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            const double HeaderHeight = 23;//不取表格头的实际高度
            var height = e.NewSize.Height;
            var realHeadHeight = height - HeaderHeight;
            // Until the grid has produced a DataGridRow, no real row height is known, so the
            // header height is used for rows too.
            var oneRow = Sdk.Helpers.GetFirstVisualChild<DataGridRow>(this);
            var oneRowHeight = HeaderHeight;
            if (oneRow != null)
            {
                oneRowHeight = oneRow.ActualHeight;
            }
            ViewRowCount = (int)(realHeadHeight / oneRowHeight);//算出装入几行
            while (PackageTable.Rows.Count < ViewRowCount)
            {
                PackageTable.Rows.Add();
            }
            while (PackageTable.Rows.Count > ViewRowCount)
            {
                PackageTable.Rows.RemoveAt(PackageTable.Rows.Count - 1);
            }
            // Updates viewport_size and then re-applies the current bar value as FirstIndex, which
            // clamps it to the new row count and refills all rows.
            L_Manger.viewport_size = ViewRowCount;
            FirstIndex = (int)L_Manger.value;
        }

        /// <summary>
        /// 具体选中数据包的下标获取以及更新
        /// </summary>
        private void UpdateSelectIndex()
        {
            if (PackageGrid.SelectedIndex < 0)
                return;
            var dataRowView = PackageGrid.SelectedItem as DataRowView;
            var index = -1;
            // Blank rows carry an empty Index, which fails to parse and is treated as -1.
            if (!int.TryParse(dataRowView["Index"].ToString(), out index)) index = -1;
            if (index == -1 || index == CurrentSelectedIndex)
                return;
            CurrentSelectedIndex = index;
            UpdateDetailView(CurrentSelectedIndex);
        }

        /// <summary>
        /// 选中请求响应数据包时更新右边视图以及详情展示
        /// </summary>
        /// <param name="pack"></param>
        private void UpdateDetailView(NetworkPackage pack)
        {
            if (pack.Request != null)
            {
                RequestStringTextBox.Text = pack.Request.RequestString;
                if (!string.IsNullOrEmpty(pack.Request.JsonString))
                {
                    RequestStringTextBox.Text += pack.Request.JsonString;
                }
            }
            else
            {
                if (pack.Response.IsBad)
                {
                    RequestStringTextBox.Text = "空包";
                }
                else
                {
                    RequestStringTextBox.Text = pack.Response.PushKey.SharedKey;
                }
            }

            if (pack.Response != null)
            {
                if (pack.Response.IsBad)
                {
                    ResponseTableDataGrid.ItemsSource = null;
                    ResponseXmlTextBox.Text = "空包，解析失败！";
                }
                else if (pack.Response is DataResponseV3)
                {
                    //解析响应中的二维安全列表
                    var textString = (pack.Response as DataResponseV3).AsString();
                    var response = pack.Response as DataResponseV3;
                    if (!string.IsNullOrEmpty(textString) && textString.Length > 4)
                    {
                        var dic = response.AsSecurityDicForBigTrade();//解析二维列表为字典
                        var currTable = new DataTable();
                        var code = new DataColumn("code", typeof(string)) { ReadOnly = true, ColumnMapping = MappingType.Attribute };
                        currTable.Columns.Add(code);
                        // Columns are created only from the keys of the very first sub-dictionary.
                        // Later rows are filled by position, so each later sub-dictionary must
                        // have no more entries than the first. Example: {"A":
                        // [{x:1,y:2},{x:3,y:4}]} gives columns code,x,y and rows [A,,], [,1,2],
                        // [,3,4].
                        var isFirstInRow = false;//以防后续的字典中长度大于第一个rows
                        foreach (var item in dic)
                        {
                            var key = item.Key;
                            var value = item.Value;
                            //根据key创新一行数据
                            var firstRow = currTable.NewRow();
                            firstRow[0] = key;
                            currTable.Rows.Add(firstRow);
                            foreach (var subDic in value)
                            {
                                var dataRow = currTable.NewRow();
                                var cntID = 1;
                                foreach (var kv in subDic)
                                {
                                    if (!isFirstInRow)
                                    {
                                        var col = new DataColumn(kv.Key.ToString(), typeof(string)) { ReadOnly = true, ColumnMapping = MappingType.Attribute };
                                        currTable.Columns.Add(col);
                                    }
                                    dataRow[cntID] = kv.Value;
                                    cntID++; 
                                }
                                isFirstInRow = true;
                                currTable.Rows.Add(dataRow);
                            }
                        }
                        ResponseTableDataGrid.ItemsSource = currTable.DefaultView;
                    }
                    ResponseXmlTextBox.Text = pack.Response.ToXml() ?? "";
                }
                else
                {
                    // The "as" cast yields null for non-V2 responses, so the "?." and "?? false"
                    // treat them as not binary.
                    if ((pack.Response as DataResponseV2)?.IsBinary ?? false)
                    {
                        ResponseXmlTextBox.Text = "暂不支持二进制解析";
                    }
                    else
                    {
                        // Copy keeps the renaming from touching the response's own table. Columns
                        // are renamed to their captions so the grid headers show the captions.
                        var mergedSigleDataTable = pack.Response.AsMergedSingleDataTable().Copy();
                        foreach (var col in mergedSigleDataTable.Columns)
                        {
                            var col1 = col as DataColumn;
                            col1.ColumnName = col1.Caption;
                        }

                        ResponseTableDataGrid.ItemsSource = mergedSigleDataTable.DefaultView;
                        ResponseXmlTextBox.Text = pack.Response.ToXml() ?? "";
                    }
                }
            }
            else
            {
                ResponseTableDataGrid.ItemsSource = null;
                ResponseXmlTextBox.Text = "";
            }
            // Packages whose DataStyle is "表结构" open on the table tab; all others open on the Xml
            // tab.
            if (pack.DataStyle == "表结构")
            {
                ResponseTab.SelectedIndex = 0;
            }
            else
            {
                ResponseTab.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// 选中判断具体的数据包实例使其他具体更新函数执行的函数
        /// </summary>
        /// <param name="index">具体的包序号</param>
        private void UpdateDetailView(int index)
        {
            lock (_sync)
            {
                var currentList = IsFilterCombox ? FilterPackages : Packages;
                if (index >= currentList.Count)
                {
                    return;
                }
                var pack = currentList[index];
                UpdateDetailView(pack);
                return;
            }
        }

        /// <summary>
        /// Stop runs first so that calling Start twice does not subscribe the handlers twice;
        /// removing a delegate that is not subscribed has no effect.
        /// </summary>
        public void Start()
        {
            Stop();
            NewProtocol.DataCenter.Requested += HandleRequested;
            NewProtocol.DataCenter.Responsed += HandleResponsed;
            NewProtocol.DataCenter.Pushed += HandlePushed;
        }

        public void Stop()
        {
            NewProtocol.DataCenter.Requested -= HandleRequested;
            NewProtocol.DataCenter.Responsed -= HandleResponsed;
            NewProtocol.DataCenter.Pushed -= HandlePushed;
        }
        // Request包增加
        private void HandleRequested(DataRequest data_request)
        {
            if (IsFilterRequest)
                return;
            lock (_sync)
            {
                var pack = new NetworkPackage { Request = data_request };
                Packages.Add(pack);
                if (IsFilterCombox)
                {
                    if (FilterString == "请求")
                    {
                        FilterPackages.Add(pack);
                    }
                    else if (FilterString.Contains(string.Format("{0}={1}", pack.RequestId, pack.MarkName)))
                    {
                        FilterPackages.Add(pack);
                    }
                }
                // goToBottom is captured before maximum grows, so it records whether the view was
                // already at the end. Only in that case is the view moved to the new end on the UI
                // thread.
                var goToBottom = (int)L_Manger.value == (int)L_Manger.maximum;
                L_Manger.maximum = IsFilterCombox ? FilterPackages.Count : Packages.Count;

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (goToBottom)
                    {
                        if (FirstIndex == L_Manger.maximum)
                        {
                            FirstIndex = (int)L_Manger.maximum;
                        }
                        L_Manger.value = L_Manger.maximum;
                    }
                }));
            }
        }
        // Response包增加
        private void HandleResponsed(DataResponse data_response)
        {

            lock (_sync)
            {
                var pack = Packages.Find(item => item.InstanceID == NetworkPackage.GetInstanceID(data_response));
                if (pack != null)
                {
                    pack.Response = data_response;
                    // The request traffic total grows by the package's DataNumberSize. Like the
                    // text it feeds, it is updated only on the UI thread.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var ReRes = ReqFlowCalc + pack.DataNumberSize;
                        ReqFlowText.Text = NetworkPackage.GetSize(ReRes);
                        ReqFlowCalc = ReRes;
                    }));
                }
                else
                {
                    return;
                }

                // The matched row's status, size and timing change in place, so the page is
                // redrawn either by following the end or at the current bar position.
                var goToBottom = (int)L_Manger.value == (int)L_Manger.maximum;
                L_Manger.maximum = IsFilterCombox ? FilterPackages.Count : Packages.Count;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (goToBottom)
                    {
                        if (FirstIndex == L_Manger.maximum)
                        {
                            FirstIndex = (int)L_Manger.maximum;
                        }
                        L_Manger.value = L_Manger.maximum;
                    }
                    else
                    {
                        // Outside follow mode the page is redrawn where the scroll bar stands.
                        FirstIndex = (int)L_Manger.value;
                    }
                }));
            }
        }

        // 推送包增加
        private void HandlePushed(DataResponse data_response)
        {
            if (IsFilterPush)
                return;
            lock (_sync)
            {
                var pack = new NetworkPackage { Response = data_response };
                Packages.Add(pack);
                if (IsFilterCombox && FilterString == "推送")
                {
                    FilterPackages.Add(pack);
                }
                else if (IsFilterCombox && FilterString == "V3协议" && (data_response is DataResponseV3))
                {
                    FilterPackages.Add(pack);
                }
                var goToBottom = (int)L_Manger.value == (int)L_Manger.maximum;
                L_Manger.maximum = IsFilterCombox ? FilterPackages.Count : Packages.Count;

                // The push traffic total and its label are updated on the UI thread together with
                // the follow-the-end scroll.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    var PushRes = PushFlowCalc + pack.DataNumberSize;
                    PushFlowText.Text = NetworkPackage.GetSize(PushRes);
                    PushFlowCalc = PushRes;
                    if (goToBottom)
                    {
                        if (FirstIndex == L_Manger.maximum)
                        {
                            FirstIndex = (int)L_Manger.maximum;
                        }
                        L_Manger.value = L_Manger.maximum;
                    }
                }));
            }
        }

        /// <summary>
        /// 每次刷新具体展示的数据（即作用于每次刷新具体展示页的数据）
        /// </summary>
        /// <param name="CacheIndex">取滑动条滚动时时的序号</param>
        /// <param name="packs">数据包集合</param>
        private void ShowDataToView(int CacheIndex, List<NetworkPackage> packs)
        {
            // Before the first size change the table has no rows, so there is nothing to fill.
            if (PackageTable.Rows.Count <= 0)
                return;
            var maxLen = packs.Count;
            for (int i = 0; i < ViewRowCount; i++)
            {
                var dataRow = PackageTable.Rows[i];
                if (i + CacheIndex < maxLen)
                {
                    var pack = packs[i + CacheIndex];
                    dataRow["ID"] = pack.InstanceID;
                    dataRow["类型"] = pack.Type;
                    dataRow["业务"] = pack.MarkName;
                    dataRow["状态"] = pack.Status;
                            dataRow["结构"] = pack.DataStyle;
                    dataRow["大小"] = pack.DataSize;
                    dataRow["回包时长"] = pack.time;
                    dataRow["Index"] = (i + CacheIndex).ToString();
                }
                else
                {
                    dataRow["ID"] = "";
                    dataRow["类型"] = "";
                    dataRow["业务"] = "";
                    dataRow["状态"] = "";
                    dataRow["结构"] = "";
                    dataRow["大小"] = "";
                    dataRow["回包时长"] = "";
                    dataRow["Index"] = "";
                }
            }
        }

        /// <summary>
        /// 清空数据包缓存
        /// </summary>
        public void Clear()
        {
            lock (_sync)
            {
                Packages.Clear();
                FilterPackages.Clear();
                CurrentSelectedIndex = -1;
                //人为变化滑动条导致调用FirstIndex的set方法并刷新视图数据
                L_Manger.maximum = 0d;
                L_Manger.value = 0d;
                FirstIndex = 0;
                // 清空右侧视图显示
                RequestStringTextBox.Text = "";
                ResponseTableDataGrid.ItemsSource = null;
                ResponseXmlTextBox.Text = "";
                ReqFlowCalc = 0;
                PushFlowCalc = 0;
                ReqFlowText.Text = "--";
                PushFlowText.Text = "--";
            }
        }

        /// <summary>
        /// Reads the selected row's Index the same way UpdateSelectIndex does and exports that
        /// package into a chosen folder. A request writes its text to a .rq file and, if answered,
        /// the response's binary pack to a .rs file; a push writes only a .rs file.
        /// </summary>
        private void BtnExportData(object sender, RoutedEventArgs e)
        {
            if (PackageGrid.SelectedIndex < 0)
                return;
            var dataRowView = PackageGrid.SelectedItem as DataRowView;
            var index = -1;
            if (!int.TryParse(dataRowView["Index"].ToString(), out index)) index = -1;
            if (index == -1)
                return;
            CurrentSelectedIndex = index;
            var dataPack = GetNetPackage(CurrentSelectedIndex);
            var dialog = new System.Windows.Forms.FolderBrowserDialog() { Description = "导出文件夹(会生成俩个文件)" };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (dataPack.Request != null)
                {
                    // File names use at most the first 20 characters of the request string, with
                    // newlines removed. Example: a 50-character request gives Min(49, 20) = 20
                    // characters; a 5-character one gives 4.
                    var name1 = dataPack.Request.RequestString.Substring(0, Math.Min(dataPack.Request.RequestString.Length - 1, 20)) + ".rq";
                    var name2 = dataPack.Request.RequestString.Substring(0, Math.Min(dataPack.Request.RequestString.Length - 1, 20)) + ".rs";
                    var filePath1 = Path.Combine(dialog.SelectedPath, name1.Replace("\n", ""));
                    var filePath2 = Path.Combine(dialog.SelectedPath, name2.Replace("\n", ""));
                    using (var fs = new System.IO.FileStream(filePath1, FileMode.Create))
                    {
                        using (var sw = new StreamWriter(fs, Encoding.Default))
                        {
                            sw.Write(dataPack.Request.RequestString);
                        }
                    }

                    dataPack.Response?.ExportBinaryPack().WriteToBinaryFile(filePath2);
                }
                else if (dataPack.Response != null)
                {
                    // Push files are named from the PushKey as formatted by string.Format, with a
                    // .rs extension.
                    var name = string.Format("{0}.rs", dataPack.Response.PushKey);
                    var filePath = Path.Combine(dialog.SelectedPath, name.Replace("\n", ""));
                    dataPack.Response.ExportBinaryPack().WriteToBinaryFile(filePath);
                }
            }
        }

        /// <summary>
        /// Accepts either file of a pair and derives the other one by swapping the extension text.
        /// Files that do not exist are skipped. The package is only shown in the detail pane and is
        /// never added to Packages, so the grid and CurrentSelectedIndex stay unchanged.
        /// </summary>
        private void BtnImportData(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.OpenFileDialog() { Title = "导入文件" };
            dialog.Filter = "请求包|*.rq|应答包|*.rs";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string requestFilePath = string.Empty;
                // 响应文件地址
                string responseFilePath = string.Empty;
                if (Path.GetExtension(dialog.FileName) == ".rq")
                {
                    requestFilePath = dialog.FileName;
                    responseFilePath = requestFilePath.Replace(".rq", ".rs");
                }
                else
                {
                    requestFilePath = dialog.FileName.Replace(".rs", ".rq");
                    responseFilePath = dialog.FileName;
                }

                var networkPackage = new NetworkPackage();
                DataRequestV2 requ = null;
                if (!string.IsNullOrEmpty(requestFilePath) && File.Exists(requestFilePath))
                {
                    // The request text is read with Encoding.Default, the same encoding
                    // BtnExportData writes it with.
                    using (var fs = new System.IO.FileStream(requestFilePath, FileMode.Open))
                    {
                        using (var sw = new StreamReader(fs, Encoding.Default))
                        {
                            var sr = sw.ReadToEnd();
                            requ = new DataRequestV2 { RequestString = sr };
                            networkPackage.Request = requ;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(responseFilePath) && File.Exists(responseFilePath))
                {
                    // The response is always decoded as a DataResponseV2 from the binary pack.
                    // When a request file was found, it is linked to that request.
                    var pack = new BinaryPack();
                    pack.ImportBytes(File.ReadAllBytes(responseFilePath));
                    var response = new DataResponseV2();
                    response.FromBinaryPack(pack);
                    if (requ != null)
                    {
                        response.Request = requ;
                    }
                    networkPackage.Response = response;
                }
                UpdateDetailView(networkPackage);
            }
        }

        /// <summary>
        /// 具体数据包流展示的实例化函数；
        /// </summary>
        /// <param name="index">默认下标为-1</param>
        /// <returns></returns>
        private NetworkPackage GetNetPackage(int index)
        {
            lock (_sync)
            {
                var currentList = IsFilterCombox ? FilterPackages : Packages;
                if (index >= currentList.Count)
                {
                    return null;
                }
                var pack = currentList[index];
                return pack;
            }
        }
    }
}
