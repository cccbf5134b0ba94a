/*
 * Builds a WPF page that lists test packages, sends them, marks each with a result, and lets a
 * user filter, inspect, edit and resend them. Packages are read into AllPackages: three built-in
 * subscriptions plus items from DataPushJob.xml. loadPackages copies the packages whose result is
 * not hidden by the check boxes into Packages. The grid shows Packages through a pool of
 * PackageTable rows that is refilled from FirstIndex, not through one row per package. A package
 * is sent either through DataCenter.Current.RequestV2, after which AnalysisResponseType sets its
 * result, or through its subscriber's PushPackage. The public static ReceiveResponseHandler
 * redraws every registered page, and the _sync lock is shared by the UI handlers and that
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.UI;
using TextBox = System.Windows.Controls.TextBox;
using DataGrid = System.Windows.Controls.DataGrid;
using Weldalio.UI.Controls;
using System.Threading;
using ScrollBar = System.Windows.Controls.Primitives.ScrollBar;
using Weldalio.Core.Protocols;

namespace WelmeVan
{
    class PushJobPage : UserControl
    {
        /// <summary>
        /// Signature of the callbacks that redraw a page when a package gets a reply.
        /// </summary>
        public delegate void ReceiveResponseDelegate(SecurityPackage package);

        /// <summary>
        /// Shared by every page instance: each constructor adds its own refresh callback, so one
        /// Invoke redraws all registered pages.
        /// </summary>
        public static ReceiveResponseDelegate ReceiveResponseHandler = null;

        private DataGrid PackageGrid;
        private TextBox RequestStringTextBox;
        private CheckBox btn_request_success;
        private CheckBox btn_request_fail;
        private CheckBox btn_request_error;
        private DataGrid ResponseTableDataGrid;
        private TextBox ResponseXmlTextBox;
        private Button SendBtnV2;
        private Label TipsLabel;
        /// <summary>
        /// Every loaded package, whatever its result. Start and reload work on this list.
        /// </summary>
        private List<SecurityPackage> AllPackages;
        /// <summary>
        /// The subset of AllPackages that passes the result filter. Grid rows, CurrentSelectedIndex
        /// and FirstIndex all index into this list.
        /// </summary>
        private List<SecurityPackage> Packages;
        /// <summary>
        /// Holds exactly ViewRowCount rows that are reused; ShowDataToView overwrites their cells
        /// instead of adding a row per package.
        /// </summary>
        private readonly DataTable PackageTable;
        private readonly ScrollBar L_ScrollBar;
        /// <summary>
        /// Drives L_ScrollBar through bindings set in InitDataGrid. The wheel and arrow-key
        /// handlers move it in steps of 3 and 1.
        /// </summary>
        private readonly MonitorScrollBarManger L_Manger;
        /// <summary>
        /// Number of pooled rows, recomputed in PackageGrid_SizeChanged.
        /// </summary>
        private int ViewRowCount = 0;
        /// <summary>
        /// Result types currently hidden; a package is shown only when its _Result is not in this
        /// list.
        /// </summary>
        private List<ResultType> UnshowResultTypes = new List<ResultType>();
        /// <summary>
        /// Row position of the selection in PackageTable, used directly as an index into Packages;
        /// -1 means nothing is selected.
        /// </summary>
        private int CurrentSelectedIndex = -1;
        private int _FirstIndex = 0;
        /// <summary>
        /// Guards Packages, FirstIndex and the row pool. Monitor locks are reentrant, so nested
        /// takes on the UI thread (reload -&gt; LoadXmlContent) do not block.
        /// </summary>
        private object _sync = new object();

        private WeldalioTabControl ResponseTab { get; }

        public PushJobPage()
        {
            // Native scrolling is turned off later in InitDataGrid, so this grid only displays the
            // pooled rows.
            PackageGrid = new DataGrid
            {
                MinWidth = 600,
                HeadersVisibility = DataGridHeadersVisibility.Column,
                EnableRowVirtualization = true,
                IsReadOnly = true,
            };

            RequestStringTextBox = new TextBox
            {
                TextWrapping = TextWrapping.Wrap,
                Height = 100,
            };

            // All three filters start checked, so UnshowResultTypes starts empty and every package
            // is shown.
            btn_request_success = new CheckBox
            {
                Content = "成功",
                Margin = new Thickness(10, 5, 10, 5),
                VerticalAlignment = VerticalAlignment.Center,
                IsChecked = true
            };

            btn_request_fail = new CheckBox
            {
                Content = "失败",
                Margin = new Thickness(10, 5, 10, 5),
                VerticalAlignment = VerticalAlignment.Center,
                IsChecked = true
            };

            btn_request_error = new CheckBox
            {
                Content = "异常",
                Margin = new Thickness(10, 5, 10, 5),
                VerticalAlignment = VerticalAlignment.Center,
                IsChecked = true
            };

            ResponseTab = new WeldalioTabControl();

            ResponseTableDataGrid = new DataGrid { IsReadOnly = true };

            ResponseXmlTextBox = new TextBox { TextWrapping = TextWrapping.Wrap, IsReadOnly = true };

            SendBtnV2 = new Button
            {
                Content = "发送",
                Margin = new Thickness(6, 2, 6, 2),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right
            };

            TipsLabel = new Label
            {
                Content = "排查建议：",
                Padding = new Thickness(3, 3, 0, 0)
            };

            //初始化总数据源
            AllPackages = new List<SecurityPackage>();
            Packages = new List<SecurityPackage>();

            // Columns are added in InitDataGrid and rows in PackageGrid_SizeChanged, so the table
            // is empty until the grid is first sized.
            PackageTable = new DataTable();

            L_ScrollBar = new ScrollBar();
            L_Manger = new MonitorScrollBarManger();

            var root = new DockPanel { LastChildFill = true };

            var leftPanel = new StackPanel { Orientation = Orientation.Horizontal };
            leftPanel.SetResourceReference(BackgroundProperty, BrushKeys.F3);

            var StartBtn = new Button { Content = "开始测试", Margin = new Thickness(10, 5, 5, 5), VerticalAlignment = VerticalAlignment.Center };

            // Saves the editor text into the selected package first, so a request edited but not
            // yet sent is the one used in the run.
            StartBtn.Click += (object sender, RoutedEventArgs e) =>
            {
                lock (_sync)
                {
                    SaveCurrentPackage();
                    ClearRightPanel(true);
                    // Resets every package, even those hidden by the filter, so old replies cannot
                    // be taken for results of this run.
                    foreach (var package in AllPackages)
                    {
                        package._Result = ResultType.Default;
                        package._Response = null;
                    }
                    // Goes back to the first row before sending, so the run is watched from the
                    // top of the list.
                    FirstIndex = 0;
                    // SendAllRequest is async void. The lock covers only its synchronous part, up
                    // to its first await; the rest runs later without the lock.
                    SendAllRequest(AllPackages);
                }
            };

            var btnReLoad = new Button { Content = "重新加载", Margin = new Thickness(5, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center };

            // Reload drops the selection, rereads the built-in and file packages, and then forces
            // the detail panel to follow whatever row the grid still has selected.
            btnReLoad.Click += (object sender, RoutedEventArgs e) =>
            {
                lock (_sync)
                {
                    ClearRightPanel(true);
                    initPackages();
                    UpdateSelectIndex(true);
                }
            };

            var ComboBoxItem0 = new ComboBoxItem { Content = "全部", };
            ComboBoxItem0.SetForegroundKey(BrushKeys.DataFieldValue);

            leftPanel.Children.Add(StartBtn);

            leftPanel.Children.Add(btnReLoad);

            var CheckBoxPanel = new DockPanel { LastChildFill = false };
            CheckBoxPanel.SetResourceReference(BackgroundProperty, BrushKeys.F3);

            CheckBoxPanel.AddChild(btn_request_success, Dock.Left);

            CheckBoxPanel.AddChild(btn_request_fail, Dock.Left);

            CheckBoxPanel.AddChild(btn_request_error, Dock.Left);

            leftPanel.Children.Add(CheckBoxPanel);

            btn_request_success.Checked += Btn_Success_Checked;

            btn_request_success.Unchecked += Btn_Success_UnChecked;

            btn_request_fail.Checked += Btn_Fail_Checked;

            btn_request_fail.Unchecked += Btn_Fail_UnChecked;

            btn_request_error.Checked += Btn_Error_Checked;

            btn_request_error.Unchecked += Btn_Error_UnChecked;

            // Done before the grid is wired up, so Packages is filled by the time the first
            // SizeChanged sizes the row pool.
            initPackages();

            var dpLeft = new DockPanel();

            dpLeft.AddChild(PackageGrid, Dock.Left);

            dpLeft.AddChild(L_ScrollBar, Dock.Right);

            // Previewing the wheel on the panel catches it before the DataGrid, whose own
            // scrolling is hidden.
            dpLeft.PreviewMouseWheel += LeftPanle_PreviewMouseWheel;

            var rightPanel = new DockPanel { LastChildFill = true };

            rightPanel.SetBackgroundKey(BrushKeys.F3);

            rightPanel.AddChild(RequestStringTextBox, Dock.Top);

            var btnPanel = new DockPanel { LastChildFill = false };

            btnPanel.AddChild(TipsLabel, Dock.Left);

            btnPanel.AddChild(SendBtnV2, Dock.Right);

            rightPanel.AddChild(btnPanel, Dock.Top);

            var TextTab = new TabItem()
            {
                Header = "以Xml展示",
                Content = ResponseXmlTextBox,
            };

            var GridTab = new TabItem()
            {
                Header = "以表格展示",
                Content = ResponseTableDataGrid,
            };

            ResponseTab.AddItem(GridTab);
            ResponseTab.AddItem(TextTab);

            rightPanel.AddChild(ResponseTab, Dock.Top);

            root.AddChild(leftPanel, Dock.Top);

            root.AddChild(dpLeft, Dock.Left);

            root.AddChild(rightPanel, Dock.Right);

            // Needs PackageGrid and L_ScrollBar to exist, and runs before Content is set, so the
            // handlers are in place before the first layout pass.
            InitDataGrid();
            Content = root;

            // The handler is static and shared: a page adds its refresh and removes it when the
            // window that holds it closes, so replies keep arriving while another tab is shown.
            ReceiveResponseDelegate onResponse = (SecurityPackage packge) =>
            {
                lock (_sync)
                {
                    // Redraws the visible window, so the row of any package that just changed
                    // shows its new result even when that package is not selected.
                    ShowDataToView(FirstIndex, Packages);
                    //do not update view when packge not currentpackge
                    if (CurrentSelectedIndex < Packages.Count && !(CurrentSelectedIndex < 0))
                    {
                        if (packge == (Packages[CurrentSelectedIndex]))
                        {
                            UpdateDetailView(packge);
                        }
                    }
                }
            };
            // Subscribed here but detached only in onWindowClosed. A page never placed in a window
            // stays in the static list.
            ReceiveResponseHandler += onResponse;
            EventHandler onWindowClosed = (s, args) => { ReceiveResponseHandler -= onResponse; };
            // The window is only known once the page is loaded into it.
            Loaded += (s, args) =>
            {
                Window window = Window.GetWindow(this);
                if (window != null)
                {
                    // Removing before adding keeps a single subscription when Loaded fires again,
                    // for example after the page is reattached.
                    window.Closed -= onWindowClosed;
                    window.Closed += onWindowClosed;
                }
            };

            SendBtnV2.Click += SendBtnV2_ClickAsync;
        }

        /// <summary>
        /// isRemove true hides a type by adding it to UnshowResultTypes; false shows it again. A
        /// repeated call in the same direction changes nothing, so the list never holds duplicates.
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
        /// Applies the same hide or show choice to each type in the list. The error check box uses
        /// it to move four types together.
        /// </summary>
        private void ChangeCheckType(bool isAdd, List<ResultType> types)
        {
            foreach (var item in types)
            {
                ChangeCheckType(isAdd, item);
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
            // The error filter also covers Abnormal, Empty and Default, so packages not yet tested
            // show or hide with it.
            ChangeCheckType(false, new List<ResultType>() { ResultType.Error, ResultType.Abnormal, ResultType.Empty, ResultType.Default });
            loadPackages();
        }

        private void Btn_Error_UnChecked(object sender, RoutedEventArgs e)
        {
            ChangeCheckType(true, new List<ResultType>() {ResultType.Error,ResultType.Abnormal,ResultType.Empty,ResultType.Default });
            loadPackages();
        }

        //加载packages
        private void loadPackages()
        {
            // Rebuilds Packages from AllPackages on every filter change, so a result set since the
            // last rebuild decides visibility only after the next call.
            lock (_sync)
            {
                Packages.Clear();
                var unshowResultPackages = AllPackages.Where(pack => !UnshowResultTypes.Contains(pack._Result));
                Packages.AddRange(unshowResultPackages);
                // Scrolls the grid's own viewer as well as resetting FirstIndex, so both offsets
                // start at the first row.
                PackageGridScrollToTop();//将数据表（DataGrid）的垂直滚动条定位到顶部
                // The FirstIndex setter also redraws the row pool, so this assignment repaints the
                // grid even when the value was already 0.
                FirstIndex = 0;
            }
        }

        private void PackageGridScrollToTop()
        {
            // Reaches into the grid template: its first visual child is taken as a Decorator
            // wrapping the ScrollViewer. If the template differs, nothing happens.
            if (PackageGrid.Items.Count > 0)
            {
                if (VisualTreeHelper.GetChild(PackageGrid, 0) is Decorator border)
                {
                    if (border.Child is ScrollViewer scrollViewer)
                    {
                        scrollViewer.ScrollToTop();
                    }
                }
            }
        }

        private void SendBtnV2_ClickAsync(object sender, RoutedEventArgs e)
        {
            // Sends nothing when no row is selected, because SaveCurrentPackage returns false.
            if (SaveCurrentPackage())
            {
                ResponseXmlTextBox.Text = "";
                ResponseTableDataGrid.ItemsSource = null;
                // The reply is shown by the ReceiveResponseHandler call in SendCustomRequest,
                // which redraws this page's detail view for the selected package.
                SendCustomRequest(CurrentPackage);
            }
        }
        //保存当前包的请求内容
        private bool SaveCurrentPackage()
        {
            // Copies the editor text into the selected package and clears its old result and
            // reply. It returns false only when no package is selected.
            if (CurrentPackage == null) return false;
            CurrentPackage._SendMessage = RequestStringTextBox.Text;
            CurrentPackage._Result = ResultType.Default;
            CurrentPackage._Response = null;
            return true;
        }
        //发送一批请求
        private async void SendAllRequest(List<SecurityPackage> packages)
        {
            // Only direct requests are awaited; a subscribed package is handed to PushPackage and
            // not tracked here.
            var tasks = new List<Task>();
            foreach (var package in packages)
            {
                if (package._Subcibe == null) tasks.Add(SendRequest(package));
                else package._Subcibe.PushPackage(package);
            }
            // When every direct request has finished, loadPackages reapplies the filter to the new
            // results and redraws from the top.
            await Task.WhenAll(tasks);
            loadPackages();
        }
        //发送自定义请求
        private async void SendCustomRequest(SecurityPackage package)
        {
            // Unlike SendAllRequest, a single send always invokes the shared handler afterwards,
            // so every registered page redraws once the direct request has finished or right after
            // the push.
            if (package._Subcibe == null) await SendRequest(package);
            else package._Subcibe.PushPackage(package);
            ReceiveResponseHandler?.Invoke(package);
        }
        //发送一个请求
        private async Task SendRequest(SecurityPackage package)
        {
            try
            {
                // A null reply, or one flagged IsBad, is a Fail. Any exception here becomes Error.
                // Otherwise the reply is stored before classification, so the detail view can show
                // it even when classification rejects it.
                var rsp = await DataCenter.Current.RequestV2(package._SendMessage);
                if (rsp == null || rsp.IsBad)
                {
                    package._Result = ResultType.Fail;
                }
                else
                {
                    package._Response = rsp;
                    AnalysisResponseType(package);
                }
            }
            catch
            {
                package._Result = ResultType.Error;
            }
        }
        //解析返回的数据
        private void AnalysisResponseType(SecurityPackage package)
        {
            try
            {
                // Each analysis type turns the reply into a count. Above 0 means data came back, 0
                // means Empty, and below 0 means Abnormal. An analysis value with no case here
                // leaves count at 0, so it ends as Empty.
                int count = 0;
                // If _Response is not a DataResponseV2, rsp_v2 is null, and any use of it below
                // throws into the catch, giving Error.
                var rsp_v2 = package._Response as DataResponseV2;
                switch (package._Analysis)
                {
                    case AnalysisType.Unknow:
                        count = 1;
                        break;

                    case AnalysisType.TrendData:
                        var timeArg = SecurityPackage.GetBJTimeConvertArg(); // 北京时间(非交易所时间, 所有本地配置时间都认为是北京时间)
                        var TrendReplyData = new Weldalio.Core.TrendReplyData(rsp_v2, timeArg);
                        count = TrendReplyData.data.Count;
                        break;

                    case AnalysisType.JObject:
                        // Counts the top-level properties of the JSON object. A reply whose root
                        // is not an object throws and gives Error.
                        var jDoc = JsonDocument.Parse(rsp_v2.AsString());
                        count = jDoc.RootElement.EnumerateObject().Count();
                        jDoc.Dispose();
                        break;

                    case AnalysisType.InfoReply:
                        var infoReplyData = new InfoReplyData(rsp_v2);
                        count = infoReplyData.data.Count;
                        break;

                    case AnalysisType.NodeXml:
                        //解析xml
                        var xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(rsp_v2.AsString());
                        // Counts item elements directly under a finance root element; any other
                        // root gives 0 and so Empty.
                        var xpath = $"/finance/item";
                        XmlNodeList nodeList = xmlDoc.SelectNodes(xpath);
                        count = nodeList.Count;
                        break;

                    case AnalysisType.RegexMatch:
                        var xml = rsp_v2.AsString();
                        // The tag name is the last six characters of the request. For a request
                        // ending in "xyztag" the pattern becomes <xyztag>(?<time>.*?)</xyztag>. A
                        // request shorter than six characters throws and gives Error.
                        var tagName = package._SendMessage.Substring(package._SendMessage.Length - 6, 6);
                        var pattern = $@"<{tagName}>(?<time>.*?)</{tagName}>";
                        var match = Regex.Match(xml, pattern);
                        // A failed match gives -1, which the check below turns into Abnormal
                        // rather than Empty.
                        count = match.Success ? 1 : -1;
                        break;
                    case AnalysisType.Financial:
                        var candleData = new CandleReplyDataV2(new List<DataResponseV2> { rsp_v2 }, Periods.candle_financial, null);
                        count = candleData.data.Count;
                        break;
                }

                if (count > 0)
                {
                    // The module name is looked up from the id in the request the reply carries.
                    // Replies from the module whose name matches here are judged by the fields it
                    // reports as unanswered; all others are judged by CheckAllFieldHasValue.
                    var id = getPackageId(rsp_v2.Request.RequestString);
                    if (getBussinessMoudleName(id) == "问财数据") //weicai realtime resp task
                    {
                        var wcReplyData = new WencaiRealtimeReplyData(rsp_v2);
                        package._Result = wcReplyData.notReplyedFields.Count > 0 ? ResultType.Abnormal : ResultType.Sucess;
                    }
                    else  //other task
                    {
                        package._Result = CheckAllFieldHasValue(rsp_v2) == false ? ResultType.Abnormal : ResultType.Sucess;
                    }
                }
                else package._Result = count == 0 ? ResultType.Empty : ResultType.Abnormal;
            }
            catch
            {
                package._Result = ResultType.Error;
            }

        }
        //检查所有域是否都有数据
        public bool CheckAllFieldHasValue(DataResponseV2 rsp_v2)
        {
            // Starts from the field names of the first security. Each later security strikes out
            // every field it has a real value for, meaning one that is not null, not "NaN" and not
            // empty. True means every such field had a value in at least one security.
            var asSecurityDic = rsp_v2.AsSecurityDic();
            List<Field> fieldList = null;
            foreach (var security_item in asSecurityDic)
            {
                if (fieldList == null)
                {
                    // Only the first security's fields are checked; fields that appear only in
                    // later securities are never required.
                    fieldList = security_item.Value.Select(field_item => field_item.Key).ToList();
                }
                // Stops as soon as every field has been seen with a value; the remaining
                // securities cannot change the answer.
                if (fieldList.Count == 0)
                {
                    break;
                }
                // Example: A {f1:1, f2:NaN} leaves [f2]; B {f1:null, f2:5} removes f2, the list is
                // empty, and the result is true.
                var remove_field_list = fieldList.Where(field => security_item.Value.TryGetValue(field, out var value) && (value != null && value.ToString() != "NaN" && value.ToString() != string.Empty)).ToList();
                fieldList.RemoveAll(item => remove_field_list.Contains(item));
            }
            // No securities at all leaves fieldList null, which also counts as true.
            return fieldList == null || fieldList.Count == 0;
        }

        public static string LocalXmlPath
        {
            get
            {
                // Reading this property creates the data\public folder under the application base
                // directory if it does not exist. The file itself may still be missing.
                var LocalXmlBasePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data\\public\\");
                if (!Directory.Exists(LocalXmlBasePath)) Directory.CreateDirectory(LocalXmlBasePath);
                return LocalXmlBasePath + "DataPushJob.xml";
            }
        }

        private void initPackages()
        {
            // AllPackages is cleared and refilled first, and loadPackages then reapplies the
            // current filter to it.
            LoadXmlContent(AllPackages);
            loadPackages();
        }

        //将文件内容解析到内存
        private void LoadXmlContent(List<SecurityPackage> packages)
        {
            // Cleared before the built-in items are added, so a failure partway through still
            // leaves the built-ins in the list.
            packages.Clear();
            try
            {
                lock (_sync)
                {
                    //内置数据
                    packages.Add(new SecurityPackage("个股分时订阅", "个股-分时", "id=10101&market=USZA&codelist=300033&datatype=", new TrendPushDoSubcribe(), ""));

                    packages.Add(new SecurityPackage("沪市短线精灵", "个股-盯盘助手", "id=1700&market=USHA", new WatchPushDoSubcribe(), ""));

                    packages.Add(new SecurityPackage("深市短线精灵", "个股-盯盘助手", "id=1700&market=USZA", new WatchPushDoSubcribe(), ""));

                    //文件数据
                    if (!File.Exists(LocalXmlPath)) return;
                    var doc = new XmlDocument();

                    doc.Load(LocalXmlPath);

                    // Reads each item element directly under a weldalio root element.
                    XmlNodeList nodeList = doc.SelectNodes("weldalio/item");

                    foreach (XmlNode node in nodeList)
                    {
                        // business, message and analysis must exist. A missing one throws into the
                        // catch, which stops reading further items, keeps those already added and
                        // says so.
                        string biz = node.SelectSingleNode("business").InnerText;
                        // operation and suggestion are optional; a missing one becomes null.
                        string opera = node.SelectSingleNode("operation")?.InnerText;
                        string suggestion = node.SelectSingleNode("suggestion")?.InnerText;
                        string mess = node.SelectSingleNode("message").InnerText;
                        string analysisType = node.SelectSingleNode("analysis").InnerText;
                        // File items have no subscriber argument, and their analysis text is
                        // mapped to an AnalysisType by SecurityPackage.StringToAnalysisType.
                        SecurityPackage package = new SecurityPackage(biz, opera, suggestion, mess, SecurityPackage.StringToAnalysisType(analysisType));
                        packages.Add(package);
                    }
                }
            }
            catch (Exception ex)
            {
                // Load problems are reported in a message box instead of being thrown, so the page
                // still opens with what was read.
                MessageBox.Show("加载 DataPushJob.xml 失败：" + ex.Message);
            }
        }
        //清理
        private void ClearRightPanel(bool ClearCurrentIndex = false)
        {
            // Empties the editor and both reply views. The selection is dropped only when asked,
            // which start and reload do.
            RequestStringTextBox.Text = "";
            ResponseXmlTextBox.Text = "";
            ResponseTableDataGrid.ItemsSource = null;
            if (ClearCurrentIndex) CurrentSelectedIndex = -1;
        }

        private void LeftPanle_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel notch moves the window three rows, up for a positive delta and down for a
            // negative one.
            if (e.Delta > 0)
            {
                L_Manger.prior(3);
            }
            else if (e.Delta < 0)
            {
                L_Manger.next(3);
            }
            // Once the manager reports its end, the event is left unhandled, so the rest of the
            // routed event path also gets it.
            if (L_Manger.value == L_Manger.actual_maximum)
            {
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// 展示信息到界面
        /// </summary>
        /// <param name="CacheIndex"></param>
        /// <param name="packs"></param>
        private void ShowDataToView(int CacheIndex, List<SecurityPackage> packs)
        {
            //若没有数据则不生成行
            if (PackageTable.Rows.Count <= 0) return;

            // Fills pool row i with the package at i + CacheIndex and blanks rows past the end.
            // Example: 3 packages, 5 rows and CacheIndex 0 leave rows 3 and 4 empty.
            int packsCount = packs.Count;
            for (int i = 0; i < ViewRowCount; i++)
            {
                DataRow row = PackageTable.Rows[i];
                if (i + CacheIndex < packsCount)
                {
                    SecurityPackage package = packs[i + CacheIndex];
                    // The ID and business name are worked out again on every redraw from the
                    // request text, not stored on the package.
                    var packageId = getPackageId(package._SendMessage);
                    //赋值
                    row["ID"] = packageId;
                    row["业务名称"] = getBussinessMoudleName(packageId);
                    row["所属模块"] = package._Business;
                    row["操作流程"] = package._Operation;
                    row["测试结果"] = package._ResultString;
                }
                else
                {
                    //赋值
                    row["ID"] = "";
                    row["业务名称"] = "";
                    row["所属模块"] = "";
                    row["操作流程"] = "";
                    row["测试结果"] = "";
                }
            }
        }

        private uint getPackageId(string pushMessage)
        {
            try
            {
                // Reads the id value from a query-style string. For example, "id=1700&market=USHA"
                // gives 1700. A missing id gives null, which Convert turns into 0; text that is
                // not a valid unsigned number throws and also gives 0.
                var result = HttpUtility.ParseQueryString(pushMessage).Get("id");
                var resultUInt = Convert.ToUInt32(result);
                return resultUInt;
            }
            catch
            {
                return 0;
            }
        }

        private string getBussinessMoudleName(uint key)
        {
            // Returns the Remarks of the first request type whose RequestID equals key, or an
            // empty string when none matches. Id 0 from a failed parse is treated like any other
            // id.
            return Constants.RequestTypeV2Dictionary.Any(item => item.Key.RequestID == key) ?
                Constants.RequestTypeV2Dictionary.First(item => item.Key.RequestID == key).Key.Info.Remarks : "";
        }
        //初始化表格
        private void InitDataGrid()
        {
            // Column names double as row keys in ShowDataToView and as the width cases below, so
            // all three must stay in step.
            PackageTable.Columns.Add("ID");
            PackageTable.Columns.Add("业务名称");
            PackageTable.Columns.Add("所属模块");
            PackageTable.Columns.Add("操作流程");
            PackageTable.Columns.Add("测试结果");

            // Replaces each generated column with a text column whose width and centring depend on
            // its name; any other name keeps the width it is given by default.
            PackageGrid.AutoGeneratingColumn += (object sender, DataGridAutoGeneratingColumnEventArgs e) =>
            {
                var header = new DataGridColumnHeader
                {
                    Content = e.PropertyName,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Height=23
                };

                var col = new DataGridTextColumn
                {
                    Binding = new Binding(e.PropertyName),
                    Header = header
                };
                var style = new Style(typeof(TextBlock));
                style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 2, 6, 2)));

                switch (e.PropertyName)
                {
                    case "ID":
                        col.Width = 100;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "业务名称":
                        col.Width = 200;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "所属模块":
                        col.Width = 150;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "操作流程":
                        col.Width = 150;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "测试结果":
                        col.Width = 150;
                        style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;

                }
                col.ElementStyle = style;

                e.Column = col;
            };
            PackageGrid.IsReadOnly = true;
            PackageGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden; // 必须关掉自带的滚动, 不然鼠标滚轮会有动画效果
            PackageGrid.ItemsSource = PackageTable.DefaultView;
            PackageGrid.SizeChanged += PackageGrid_SizeChanged;
            PackageGrid.SelectionMode = DataGridSelectionMode.Single;
            // Clicks and arrow keys inside the visible window both go through UpdateSelectIndex,
            // which saves the old package's edits before switching.
            PackageGrid.SelectionChanged += (object sender, SelectionChangedEventArgs args) =>
            {
               UpdateSelectIndex();
            };

            PackageGrid.PreviewKeyDown += (object sender, KeyEventArgs e) =>
            {
                if (e.Key == Key.Up)
                {
                    // Up on the first visible row moves the window back by one row instead of
                    // leaving the grid, and the key is then consumed.
                    if (PackageGrid.SelectedIndex == 0)
                    {
                        L_Manger.prior(1);
                        UpdateSelectIndex();
                        e.Handled = true;
                    }
                }
                else if (e.Key == Key.Down)
                {
                    // Down on the last pool row moves the window forward by one row.
                    if (PackageGrid.SelectedIndex == ViewRowCount - 1)
                    {
                        L_Manger.next(1);
                        UpdateSelectIndex();
                        e.Handled = true;
                    }
                }
            };

            // The manager is the binding source, and value is two-way, so dragging the bar writes
            // back into the manager.
            L_ScrollBar.DataContext = L_Manger;
            L_ScrollBar.Orientation = Orientation.Vertical;
            L_ScrollBar.SmallChange = 1;
            var binding = new Binding("visibility");
            L_ScrollBar.SetBinding(ScrollBar.VisibilityProperty, binding);
            binding = new Binding("value") { Mode = BindingMode.TwoWay };
            L_ScrollBar.SetBinding(ScrollBar.ValueProperty, binding);
            binding = new Binding("viewport_size");
            L_ScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, binding);
            binding = new Binding("maximum");
            L_ScrollBar.SetBinding(ScrollBar.MaximumProperty, binding);

            // Every scrollbar move, whether by drag or by a manager change that reaches it, sets
            // FirstIndex, which clamps it and redraws the row pool.
            L_ScrollBar.ValueChanged += (object sender, RoutedPropertyChangedEventArgs<double> e) =>
            {
                FirstIndex = (int) e.NewValue;
            };
        }

        protected SecurityPackage CurrentPackage
        {
            get
            {
                // Returns null for -1 or any index past the end of Packages, for example after a
                // filter change shrinks the list.
                if (CurrentSelectedIndex >= 0 && CurrentSelectedIndex < Packages.Count) return Packages[CurrentSelectedIndex];
                return null;
            }
        }

        private void UpdateSelectIndex(bool ForceUpdate = false)
        {
            // Nothing happens when the grid has no selection.
            if (PackageGrid.SelectedIndex < 0) return;
            DataRowView drw = PackageGrid.SelectedItem as DataRowView;
            DataRow row = drw.Row;
            DataTable table = row.Table;
            var ind = table.Rows.IndexOf(row);
            // Selecting the same row again does nothing unless ForceUpdate is set; a row not in
            // the table is also ignored.
            if (ind == -1 || (ind == CurrentSelectedIndex && !ForceUpdate))
            {
                //do not reset right panle and do no have to to change
                return;
            }
            // Before switching, the edited request text goes back into the old package, unless
            // ForceUpdate is set, in which case any edit is dropped.
            if (CurrentPackage != null && !ForceUpdate)
            {
                //save right panel input

                CurrentPackage._SendMessage = RequestStringTextBox.Text;
            }
            CurrentSelectedIndex = ind;
            UpdateDetailView(CurrentSelectedIndex);
        }

        //更新右边面板(根据选择的index)
        private void UpdateDetailView(int index)
        {
            lock (_sync)
            {
                // An index outside Packages leaves the panel as it is.
                if (index >= Packages.Count || index < 0) return;
                SecurityPackage package = Packages[index];

                UpdateDetailView(package);
            }
        }
        //更新右边面板(根据选择的包)
        private void UpdateDetailView(SecurityPackage pack)
        {
            // The selection index is kept. Fields are filled from the package even when it has no
            // reply, in which case both reply views stay empty.
            ClearRightPanel(false);
            RequestStringTextBox.Text = pack._SendMessage;
            TipsLabel.Content = "排查建议：" + pack._Suggestion;
            // A binary reply shows only a notice, and the table tab stays empty.
            if (pack._Response is DataResponseV2 drsp && drsp.IsBinary)
            {
                ResponseXmlTextBox.Text = "暂不支持二进制解析";
            }
            else if (pack._Response != null)
            {
                ResponseXmlTextBox.Text = pack._Response.ToXml();
                // Works on a copy of the merged table, so renaming columns to their captions does
                // not change the table the reply itself holds.
                var table = pack._Response.AsMergedSingleDataTable().Copy();
                foreach (var dcObj in table.Columns)
                {
                    var dc = dcObj as DataColumn;
                    dc.ColumnName = dc.Caption;
                }
                ResponseTableDataGrid.ItemsSource = table.DefaultView;
            }
        }

        private void PackageGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Rows that fit = (height - 23 header) / height of the first visible row, or 23 if no
            // row is realised yet. Example: 483 px gives 460 / 23 = 20 rows.
            var newHeight = e.NewSize.Height;
            var defaultHeaderHigh = 23;
            var rowSrcollerHeight = newHeight - defaultHeaderHigh;

            var visualTreeHelper = WeldalioContexHelper.WeldalioConext?.GetInterface<Weldalio.Context.Tools.IVisualTreeHelper>();
            var firstRow = visualTreeHelper?.GetFirstVisualChild<DataGridRow>(this);
            double defaultRowHeight = defaultHeaderHigh;
            if (firstRow != null)
            {
                defaultRowHeight = firstRow.ActualHeight;
            }

            // The pool is never smaller than the number of packages at the time of the resize;
            // with 35 packages and room for 20, it holds 35 rows.
            ViewRowCount = System.Math.Max((int)(rowSrcollerHeight / defaultRowHeight), Packages.Count);
            // Grows or shrinks the pool one row at a time until it holds exactly ViewRowCount
            // rows.
            while (PackageTable.Rows.Count < ViewRowCount)
            {
                var newRow = PackageTable.NewRow();
                PackageTable.Rows.Add(newRow);
            }

            while (PackageTable.Rows.Count > ViewRowCount)
            {
                var lastRow = PackageTable.Rows[PackageTable.Rows.Count - 1];
                PackageTable.Rows.Remove(lastRow);
            }

            // Tells the manager how many rows are visible, then re-clamps and redraws from its
            // current value.
            L_Manger.viewport_size = ViewRowCount;
            FirstIndex = (int)L_Manger.value;
        }

        private int FirstIndex
        {
            get => _FirstIndex;
            set
            {
                lock (_sync)
                {
                    // Clamps to 0..(Packages.Count - ViewRowCount), and to 0 when that is
                    // negative. Example: 50 packages, 20 rows and a request of 40 give 30, so the
                    // last row shown is the last package.
                    _FirstIndex = System.Math.Max(0, System.Math.Min(value, Packages.Count - ViewRowCount));
                    ShowDataToView(_FirstIndex, Packages);
                }
            }
        }
    }
}
