/*
 * Runs a batch check of data requests and shows the results in a grid. The page builds its package
 * list from three fixed subscription packages plus the items in DataPushJob.xml. Each package is
 * either sent to the data center and its reply graded into a ResultType, or handed to its
 * subscription object. AllPackages holds every package, Packages holds the subset the three
 * checkboxes allow, and PackageTable is a fixed set of rows that shows Packages from FirstIndex
 * onward. All of this state, the selected row and the static ReceiveResponseHandler refresh are
 * guarded by _sync. C# locks are reentrant, so the nested locking between these methods on the UI
 * thread does not deadlock.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;
using Weldalio.CompositeControl;
using Weldalio.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Sdk;
using System.Windows.Input;
using System.Net.Http;
using Jalsavan.Sdk;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml;

namespace Weldalio.Common
{
    class PushJobPage : UserControl
    {
        /// <summary>
        /// Called with a package after its reply or push has been handled; every open page adds its
        /// own refresh to the static handler.
        /// </summary>
        public delegate void ReceiveResponseDelegate(SecurityPackage package);
        public static ReceiveResponseDelegate ReceiveResponseHandler;

        /// <summary>
        /// Number of rows kept in PackageTable; it is set only by PackageGrid_SizeChanged, so it is
        /// 0 until the grid has been sized.
        /// </summary>
        int ViewRowCount = 0;
        /// <summary>
        /// Backing field of FirstIndex; read it directly only where clamping and redrawing are not
        /// wanted.
        /// </summary>
        int _FirstIndex = 0;

        #region UI
        // 左侧
        readonly DataGridHotKeyControl PackageGrid =
            new DataGridHotKeyControl()
            {
                MinWidth = 600,
                HeadersVisibility = DataGridHeadersVisibility.Column,
                EnableRowVirtualization = true,
                IsReadOnly = true
            };

        // 右上角
        readonly TextBox RequestStringTextBox = new TextBox
        {
            TextWrapping = TextWrapping.Wrap,
            Height = 100
        };

        // 右下角
        WeldalioTabControl ResponseTab = new WeldalioTabControl();
        /// <summary>
        /// Detail views for the selected package's reply: a copy of its merged table and its XML
        /// text.
        /// </summary>
        DataGrid ResponseTableDataGrid = new DataGrid { IsReadOnly = true };
        TextBox ResponseXmlTextBox = new TextBox { TextWrapping = TextWrapping.Wrap, IsReadOnly = true };

        // 右侧按钮
        private readonly CheckBox btn_request_success = new CheckBox { Content = "成功", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center, IsChecked = true };
        /// <summary>
        /// Each checkbox adds its result types to UnshowResultTypes when unchecked and removes them
        /// when checked, and then refilters Packages.
        /// </summary>
        private readonly CheckBox btn_request_fail = new CheckBox { Content = "失败", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center, IsChecked = true };
        private readonly CheckBox btn_request_error = new CheckBox { Content = "异常", Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center, IsChecked = true };

        /// <summary>
        /// Sends only the selected package, using the request text as edited in
        /// RequestStringTextBox.
        /// </summary>
        private readonly Button SendBtnV2 = new Button
        {
            Content = "发送",
            Margin = new Thickness(6, 2, 6, 2),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        /// <summary>
        /// Shows the selected package's suggestion text after this fixed prefix.
        /// </summary>
        private readonly Label TipsLabel = new Label
        {
            Content = "排查建议：",
            Padding = new Thickness(3, 3, 0, 0)
        };
        #endregion

        /// <summary>
        /// AllPackages is the full list in load order; Packages is the filtered view of it that the
        /// grid pages through and that CurrentSelectedIndex indexes.
        /// </summary>
        List<SecurityPackage> AllPackages = new List<SecurityPackage>();
        List<SecurityPackage> Packages = new List<SecurityPackage>();

        /// <summary>
        /// Has exactly ViewRowCount rows that are rewritten in place by ShowDataToView instead of
        /// being rebound to the packages.
        /// </summary>
        readonly DataTable PackageTable = new DataTable();

        /// <summary>
        /// PackageGrid's own vertical scrollbar is hidden, so this bar, bound to L_Manger, is the
        /// only scroll control; its value becomes FirstIndex.
        /// </summary>
        readonly System.Windows.Controls.Primitives.ScrollBar L_ScrollBar = new ScrollBar();
        readonly MonitorScrollBarManger L_Manger = new MonitorScrollBarManger();
        /// <summary>
        /// Result types that are filtered out of Packages; it is kept free of duplicates by
        /// ChangeCheckType.
        /// </summary>
        List<ResultType> UnshowResultTypes = new List<ResultType> { };
        /// <summary>
        /// Position of the selected row in PackageTable, or -1 when nothing is selected;
        /// CurrentPackage reads Packages at this same position.
        /// </summary>
        int CurrentSelectedIndex = -1;
        private object _sync = new object();
        public PushJobPage()
        {
            DockPanel main_panle = new DockPanel { LastChildFill = true };
            // 左侧: 操作面板
            StackPanel left_operate_panel = new StackPanel { Orientation = Orientation.Horizontal };
            left_operate_panel.SetResourceReference(Control.BackgroundProperty, BrushKeys.F3);
            Button StartTestBtn = new Button() { Content = "开始测试", Margin = new Thickness(10, 5, 5, 5), VerticalAlignment = VerticalAlignment.Center };
            StartTestBtn.Click += (sender, e) =>
            {
                // Before anything is reset, the request text edited for the selected package is
                // saved. Every package then loses its old result and reply, the view returns to
                // the top, and the whole list is sent.
                lock (_sync)
                {
                    SaveCurrentPackage();
                    ClearRightPanel(true);
                    foreach (var pack in AllPackages)
                    {
                        pack._Result = ResultType.Default;
                        pack._Response = null;
                    }
                    // All packages now have result Default, which the error checkbox also covers,
                    // so the visible list during the run depends on that box.
                    FirstIndex = 0;
                    SendAllRequest(AllPackages);
                }
            };
            Button ReloadBtn = new Button() { Content = "重新加载", Margin = new Thickness(5, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center };
            ReloadBtn.Click += (sender, e) =>
            {
                lock (_sync)
                {
                    // Rebuilds AllPackages from the fixed list and the XML file.
                    // UpdateSelectIndex(true) then reloads the detail panel for the grid row that
                    // is still selected, even though its position has not changed.
                    ClearRightPanel(true);
                    initPackages();
                    UpdateSelectIndex(true);
                }
            };
            (new ComboBoxItem()
            {
                Content = "全部"
            }).SetForegroundKey(BrushKeys.DataFieldValue);
            left_operate_panel.Children.Add(StartTestBtn);
            left_operate_panel.Children.Add(ReloadBtn);
            // 左侧：显示类型选择器
            DockPanel leftOperation = new DockPanel { LastChildFill = false };
            leftOperation.SetResourceReference(Control.BackgroundProperty, BrushKeys.F3);
            leftOperation.AddChild(btn_request_success, Dock.Left);
            leftOperation.AddChild(btn_request_fail, Dock.Left);
            leftOperation.AddChild(btn_request_error, Dock.Left);
            left_operate_panel.Children.Add(leftOperation);
            // Each checkbox handler updates UnshowResultTypes and then calls loadPackages, which
            // rebuilds Packages and redraws from the top.
            btn_request_success.Checked += Btn_Success_Checked;
            btn_request_success.Unchecked += Btn_Success_UnChecked;
            btn_request_fail.Checked += Btn_Fail_Checked;
            btn_request_fail.Unchecked += Btn_Fail_UnChecked;
            btn_request_error.Checked += Btn_Error_Checked;
            btn_request_error.Unchecked += Btn_Error_UnChecked;
            // Runs before InitDataGrid and before any resize, while PackageTable has no rows, so
            // its redraw returns early; rows are filled in once PackageGrid_SizeChanged sizes the
            // table.
            initPackages();
            // 中间：推送列表
            DockPanel index_list_dock_panel = new DockPanel();
            index_list_dock_panel.AddChild(PackageGrid, Dock.Left);
            index_list_dock_panel.AddChild(L_ScrollBar, Dock.Right);
            // PreviewMouseWheel on the panel lets the wheel drive L_Manger before the grid scrolls
            // by itself.
            index_list_dock_panel.PreviewMouseWheel += LeftPanle_PreviewMouseWheel;

            // 右侧：
            DockPanel rightDock = new DockPanel() { LastChildFill = true };
            rightDock.SetBackgroundKey(BrushKeys.F3);

            rightDock.AddChild(RequestStringTextBox, Dock.Top);
            DockPanel bottom_dock = new DockPanel { LastChildFill = false };
            bottom_dock.AddChild(TipsLabel, Dock.Left);
            bottom_dock.AddChild(SendBtnV2, Dock.Right);
            rightDock.AddChild(bottom_dock, Dock.Top);
            TabItem tableTab = new TabItem
            {
                Header = "以Xml展示",
                Content = ResponseXmlTextBox
            };
            TabItem xmlTab = new TabItem
            {
                Header = "以表格展示",
                Content = ResponseTableDataGrid
            };
            // Tabs are added in this order, so the table view is the first tab and the XML text is
            // the second.
            ResponseTab.Items.Add(xmlTab);
            ResponseTab.Items.Add(tableTab);
            rightDock.AddChild(ResponseTab, Dock.Top);

            main_panle.AddChild(left_operate_panel, Dock.Top);
            main_panle.AddChild(index_list_dock_panel, Dock.Left);
            main_panle.AddChild(rightDock, Dock.Right);

            // Adds the table columns and binds the grid; the grid generates its columns from these
            // names.
            InitDataGrid();
            Content = main_panle;

            // Redraws the visible rows for any package. The detail panel is refreshed only when
            // the reported package is the one at the selected position, so an unrelated reply does
            // not overwrite text the user is editing.
            ReceiveResponseDelegate onResponse = (packge) =>
            {
                lock (_sync)
                {
                    ShowDataToView(FirstIndex, Packages);
                    if (CurrentSelectedIndex < Packages.Count && CurrentSelectedIndex >= 0 && packge == Packages[CurrentSelectedIndex])
                    {
                        UpdateDetailView(packge);
                    }
                }
            };
            // The handler is static and shared: the page removes its refresh when the window that
            // holds it closes, so replies keep arriving while another tab is shown.
            ReceiveResponseHandler += onResponse;
            EventHandler onWindowClosed = (s, args) => { ReceiveResponseHandler -= onResponse; };
            // Loaded can fire more than once, so the closed handler is removed before it is added
            // to keep a single subscription on the window.
            Loaded += (s, args) =>
            {
                Window window = Window.GetWindow(this);
                if (window != null)
                {
                    window.Closed -= onWindowClosed;
                    window.Closed += onWindowClosed;
                }
            };

            SendBtnV2.Click += SendBtnV2_ClickAsync;
        }

        #region check changed
        /// <summary>
        /// Treats UnshowResultTypes as a set: true adds the type if it is absent, false removes it
        /// if present, and a repeated call changes nothing.
        /// </summary>
        private void ChangeCheckType(bool isRemove, ResultType type)
        {
            if (isRemove && !UnshowResultTypes.Contains(type))
            {
                UnshowResultTypes.Add(type);
            }
            else if (!isRemove && UnshowResultTypes.Contains(type))
            {
                UnshowResultTypes.Remove(type);
            }
        }
        /// <summary>
        /// Applies the same add or remove to each type in turn; the first argument has the same
        /// meaning as isRemove in the single-type overload.
        /// </summary>
        private void ChangeCheckType(bool isAdd, List<ResultType> types)
        {
            foreach (ResultType type in types)
            {
                ChangeCheckType(isAdd, type);
            }
        }

        private void Btn_Success_Checked(object sender, RoutedEventArgs e)
        {
            ChangeCheckType(false, ResultType.Sucess);
            loadPackages();
        }
        private void Btn_Success_UnChecked(object sender, RoutedEventArgs e)
        {
            ChangeCheckType(true, ResultType.Sucess);
            loadPackages();
        }
        private void Btn_Fail_Checked(object sender, RoutedEventArgs e)
        {
            ChangeCheckType(false, ResultType.Fail);
            loadPackages();
        }
        private void Btn_Fail_UnChecked(object sender, RoutedEventArgs e)
        {
            ChangeCheckType(true, ResultType.Fail);
            loadPackages();
        }
        private void Btn_Error_Checked(object sender, RoutedEventArgs e)
        {
            // The error checkbox covers four result types, including Default, so packages that
            // have not been graded yet are shown or hidden together with errors.
            ChangeCheckType(false, new List<ResultType> { ResultType.Error, ResultType.Abnormal, ResultType.Empty
            , ResultType.Default});
            loadPackages();
        }
        private void Btn_Error_UnChecked(object sender, RoutedEventArgs e)
        {
            ChangeCheckType(true, new List<ResultType> { ResultType.Error, ResultType.Abnormal, ResultType.Empty
            , ResultType.Default});
            loadPackages();
        }
        #endregion

        /// <summary>
        /// Keeps the order of AllPackages while dropping hidden result types. Setting FirstIndex to
        /// 0 both clamps the window and redraws PackageTable, so a new filter always shows its list
        /// from the first package.
        /// </summary>
        private void loadPackages()
        {
            lock (_sync)
            {
                Packages.Clear();
                var tmplist = AllPackages.Where(pack => !UnshowResultTypes.Contains(pack._Result));
                Packages.AddRange(tmplist);
                PackageGridScrollToTop();
                FirstIndex = 0;
            }
        }

        /// <summary>
        /// Finds the ScrollViewer as the child of the first visual child of the grid's template. If
        /// the template has another shape, or the grid has no items, nothing is scrolled.
        /// </summary>
        private void PackageGridScrollToTop()
        {
            if (PackageGrid.Items.Count > 0)
            {
                Decorator border = VisualTreeHelper.GetChild(PackageGrid, 0) as Decorator;
                if (border != null)
                {
                    ScrollViewer scrollViewer = border.Child as ScrollViewer;
                    if (scrollViewer != null)
                    {
                        scrollViewer.ScrollToTop();
                    }
                }
            }
        }

        /// <summary>
        /// Applies the edited text, clears the old reply from both views, and sends only the
        /// selected package; with no selection nothing is sent.
        /// </summary>
        private void SendBtnV2_ClickAsync(object sender, RoutedEventArgs e)
        {
            if (SaveCurrentPackage())
            {
                this.ResponseXmlTextBox.Text = "";
                this.ResponseTableDataGrid.ItemsSource = null;
                SendCustomRequest(CurrentPackage);
            }
        }

        /// <summary>
        /// Copies the edited request text into the selected package and resets its result and
        /// reply, so the package looks untested until its new reply is graded. Returns false when
        /// no package is selected.
        /// </summary>
        private bool SaveCurrentPackage()
        {
            if (CurrentPackage == null)
                return false;
            // 保存当前页面
            CurrentPackage._SendMessage = RequestStringTextBox.Text;
            CurrentPackage._Result = ResultType.Default;
            CurrentPackage._Response = null;
            return true;
        }

        /// <summary>
        /// Packages without a subscription object are requested in parallel and awaited together;
        /// subscribed packages are only handed to PushPackage, which is not awaited. Once the
        /// direct requests finish, loadPackages reapplies the filters, so the new results move
        /// packages in or out of view.
        /// </summary>
        private async void SendAllRequest(List<SecurityPackage> packages)
        {
            List<Task> all_task_package = new List<Task>();
            foreach (var package in packages)
            {
                if (package._Subcibe == null)
                {
                    all_task_package.Add(SendRequest(package));
                }
                else
                {
                    package._Subcibe.PushPackage(package);
                }
            }
            await Task.WhenAll(all_task_package);
            loadPackages();
        }

        /// <summary>
        /// The handler is invoked once the request has been graded, or right after a subscribed
        /// package has been pushed, so that every open page redraws this package.
        /// </summary>
        private async void SendCustomRequest(SecurityPackage package)
        {
            if (package._Subcibe == null)
            {
                await SendRequest(package);
            }
            else
            {
                package._Subcibe.PushPackage(package);
            }
            ReceiveResponseHandler?.Invoke(package);
        }

        /// <summary>
        /// Grades a single request: a null or bad reply gives Fail, an exception gives Error, and
        /// otherwise the reply is stored and graded by AnalysisResponseType.
        /// </summary>
        private async Task SendRequest(SecurityPackage package)
        {
            try
            {
                var rsp_v2 = await Weldalio.Sdk.NewProtocol.DataCenter.RequestV2(package._SendMessage);
                // On Fail the package keeps no reply, so the detail panel has nothing to show for
                // it.
                if (rsp_v2 == null || rsp_v2.IsBad)
                {
                    package._Result = ResultType.Fail;
                    return;
                }
                package._Response = rsp_v2;
                AnalysisResponseType(package);
            }
            catch
            {
                package._Result = ResultType.Error;
            }
        }

        /// <summary>
        /// Counts the "rows" in the reply in a way that depends on the package's analysis type,
        /// then grades the count. A positive count leads to a field check and Success or Abnormal,
        /// zero gives Empty, and a negative count gives Abnormal. Any exception, including one
        /// caused by a reply that is not a DataResponseV2, gives Error.
        /// </summary>
        private void AnalysisResponseType(SecurityPackage package)
        {
            try
            {
                int rspRows = 0;
                var rsp = package._Response as DataResponseV2;
                switch (package._Analysis)
                {
                    case AnalysisType.Unknow:
                        // Unknown analysis types count as one row, so they always go on to the
                        // field check.
                        rspRows = 1;
                        break;
                    case AnalysisType.TrendData:
                        var timeConvert = Weldalio.Sdk.Helpers.GetTimeConvertArg(Security.BadSecurity, false, Security.BadSecurity);
                        rspRows = (new TrendReplyData(rsp, timeConvert)).data.Count;
                        break;
                    case AnalysisType.JObject:
                        rspRows = JsonHelper.GetJObjectByString(rsp.AsString()).Count;
                        break;
                    case AnalysisType.InfoReply:
                        rspRows = (new InfoReplyData(rsp)).data.Count;
                        break;
                    case AnalysisType.NodeXml:
                        XmlDocument doc = new XmlDocument { XmlResolver = null };
                        doc.LoadXml(rsp.AsString());
                        string xpath = "/finance/item";
                        // Counts the item nodes under the finance root; if the reply has no such
                        // nodes, the count is 0 and the package is graded Empty.
                        rspRows = doc.SelectNodes(xpath).Count;
                        break;
                    case AnalysisType.RegexMatch:
                        string response = rsp.AsString();
                        // Takes the last six characters of the request as a tag name and looks for
                        // that element in the reply. For example, a request ending in "id=123"
                        // would search for an element named after those six characters. A request
                        // shorter than six characters throws here and is graded Error, and a reply
                        // without the element gives -1, which is graded Abnormal.
                        string suffix = package._SendMessage.Substring(package._SendMessage.Length - 6, 6);
                        string timeNode = "<" + suffix + ">(?<time>.*?)</" + suffix + ">";

                        Match match = Regex.Match(response, timeNode);
                        if (match.Success)
                        {
                            rspRows = 1;
                        }
                        else
                        {
                            rspRows = -1;
                        }
                        break;
                    case AnalysisType.Financial:
                        rspRows = new CandleReplyDataV2(new List<DataResponseV2> { rsp }, Periods.candle_financial).data.Count;
                        break;
                }
                bool isSucess = false;
                if (rspRows > 0)
                {
                    // The business name is found from the id in the reply's own request string.
                    // One specific module name is graded by its fields that got no reply, and
                    // every other module is graded with CheckAllFieldHasValue.
                    var package_id = getPackageId(rsp.Request.RequestString);
                    var bussiness_name = getBussinessMoudleName(package_id);
                    if (bussiness_name == "问财数据")
                    {
                        var wencai_data = new WencaiRealtimeReplyData(rsp);
                        if (wencai_data.notReplyedFields.Count > 0)
                        {
                            package._Result = ResultType.Abnormal;
                        }
                        else
                        {
                            package._Result = ResultType.Sucess;
                        }
                    }
                    else if(!CheckAllFieldHasValue(rsp))
                    {
                        package._Result = ResultType.Abnormal;
                    }
                    else
                    {
                        package._Result = ResultType.Sucess;
                    }
                }
                else if (rspRows == 0)
                {
                    package._Result = ResultType.Empty;
                }
                else
                {
                    package._Result = ResultType.Abnormal;
                }
            }
            catch
            {
                package._Result = ResultType.Error;
            }
        }

        // 判断返回的rsp_v2是否所有证券、所有指标都没有返回空值
        public bool CheckAllFieldHasValue(DataResponseV2 rsp_v2)
        {
            // The field list is taken from the first security only, and a field is removed once
            // any security has a value for it that is not null, not "NaN" and not empty. The
            // method returns true when every field has a value somewhere, or when the reply has no
            // securities. For example, with A = {price: NaN, vol: 5} and B = {price: 3, vol: NaN},
            // A removes vol and B removes price, so the result is true. Fields that appear only in
            // later securities are never checked.
            var dic = rsp_v2.AsSecurityDic();
            List<Field> request_field_list = null;
            foreach (var each_security_data in dic)
            {
                // 当这是第一个每次循环时，这一次讲证券包含哪些字段计算出来，放进一个List里面
                if (request_field_list == null)
                {
                    request_field_list = new List<Field>();
                    foreach (var each_row in each_security_data.Value)
                    {
                        request_field_list.Add(each_row.Key);
                    }
                }
                
                // The loop ends early once every field has been found with a value, or when the
                // first security had no fields.
                if(request_field_list.Count == 0)
                {
                    break;
                }

                // 遍历接下来的证券，如果证券的字段是有值的，那么将他加入黑名单中
                // 等待遍历完整的证券列表字段，如果有对应字段值不是NaN的情况，将该字段添加进黑名单后移除，等待最后返回判断
                List<Field> remove_field_list = new List<Field>();
                foreach (var request_field in request_field_list)
                {
                    object value;
                    if(each_security_data.Value.TryGetValue(request_field, out value))
                    {
                        if (value != null && value.ToString() != "NaN" && value.ToString() != string.Empty)
                        {
                            remove_field_list.Add(request_field);
                        }
                    }
                }

                request_field_list.RemoveAll(item => remove_field_list.Contains(item));
            }
            return request_field_list == null || request_field_list.Count == 0;
        }

        #region packages
        /// <summary>
        /// Reading this property creates the data\public directory under the application base
        /// directory when it does not exist yet.
        /// </summary>
        public static string LocalXmlPath
        {
            get
            {
                var directory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"data\public\");

                if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);

                return directory + "DataPushJob.xml";
            }
        }
        /// <summary>
        /// Reloads AllPackages from the fixed entries and the XML file, then rebuilds the filtered
        /// list and redraws from the top.
        /// </summary>
        private void initPackages()
        {
            LoadXmlContent(AllPackages);
            loadPackages();
        }

        /// <summary>
        /// Clears the list first, so a reload replaces the packages instead of appending to them.
        /// The three subscription packages always come first, followed by one package per
        /// weldalio/item node. Inside an item, business, message and analysis are required, so a
        /// missing node throws and shows a message box; packages added before the failure stay in
        /// the list. The operation and suggestion nodes are optional and become null when absent.
        /// </summary>
        private void LoadXmlContent(List<SecurityPackage> packages)
        {
            packages.Clear();
            try
            {
                lock (_sync)
                {
                    packages.Add(new SecurityPackage("个股分时订阅", "个股-分时", "id=10101&market=USZA&codelist=300033&datatype=", new TrendPushDoSubcribe(), ""));
                    packages.Add(new SecurityPackage("沪市短线精灵", "个股-盯盘助手", "id=1700&market=USHA", new WatchPushDoSubcribe(), ""));
                    packages.Add(new SecurityPackage("深市短线精灵", "个股-盯盘助手", "id=1700&market=USZA", new WatchPushDoSubcribe(), ""));
                    // 其他业务Xml分析
                    if (File.Exists(LocalXmlPath))
                    {
                        var doc = new XmlDocument { XmlResolver = null };
                        doc.Load(LocalXmlPath);
                        foreach (XmlNode node in doc.SelectNodes("weldalio/item"))
                        {
                            string business = node.SelectSingleNode("business").InnerText;
                            string operation = node.SelectSingleNode("operation")?.InnerText;
                            string suggestion = node.SelectSingleNode("suggestion")?.InnerText;
                            string message = node.SelectSingleNode("message").InnerText;
                            var analysis = node.SelectSingleNode("analysis").InnerText;
                            SecurityPackage pack = new SecurityPackage(business, operation, suggestion,
                                    message, SecurityPackage.StringToAnalysisType(analysis));
                            packages.Add(pack);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("加载 DataPushJob.xml 失败：" + ex.Message);
            }
        }

        /// <summary>
        /// Empties the request and reply views. Only when asked does it also reset the selection to
        /// -1, which makes CurrentPackage null, so a later save or send does nothing until a row is
        /// selected again.
        /// </summary>
        private void ClearRightPanel(bool ClearCurrentIndex = false)
        {
            RequestStringTextBox.Text = "";
            ResponseXmlTextBox.Text = "";
            ResponseTableDataGrid.ItemsSource = null;
            if (ClearCurrentIndex)
            {
                CurrentSelectedIndex = -1;
            }
        }

        /// <summary>
        /// Each wheel event moves the view by three rows up or down, no matter how large the delta
        /// is.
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
            //已经拉到最下面不需要阻止默认事件了，否则，后面表格显示数据的滑动事件会失效
            if (L_Manger.value == L_Manger.actual_maximum)
                return;
            e.Handled = true;
        }

        /// <summary>
        /// Writes the packages from CacheIndex onward into PackageTable row by row and blanks any
        /// row past the end of the list. For example, with 12 rows, 15 packages and CacheIndex 5,
        /// rows 0 to 9 show packages 5 to 14 and rows 10 and 11 are blank. The ID column shows the
        /// id from the request, and the business name is looked up from that id.
        /// </summary>
        private void ShowDataToView(int CacheIndex, List<SecurityPackage> packs)
        {
            if (PackageTable.Rows.Count <= 0)
                return;
            int packGDFCLength = packs.Count;
            for (int i = 0; i < ViewRowCount; i++)
            {
                var row = PackageTable.Rows[i];
                if (i + CacheIndex < packGDFCLength)
                {
                    SecurityPackage pack = packs[i + CacheIndex];
                    var packageId = getPackageId(pack._SendMessage);
                    row["ID"] = packageId;
                    row["业务名称"] = getBussinessMoudleName(packageId);
                    row["所属模块"] = pack._Business;
                    row["操作流程"] = pack._Operation;
                    row["测试结果"] = pack._ResultString;
                }
                else
                {
                    row["ID"] = "";
                    row["业务名称"] = "";
                    row["所属模块"] = "";
                    row["操作流程"] = "";
                    row["测试结果"] = "";
                }
            }
        }

        /// <summary>
        /// Reads the id parameter from a query-style request. For example,
        /// "id=1700&amp;market=USHA" gives 1700. A missing id gives 0 through Convert, and an id
        /// that is not a number throws and also gives 0.
        /// </summary>
        private UInt32 getPackageId(string pushMessage)
        {
            try
            {
                return Convert.ToUInt32(HttpUtility.ParseQueryString(pushMessage).Get("id"));
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the remarks of the first request type whose RequestID matches the id, or an
        /// empty string when none matches, which includes the id 0 returned for unparsable
        /// requests.
        /// </summary>
        private string getBussinessMoudleName(UInt32 key)
        {
            if (Constants.RequestTypeV2Dictionary.Any(a => a.Key.RequestID == key))
                return Constants.RequestTypeV2Dictionary.First(a => a.Key.RequestID == key).Key.Info.Remarks;
            else
                return "";
        }
        /// <summary>
        /// The column names added here become the grid's headers and the keys that ShowDataToView
        /// writes, so a rename must be made in all three places.
        /// </summary>
        private void InitDataGrid()
        {
            PackageTable.Columns.Add("ID");
            PackageTable.Columns.Add("业务名称");
            PackageTable.Columns.Add("所属模块");
            PackageTable.Columns.Add("操作流程");
            PackageTable.Columns.Add("测试结果");

            // Replaces each generated column with a centred text column whose width depends on its
            // column name; a column name outside the switch keeps the default width.
            PackageGrid.AutoGeneratingColumn += (sender, e) =>
            {
                DataGridColumnHeader TradeAmountHeadColumn = new DataGridColumnHeader { Content = e.PropertyName, HorizontalContentAlignment = HorizontalAlignment.Center, Height = 23 };
                DataGridTextColumn textColumn = new DataGridTextColumn()
                {
                    Binding = new Binding(e.PropertyName),
                    Header = TradeAmountHeadColumn
                };
                Style elementStyle = new Style(typeof(TextBlock));
                elementStyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 2, 6, 2)));
                switch (e.PropertyName)
                {
                    case "ID":
                        textColumn.Width = 100;
                        elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "业务名称":
                        textColumn.Width = 200;
                        elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "所属模块":
                        textColumn.Width = 150;
                        elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "操作流程":
                        textColumn.Width = 150;
                        elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "测试结果":
                        textColumn.Width = 150;
                        elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                }

                textColumn.ElementStyle = elementStyle;
                e.Column = textColumn;
            };

            PackageGrid.IsReadOnly = true;
            PackageGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            // The grid shows the live DefaultView, so editing rows in PackageTable is enough to
            // update what is on screen.
            PackageGrid.ItemsSource = PackageTable.DefaultView;
            PackageGrid.SizeChanged += PackageGrid_SizeChanged;
            PackageGrid.SelectionMode = DataGridSelectionMode.Single;
            PackageGrid.SelectionChanged += (args1, args2) =>
            {
                UpdateSelectIndex();
            };
            // 添加上下键切换选择的按下事件
            PackageGrid.PreviewKeyDownAction += PackageGrid_PreviewKeyDownAction;
            L_ScrollBar.DataContext = L_Manger;
            L_ScrollBar.Orientation = Orientation.Vertical;
            L_ScrollBar.SmallChange = 1;

            // The bar takes its visibility, position, page size and range from L_Manger. Its value
            // is bound two-way, so calls to prior and next on L_Manger move the bar and raise
            // ValueChanged.
            Binding binding = new Binding("visibility");
            L_ScrollBar.SetBinding(ScrollBar.VisibilityProperty, binding);

            binding = new Binding("value")
            {
                Mode = BindingMode.TwoWay
            };
            L_ScrollBar.SetBinding(ScrollBar.ValueProperty, binding);

            binding = new Binding("viewport_size");
            L_ScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, binding);

            binding = new Binding("maximum");
            L_ScrollBar.SetBinding(ScrollBar.MaximumProperty, binding);

            L_ScrollBar.ValueChanged += (ettt, eee) =>
            {
                // Each move of the bar goes through the FirstIndex setter, which clamps the value
                // and redraws the rows.
                FirstIndex = (int)eee.NewValue;
            };
        }
        /// <summary>
        /// The arrow keys scroll the window only at its edges: Up on the first row moves it back
        /// one package and Down on the last row moves it forward one. The key is then marked
        /// handled so the grid keeps the same row selected, and UpdateSelectIndex does something
        /// only if that row's position has changed.
        /// </summary>
        private void PackageGrid_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (PackageGrid.SelectedIndex == 0)
                {
                    L_Manger.prior(1);
                    this.UpdateSelectIndex();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Down)
            {
                if (PackageGrid.SelectedIndex == ViewRowCount - 1)
                {
                    L_Manger.next(1);
                    this.UpdateSelectIndex();
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Null whenever the selected position is outside Packages, for example -1 after
        /// ClearRightPanel(true) or a position left over after filtering shortened the list.
        /// </summary>
        protected SecurityPackage CurrentPackage
        {
            get
            {
                if (CurrentSelectedIndex < 0 || CurrentSelectedIndex >= Packages.Count)
                {
                    return null;
                }
                return Packages[CurrentSelectedIndex];
            }
        }
        /// <summary>
        /// Works from the row's position in PackageTable, not its position in the grid's view.
        /// Unless forced, the request text edited for the previous package is saved into it before
        /// the selection moves on. A forced call skips that save and reloads the detail panel even
        /// if the position has not changed.
        /// </summary>
        private void UpdateSelectIndex(bool ForceUpdate = false)
        {
            if (PackageGrid.SelectedIndex < 0)
            {
                return;
            }
            var dataRow = PackageGrid.SelectedItem as DataRowView;

            // A row that has been removed from the table gives -1 here and is ignored by the check
            // below.
            int selectedIndex = dataRow.Row.Table.Rows.IndexOf(dataRow.Row);

            // 保存之前的发送请求？
            var previousIndex = CurrentSelectedIndex;

            if (selectedIndex == -1 || (selectedIndex == previousIndex && !ForceUpdate))
            {
                return;
            }

            if (CurrentPackage != null && !ForceUpdate)
            {
                CurrentPackage._SendMessage = RequestStringTextBox.Text;
            }

            CurrentSelectedIndex = selectedIndex;
            UpdateDetailView(CurrentSelectedIndex);
        }

        /// <summary>
        /// Looks up the package under the lock and ignores positions outside Packages.
        /// </summary>
        private void UpdateDetailView(int index)
        {
            lock (_sync)
            {
                if (index >= Packages.Count || index < 0)
                {
                    return;
                }
                var pack = Packages[index];
                UpdateDetailView(pack);
            }
        }

        /// <summary>
        /// Only clears the right-hand views and keeps the selection. A binary reply shows a notice
        /// and no table. Otherwise the merged table is copied and its columns are renamed to their
        /// captions, so the grid headers show captions without changing the reply's own table.
        /// </summary>
        private void UpdateDetailView(SecurityPackage pack)
        {
            ClearRightPanel();

            RequestStringTextBox.Text = pack._SendMessage;
            TipsLabel.Content = "排查建议：" + pack._Suggestion;
            var rsp_v2 = pack._Response as DataResponseV2;
            if (rsp_v2 != null && rsp_v2.IsBinary)
            {
                this.ResponseXmlTextBox.Text = "暂不支持二进制解析";
                return;
            }
            if (pack._Response != null)
            {
                ResponseXmlTextBox.Text = pack._Response.ToXml();
                var copyTable = pack._Response.AsMergedSingleDataTable().Copy();
                foreach (DataColumn column in copyTable.Columns)
                {
                    column.ColumnName = column.Caption;
                }
                ResponseTableDataGrid.ItemsSource = copyTable.DefaultView;
            }
        }

        /// <summary>
        /// Works out how many rows fit by starting from a 23-pixel row and header and using the
        /// height of the first rendered row if there is one. The row count is never smaller than
        /// Packages.Count. For example, a height of 253 gives (253 - 23) / 23 = 10 rows, and with
        /// 15 packages the table gets 15 rows. The table is then grown or shrunk to that size, and
        /// FirstIndex is reapplied so the window is clamped and redrawn.
        /// </summary>
        private void PackageGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double RowHeight = 23;
            double GridViewHeaderHeight = e.NewSize.Height - RowHeight;

            DataGridRow row = this.GetFirstVisualChild<DataGridRow>();
            if (row != null)
            {
                RowHeight = row.ActualHeight;
            }

            ViewRowCount = Math.Max((int)(GridViewHeaderHeight / RowHeight), Packages.Count);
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
        /// Setting this clamps the value to the range from 0 to Packages.Count - ViewRowCount and
        /// then redraws PackageTable. For example, with 30 packages and 10 rows, setting 25 gives
        /// 20; when the rows cover every package, the result is always 0.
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
                    _FirstIndex = Math.Max(0, Math.Min(value, Packages.Count - ViewRowCount));
                    ShowDataToView(_FirstIndex, Packages);
                }
            }
        }
        #endregion
    }
}
