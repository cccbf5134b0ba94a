/*
 * Shows captured request and response pairs from DataCenter.Current in a fixed-height grid. Each
 * response received while capture is on becomes a NetworkPackage in Packages, and the ones passing
 * the status, business and duplicate filters are kept in FilterPackages. PackageTable holds
 * exactly as many rows as fit on screen, and ShowDataToView rewrites them from FilterPackages
 * starting at FirstIndex, which the custom scroll bar manager, mouse wheel and arrow keys move.
 * Selecting a row shows that package's request text and its response as a table or XML. The right
 * panel can also send typed V2 or V3 requests, and the filtered list can be exported to a text
 * file. Packages, FilterPackages and the first index are shared between the response handler and
 * the UI code under _sync.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context.Interface;
using Weldalio.Context.Tools;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;
using DataGridRow = System.Windows.Controls.DataGridRow;
using DataGridTextColumn = System.Windows.Controls.DataGridTextColumn;
using DataGridVisibility = System.Windows.Visibility;
using WeldalioWindow = Weldalio.UI.Controls.WeldalioWindow;
using Label = System.Windows.Controls.Label;
using TabControl = Weldalio.UI.Controls.WeldalioTabControl;
using TabItem = System.Windows.Controls.TabItem;
using TextBox = System.Windows.Controls.TextBox;
using System.IO;
using System.Data;
using System.Web;
using Weldalio.Gms.Wrapper;

namespace WelmeVan
{
    class RequestTrackPage : UserControl
    {
        /// <summary>
        /// Scrolling is driven by L_ScrollBar rather than the grid, so row virtualization and a
        /// hidden vertical bar (set in InitDataGrid) keep the grid at a fixed page of rows.
        /// </summary>
        private DataGrid PackageGrid = new() { MinWidth = 400, HeadersVisibility = DataGridHeadersVisibility.Column, EnableRowVirtualization = true, IsReadOnly = true };
        /// <summary>
        /// Reused page of rows whose count always matches ViewRowCount after a size change; cells
        /// are overwritten rather than rows added per package.
        /// </summary>
        private readonly System.Data.DataTable PackageTable;

        private readonly ScrollBar L_ScrollBar;
        private readonly MonitorScrollBarManger L_Manger;

        /// <summary>
        /// Number of rows that fit in the grid body, computed in PackageGrid_SizeChanged; 0 until
        /// the first layout, so nothing is drawn before that.
        /// </summary>
        private int ViewRowCount = 0;
        private bool stop_catch = false;
        /// <summary>
        /// Guards Packages, FilterPackages and _FirstIndex, which both HandleResponsed and UI
        /// handlers touch; C# lock is re-entrant, so LoadPackages can hold it while setting
        /// FirstIndex.
        /// </summary>
        private object _sync = new();
        /// <summary>
        /// Every package received while capture is on, whatever the filters; LoadPackages rebuilds
        /// FilterPackages from it.
        /// </summary>
        private List<NetworkPackage> Packages = new();
        /// <summary>
        /// Packages passing the current filters, in arrival order; the grid's Index column holds
        /// positions in this list.
        /// </summary>
        private List<NetworkPackage> FilterPackages = new();

        /// <summary>
        /// Position in FilterPackages of the package drawn in the first grid row.
        /// </summary>
        private int _FirstIndex = 0;

        private WeldalioSecondaryButton btn_clear = new() { Content = "清空", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center };
        private WeldalioSecondaryButton btn_Stop = new() { Content = "停止", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center };
        private WeldalioSecondaryButton btn_export = new() { Content = "导出", Margin = new Thickness(6, 5, 6, 5), VerticalAlignment = VerticalAlignment.Center, ToolTip = "导出数据包" };
        private Button SendBtnV2 = new() { Content = "V2协议发送", Margin = new Thickness(6, 2, 6, 2), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };
        private Button SendBtnV3 = new() { Content = "V3协议发送", Margin = new Thickness(6, 2, 6, 2), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };
        private TextBox RequestStringTextBox = new() { Foreground = System.Windows.Media.Brushes.White, Height = 100, AcceptsReturn = true };
        private DataGrid ResponseTableDataGrid = new() { IsReadOnly = true };
        private TextBox ResponseXmlTextBox = new() { Foreground = System.Windows.Media.Brushes.White, TextWrapping = TextWrapping.Wrap, IsReadOnly = true };
        private TabControl ResponseTab { get; } = new TabControl();
        private CheckBox btn_request_success = new() { Content = "成功", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center, IsChecked = false };
        private CheckBox btn_request_empty = new() { Content = "空包", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center, IsChecked = true };
        private CheckBox btn_request_error = new() { Content = "异常", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center, IsChecked = true };
        private CheckBox btn_request_filter = new() { Content = "过滤相同请求", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center, IsChecked = true };

        private Label FilterLab = new Label() { Content = "过滤：", VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
        private ComboBox FilterBox = new ComboBox() { MinWidth = 150, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center , Margin = new Thickness(2, 0, 5, 0) };
        /// <summary>
        /// These flags start with the same values as the checkboxes' IsChecked, because Checked and
        /// Unchecked handlers are attached after the initial state is set and never fire for it.
        /// </summary>
        private bool SelectRequestSuccess = false;
        private bool SelectRequestEmpty = true;
        private bool SelectRequestError = true;
        private bool SelectRequestFilter = true;
        /// <summary>
        /// Combo text of the form "RequestID=Remarks", or empty for the "全部" entry; IsFilterPackage
        /// matches it against "RequestId=MarkName".
        /// </summary>
        private string FilterString = string.Empty;


        /// <summary>
        /// Position in FilterPackages of the package in the detail view, or -1 when none; used to
        /// skip redrawing the same package.
        /// </summary>
        private int CurrentSelectedIndex = -1;

        public WeldalioWindow ParentWindow => Window.GetWindow(this) as WeldalioWindow;

        /// <summary>
        /// Setting true unsubscribes from DataCenter responses and relabels the button to "开启";
        /// setting false subscribes again and relabels it "停止".
        /// </summary>
        private bool StopCatch
        {

            get => stop_catch;
            set
            {
                stop_catch = value;
                if (stop_catch)
                {
                    Stop();
                    btn_Stop.Content = "开启";
                }
                else
                {
                    Start();
                    btn_Stop.Content = "停止";
                }
            }
        }


        /// <summary>
        /// Setting the index clamps it to the last full page and redraws the grid at once.
        /// </summary>
        private int FirstIndex
        {
            get => _FirstIndex;
            set
            {
                lock (_sync)
                {
                    // Clamp example: 25 packages and 10 rows turn a request for 30 into min(30,
                    // 15) = 15, showing packages 15 to 24; with 4 packages and 10 rows, min(v, -6)
                    // then Max(0, ...) gives 0.
                    _FirstIndex = Math.Max(0, Math.Min(value, FilterPackages.Count - ViewRowCount));
                    ShowDataToView(_FirstIndex, FilterPackages);
                }
            }
        }


        public RequestTrackPage()
        {
            PackageTable = new System.Data.DataTable();
            L_ScrollBar = new ScrollBar();
            L_Manger = new MonitorScrollBarManger();


            // The table tab is added first and the XML tab second, so UpdateDetailView selects
            // index 0 for the table view and 1 for XML.
            var XmlTab = new TabItem { Header = "以Xml展示", Content = ResponseXmlTextBox };
            var TableTab = new TabItem { Header = "以表格展示", Content = ResponseTableDataGrid };
            ResponseTab.AddItem(TableTab);
            ResponseTab.AddItem(XmlTab);



            // Layout: the toolbar docks on top, the package grid with its scroll bar on the left,
            // and the request editor, send buttons and response tabs on the right.
            DockPanel LeftPanel = new() { LastChildFill = true };

            DockPanel ooo = new() { LastChildFill = false };
            ooo.SetResourceReference(BackgroundProperty, BrushKeys.F3);

            ooo.AddChild(btn_Stop);
            ooo.AddChild(btn_clear);
            ooo.AddChild(btn_request_success);
            ooo.AddChild(btn_request_empty);
            ooo.AddChild(btn_request_error);
            ooo.AddChild(btn_request_filter);
            ooo.AddChild(btn_export);

            ooo.AddChild(FilterBox, Dock.Right);
            ooo.AddChild(FilterLab, Dock.Right);


            btn_clear.Click += (sender, e) =>
            {
                Clear();
            };
            btn_Stop.Click += (sender, e) =>
            {
                StopCatch = !StopCatch;
            };

            btn_request_success.Checked += Btn_Success_Checked;
            btn_request_success.Unchecked += Btn_Success_UnChecked;
            btn_request_empty.Checked += Btn_Empty_Checked;
            btn_request_empty.Unchecked += Btn_Empty_UnChecked;
            btn_request_error.Checked += Btn_Error_Checked;
            btn_request_error.Unchecked += Btn_Error_UnChecked;
            btn_request_filter.Checked += Btn_Filter_Checked;
            btn_request_filter.Unchecked += Btn_Filter_UnChecked;

            btn_export.Click += BtnExportData;


            DockPanel BtnPanel = new() { LastChildFill = false };

            BtnPanel.AddChild(SendBtnV3, Dock.Right);
            BtnPanel.AddChild(SendBtnV2, Dock.Right);

            SendBtnV2.Click += SendBtnV2_ClickAsync;
            SendBtnV3.Click += SendBtnV3_ClickAsync;


            ComboBoxItem allItem = new ComboBoxItem { Content = "全部", };
            allItem.SetForegroundKey(BrushKeys.DataFieldValue);
            FilterBox.Items.Add(allItem);

            // The filter list offers one entry per V2 request type except those whose remarks are
            // "待废弃", in the same "RequestID=Remarks" form used when filtering.
            foreach (var a in Constants.RequestTypeV2Dictionary)
            {
                if (a.Key.Info.Remarks == "待废弃")
                {
                    continue;
                }
                ComboBoxItem item = new ComboBoxItem { Content = $"{a.Key.RequestID}={a.Key.Info.Remarks}" };
                FilterBox.Items.Add(item);
            }

            // The index is set before the SelectionChanged handler is attached, so choosing "全部"
            // here does not trigger a reload.
            FilterBox.SelectedIndex = 0;
            FilterBox.SelectionChanged += FilterBox_SelectionChanged;


            DockPanel Left_Top_Panel = new DockPanel();
            Left_Top_Panel.AddChild(PackageGrid, Dock.Left);
            Left_Top_Panel.AddChild(L_ScrollBar, Dock.Right);


            // Preview wheel events on the grid area feed the custom scroll manager instead of the
            // hidden grid scroll bar.
            Left_Top_Panel.PreviewMouseWheel += LeftPanle_PreviewMouseWheel;

            DockPanel RightPanel = new() { LastChildFill = true };
            RightPanel.SetBackgroundKey(BrushKeys.F3);
            RightPanel.AddChild(RequestStringTextBox, Dock.Top);
            RightPanel.AddChild(BtnPanel, Dock.Top);
            RightPanel.AddChild(ResponseTab, Dock.Top);

            LeftPanel.AddChild(ooo, Dock.Top);
            LeftPanel.AddChild(Left_Top_Panel, Dock.Left);
            LeftPanel.AddChild(RightPanel, Dock.Right);

            LeftPanel.SetResourceReference(BackgroundProperty, BrushKeys.F3);

            InitDataGrid();
            Content = LeftPanel;


            // Setting StopCatch to true on load unsubscribes and relabels the button "开启", so
            // capturing begins only after the user clicks it.
            Loaded += (sender, e) => { StopCatch = true; };
            // Capture also ends when the window holding the page closes, so the page is not kept
            // alive by the data center.
            Loaded += (sender, e) =>
            {
                var window = Window.GetWindow(this);
                if (window != null)
                {
                    window.Closed -= Window_Closed;
                    window.Closed += Window_Closed;
                }
            };
            // While hidden, IsFilterPackage rejects every package, so the filtered list is rebuilt
            // from Packages each time the page becomes visible.
            IsVisibleChanged += (sender, e) => { if ((bool)e.NewValue) LoadPackages(); };
        }

        private void Btn_Success_Checked(object sender, RoutedEventArgs e) { SelectRequestSuccess = true; LoadPackages(); }
        private void Btn_Success_UnChecked(object sender, RoutedEventArgs e) { SelectRequestSuccess = false; LoadPackages(); }
        private void Btn_Empty_Checked(object sender, RoutedEventArgs e) { SelectRequestEmpty = true; LoadPackages(); }
        private void Btn_Empty_UnChecked(object sender, RoutedEventArgs e) { SelectRequestEmpty = false; LoadPackages(); }
        private void Btn_Error_Checked(object sender, RoutedEventArgs e) { SelectRequestError = true; LoadPackages(); }
        private void Btn_Error_UnChecked(object sender, RoutedEventArgs e) { SelectRequestError = false; LoadPackages(); }
        private void Btn_Filter_Checked(object sender, RoutedEventArgs e) { SelectRequestFilter = true; LoadPackages(); }
        private void Btn_Filter_UnChecked(object sender, RoutedEventArgs e) { SelectRequestFilter = false; LoadPackages(); }


        /// <summary>
        /// The selected item's text becomes FilterString; LoadPackages then replaces it with empty
        /// when the "全部" entry at index 0 is selected.
        /// </summary>
        private void FilterBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = e.Source as ComboBox;
            ComboBoxItem item = cb.SelectedValue as ComboBoxItem;
            FilterString = item.Content.ToString();
            LoadPackages();
        }

        /// <summary>
        /// Rebuilds FilterPackages from every captured package using the current filters, then
        /// jumps to the end of the list.
        /// </summary>
        private void LoadPackages()
        {

            lock (_sync)
            {
                if (this.FilterBox.SelectedIndex == 0)
                {
                    FilterString = string.Empty;
                }
                // The list is cleared before refiltering because the duplicate check in
                // IsFilterPackage compares each package only with those already kept, so the first
                // occurrence in arrival order wins.
                FilterPackages.Clear();
                foreach (var a in Packages)
                {
                    if (IsFilterPackage(a))
                    {
                        FilterPackages.Add(a);
                    }
                }
                L_Manger.maximum = FilterPackages.Count;
                // Asking for the maximum lets the FirstIndex clamp land on the last full page,
                // e.g. 40 packages and 10 rows show packages 30 to 39.
                FirstIndex = (int)L_Manger.maximum;
                L_Manger.value = L_Manger.maximum;
            }
        }

        /// <summary>
        /// Sends the editor text unchanged as a V2 request; the returned response is not used by
        /// this handler.
        /// </summary>
        private async void SendBtnV2_ClickAsync(object sender, RoutedEventArgs e)
        {
            string info = RequestStringTextBox.Text;
            DataResponseV2 rsp = await DataCenter.Current.RequestV2(RequestStringTextBox.Text);

        }


        private async void SendBtnV3_ClickAsync(object sender, RoutedEventArgs e)
        {
            // A multi-line TextBox with AcceptsReturn inserts "\r\n"; V3 requests are sent with
            // bare "\n" line breaks.
            string reqstr = this.RequestStringTextBox.Text.Replace("\r\n", "\n");
            DataResponseV3 rsp = await DataCenter.Current.RequestV3(reqstr);

        }


        /// <summary>
        /// Each wheel notch moves the scroll manager by three rows, up for a positive delta and
        /// down for a negative one.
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

            // When the manager's value equals actual_maximum the event is left unhandled so it
            // keeps routing to outer handlers; otherwise it is consumed here.
            if (L_Manger.value == L_Manger.actual_maximum)
            {
            }
            else
                e.Handled = true;
        }


        /// <summary>
        /// Defines the string columns of the fixed page table, styles the generated grid columns,
        /// and binds L_ScrollBar to the scroll manager so its value drives FirstIndex.
        /// </summary>
        private void InitDataGrid()
        {
            PackageTable.Columns.Add("ID");
            PackageTable.Columns.Add("类型");
            PackageTable.Columns.Add("业务");
            PackageTable.Columns.Add("状态");
            PackageTable.Columns.Add("结构");
            PackageTable.Columns.Add("大小");
            PackageTable.Columns.Add("回包时长");
            // Holds the row's position in FilterPackages; UpdateSelectIndex reads it to find the
            // package behind a grid row, and blank rows leave it empty.
            PackageTable.Columns.Add("Index");
            PackageGrid.AutoGeneratingColumn += (sender, e) =>
            {
                var header = new DataGridColumnHeader
                {
                    Content = e.PropertyName,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    Height = 23,
                };
                var column = new DataGridTextColumn()
                {
                    Binding = new Binding(e.PropertyName),
                    Header = header,
                };

                Style style = new(typeof(TextBlock));
                style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 2, 6, 2)));

                switch (e.PropertyName)
                {
                    case "ID":
                        column.Width = 50;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "类型":
                        column.Width = 50;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "业务":
                        column.Width = 120;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "状态":
                        column.Width = 55;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));

                        break;
                    case "结构":
                        column.Width = 60;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "大小":
                        column.Width = 60;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                        break;
                    case "回包时长":
                        column.Width = 65;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                        break;
                    case "Index":
                        column.Visibility = System.Windows.Visibility.Visible;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                        break;
                }
                column.ElementStyle = style;
                e.Column = column;
            };


            PackageGrid.CanUserSortColumns = false;
            PackageGrid.IsReadOnly = true;
            PackageGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            PackageGrid.ItemsSource = PackageTable.DefaultView;
            PackageGrid.SizeChanged += PackageGrid_SizeChanged;

            PackageGrid.SelectionMode = DataGridSelectionMode.Single;
            PackageGrid.SelectionChanged += (sender, args) => UpdateSelectIndex();
            // Arrow keys at the edges of the visible page scroll the manager by one row instead of
            // letting the grid move the selection, then re-read the Index cell of the selected row
            // so the detail view follows.
            PackageGrid.PreviewKeyDown += (sender, e) =>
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
            L_ScrollBar.DataContext = L_Manger;
            L_ScrollBar.Orientation = System.Windows.Controls.Orientation.Vertical;
            L_ScrollBar.SmallChange = 1;
            Binding visibility_binding = new Binding("visibility");
            L_ScrollBar.SetBinding(VisibilityProperty, visibility_binding);


            // Two-way so that dragging the bar writes back to the manager and the manager's value
            // moves the bar.
            Binding value_binding = new Binding("value") { Mode = BindingMode.TwoWay };
            L_ScrollBar.SetBinding(ScrollBar.ValueProperty, value_binding);


            Binding viewport_binding = new Binding("viewport_size");
            L_ScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, viewport_binding);


            Binding maximum_binding = new Binding("maximum");
            L_ScrollBar.SetBinding(ScrollBar.MaximumProperty, maximum_binding);
            // Every scroll bar value change redraws the page from that index through the
            // FirstIndex setter.
            L_ScrollBar.ValueChanged += (sender, e) =>
            {
                FirstIndex = (int)e.NewValue;
            };
        }
        /// <summary>
        /// Recomputes how many rows fit, resizes the page table to that count, tells the scroll
        /// manager the viewport size and redraws from the current scroll value.
        /// </summary>
        private void PackageGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double header_height = 23;
            // The header is taken as 23 pixels, and the same 23 serves as the row height unless a
            // real row is found below.
            double body_height = e.NewSize.Height - header_height;

            IVisualTreeHelper visualTreeHelper = WeldalioContexHelper.WeldalioConext?.GetInterface<IVisualTreeHelper>();
            DataGridRow row = visualTreeHelper?.GetFirstVisualChild<DataGridRow>(this as DependencyObject);
            if (row != null)
            {
                header_height = row.ActualHeight;
            }
            // Example: a new height of 253 leaves a 230-pixel body; with 23-pixel rows that is
            // (int)(230 / 23) = 10 rows, and a fractional last row is dropped.
            ViewRowCount = (int)(body_height / (header_height));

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
        /// Maps the selected grid row back to its package through the Index cell and refreshes the
        /// detail view when that package changed.
        /// </summary>
        private void UpdateSelectIndex()
        {
            if (PackageGrid.SelectedIndex < 0) return;
            DataRowView RowView = PackageGrid.SelectedItem as DataRowView;
            int index = -1;
            // Blank rows past the end of the list hold an empty Index, so parsing fails and the
            // selection is ignored.
            if (!int.TryParse(RowView["Index"].ToString(), out index))
            {
                index = -1;
            }

            if (index == -1 || index == CurrentSelectedIndex) return;
            CurrentSelectedIndex = index;
            this.UpdateDetailView(CurrentSelectedIndex);
        }

        /// <summary>
        /// Fills the right panel: the request string with any JSON body appended, then the response
        /// as a table and as XML, and finally picks the tab matching the package's data style.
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
                RequestStringTextBox.Text = pack.Response.IsBad ? "空包" : pack.Response.PushKey.SharedKey;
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
                    string dataStr = (pack.Response as DataResponseV3).AsString();

                    DataResponseV3 rsp = pack.Response as DataResponseV3;
                    // As in GetPackType, a V3 response string of four characters or fewer counts
                    // as empty, so no table is built for it, though its XML is still shown.
                    if (!string.IsNullOrEmpty(dataStr) && dataStr.Length > 4)
                    {
                        // The result maps each security code to a list of field dictionaries keyed
                        // by numeric field id.
                        Dictionary<string, List<Dictionary<uint, string>>> valPairs = rsp.AsSecurityDicForBigTrade();
                        System.Data.DataTable table = new System.Data.DataTable();

                        DataColumn column;
                        column = new DataColumn("code", typeof(string));
                        column.ReadOnly = true;
                        column.ColumnMapping = MappingType.Attribute;
                        table.Columns.Add(column);

                        // Columns after "code" are created only from the first field dictionary
                        // met; later dictionaries fill cells by position, so they are expected to
                        // list the same fields in the same order.
                        bool init_columns = false;
                        foreach (var key_val in valPairs)
                        {
                            //data_idx代码证券字段  dic_vals是此证券代码的所有需要的字段
                            string data_idx = key_val.Key;
                            List<Dictionary<uint, string>> dic_vals = key_val.Value;
                            // Each security gets a row holding only its code, followed by one row
                            // per field dictionary with the code cell blank; e.g. code "X" with
                            // two dictionaries {1:a, 2:b} and {1:c, 2:d} yields columns code, 1, 2
                            // and rows [X, , ], [ , a, b], [ , c, d].
                            var row = table.NewRow();
                            row[0] = data_idx;
                            table.Rows.Add(row);
                            foreach (var kv_pair in dic_vals)    //Key type  , value  string
                            {
                                row = table.NewRow();
                                int clm_index = 1;
                                foreach (var item in kv_pair)         //第几个id : key,value
                                {
                                    if (!init_columns)
                                    {
                                        column = new DataColumn(item.Key.ToString(), typeof(string));
                                        column.ReadOnly = true;
                                        column.ColumnMapping = MappingType.Attribute;
                                        table.Columns.Add(column);
                                    }
                                    row[clm_index] = item.Value;
                                    clm_index++;
                                }
                                init_columns = true;
                                table.Rows.Add(row);
                            }
                        }
                        this.ResponseTableDataGrid.ItemsSource = table.DefaultView;
                    }
                    ResponseXmlTextBox.Text = pack.Response.ToXml() ?? "";
                }
                else
                {
                    var rsp_v2 = pack.Response as DataResponseV2;
                    // Binary V2 responses get only a notice in the XML box; the table grid keeps
                    // whatever it showed before.
                    if (rsp_v2 != null && rsp_v2.IsBinary)
                    {
                        ResponseXmlTextBox.Text = "暂不支持二进制解析";
                    }
                    else
                    {
                        var table = pack.Response.AsMergedSingleDataTable().Copy();
                        foreach (var ob in table.Columns)
                        {
                            var column = ob as DataColumn;
                            if (column != null)
                            {
                                column.ColumnName = column.Caption;
                            }
                        }
                        this.ResponseTableDataGrid.ItemsSource = table.DefaultView;
                        ResponseXmlTextBox.Text = pack.Response.ToXml() ?? "";
                    }
                }

            }
            else
            {
                ResponseTableDataGrid.ItemsSource = null;
                ResponseXmlTextBox.Text = "";
            }

            // Packages whose data style is "表结构" open on the table tab; all others open on the XML
            // tab.
            ResponseTab.SelectedIndex = pack.DataStyle == "表结构" ? 0 : 1;
        }


        /// <summary>
        /// Looks up the package by its position in FilterPackages under the lock; an index beyond
        /// the current list, e.g. after a rebuild, does nothing.
        /// </summary>
        private void UpdateDetailView(int index)
        {
            lock (_sync)
            {
                var packs = FilterPackages;
                if (index >= packs.Count) return;

                var pack = packs[index];
                UpdateDetailView(pack);

            }
        }

        /// <summary>
        /// Stop runs first so that calling Start again does not add a second subscription of the
        /// same handler.
        /// </summary>
        public void Start()
        {
            this.Stop();
            DataCenter.Current.Responsed += this.HandleResponsed;
        }

        public void Stop()
        {
            DataCenter.Current.Responsed -= this.HandleResponsed;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// Decides whether a package belongs in FilterPackages: it must be visible-time, carry a
        /// request, match the business filter, not duplicate an earlier kept request with the same
        /// result type, and have a result type whose checkbox is ticked.
        /// </summary>
        private bool IsFilterPackage(NetworkPackage pack)
        {
            // Packages arriving while the page is hidden are kept only in Packages; the visibility
            // handler refilters them later.
            if (!IsVisible) return false;

            if (pack.Request == null) return false;

            //业务过滤
            bool has_request = false;
            if (FilterString == string.Empty)
            {
                has_request = true;
            }
            else if (FilterString.Contains($"{pack.RequestId}={pack.MarkName}"))
            {
                has_request = true;
            }
            if (!has_request)
            {
                return false;
            }
            // The result type is computed before the duplicate check because duplicates are only
            // those with the same type.
            ResultType type = GetPackType(pack);



            //去除相同
            if (SelectRequestFilter)
            {
                // Everything from "instance=" on is cut off, so e.g. "id=5&code=A&instance=17" is
                // compared as "id=5&code=A&" and treated as a duplicate of an earlier kept
                // "id=5&code=A&instance=3" with the same result type.
                var requestString = pack.Request.RequestString;
                var index = requestString.IndexOf("instance=");
                if (index >= 0)
                {
                    requestString = requestString.Substring(0, index);
                }
                if (FilterPackages.Any(it => it.Request.RequestString.Contains(requestString) && type == GetPackType(it)))
                {
                    return false;
                }
            }

            if (type == ResultType.Sucess && SelectRequestSuccess)
            {
                return true;
            }
            else if (type == ResultType.Empty && SelectRequestEmpty)
            {
                return true;
            }
            else if (type == ResultType.Error && SelectRequestError)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Classifies a response: missing or bad responses and V3 responses with four or fewer
        /// characters are Empty; V2 responses with unanswered or never-filled fields are Error;
        /// anything else is Sucess. V3 responses are never classed as Error.
        /// </summary>
        private ResultType GetPackType(NetworkPackage pack)
        {
            ResultType type = ResultType.Sucess;

            if (pack.Response == null || pack.Response.IsBad)
            {
                type = ResultType.Empty;
            }
            else if (pack.Response is DataResponseV3)
            {
                string strData = (pack.Response as DataResponseV3).AsString();
                DataResponseV3 rsp = pack.Response as DataResponseV3;
                if (string.IsNullOrEmpty(strData) || strData.Length <= 4)
                {
                    type = ResultType.Empty;
                }
            }
            else
            {
                if (pack.Response is DataResponseV2 response)
                {
                    // The package id is read from the request string's "id" query parameter; for
                    // "问财数据" packages the Wencai reply's list of unanswered fields decides the
                    // error case instead of the generic field check.
                    uint packageId = getPackageId((pack.Response as DataResponseV2).Request.RequestString);

                    // 问财的判空有问题
                    if (getBussinessMoudleName(packageId) == "问财数据")
                    {
                        WencaiRealtimeReplyData wc = new WencaiRealtimeReplyData(response);
                        if (wc.notReplyedFields.Count > 0)
                        {
                            type = ResultType.Error;
                        }
                    }
                    else
                    {
                        if (!CheckAllFieldHasValue(response))
                        {
                            type = ResultType.Error;
                        }
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Only an "ok" status, compared without case, is replaced: by "空包" for Empty or "异常" for
        /// Error; a successful ok package and any other status show the status text as is.
        /// </summary>
        private string GetPackTypeValue(NetworkPackage pack)
        {
            var status = pack.Status;
            if (string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase))
            {
                var type = GetPackType(pack);
                if (type == ResultType.Empty)
                {
                    return "空包";
                }
                else if (type == ResultType.Error)
                {
                    return "异常";
                }
            }
            return status;
        }

        /// <summary>
        /// 获取数据包id
        /// </summary>
        /// <param name="pushMessage"></param>
        /// <returns></returns>
        private uint getPackageId(string pushMessage)
        {
            // Example: "id=5&code=A" gives "5" and so 5; a missing id gives a null string, which
            // Convert turns into 0, and a non-numeric id throws and is caught, also giving 0.
            try
            {
                string valueStr = HttpUtility.ParseQueryString(pushMessage).Get("id");
                uint id = Convert.ToUInt32(valueStr);

                return id;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 通过数据包id，获取业务模块名称
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private string getBussinessMoudleName(uint key)
        {
            // Returns the remarks of the first V2 request type with this id, or an empty string
            // when none matches, e.g. for the 0 returned on a failed id parse.
            if (Constants.RequestTypeV2Dictionary.Any(a => a.Key.RequestID == key))
            {
                return Constants.RequestTypeV2Dictionary.First(a => a.Key.RequestID == key).Key.Info.Remarks;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns true when every field listed for the first security received a usable value in
        /// at least one security; values that are null, "NaN" or empty do not count.
        /// </summary>
        public bool CheckAllFieldHasValue(DataResponseV2 rsp_v2)
        {
            var datas = rsp_v2.AsSecurityDic();                 //获得证券代码与对应回包字段的关系列表
            List<Field> field_unempty_list = null;
            foreach (var pair in datas)
            {
                // The candidate field list comes only from the first security, so fields present
                // only in later securities are never checked.
                if (field_unempty_list == null)
                {
                    field_unempty_list = new();
                    foreach (var kv in pair.Value)          //证券代码对应的字段特征键值对 Field --> _PropType
                    {
                        field_unempty_list.Add(kv.Key);
                    }
                }
                // Once every candidate field has been seen with a value, the remaining securities
                // need not be scanned.
                if (field_unempty_list.Count == 0)
                {
                    break;
                }
                List<Field> remove_field_list = new();
                foreach (Field key in field_unempty_list)
                {
                    if (pair.Value.TryGetValue(key, out object o))                  //keyfield特征值
                    {
                        if (o != null && o.ToString() != "NaN" && o.ToString() != string.Empty)
                        {
                            //判空判断
                            remove_field_list.Add(key);
                        }
                    }
                }
                // Example: fields A and B with first security A=1, B=NaN leave only B; a second
                // security with B=2 removes it, so the result is true, while if no security fills
                // B it stays and the package is classed as Error.
                field_unempty_list.RemoveAll(item => remove_field_list.Contains(item));   //求差集
            }

            // A response with no securities leaves the list null and also counts as complete.
            bool ok = field_unempty_list == null || field_unempty_list.Count == 0;
            return ok;
        }

        /// <summary>
        /// Runs for each response raised by DataCenter while subscribed, recording it and keeping
        /// the grid either pinned to the newest packages or at the page the user scrolled to.
        /// </summary>
        private void HandleResponsed(DataResponse data_response)
        {
            lock (_sync)
            {
                var newPack = new NetworkPackage()
                {
                    Request = data_response.Request,
                    Response = data_response,
                };
                Packages.Add(newPack);
                if (IsFilterPackage(newPack))
                {
                    FilterPackages.Add(newPack);
                }

                // The scroll value is compared with the maximum before the maximum grows, to tell
                // whether the user was following the end of the list.
                bool ifIndexSame = (int)L_Manger.value == (int)L_Manger.maximum;
                L_Manger.maximum = FilterPackages.Count;
                if (ifIndexSame)
                {
                    if (FirstIndex == L_Manger.maximum)
                    {
                        FirstIndex = (int)L_Manger.maximum;
                    }
                    // Moving the value to the new maximum keeps the scroll position at the end as
                    // packages arrive.
                    L_Manger.value = L_Manger.maximum;
                }
                else
                {
                    // When the view was not at the bottom, the rows are redrawn from the current
                    // scroll bar value, so the displayed page stays where the user scrolled it.
                    FirstIndex = (int)L_Manger.value;
                }
            }
        }

        /// <summary>
        /// Writes ViewRowCount packages starting at CacheIndex into the page table and blanks rows
        /// past the end; e.g. 4 packages at index 0 with 10 rows fill rows 0 to 3 and blank rows 4
        /// to 9.
        /// </summary>
        private void ShowDataToView(int CacheIndex, List<NetworkPackage> packs)
        {
            // Before the first size change the table has no rows, so there is nothing to draw.
            if (PackageTable.Rows.Count <= 0) return;
            var count = packs.Count;
            for (int i = 0; i < ViewRowCount; i++)
            {
                var row = PackageTable.Rows[i];
                if (i + CacheIndex < count)
                {
                    var data = packs[i + CacheIndex];
                    row["ID"] = data.InstanceID;
                    row["类型"] = data.Type;
                    row["业务"] = data.MarkName;
                    row["状态"] = GetPackTypeValue(data);
                    row["结构"] = data.DataStyle;
                    row["大小"] = data.DataSize;
                    row["回包时长"] = data.time;
                    // The list position is stored as text so UpdateSelectIndex can map the row
                    // back to its package.
                    row["Index"] = (i + CacheIndex).ToString();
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
        /// Drops all captured packages and resets the selection, scroll state, page and detail
        /// panels; the filter checkboxes and capture state are left as they are.
        /// </summary>
        public void Clear()
        {
            lock (_sync)
            {
                this.Packages.Clear();
                this.FilterPackages.Clear();

                this.CurrentSelectedIndex = -1;

                this.L_Manger.maximum = 0;
                this.L_Manger.value = 0;
                this.FirstIndex = 0;

                RequestStringTextBox.Text = "";
                this.ResponseTableDataGrid.ItemsSource = null;
                this.ResponseXmlTextBox.Text = "";
            }
        }

        /// <summary>
        /// 导出当前表所有数据
        /// </summary>
        private void BtnExportData(object sender, RoutedEventArgs e)
        {
            // Exports the status and request string of each package in FilterPackages, one "status
            // : request" line each, to a file in the chosen folder.
            if (FilterPackages.Count <= 0)
            {
                return;
            }
            System.Windows.Forms.FolderBrowserDialog openFileDialog1 = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = "导出表中所有请求"
            };
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // The file name carries only the day, so a second export on the same day to
                    // the same folder replaces the first file because of FileMode.Create.
                    string fn = "Hevo数据追踪" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
                    string fp = Path.Combine(openFileDialog1.SelectedPath, fn.Replace("\n", ""));
                    using (FileStream fs = new FileStream(fp, FileMode.Create))
                    {
                        using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default))
                        {
                            foreach (var keyValuePair in FilterPackages)
                            {
                                var data = GetPackTypeValue(keyValuePair);
                                sw.WriteLine(data + " : " + keyValuePair.Request.RequestString);
                            }
                        }
                    }
                    MessageBox.Show("导出成功");
                }
                catch (Exception ex)
                {
                    // Any failure while creating or writing the file is reported in a message box
                    // with the full exception text.
                    MessageBox.Show("导出失败 : " + ex.ToString());
                }
            }
        }
    }
}
