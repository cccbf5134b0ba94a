/*
 * Captures request, reply and push packages raised by DataCenter and shows them in a grid that
 * holds only as many rows as fit on screen, rewriting those rows' cells from a scroll offset. A
 * custom scroll bar bound to a MonitorScrollBarManger drives that offset through the FirstIndex
 * property, which clamps it and redraws the rows. The filter combo box switches the view between
 * the full package list and a filtered copy. Selecting a row loads that package's request text and
 * decoded reply into the panels on the right. The capture handlers, the filter and the redraw
 * share both lists under one lock, and the handlers queue their UI work through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Text.Json;

namespace WelmeVan
{
    /// <summary>
    /// Capture runs only between Start and Stop, which attach and detach the DataCenter handlers;
    /// packages arriving outside that span are never recorded.
    /// </summary>
    internal class NetWorkPage : UserControl
    {
        /// <summary>
        /// Holds a fixed window of rows; its own vertical scroll bar is hidden and L_ScrollBar
        /// stands in for it.
        /// </summary>
        DataGrid PackageGrid;
        WeldalioTabControl ResponseTab
        {
            get;
            set;
        }
        /// <summary>
        /// Backing table of PackageGrid, kept at exactly ViewRowCount rows once the grid has been
        /// sized; ShowDataToView overwrites the cells of these rows instead of adding a row per
        /// package.
        /// </summary>
        readonly DataTable PackageTable;
        readonly ScrollBar L_ScrollBar;
        /// <summary>
        /// Supplies value, maximum and viewport_size to L_ScrollBar through bindings; maximum
        /// follows the count of the list on view and value is the wanted first row.
        /// </summary>
        readonly MonitorScrollBarManger L_Manger;
        /// <summary>
        /// Number of whole rows that fit in the grid, set in PackageGrid_SizeChanged; it stays 0
        /// until the first size change.
        /// </summary>
        int ViewRowCount = 0;

        /// <summary>
        /// Every captured package in arrival order; FilterPackages holds the subset for the chosen
        /// filter and is used instead when IsFilterCombox is true. Both are guarded by _sync.
        /// </summary>
        List<NetworkPackage> Packages = new List<NetworkPackage>();
        List<NetworkPackage> FilterPackages = new List<NetworkPackage>();

        WeldalioSecondaryButton btn_clear = new WeldalioSecondaryButton() { Content = "清空", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center };
        WeldalioSecondaryButton btn_Stop = new WeldalioSecondaryButton() { Content = "停止", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center };
        CheckBox btn_TopMost = new CheckBox() { Content = "置顶", IsChecked = false, Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Toggles IsSendRightNow on the IWeldalioBratenor service through its checked and
        /// unchecked handlers.
        /// </summary>
        CheckBox btn_Bratenor = new CheckBox() { Content = "C11立即发送", IsChecked = false, Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Both capture checkboxes start checked; unchecking one sets IsFilterRequest or
        /// IsFilterPush, which drops new packages of that kind before they reach any list.
        /// </summary>
        CheckBox btn_request = new CheckBox() { Content = "抓取请求包", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center ,IsChecked = true};
        CheckBox btn_push = new CheckBox() { Content = "抓取推送包", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center ,IsChecked = true};
        WeldalioSecondaryButton btn_export = new WeldalioSecondaryButton() { Content = "导出", Margin = new Thickness(6, 5, 6, 5), VerticalAlignment = VerticalAlignment.Center, ToolTip = "导出数据包" };
        WeldalioSecondaryButton btn_import = new WeldalioSecondaryButton() { Content = "导入", Margin = new Thickness(6, 5, 6, 5), VerticalAlignment = VerticalAlignment.Center, ToolTip = "导入数据包" };
        Button SendBtnV2 = new Button() { Content = "V2协议发送", Margin = new Thickness(6, 2, 6, 2), VerticalAlignment = VerticalAlignment.Center,HorizontalAlignment = HorizontalAlignment.Right };
        Button SendBtnV3 = new Button() { Content = "V3协议发送", Margin = new Thickness(6, 2, 6, 2), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };
        TextBox RequestStringTextBox = new TextBox() { Height = 100, AcceptsReturn = true };

        TextBlock ReqFlowText = new TextBlock() { Text = "--", Padding = new Thickness(5, 0, 5, 0) };
        /// <summary>
        /// Running sum of DataNumberSize over matched replies, shown through
        /// NetworkPackage.GetSize; PushFlowCalc does the same for pushes. Both change only inside
        /// dispatcher callbacks and are reset by Clear.
        /// </summary>
        double ReqFlowCalc = 0.0d;

        TextBlock PushFlowText = new TextBlock() { Text = "--", Padding = new Thickness(5, 0, 5, 0) };
        double PushFlowCalc = 0.0d;

        /// <summary>
        /// Shows the reply as a table; responseTimeTableDataGrid shows the same data with Field_1
        /// turned into dates, and ResponseXmlTextBox shows the reply XML or text.
        /// </summary>
        DataGrid ResponseTableDataGrid = new DataGrid() { IsReadOnly = true };

        DataGrid responseTimeTableDataGrid = new DataGrid() { IsReadOnly = true };

        TextBox ResponseXmlTextBox = new TextBox() { TextWrapping = TextWrapping.Wrap,IsReadOnly = true };

        Label FilterLab = new Label() { Content = "过滤：", VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
        ComboBox FilterBox = new ComboBox() { MinWidth = 150, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center , Margin = new Thickness(2,0,5,0)};
        public WeldalioWindow ParentWindow
        {
            get => Window.GetWindow(this) as WeldalioWindow;
        }

        /// <summary>
        /// True while capture is paused by the stop button; the button caption flips between stop
        /// and start with it.
        /// </summary>
        private bool StopCatch = false;
        /// <summary>
        /// Guards Packages, FilterPackages and _FirstIndex. A C# lock is reentrant on one thread,
        /// so FirstIndex can be set from code that already holds it, as FilterBox_SelectionChanged
        /// and Clear do.
        /// </summary>
        readonly object _sync = new object();
        private int _FirstIndex = 0;

        /// <summary>
        /// Text of the chosen filter item; empty while the first item, which means all packages, is
        /// selected.
        /// </summary>
        string FilterString = string.Empty;
        bool IsFilterCombox = false;
        bool IsFilterRequest = false;
        bool IsFilterPush = false;
        /// <summary>
        /// Position of the package shown in the detail panel within the list on view, or -1 when
        /// none; it indexes FilterPackages while a filter is active.
        /// </summary>
        int CurrentSelectedIndex = -1;

        /// <summary>
        /// The setter clamps the offset so the last page is full. Example: 100 packages and 20
        /// visible rows with value 95 gives Min(95, 80) = 80, so packages 80 to 99 show; with 5
        /// packages the bound is -15 and Max makes it 0.
        /// </summary>
        private int FirstIndex
        {
            get => _FirstIndex ;
            set
            {
                lock (_sync)
                {
                    _FirstIndex = IsFilterCombox?Math.Max(0, Math.Min(value, FilterPackages.Count - ViewRowCount )):Math.Max(0, Math.Min(value, Packages.Count - ViewRowCount));
                    ShowDataToView(_FirstIndex ,IsFilterCombox ? FilterPackages : Packages);
                }
            }
        }

        /// <summary>
        /// Builds the whole layout in code: toolbar on top, the package grid and its scroll bar on
        /// the left, request box, send buttons and reply tabs on the right, and flow totals along
        /// the bottom.
        /// </summary>
        public NetWorkPage()
        {
            PackageGrid = new DataGrid()
            {
                MinWidth = 400,
                HeadersVisibility = DataGridHeadersVisibility.Column,
                EnableRowVirtualization = true,
                IsReadOnly = true
            };
            PackageTable = new DataTable();
            L_ScrollBar = new ScrollBar();
            L_Manger = new MonitorScrollBarManger();


            ResponseTab = new WeldalioTabControl();

            TabItem binaryTabItem = new TabItem() { Header = "以Xml展示", Content = ResponseXmlTextBox };
            TabItem StdTabItem = new TabItem() { Header = "以表格展示", Content = ResponseTableDataGrid };
            TabItem NamedTabItem = new TabItem() { Header = "以表格展示（时间戳转换为时间显示）", Content = responseTimeTableDataGrid };
            // The timestamp table is built in TimerTagVisibleChanged when this grid becomes
            // visible, not when a row is selected.
            responseTimeTableDataGrid.IsVisibleChanged += TimerTagVisibleChanged;
           
            // Tab order matters: UpdateDetailView selects index 0 for the table view and 1 for the
            // XML view, so the table tab must be added first and the XML tab second.
            ResponseTab.AddItem(StdTabItem);
            ResponseTab.AddItem(binaryTabItem);
            ResponseTab.AddItem(NamedTabItem);



            DockPanel dock = new DockPanel() { LastChildFill = true };
            DockPanel topDock = new DockPanel() { LastChildFill = false };
            topDock.SetResourceReference(BackgroundProperty, BrushKeys.F3);

            topDock.AddChild(btn_Stop, Dock.Left);
            topDock.AddChild(btn_clear, Dock.Left);
            topDock.AddChild(btn_request, Dock.Left);
            topDock.AddChild(btn_push, Dock.Left);
            topDock.AddChild(btn_Bratenor, Dock.Left);
            topDock.AddChild(btn_export, Dock.Left);
            topDock.AddChild(btn_import, Dock.Left);
            topDock.AddChild(FilterBox, Dock.Right);
            topDock.AddChild(FilterLab, Dock.Right);

            btn_clear.Click += (object sender, RoutedEventArgs e) => Clear();
            btn_TopMost.Checked += (object sender, RoutedEventArgs e) =>
            {
                if (ParentWindow != null)
                {
                    ParentWindow.Topmost = true;
                }
            };
            btn_TopMost.Unchecked += (object sender, RoutedEventArgs e) =>
            {
                if (ParentWindow != null)
                {
                    ParentWindow.Topmost = false;
                }
            };
            // Pausing detaches the DataCenter handlers, so packages that arrive meanwhile are not
            // recorded; the caption names the action the next click takes.
            btn_Stop.Click += (object sender, RoutedEventArgs e) =>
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
            btn_export.Click += new RoutedEventHandler(BtnExportData);
            btn_import.Click += new RoutedEventHandler(BtnImportData);
            btn_Bratenor.Checked += Btn_Bratenor_Checked;
            btn_Bratenor.Unchecked += Btn_Bratenor_Unchecked;
            btn_request.Checked += Btn_request_Checked;
            btn_request.Unchecked += Btn_request_Unchecked;
            btn_push.Checked += Btn_Push_Checked;
            btn_push.Unchecked += Btn_Push_Unchecked;

            DockPanel sendTool = new DockPanel() { LastChildFill = false };
            sendTool.AddChild(SendBtnV3, Dock.Right);
            sendTool.AddChild(SendBtnV2, Dock.Right);
            SendBtnV2.Click += SendBtnV2_ClickAsync;
            SendBtnV3.Click += SendBtnV3_ClickAsync;


            ComboBoxItem AllItem = new ComboBoxItem() { Content = "全部" };
            ComboBoxItem RequestItem = new ComboBoxItem() { Content = "请求" };
            ComboBoxItem PushItem = new ComboBoxItem() { Content = "推送" };
            ComboBoxItem Push3Item = new ComboBoxItem() { Content = "V3协议" };
            ComboBoxItem Push1Item = new ComboBoxItem() { Content = "V1协议" };
            AllItem.SetForegroundKey(BrushKeys.DataFieldValue);
            RequestItem.SetForegroundKey(BrushKeys.DataFieldValue);
            PushItem.SetForegroundKey(BrushKeys.DataFieldValue);
            FilterBox.Items.Add(AllItem);
            FilterBox.Items.Add(RequestItem);
            FilterBox.Items.Add(PushItem);
            FilterBox.Items.Add(Push3Item);
            FilterBox.Items.Add(Push1Item);
            // Adds one filter entry per request type, skipping those whose remarks mark them as to
            // be deprecated. The entry text RequestID=Remarks is later matched with Contains
            // against RequestId=MarkName of each package, so an entry 1001=X matches a package
            // with RequestId 1001 and MarkName X.
            foreach (var version in Constants.RequestTypeV2Dictionary)
            {
                if (version.Key.Info.Remarks == "待废弃")
                {
                    continue;
                }
                ComboBoxItem versionItem = new ComboBoxItem() { Content = $"{version.Key.RequestID}={version.Key.Info.Remarks}" };
                FilterBox.Items.Add(versionItem);
            }
            // Selecting the first item before the handler is attached keeps
            // FilterBox_SelectionChanged from running during construction.
            FilterBox.SelectedIndex = 0;
            FilterBox.SelectionChanged += FilterBox_SelectionChanged;
            // Turns off item-based scrolling in the drop-down, so the long list scrolls by pixels.
            FilterBox.SetCurrentValue(System.Windows.Controls.ScrollViewer.CanContentScrollProperty, false);

            DockPanel leftPanle = new DockPanel();
            leftPanle.AddChild(PackageGrid, Dock.Left);
            leftPanle.AddChild(L_ScrollBar, Dock.Right);
            // Wheel input over the grid and its bar becomes offset changes here, since the grid's
            // own scrolling is hidden.
            leftPanle.PreviewMouseWheel += LeftPanle_PreviewMouseWheel;

            //请求参数
            DockPanel rightPanleReqs = new DockPanel() { LastChildFill = true };
            rightPanleReqs.SetBackgroundKey(BrushKeys.F3);
            rightPanleReqs.AddChild(RequestStringTextBox, Dock.Top);
            rightPanleReqs.AddChild(sendTool, Dock.Top);
            rightPanleReqs.AddChild(ResponseTab, Dock.Top);

            //流量统计
            DockPanel rightPanleflow = new DockPanel() { LastChildFill = false, Margin = new Thickness(0, 5, 0, 5) };
            rightPanleflow.SetBackgroundKey(BrushKeys.F3);
            TextBlock ReqFlow = new TextBlock() { Text = "请求流量统计:", Margin = new Thickness(10, 0, 0, 0) };
            TextBlock PushFlow = new TextBlock() { Text = "推送流量统计:", Margin = new Thickness(10, 0, 0, 0) };
            ReqFlow.SetForegroundKey(BrushKeys.C2);
            PushFlow.SetForegroundKey(BrushKeys.C2);
            rightPanleflow.AddChild(ReqFlow, Dock.Left);
            rightPanleflow.AddChild(ReqFlowText, Dock.Left);
            rightPanleflow.AddChild(PushFlow, Dock.Left);
            rightPanleflow.AddChild(PushFlowText, Dock.Left);

            //布局
            dock.AddChild(topDock, Dock.Top);
            dock.AddChild(rightPanleflow, Dock.Bottom);
            dock.AddChild(leftPanle, Dock.Left);

            dock.AddChild(rightPanleReqs, Dock.Right);

            dock.SetResourceReference(BackgroundProperty, BrushKeys.F3);

            // Columns, grid handlers and scroll bar bindings are set up before the content is
            // assigned, so they are in place when the first SizeChanged arrives.
            InitDataGrid();
            Content = dock;
        }


        /// <summary>
        /// Clears the immediate-send flag on the IWeldalioBratenor service when the context
        /// provides one; with no context or no service nothing happens.
        /// </summary>
        private void Btn_Bratenor_Unchecked(object sender, RoutedEventArgs e)
        {
            IWeldalioBratenor _WeldalioBratenor = WeldalioContexHelper.WeldalioConext?.GetInterface<IWeldalioBratenor>();
            if (_WeldalioBratenor != null)
            {
                _WeldalioBratenor.IsSendRightNow=false;
            }
        }

        /// <summary>
        /// Mirror of the unchecked handler: sets IsSendRightNow only when the service is present.
        /// </summary>
        private void Btn_Bratenor_Checked(object sender, RoutedEventArgs e)
        {
            IWeldalioBratenor _WeldalioBratenor = WeldalioContexHelper.WeldalioConext?.GetInterface<IWeldalioBratenor>();
            if (_WeldalioBratenor != null)
            {
                _WeldalioBratenor.IsSendRightNow = true;
            }
        }

        /// <summary>
        /// Rebuilds FilterPackages from all packages for the chosen item and then scrolls to the
        /// end. Index 0 turns filtering off and shows Packages. The V3 and V1 items match on the
        /// reply's type; the request, push and request-type items go through the else-if chain.
        /// Example: with 10 packages of which 3 carry requests, choosing the request item leaves 3
        /// in FilterPackages and maximum becomes 3.
        /// </summary>
        private void FilterBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is the ComboBoxItem itself, because the items were added as
            // ComboBoxItem objects and no SelectedValuePath is set.
            var Item = (e.Source as ComboBox).SelectedValue as ComboBoxItem;
            FilterString = Item.Content.ToString();
            lock (_sync)
            {
                FilterPackages.Clear();
                if (FilterBox.SelectedIndex == 0)
                {
                    IsFilterCombox=false;
                    FilterString=string.Empty;
                    L_Manger.maximum = Packages.Count;
                }
                else
                {
                    foreach (NetworkPackage pack in Packages)
                    {
                        if (FilterString == "V3协议")
                        {
                            if (pack.Response != null&&pack.Response as DataResponseV3 != null)
                            {
                                FilterPackages.Add(pack);
                            }
                        }
                        if (FilterString == "V1协议")
                        {
                            if (pack.Response != null && pack.Response as DataResponseV1 != null)
                            {
                                FilterPackages.Add(pack);
                            }
                        }
                        if (FilterString == "请求"&&pack.Request!=null)
                        {
                            FilterPackages.Add(pack);
                        }
                        else if (FilterString == "推送" && pack.Request == null)
                        {
                            FilterPackages.Add(pack);
                        }
                        else if (pack.Request != null && FilterString.Contains($"{pack.RequestId}={pack.MarkName}"))
                        {
                            FilterPackages.Add(pack);
                        }
                    }
                    IsFilterCombox = true;
                    L_Manger.maximum = FilterPackages.Count;
                }
                // Reassigning FirstIndex clamps and redraws the rows, also when the scroll value
                // does not change.
                FirstIndex = (int)L_Manger.maximum;
                // Moving the manager's value to its maximum keeps the scroll bar at the end,
                // matching the rows just drawn.
                L_Manger.value = L_Manger.maximum;
            }
        }

        /// <summary>
        /// Sends the box text unchanged as a V2 request and discards the awaited reply.
        /// </summary>
        private async void SendBtnV2_ClickAsync(object sender, RoutedEventArgs e)
        {
            string info = RequestStringTextBox.Text;
            DataResponseV2 rsp = await DataCenter.Current.RequestV2(RequestStringTextBox.Text);
        }

        private async void SendBtnV3_ClickAsync(object sender, RoutedEventArgs e)
        {
            // A TextBox with AcceptsReturn stores new lines as CRLF; they are reduced to LF before
            // the V3 request is sent.
            string reqstr =  RequestStringTextBox.Text.Replace("\r\n", "\n");
            DataResponseV3 rsp = await DataCenter.Current.RequestV3(reqstr);
        }

        private void Btn_request_Unchecked(object sender, RoutedEventArgs e)
        {
            //不抓取请求包
            IsFilterRequest = true;
        }

        private void Btn_request_Checked(object sender, RoutedEventArgs e)
        {
            //抓取请求包
            IsFilterRequest = false;
        }

        private void Btn_Push_Unchecked(object sender, RoutedEventArgs e)
        {
            //不抓取推送包
            IsFilterPush = true;
        }

        private void Btn_Push_Checked(object sender, RoutedEventArgs e)
        {
            //抓取推送包
            IsFilterPush = false;
        }

        /// <summary>
        /// Each wheel notch moves the offset by three rows through the manager. The event is marked
        /// handled, keeping it from the grid and its parents, except when value has reached
        /// actual_maximum; at that point the wheel passes on.
        /// </summary>
        private void LeftPanle_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                L_Manger.prior(3);
            }
            else if (e.Delta < 0)
            {
                L_Manger.next(3);
            }

            if (L_Manger.value == L_Manger.actual_maximum)
            {

            }
            else
            {
                e.Handled = true;
            }
        }

        private void InitDataGrid()
        {
            this.PackageTable.Columns.Add("ID");
            this.PackageTable.Columns.Add("类型");
            this.PackageTable.Columns.Add("业务");
            this.PackageTable.Columns.Add("状态");
            this.PackageTable.Columns.Add("结构");
            this.PackageTable.Columns.Add("大小");
            this.PackageTable.Columns.Add("回包时长");
            // Index holds the row's position in the list on view as text; selection and export
            // read it back to find the package behind a grid row.
            this.PackageTable.Columns.Add("Index");
            PackageGrid.AutoGeneratingColumn += (object sender, DataGridAutoGeneratingColumnEventArgs e) =>
            {
                DataGridColumnHeader header = new DataGridColumnHeader()
                {
                    Content = e.PropertyName,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Height = 23
                };

                // Each column binds by its column name, so renaming a PackageTable column also
                // needs the matching case below and the cell writes in ShowDataToView changed.
                DataGridTextColumn Column = new DataGridTextColumn() { Binding = new Binding(e.PropertyName), Header = header };
                var ElementStyle = new Style(typeof(TextBlock));
                ElementStyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 2, 6, 2)));
                switch (e.PropertyName)
                {
                    case "ID":
                        Column.Width = 50;
                        ElementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "类型":
                        Column.Width = 50;
                        ElementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "业务":
                        Column.Width = 120;
                        ElementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "状态":
                        Column.Width = 55;
                        ElementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "结构":
                        Column.Width = 45+15;
                        ElementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "大小":
                        Column.Width = 45+15;
                        ElementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                        break;
                    case "回包时长":
                        Column.Width = 65;
                        ElementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                        break;
                    case "Index":
                        Column.Visibility = Visibility.Visible;
                        ElementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                        break;
                }
                Column.ElementStyle = ElementStyle;
                e.Column = Column;
            };
            PackageGrid.CanUserSortColumns = false;
            PackageGrid.IsReadOnly = true;
            // Hidden because the table never holds more rows than fit; L_ScrollBar does the
            // scrolling.
            PackageGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            PackageGrid.ItemsSource = this.PackageTable.DefaultView;
            
            PackageGrid.SizeChanged += PackageGrid_SizeChanged;
            
            PackageGrid.SelectionMode = DataGridSelectionMode.Single;
            PackageGrid.SelectionChanged += (object sender, SelectionChangedEventArgs args) =>
            {
                UpdateSelectIndex();
            };

            // At the top or bottom grid row an arrow key scrolls the window by one package instead
            // of moving the selection. The selected grid row stays put but now holds another
            // package, so UpdateSelectIndex reloads the detail view.
            PackageGrid.PreviewKeyDown += (object sender, KeyEventArgs e) =>
           {
               if (e.Key == Key.Up)
               {
                   if (PackageGrid.SelectedIndex == 0)
                   {
                       L_Manger.prior(1);
                       UpdateSelectIndex();
                       e.Handled = true;
                   }
               }
               else if (e.Key == Key.Down)
               {
                   if (PackageGrid.SelectedIndex == ViewRowCount - 1)
                   {
                       L_Manger.next(1);
                       UpdateSelectIndex();
                       e.Handled = true;
                   }
               }
           };


            // The bindings name members of L_Manger: visibility, value (two-way, so dragging the
            // bar writes back), viewport_size and maximum.
            L_ScrollBar.DataContext = L_Manger;
            L_ScrollBar.Orientation = System.Windows.Controls.Orientation.Vertical;
            L_ScrollBar.SmallChange = 1;
            Binding VisibilityBinding = new Binding("visibility");
            L_ScrollBar.SetBinding(VisibilityProperty, VisibilityBinding);

            VisibilityBinding = new Binding("value");
            VisibilityBinding.Mode = BindingMode.TwoWay;
            L_ScrollBar.SetBinding(ScrollBar.ValueProperty, VisibilityBinding);

            VisibilityBinding = new Binding("viewport_size");
            L_ScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, VisibilityBinding);

            VisibilityBinding = new Binding("maximum");
            L_ScrollBar.SetBinding(ScrollBar.MaximumProperty, VisibilityBinding);

            //记录滚动条动作
            L_ScrollBar.ValueChanged += (object sender, RoutedPropertyChangedEventArgs<double> e) =>
            {
                // Every change of the bar, whether from the user or from code assigning
                // L_Manger.value, ends here and redraws from the new offset.
                FirstIndex = (int)e.NewValue;
            };

        }

        /// <summary>
        /// Works out how many rows fit: the grid height minus a 23-pixel header, divided by the
        /// first row's real height, or by 23 while no row exists. Example: 483 pixels gives (483 -
        /// 23) / 23 = 20 rows. PackageTable is then grown or trimmed to that count and the offset
        /// reapplied, which clamps it for the new size and redraws.
        /// </summary>
        private void PackageGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double RowHeight = 23;
            double ActualHeight = e.NewSize.Height - 23;
            var Helper = WeldalioContexHelper.WeldalioConext?.GetInterface<Weldalio.Context.Tools.IVisualTreeHelper>();
            var row = Helper.GetFirstVisualChild<DataGridRow>(this);
            if (row != null)
            {
                RowHeight = row.ActualHeight;
            }
            ViewRowCount = (int)(ActualHeight / RowHeight);
            // Keeps the count at zero when the grid is shorter than its header.
            ViewRowCount = Math.Max(0, ViewRowCount);

            while (PackageTable.Rows.Count < ViewRowCount)
            {
                PackageTable.Rows.Add();
            }
            while (PackageTable.Rows.Count > ViewRowCount)
            {
                PackageTable.Rows.RemoveAt(PackageTable.Rows.Count - 1);
            }

            L_Manger.viewport_size = ViewRowCount;
            FirstIndex = (int)L_Manger.value;
        }

        /// <summary>
        /// Reads the Index cell of the selected grid row and loads that package into the detail
        /// view. Reselecting the row already shown does nothing, but after scrolling the same grid
        /// row holds a new Index and is reloaded.
        /// </summary>
        private void UpdateSelectIndex()
        {
            if (PackageGrid.SelectedIndex < 0)
            {
                return;
            }
            DataRowView rowView = PackageGrid.SelectedItem as DataRowView;

            int Index = -1;
            // Empty filler rows hold "" in Index, which fails to parse and is treated as -1, so
            // they show nothing.
            if (!int.TryParse(rowView["Index"].ToString(), out Index)) Index = -1;
            if (Index == -1 || Index == CurrentSelectedIndex)
            {
                return;
            }
            CurrentSelectedIndex = Index;

            UpdateDetailView(CurrentSelectedIndex);
        }

        /// <summary>
        /// 自定义时间格式，long 数据存储。
        /// </summary>
        /// <param name="lTime"></param>
        /// <returns></returns>
        public static DateTime FromGarvitiaTime(long lTime)
        {
            // Unpacks bit fields from the low 28 bits: bits 0-5 through mask 63, bits 6-10 through
            // 1984 shifted by 6, bits 11-15 through 63488 shifted by 11, bits 16-19 through 983040
            // shifted by 16, and bits 20-27 through 267386880 shifted by 20 plus 1900. Example: a
            // top field of 120 gives year 2020.
            long second = lTime & 63;
            long minute = (lTime & 1984) >> 6;
            long hour = (lTime & 63488) >> 11;
            long day = (lTime & 983040) >> 16;
            long year = ((lTime & 267386880) >> 20) + 1900;
            // The DateTime constructor throws ArgumentOutOfRangeException when a value lies
            // outside the range of its argument position, for example 0 as the second or third
            // argument.
            return new DateTime((int)year, (int)day, (int)hour, (int)minute, (int)second, 0);
        }

        /// <summary>
        /// Returns a copy of the table with the Field_1 cells replaced by formatted date strings.
        /// Clone copies only the schema, and a column's DataType can change only while the column
        /// holds no data, so the type is switched to string first and the rows are imported
        /// afterwards, their values turning into text.
        /// </summary>
        private DataTable UpdateDataTable(DataTable dataTable,bool isResponseV1 = false)
        {
            //克隆数据表格
            DataTable cloneDatatable = dataTable.Clone();

            //修改Field_1列修改为S

            cloneDatatable.Columns["Field_1"].DataType = typeof(string);
            cloneDatatable.Columns["Field_1"].ReadOnly = false;
            // Ordinal of Field_1, used to address that cell in each row.
            int vvvv = cloneDatatable.Columns.IndexOf(cloneDatatable.Columns["Field_1"]);

            foreach (DataRow row in dataTable.Rows)
            {
                cloneDatatable.ImportRow(row);
            }

            foreach (DataRow row in cloneDatatable.Rows)
            {
                // The cell now holds the number as text, which Convert.ToInt64 parses back; an
                // empty or DBNull cell makes it throw.
                var time = Convert.ToInt64(row[vvvv]);
                row.BeginEdit();
                if (isResponseV1)
                {
                    // The "HH" pattern is 24-hour, so morning and afternoon times stay distinct.
                    row[vvvv] = FromGarvitiaTime(time).ToString("yyyy\\/MM\\/dd\\/HH:mm:ss");
                }
                else
                {
                    // The backslashes keep each slash literal, since an unescaped / in a .NET
                    // format string is the culture's date separator; output looks like
                    // 2021/03/05/14:07:09.
                    row[vvvv] = (WeldalioHelper.UnixTimeStampToDateTime(time).ToString("yyyy\\/MM\\/dd\\/HH:mm:ss"));
                }
                row.EndEdit();
            }

            return cloneDatatable;
        }

        /// <summary>
        /// Turns a caption such as Field_12 into the display name of QuoteField 12 joined to its id
        /// with an underscore, and returns true. Any other caption, or one whose text after the
        /// first six characters is not a number, comes back unchanged with false, so callers can
        /// rename every column without checking the result.
        /// </summary>
        private bool GetQuoteFieldByString(string filedId, out string fieldName)
        {
            fieldName = filedId;
            if (!filedId.Contains("Field_"))
            {
                return false;
            }
            int filedLens = "Field_".Length;
            // The number is read from character six on, so the prefix is removed as intended only
            // when the caption starts with Field_.
            string fieldID = filedId.Substring(filedLens, filedId.Length - filedLens).Trim();
            if (long.TryParse(fieldID, out long fid))
            {
                QuoteField quoteField = new QuoteField((uint)fid, "");
                fieldName = $"{quoteField.DisplayName}_{quoteField.FieldID}";
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs when the timestamp tab's visibility changes and fills it only on becoming visible,
        /// for CurrentSelectedIndex. The package is fetched under the lock; the table work runs
        /// after the lock is released. Only replies with a Field_1 column are shown, with that
        /// column turned into dates and Field_ captions renamed; for all others the grid is
        /// emptied.
        /// </summary>
        private void TimerTagVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if ((bool)args.NewValue)
            {
                if (CurrentSelectedIndex == -1) return;
                int Index = CurrentSelectedIndex;
                NetworkPackage pack;
                lock (_sync)
                {
                    List<NetworkPackage> packs = IsFilterCombox ? FilterPackages : Packages;
                    if (Index >= packs.Count) return;
                    pack = packs[Index];
                }

                if (pack.Response == null)
                {
                    responseTimeTableDataGrid.ItemsSource = null;
                }
                else
                {
                    var isResponseV1 = pack.Response as DataResponseV1 != null;
                    // Working on a copy means renaming its columns leaves the table returned by
                    // AsMergedSingleDataTable as it was.
                    var allDataTable = pack.Response.AsMergedSingleDataTable().Copy();
                    if (allDataTable.Columns.Contains("Field_1"))
                    {
                        allDataTable = UpdateDataTable(allDataTable, isResponseV1);
                        foreach (DataColumn column in allDataTable.Columns)
                        {
                            string filedName = string.Empty;
                            GetQuoteFieldByString(column.Caption, out filedName);
                            column.ColumnName = filedName;
                        }
                        responseTimeTableDataGrid.ItemsSource = allDataTable.DefaultView;
                    }
                    else
                    {
                        responseTimeTableDataGrid.ItemsSource = null;//隐藏会造成bug，2020412
                    }
                }
            }
        }

        /// <summary>
        /// Fills the request box and the reply views for one package. A request package shows its
        /// request string plus any JSON; a push shows its key, or the empty-package text for a bad
        /// reply. The reply is decoded by its concrete type, checked in the order bad, slot, V3,
        /// V2, V1. The slot case and the V3 udns push return before the tab choice at the end. Any
        /// exception inside the try is only logged.
        /// </summary>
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
                RequestStringTextBox.Text = pack.Response.IsBad ? "空包":pack.Response.PushKey.SharedKey;
            }

            try
            {
                if (pack.Response != null)
                {
                    if (pack.Response.IsBad)
                    {
                        ResponseTableDataGrid.ItemsSource = null;
                        ResponseXmlTextBox.Text = "空包，解析失败！";
                    }
                    else if (pack.Response as DataResponseSlot != null)
                    {
                        DataResponseSlot rsp = pack.Response as DataResponseSlot;
                        string textString = string.Empty;
                        if (rsp.PushKey != null)
                        {
                            // Only GMS binary packs are shown, as their source body text in the
                            // XML tab; other slot replies with a push key leave both views as they
                            // were.
                            if(rsp.Pack is GmsBinaryPack)
                            {
                                GmsBinaryPack gmsBinaryPack = rsp.Pack as GmsBinaryPack;
                                textString = gmsBinaryPack.SourcePack.Body;
                                ResponseXmlTextBox.Text = textString;
                                ResponseTab.SelectedIndex = 1;
                            }
                            return;
                        }
                    }
                    else if (pack.Response as DataResponseV3 != null)
                    {
                        DataResponseV3 rsp = pack.Response as DataResponseV3;
                        string textString = string.Empty;
                        // A push under the shared key udns is shown as the first UTF-8 string of
                        // the reply, in the XML view only.
                        if (rsp.IsPushResponse && rsp.PushKey != null && rsp.PushKey.SharedKey == "udns")
                        {
                            textString = rsp.AsStringList(Encoding.UTF8).FirstOrDefault();
                            ResponseXmlTextBox.Text = textString;
                            return;
                        }
                        else
                        {
                            textString = rsp.AsString();
                            DataResponseV3 rsp3 = pack.Response as DataResponseV3;
                            // Tables are built only when the reply text is longer than four
                            // characters; shorter replies get only the XML view.
                            if (!string.IsNullOrEmpty(textString) && textString.Length > 4)
                            {
                                // The two order subscription keys carry a compressed security
                                // list; every other V3 reply is read as the big-trade dictionary.
                                if (rsp3.IsPushResponse &&(rsp3.PushKey.ToString() == "subrealorder_USZI_" || rsp3.PushKey.ToString() == "subrealorder_USHI_"))
                                {
                                    List<Dictionary<Field, object>> dataList = rsp3.AsSecurityListComPression();
                                    // dataLists is a row-for-row copy of dataList holding the same
                                    // dictionaries, so the time_stamp rewrite below also changes
                                    // the dictionaries AsSecurityListComPression returned.
                                    List<Dictionary<Field, object>> dataLists=new List<Dictionary<Field, object>>();
                                    foreach (var row in dataList)
                                    {
                                        dataLists.Add(row);
                                    }
                                    
                                    // Builds a string table of a code column followed by one
                                    // column per field key. Each row's time_stamp is rewritten to
                                    // HH:mm:ss first; a row without that key throws
                                    // KeyNotFoundException, which the catch below logs.
                                    DataTable table = new DataTable();
                                    DataColumn index = new DataColumn("code", typeof(string)) { ReadOnly = true, ColumnMapping = MappingType.Attribute };
                                    table.Columns.Add(index);
                                    // Columns are created from the first row's keys only, while
                                    // Isdull is false; later rows are written by position after
                                    // the code column, so all rows must list the same keys in the
                                    // same order. The code column stays empty in this branch.
                                    bool Isdull = false;
                                    //打印表头
                                    foreach (var row in dataLists)
                                    {
                                        //时分秒微秒时间转化为时间
                                        row[QuoteFields.time_stamp] = WeldalioHelper.ConvertMicroSecondsStampToDateTime(row[QuoteFields.time_stamp].ValueAsInt64()).ToString("HH:mm:ss");

                                        DataRow dataRow = table.NewRow();
                                        int i = 1;
                                        foreach (var q in row)
                                        {
                                            if (!Isdull)
                                            {
                                                index = new DataColumn($"{q.Key.ToString()}", typeof(string)) { ReadOnly = true, ColumnMapping = MappingType.Attribute };
                                                table.Columns.Add(index);
                                            }
                                            dataRow[i] = q.Value;
                                            i++;
                                        }
                                        Isdull = true;
                                        table.Rows.Add(dataRow);
                                    }
                                    //增加表格数据

                                    ResponseTableDataGrid.ItemsSource = null;
                                    ResponseTableDataGrid.ItemsSource = table.DefaultView;
                                }
                                else
                                {
                                    //十档大单额数据结构为 Dictionary<string, List<Dictionary<uint, string>>>
                                    var dataList = rsp3.AsSecurityDicForBigTrade();
                                    DataTable table = new DataTable();
                                    DataColumn index = new DataColumn("code", typeof(string)) { ReadOnly = true, ColumnMapping = MappingType.Attribute };
                                    table.Columns.Add(index);
                                    bool Isdull = false;
                                    // For each security key, one row holding only the key in the
                                    // code column is added, followed by one row per dictionary in
                                    // its list, filled by position. The columns come from the
                                    // first dictionary met, so every dictionary must share its
                                    // keys and their order.
                                    foreach (var listData in dataList)
                                    {
                                        string key = listData.Key;
                                        List<Dictionary<uint, string>> Listvalue = listData.Value;
                                        DataRow dataRoww = table.NewRow();
                                        dataRoww[0] = key;//给第一列赋值
                                        table.Rows.Add(dataRoww);

                                        foreach (Dictionary<uint, string> item in Listvalue)
                                        {
                                            DataRow dataRow = table.NewRow();
                                            int i = 1;
                                            foreach (var q in item)
                                            {
                                                if (!Isdull)
                                                {
                                                    index = new DataColumn($"{q.Key.ToString()}", typeof(string)) { ReadOnly = true, ColumnMapping = MappingType.Attribute };
                                                    table.Columns.Add(index);
                                                }
                                                dataRow[i] = q.Value;
                                                i++;
                                            }
                                            Isdull = true;
                                            table.Rows.Add(dataRow);
                                        }
                                    }
                                    //增加表格数据

                                    ResponseTableDataGrid.ItemsSource = null;
                                    ResponseTableDataGrid.ItemsSource = table.DefaultView;
                                }
                            }
                            // The XML view is filled for every V3 reply other than the udns push,
                            // whether or not a table was built.
                            ResponseXmlTextBox.Text = pack.Response.ToXml()??"";
                        }
                    }
                    else if (pack.Response as DataResponseV2 != null)
                    {
                        DataResponseV2 rsp2 = pack.Response as DataResponseV2;
                        // Binary V2 replies get only a notice text; the table view keeps whatever
                        // it showed before.
                        if (rsp2 != null&&rsp2.IsBinary)
                        {
                            ResponseXmlTextBox.Text = "暂不支持二进制解析";
                        }
                        else
                        {
                            var allDataTable = pack.Response.AsMergedSingleDataTable().Copy();
                            foreach (var info in allDataTable.Columns)
                            {
                                DataColumn column = info as DataColumn;
                                column.ColumnName = column.Caption;
                                if (!string.IsNullOrEmpty(column.ColumnName))
                                {
                                    //替换掉[]特殊符号
                                    column.ColumnName =column.ColumnName.Replace("[", "(").Replace("]", ")");
                                }
                            }
                            ResponseTableDataGrid.ItemsSource = null;
                            ResponseTableDataGrid.ItemsSource = allDataTable.DefaultView;
                            ResponseXmlTextBox.Text = pack.Response.ToXml()??"";
                        }

                      
                    }
                    else if(pack.Response as DataResponseV1 != null)
                    {
                        var allDataTable = pack.Response.AsMergedSingleDataTable().Copy();
                        foreach (var info in allDataTable.Columns)
                        {
                            DataColumn column = info as DataColumn;
                            string filedName = string.Empty;
                            // For V1 replies, Field_ captions are also turned into display names
                            // before the bracket replacement.
                            GetQuoteFieldByString(column.Caption, out filedName);
                            column.ColumnName = filedName;
                            if (!string.IsNullOrEmpty(column.ColumnName))
                            {
                                //替换掉[]特殊符号
                                column.ColumnName =column.ColumnName.Replace("[", "(").Replace("]", ")");
                            }
                        }
                        
                        ResponseTableDataGrid.ItemsSource = null;
                        ResponseTableDataGrid.ItemsSource = allDataTable.DefaultView;
                        ResponseXmlTextBox.Text = pack.Response.ToXml()??"";
                        // Marks the package as table data, so the tab choice below shows the table
                        // and the structure column shows it on the next redraw.
                        pack.DataStyle = "表结构";
                    }
                }
                else
                {
                    ResponseTableDataGrid.ItemsSource = null;
                    ResponseXmlTextBox.Text = "";
                }

                // Index 0 is the table tab and 1 the XML tab, in the order they were added in the
                // constructor.
                ResponseTab.SelectedIndex = pack.DataStyle == "表结构" ? 0 : 1;
                

            }
            catch (Exception ex)
            {
                Logger.Error("UpdateDetailView error " + ex.Message);
            }

        }

        /// <summary>
        /// Looks the index up in the list on view and renders that package; an index past the end
        /// does nothing. The render runs while the lock is held, so capture handlers wait until it
        /// finishes.
        /// </summary>
        private void UpdateDetailView(int index)
        {
            lock (_sync)
            {
                List<NetworkPackage> packs = IsFilterCombox ? FilterPackages : Packages;
                if (index >= packs.Count) return;
                NetworkPackage pack = packs[index];
                UpdateDetailView(pack);
            }
        }

        /// <summary>
        /// Calling Stop first means each handler is attached only once, however often Start runs.
        /// </summary>
        public void Start()
        {
            Stop();
            DataCenter.Current.Requested += new RequestedEventHandler(this.HandleRequested);
            DataCenter.Current.Responsed += new ResponsedEventHandler(this.HandleResponsed);
            DataCenter.Current.Pushed += new ResponsedEventHandler(this.HandlePushed);
            DataCenter.Current.PersonalizedMessaged += new ResponsedEventHandler(this.HandleMessged);
        }

        public void Stop()
        {
            // Removing a new delegate instance works because delegates compare equal by target and
            // method; removing one that was never added has no effect.
            DataCenter.Current.Requested -= new RequestedEventHandler(this.HandleRequested);
            DataCenter.Current.Responsed -= new ResponsedEventHandler(this.HandleResponsed);
            DataCenter.Current.Pushed -= new ResponsedEventHandler(this.HandlePushed);
            DataCenter.Current.PersonalizedMessaged -= new ResponsedEventHandler(this.HandleMessged);
        }

        /// <summary>
        /// Records a new request as a package with no reply yet, unless request capture is off.
        /// With a filter active it is also added for the request item or a matching request-type
        /// entry. Whether the view sat at its end is read before maximum grows, so the view keeps
        /// following new packages only if the user had not scrolled away.
        /// </summary>
        private void HandleRequested(DataRequest data_request)
        {
            if (IsFilterRequest)
            {
                return;
            }
            lock (_sync)
            {
                NetworkPackage pack = new NetworkPackage() { Request = data_request };
                Packages.Add(pack);
                if (IsFilterCombox)
                {
                    if (FilterString == "请求")
                    {
                        FilterPackages.Add(pack);
                    }
                    else if (FilterString.Contains($"{pack.RequestId}={pack.MarkName}"))
                    {
                        FilterPackages.Add(pack);
                    }
                }

                // Example: value 40 and maximum 40 make GoToBottom true; the new package raises
                // maximum to 41 and the queued action moves value to 41, bringing the newest row
                // into view.
                bool GoToBottom = (int)L_Manger.value == (int)L_Manger.maximum;
                L_Manger.maximum = IsFilterCombox ? FilterPackages.Count : Packages.Count;

                // Grid and scroll updates are queued to the dispatcher, so they run on the UI
                // thread after this handler has left the lock.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (GoToBottom)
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

        private void HandleResponsed(DataResponse data_response)
        {
            lock (_sync)
            {
                // Replies are matched to earlier requests by instance id; a reply with no captured
                // request, such as one sent while request capture was off, is dropped without a
                // record.
                NetworkPackage pack = Packages.Find(item => item.InstanceID == NetworkPackage.GetInstanceID(data_response));
                if (pack != null)
                {
                    pack.Response = data_response;
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // The request flow total grows by the reply's size for each matched reply;
                        // it is read and written only on the dispatcher thread.
                        double newFlowCalc =  ReqFlowCalc + pack.DataNumberSize;
                        ReqFlowText.Text = NetworkPackage.GetSize(newFlowCalc);
                        ReqFlowCalc = newFlowCalc;
                    }));
                }
                else
                {
                    return;
                }

                bool GoToBottom = (int)L_Manger.value == (int)L_Manger.maximum;
                L_Manger.maximum = IsFilterCombox ? FilterPackages.Count : Packages.Count;
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (GoToBottom)
                    {
                        if (FirstIndex == L_Manger.maximum)
                        {
                            FirstIndex = (int)L_Manger.maximum;
                        }
                        L_Manger.value = L_Manger.maximum;
                    }
                    else
                    {
                        // When not following the end, the same offset is redrawn so the row of the
                        // answered request shows its new status, size and time.
                        FirstIndex = (int)L_Manger.value;
                    }
                }));
            }
        }

        //应答是包,推送是key
        private void HandleMessged(DataResponse data_response)
        {
            // Messages whose push key has any sub shared keys are ignored; the rest are captured
            // exactly like pushes.
            if(data_response.PushKey.SubShareKey.Count>0)
            {
                return;
            }
            HandlePushed(data_response);
        }

        /// <summary>
        /// Records a push as a package holding only a reply, unless push capture is off. With a
        /// filter active, only the push item and, for V3 replies, the V3 item take it at once;
        /// other filters show it only after the filter is chosen again. The push flow total and the
        /// follow-the-end logic then run on the dispatcher as for requests.
        /// </summary>
        private void HandlePushed(DataResponse data_response)
        {
            
            if (IsFilterPush)
            {
                return;
            }
            lock (_sync)
            {
                NetworkPackage pack = new NetworkPackage() { Response = data_response };
                Packages.Add(pack);

                if (IsFilterCombox)
                {
                    if (FilterString == "推送")
                    {
                        FilterPackages.Add(pack);
                    }
                    else if (FilterString == "V3协议" && data_response as DataResponseV3 != null)
                    {
                        FilterPackages.Add(pack);
                    }
                }

                bool GoToBottom = (int)L_Manger.value == (int)L_Manger.maximum;
                L_Manger.maximum = IsFilterCombox ? FilterPackages.Count : Packages.Count;
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    double newFlowCalc = PushFlowCalc + pack.DataNumberSize;
                    PushFlowText.Text = NetworkPackage.GetSize(newFlowCalc);
                    PushFlowCalc = newFlowCalc;
                    if (GoToBottom)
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

        //更新视图
        private void ShowDataToView(int CacheIndex,List<NetworkPackage> packs)
        {
            // Nothing is drawn until the grid has been sized and PackageTable holds rows.
            if (PackageTable.Rows.Count <= 0)
            {
                return;
            }

            int count = packs.Count;
            // Writes ViewRowCount rows starting at CacheIndex and blanks rows past the end of the
            // list. Example: CacheIndex 80 with 100 packages fills grid rows 0 to 19 with packages
            // 80 to 99, and grid row 3 gets Index 83.
            for (int i = 0; i < ViewRowCount; i++)
            {


                var row = PackageTable.Rows[i];
                if (i + CacheIndex < count)
                {
                    var pack = packs[i + CacheIndex];
                    row["ID"] = pack.InstanceID;
                    row["类型"] = pack.Type;
                    row["业务"] = pack.MarkName;
                    row["状态"] = pack.Status;
                    row["结构"] = pack.DataStyle;
                    row["大小"] = pack.DataSize;
                    row["回包时长"] = pack.time;
                    // Index stores the list position, not the grid row, and UpdateSelectIndex and
                    // export read it back.
                    row["Index"] = $"{i + CacheIndex}";
                }
                else
                {
                    row["ID"] = "";
                    row["类型"] = "";
                    row["业务"] = "";
                    row["状态"] = "";
                    row["结构"] = "";
                    row["大小"] = "";
                    row["回包时长"] = "";
                    row["Index"] = "";
                }
            }
        }

        /// <summary>
        /// Empties both lists and resets selection, scroll state, detail views and flow totals
        /// under the lock; setting FirstIndex to 0 redraws every grid row blank. It touches
        /// controls, so it must run on the UI thread.
        /// </summary>
        public void Clear()
        {
            lock (_sync)
            {
                Packages.Clear();
                FilterPackages.Clear();
                CurrentSelectedIndex = -1;
                L_Manger.maximum = 0;
                L_Manger.value = 0;
                FirstIndex = 0;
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
        /// Exports the selected package to a folder the user picks. For a request, its string is
        /// written as text to a .rq file and, when a good reply exists, the reply's binary pack to
        /// a .rs file with the same stem; for a push, only the .rs file is written, named after the
        /// push key.
        /// </summary>
        private void BtnExportData(object sender, RoutedEventArgs e)
        {

            if (PackageGrid.SelectedIndex < 0)
            {
                return;
            }
            DataRowView rowView = PackageGrid.SelectedItem as DataRowView;
            int Index = -1;
            if (!int.TryParse(rowView["Index"].ToString(), out Index)) Index = -1;
            if (Index == -1)
            {
                return;
            }
            CurrentSelectedIndex = Index;
            NetworkPackage pack = GetNetPackage(CurrentSelectedIndex);

            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "导出文件夹(会生成俩个文件)";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (pack.Request != null)
                {
                    // The stem is the request string cut to Min(length - 1, 20) characters: a
                    // 50-character request gives 20 characters, a 10-character one gives 9.
                    string requestFile = pack.Request.RequestString.Substring(0, Math.Min(pack.Request.RequestString.Length - 1, 20)) + ".rq";
                    string responseFile = pack.Request.RequestString.Substring(0, Math.Min(pack.Request.RequestString.Length - 1, 20)) + ".rs";

                    // The files are named after the start of the request string, less the
                    // characters a file name cannot hold.
                    string requestFileName = System.IO.Path.Combine(dialog.SelectedPath, string.Concat(requestFile.Split(System.IO.Path.GetInvalidFileNameChars())));
                    string responseFileName = System.IO.Path.Combine(dialog.SelectedPath, string.Concat(responseFile.Split(System.IO.Path.GetInvalidFileNameChars())));

                    using (var requestFileStream = new FileStream(requestFileName, FileMode.Create))
                    {
                        // Encoding.Default is the system ANSI code page on .NET Framework and
                        // UTF-8 on .NET Core; BtnImportData reads with the same setting, so files
                        // round-trip on one machine.
                        using (StreamWriter writer = new StreamWriter(requestFileStream, Encoding.Default))
                        {
                            writer.Write(pack.Request.RequestString);
                        }
                    }

                    if (pack.Response != null && !pack.Response.IsBad)
                    {
                        ExportBinaryPack(pack.Response?.ExportBinaryPack(), responseFileName);
                    }

                }
                else if (pack.Response != null)
                {
                    //推送的key 有换行需要替换
                    string fileName = string.Format("{0}.rs", pack.Response.PushKey);
                    string responseFile = System.IO.Path.Combine(dialog.SelectedPath,fileName.Replace("\n",""));
                    if (!pack.Response.IsBad)
                    {
                        ExportBinaryPack(pack.Response?.ExportBinaryPack(), responseFile);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the pack only when it is a BinaryPack; any other IBinaryPack, or null, writes
        /// nothing.
        /// </summary>
        private void ExportBinaryPack(IBinaryPack pack, string responseFile)
        {
            if (pack as BinaryPack != null)
            {
                BinaryPack binaryPack = pack as BinaryPack;
                binaryPack.WriteToBinaryFile(responseFile);
            }
        }

        /// <summary>
        /// Imports an .rq/.rs pair chosen through either file and shows it in the detail view
        /// without adding it to the package lists. The request text becomes a DataRequestV2; the
        /// reply bytes are read into a BinaryPack and decoded as a DataResponseV2, linked to the
        /// request when one was read. A missing file leaves that half null.
        /// </summary>
        private void BtnImportData(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                Title = "导入文件",
                Filter = "请求包|*.rq|应答包|*.rs"
            };

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string requestFile = string.Empty;
                string responseFile = string.Empty;

                // GetExtension keeps the dot and the case of the chosen name, so the comparison
                // with .rq is exact and case-sensitive.
                string ext = System.IO.Path.GetExtension(openFileDialog.FileName);
                if (ext == ".rq")
                {
                    requestFile = openFileDialog.FileName;
                    responseFile = requestFile.Replace(".rq", ".rs");
                }
                else
                {
                    // The paired request file is found by swapping the extension of the chosen reply.
                    requestFile = openFileDialog.FileName.Replace(".rs", ".rq");
                    responseFile = openFileDialog.FileName;
                }

                var pack = new NetworkPackage();
                DataRequestV2 requset = null;
                if (!string.IsNullOrEmpty(requestFile) && File.Exists(requestFile))
                {
                    using (var requestFileStream = new FileStream(requestFile, FileMode.Open))
                    {
                        using (StreamReader reader = new StreamReader(requestFileStream, Encoding.Default))
                        {
                            string packString = reader.ReadToEnd();
                            requset = new DataRequestV2() { RequestString = packString };
                            pack.Request = requset;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(responseFile) && File.Exists(responseFile))
                {
                    var rawPack = new BinaryPack();
                    rawPack.ImportBytes(File.ReadAllBytes(responseFile));
                    var response = new DataResponseV2();
                    response.FromBinaryPack(rawPack);
                    if (requset != null) response.Request = requset;
                    pack.Response = response;
                }
                UpdateDetailView(pack);
            }
        }

        /// <summary>
        /// Returns the package at index in the list on view, or null when the index is past its
        /// end.
        /// </summary>
        private NetworkPackage GetNetPackage(int index)
        {
            lock (_sync)
            {
                List<NetworkPackage> packs = IsFilterCombox ?  FilterPackages : Packages;
                if (index >= packs.Count) return null;
                NetworkPackage pack = packs[index];
                return pack;
            }
               
        }
    }
}
