/*
 * Collects the quote client's diagnostic and network-status pieces. Two push subscribers send a
 * SecurityPackage's message through NewProtocol.DataCenter and keep the live job in a list. On the
 * first push they stop that job, set the package's _Result and pass the package to
 * PushJobPage.ReceiveResponseHandler. RuntimeMonitor is one shared instance that hooks a hotkey on
 * a LayoutWindow and keeps at most one monitor window and one UI tool window open. NetworkPackage
 * turns a request or response into display strings, and MonitorScrollBarManger clamps a scroll
 * offset for binding. NetworkStatusIcon shows connection state and a server menu that pings
 * addresses and switches sessions.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.Util.Logs;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Table;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Jalsavan.Sdk;
using TransparentButton = Weldalio.UI.Controls.TransparentButton;

namespace Weldalio.Common
{
    /// <summary>
    /// A one-shot push subscription whose result is handled on the UI thread before the page
    /// handler is told.
    /// </summary>
    public class TrendPushDoSubcribe : IPushDoSubcribe
    {
        /// <summary>
        /// Holds the job from the latest StartDoSubcribe; both StartDoSubcribe and the first push
        /// stop and empty it.
        /// </summary>
        private List<DataPushJob> trend_push_job = new List<DataPushJob>();

        /// <summary>
        /// The package from the latest PushPackage call; on_pushed writes the response and result
        /// into it, so a new PushPackage sends later pushes to the new package.
        /// </summary>
        private SecurityPackage _Package;

        public void PushPackage(SecurityPackage package)
        {
            this._Package = package;
            // _Package is set before subscribing because a push can arrive once the job exists,
            // and on_pushed writes into _Package.
            StartDoSubcribe(package);
        }

        public void StartDoSubcribe(SecurityPackage package)
        {
            // The new job is requested before the old ones are stopped; a null result returns with
            // the package's _Result untouched and no notification.
            var push_job = Weldalio.Sdk.NewProtocol.DataCenter.SubscribeDataV2Async(package._SendMessage);
            trend_push_job.Stop();
            trend_push_job.Clear();
            if (push_job == null)
                return;
            // A bad job marks the package failed and returns without hooking Pushed, so
            // ReceiveResponseHandler is not called for it.
            if (push_job.IsBad)
            {
                package._Result = ResultType.Fail;
                return;
            }
            trend_push_job.Add(push_job);
            push_job.Pushed += on_pushed;
        }

        /// <summary>
        /// Runs on whichever thread raises Pushed. It stores the raw response and builds
        /// TrendPushDataV2 from it as a DataResponseV2. Dispatcher.Invoke then runs the result
        /// handling and the handler call on the UI thread, blocking this thread until they finish.
        /// </summary>
        private void on_pushed(DataPushJob push_job, DataResponse replied)
        {
            this._Package._Response = replied;
            var convert_args = Weldalio.Sdk.Helpers.GetTimeConvertArg(Security.BadSecurity, false, Security.BadSecurity);
            TrendPushDataV2 data = new TrendPushDataV2(replied as DataResponseV2, convert_args);
            Application.Current.Dispatcher.Invoke(new Action<TrendPushDataV2>(on_pushed_deal_ui), data);
        }


        void on_pushed_deal_ui(TrendPushDataV2 reply)
        {
            // The result is set before the handler runs, so the handler sees Empty or Sucess and
            // not the previous value.
            on_pushed_done_ui(reply);
            PushJobPage.ReceiveResponseHandler?.Invoke(this._Package);
        }



        void on_pushed_done_ui(TrendPushDataV2 reply)
        {
            
            // Stopping on the first push makes the subscription one-shot.
            trend_push_job.Stop();
            trend_push_job.Clear();
            // No rows give Empty; one or more give Sucess.
            if (reply.data.Count == 0)
            {
                this._Package._Result = ResultType.Empty;
                return;
            }

            this._Package._Result = ResultType.Sucess;
        }
    }
    /// <summary>
    /// Same one-shot subscription as TrendPushDoSubcribe, but the push is decoded as
    /// UnusualEventReplyData and handled on the thread that raises Pushed, without a switch to the
    /// UI thread.
    /// </summary>
    public class WatchPushDoSubcribe : IPushDoSubcribe
    {
        /// <summary>
        /// 使用页面存储的数据注册
        /// </summary>
        private SecurityPackage _Package;

        List<DataPushJob> PushJobShas = new List<DataPushJob>();

        public void PushPackage(SecurityPackage package)
        {
            this._Package = package;
            StartDoSubcribe(package);
        }



        public void StartDoSubcribe(SecurityPackage package)
        {
            // The previous job is stopped and removed before the new subscription, so at most one
            // job stays in PushJobShas.
            var push_jobs = PushJobShas;
            if (push_jobs != null)
            {
                push_jobs.Stop();
            }
            PushJobShas.Clear();

            var sub_job = Weldalio.Sdk.NewProtocol.DataCenter.SubscribeDataV2Async(package._SendMessage);



            // A null job leaves _Result unchanged; a bad one marks Fail and returns without
            // hooking Pushed.
            if (sub_job != null)
            {
                if (sub_job.IsBad)
                {
                    package._Result = ResultType.Fail;
                    return;
                }

                PushJobShas.Add(sub_job);
                sub_job.Pushed += PushJob_Pushed;
            }
        }

        /// <summary>
        /// Stops and clears the job first so only the first push is handled. It then stores the
        /// response, sets Sucess when the decoded data has rows and Empty when it has none, and
        /// finally passes the updated package to ReceiveResponseHandler.
        /// </summary>
        void PushJob_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            var push_jobs = PushJobShas;
            if (push_jobs != null)
            {
                push_jobs.Stop();
            }
            PushJobShas.Clear();

            this._Package._Response = data_response;
            UnusualEventReplyData reply = new UnusualEventReplyData(data_response as DataResponseV2);
            if (reply.data.Count > 0)
            {
                this._Package._Result = ResultType.Sucess;

            }
            else
            {
                this._Package._Result = ResultType.Empty;
            }

            PushJobPage.ReceiveResponseHandler?.Invoke(this._Package);
        }
    }
    /// <summary>
    /// Owns the single monitor window and UI tool window; Current is the shared instance, and the
    /// hotkey works only after PowerOn has been called with a window.
    /// </summary>
    public class RuntimeMonitor
    {
        /// <summary>
        /// Null while no monitor window is open; the Closed handler resets it so the next call
        /// creates a new window.
        /// </summary>
        MonitorWindow monitor_window;
        public static RuntimeMonitor Current { get; } = new RuntimeMonitor();

        /// <summary>
        /// The users who get the monitor's test pages and the widgets' own logs: the inner users'
        /// names and accounts.
        /// </summary>
        public static IReadOnlyList<string> ListUsers => InnerUser.InnerUserNames;

        /// <summary>
        /// The company's own (inner) users, who get the chart's timing and the test items.
        /// </summary>
        public bool IsCompanyUsers() => InnerUser.IsInner();

        /// <summary>
        /// The users who see the debugging figures and tools: the same inner users.
        /// </summary>
        public bool IsSuperUsers() => InnerUser.IsInner();

        /// <summary>
        /// A line of the monitor's output: a debug line of the quote log, written while the log is on.
        /// </summary>
        public void OutPutLogger(string content)
        {
            LogHelper.Quote.LogDebug(content);
        }

        /// <summary>
        /// A null window is ignored; each call with the same window adds another handler, so the
        /// hotkey would run once per call.
        /// </summary>
        public void PowerOn(LayoutWindow window)
        {
            if (window != null)
            {
                window.PreviewKeyDownAction += WelmeVanHotKeyHandle;
            }
        }

        public void OpenMonitorWindow()
        {
            // A second call brings the open window to the front instead of creating another one.
            if (monitor_window == null)
            {
                monitor_window = new MonitorWindow();
                monitor_window.Closed += (sender5, e5) =>
                {
                    monitor_window = null;
                };
                monitor_window.Show();
            }
            else
            {
                monitor_window.Activate();
            }
        }

        UIToolWindow UIToolwin;
        /// <summary>
        /// Same single-instance pattern as OpenMonitorWindow; the tool window is centred, owned by
        /// the main window and has EnableEscapeQuit applied before it is shown.
        /// </summary>
        public void OpenUIToolWindow()
        {
            if (UIToolwin == null)
            {
                UIToolwin = new UIToolWindow();
                UIToolwin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                UIToolwin.Owner = Application.Current.MainWindow;
                UIToolwin.EnableEscapeQuit();
                UIToolwin.Closed += (sender5, e5) =>
                {
                    UIToolwin = null;
                };
                UIToolwin.Show();
            }
            else
            {
                UIToolwin.Activate();
            }
        }

        /// <summary>
        /// Opens the monitor when IsKeyPack matches Home with Alt and Control, but only for inner
        /// users or while the current logger model is enabled. Otherwise the key event stays
        /// unhandled for other handlers.
        /// </summary>
        private void WelmeVanHotKeyHandle(HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
        {
            if (Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.Home, ModifierKeys.Alt, ModifierKeys.Control))
            {
                bool log_enable = LogManager.CurrentLoggerModel.Enable;
                if (InnerUser.IsInner() || log_enable)
                {
                    this.OpenMonitorWindow();
                    e.Handled = true;
                }
            }
        }
    }
    /// <summary>
    /// _maximum is the full content extent and viewport_size the visible part; maximum is the
    /// largest scroll offset, their difference floored at zero.
    /// </summary>
    public class MonitorScrollBarManger : DependencyObject, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Example: extent 500 with viewport 200 shows the bar; extent 200 with viewport 200
        /// collapses it.
        /// </summary>
        public Visibility visibility => _maximum > viewport_size ? Visibility.Visible : Visibility.Collapsed;

        double _value = 0;
        public double value
        {
            get => _value;
            set
            {
                // Clamps into [0, maximum]. With extent 500 and viewport 200 maximum is 300, so
                // setting 350 stores 300 and setting -10 stores 0.
                _value = Math.Max(0, Math.Min(value, maximum));
                on_property_changed("value");
            }
        }


        double _maximum;
        double _viewport_size;
        /// <summary>
        /// A viewport change also changes maximum and visibility, so every dependent name is
        /// raised; the stored _value is not re-clamped here.
        /// </summary>
        public double viewport_size
        {
            get => _viewport_size;
            set
            {
                _viewport_size = value;
                on_property_changed("viewport_size");
                on_property_changed("maximum");
                on_property_changed("visibility");
                on_property_changed("value");
            }
        }
        public double maximum
        {
            get => Math.Max(_maximum - viewport_size, 0);
            // Stores the full extent, from which the getter subtracts viewport_size; _value keeps
            // its stored number and only a change notice is raised.
            set
            {
                _maximum = value;
                on_property_changed("maximum");
                on_property_changed("visibility");
                on_property_changed("value");
            }
        }

        /// <summary>
        /// The full extent, truncated to an int, not the scroll limit returned by maximum.
        /// </summary>
        public int actual_maximum => (int)_maximum;
        /// <summary>
        /// Moves forward by v and returns how far it really moved after clamping: from 280 with
        /// maximum 300, next(50) lands on 300 and returns 20.
        /// </summary>
        public int next(int v)
        {
            var tmp = value;
            this.value += v;
            return (int)(value - tmp);
        }
        /// <summary>
        /// Moves back by v and returns the signed distance moved, so the result is zero or
        /// negative: from 30, prior(50) lands on 0 and returns -30.
        /// </summary>
        public int prior(int v)
        {
            var tmp = value;
            this.value -= v;
            return (int)(value - tmp);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void on_property_changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// One row of network traffic for display; setting Request or Response fills the strings, and
    /// the fields keep their placeholder values until then.
    /// </summary>
    class NetworkPackage
    {
        public string Type { get => _Type; private set => this._Type = value; }
        private string _Type = "发送";
        public string MarkName { get => _MarkName; private set => _MarkName = value; }
        private string _MarkName = "XXX";
        public string Status = "Pending";
        /// <summary>
        /// Setting Request runs InitRequest at once, which may rewrite the request's data parameter
        /// for BRATENOR ids.
        /// </summary>
        public DataRequest Request
        {
            get => _Request;
            set
            {
                _Request = value;
                this.InitRequest(_Request);
            }
        }
        /// <summary>
        /// Setting Response runs InitResponse; the round-trip time is filled only if Request was
        /// set first, because that branch checks Request.
        /// </summary>
        public DataResponse Response
        {
            get => _Response;
            set
            {
                _Response = value;
                this.InitResponse(_Response);
            }
        }

        private DataRequest _Request;
        private DataResponse _Response;

        public string DataStyle = "--";
        public string DataSize = "--";
        public string time = "--";

        /// <summary>
        /// Instance id from the request's instance or instid parameter, or 0 for Bratenor rows.
        /// </summary>
        int _instid;

        public int InstanceID => this._instid;

        int _RequestId;

        public int RequestId => this._RequestId;

        public int BratenorId = -1;

        public string BratenorValue = string.Empty;

        /// <summary>
        /// Builds a Bratenor row without a DataRequest, setting the ids, type, remark and Pending
        /// status and formatting the value text from requestId, Value and the hex id.
        /// </summary>
        public void InitBratenorData(int bratenorId, int requestId, string Value)
        {
            this._RequestId = requestId;
            this._instid = 0;
            this.Type = "Bratenor";
            this.MarkName = "行为数据采集";
            this.Status = "Pending";
            BratenorId = bratenorId;
            // The id is formatted as four uppercase hex digits. For example, bratenorId 26 appears as
            // "BratenorId=0x001A".
            BratenorValue = string.Format("id={0}&{1}>>>>BratenorId=0x{2}", requestId, Value, bratenorId.ToString("x4").ToUpper());
        }

        private void InitRequest(DataRequest request)
        {
            // V2 requests carry instance and id parameters, which Convert.ToInt32 parses; a
            // subscription request is marked OK here instead of when a reply arrives.
            if (request is DataRequestV2 v2)
            {
                _instid = Convert.ToInt32(request.Parameters["instance"]);
                var id = Convert.ToInt32(request.Parameters["id"]);
                this._RequestId = id;
                var req = (request as DataRequestV2);
                this.MarkName = req.RequestType.Info.Remarks;
                if (req.RequestType.Info.IsSubscription)
                {
                    this.Type = "注册";
                    this.Status = "OK";
                }
                else
                {
                    this.Type = "请求";
                }
                // For BRATENOR ids, the request's "data" parameter is rewritten in place with its
                // decoded text, so the shared request object changes too.
                if (IsBratenorAction(id))
                {
                    if (request.Parameters.ContainsKey("data") && request.Parameters.ContainsKey("id"))
                    {
                        request.Parameters["data"] = BratenorDecoding(request.Parameters["data"], request.Parameters["id"]);
                    }
                    // BRATENOR replaces the type chosen by the subscription check, and the method
                    // returns.
                    this.Type = "BRATENOR";
                    return;
                }
            }
            else if (request is DataRequestV3 v3)
            {
                // V3 requests use the instid parameter and take the remark from method_name; they
                // are always typed as a request.
                this._instid = Convert.ToInt32(request.Parameters["instid"]);
                var req = (request as DataRequestV3);
                this.MarkName = req.method_name;
                this.Type = "请求";
            }
        }

        /// <summary>
        /// A good response to a known request gets OK and its round-trip time; otherwise the V2 and
        /// V3 branches set push or empty-packet states. Size and style are filled after every
        /// branch except the early return. Any exception is logged and leaves the fields as far as
        /// they got.
        /// </summary>
        private void InitResponse(DataResponse response)
        {
            try
            {
                if (this.Request != null && !response.IsBad)
                {
                    // Round trip runs from the request's AfterSendDateTime to the response's
                    // ReceiveTime. A 250.7 ms span shows as "250 ms" because the cast truncates,
                    // and a negative span shows as 0 ms.
                    var beginsendTime = response.Request.Status.AfterSendDateTime;
                    var receivetime = response.ReceiveTime;
                    var span = receivetime - beginsendTime;
                    ulong ms = (ulong)span.TotalMilliseconds;
                    if (span.TotalMilliseconds < 0)
                    {
                        ms = 0;
                    }
                    this.Status = "OK";
                    time = string.Format("{0} ms", ms);
                }
                else if (response is DataResponseV2 v2)
                {
                    // Reached only when Request is null or the response is bad; a good V2 response
                    // without a request is labelled as a push with its PushKey remark.
                    DataResponseV2 slaver_response = response as DataResponseV2;
                    if (slaver_response.IsBad)
                    {
                        // A bad BRATENOR response skips the "空包" status and keeps going, so its size
                        // and style are still filled in.
                        if (!IsBratenorAction(RequestId))//补丁修正
                        {
                            this.Status = "空包";
                            return;
                        }
                    }
                    else
                    {
                        this.MarkName = response.PushKey.Remarks;
                        this.Type = "推送";
                        this.Status = "OK";
                    }

                }
                else if (response is DataResponseV3 v3)
                {
                    // Also reached only when Request is null or the response is bad; a non-push V3
                    // response shows as an empty request reply.
                    if (!response.IsPushResponse)
                    {
                        this.MarkName = response.PushKey.Remarks;
                        this.Type = "请求";
                        Status = "空包";
                    }
                    else
                    {
                        this.MarkName = "V3推送";
                        this.Type = "推送";
                        this.Status = "Ok";
                    }
                }

                // DataNumberSize is read after Response is assigned, so it reflects the new
                // response.
                DataSize = GetSize(DataNumberSize);
                DataStyle = GetDataStyle(response);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        public NetworkPackage()
        {

        }

        /// <summary>
        /// Cached once positive; while zero, as for a bad response or another type, it is looked up
        /// again on each read.
        /// </summary>
        public double DataNumberSize
        {
            get
            {
                if (_DataNumberSize > 0)
                {
                    return _DataNumberSize;
                }
                if (Response is DataResponseV2)
                {
                    DataResponseV2 slaver_response = Response as DataResponseV2;
                    if (!slaver_response.IsBad)
                    {
                        _DataNumberSize = slaver_response.Size;
                    }
                }
                else if (Response is DataResponseV3)
                {
                    DataResponseV3 v3 = Response as DataResponseV3;
                    if (!v3.IsBad)
                    {
                        _DataNumberSize = v3.Size;
                    }
                }
                return _DataNumberSize;
            }
        }

        double _DataNumberSize;

        /// <summary>
        /// Uses units of 1024: 512 gives "512 B", 1536 gives "1.50 KB", 2097152 gives "2.00MB" with
        /// no space before the unit, and values from 1073741824 up use GB. Number formatting
        /// follows the current culture.
        /// </summary>
        public static string GetSize(double size)
        {
            if (size < 1024)
            {
                return size.ToString() + " B";
            }
            if (size >= 1024 && size < 1048576)
            {
                return (size / 1024.0).ToString("F2") + " KB";
            }
            if (size >= 1048576 && size < 1073741824)
            {
                return (size / 1048576.0).ToString("F2") + "MB";
            }
            return (size / 1073741824.0).ToString("F2") + " GB";
        }
        /// <summary>
        /// Only good V2 responses get a style, checked in the order string, table file, binary;
        /// anything else, including every V3 response, shows "--".
        /// </summary>
        private static string GetDataStyle(DataResponse response)
        {
            if (response is DataResponseV2)
            {
                DataResponseV2 slaver_response = response as DataResponseV2;
                if (!slaver_response.IsBad)
                {
                    if (slaver_response.IsString)
                    {
                        return "字符串";
                    }
                    if (slaver_response.IsHxFile)
                    {
                        return "表结构";
                    }
                    if (slaver_response.IsBinary)
                    {
                        return "二进制";
                    }
                    return "未知";
                }
            }
            return "--";
        }
        /// <summary>
        /// 获取消息的实例ID
        /// </summary>
        /// <param name="Response"></param>
        /// <returns></returns>
        public static int GetInstanceID(DataResponse Response)
        {
            // A null response or any type other than V2 and V3 yields 0.
            int instid = 0;

            if (Response == null)
            {
                return instid;
            }

            if (Response is DataResponseV2)
            {
                instid = Response.InstanceID;
            }
            else if (Response is DataResponseV3)
            {
                instid = (Response as DataResponseV3).InstanceID;
            }
            return instid;
        }
        /// <summary>
        /// The BRATENOR request ids are 1500 through 1508, inclusive at both ends.
        /// </summary>
        public static bool IsBratenorAction(int id)
        {
            if (id >= 1500 && id <= 1508)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Id "1504" passes through unchanged. Every other id is Base64-decoded, decompressed with
        /// Globals.PublicSnappyDecompressor and read as text with WeldalioHelper.GbkEncoding. A
        /// failure in any of these steps is logged and the original data returned.
        /// </summary>
        private static string BratenorDecoding(string data, string id)
        {
            if(id == "1504")
            {
                return data;
            }
            try
            {
                byte[] b64data = Convert.FromBase64String(data);
                byte[] buffer = Globals.PublicSnappyDecompressor.Decompress(b64data, 0, b64data.Length);
                return WeldalioHelper.GbkEncoding.GetString(buffer);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                return data;
            }
        }
    }
    /// <summary>
    /// Tabbed debug window with a topmost toggle; the icon tab's page is built only when that tab
    /// is first selected.
    /// </summary>
    class UIToolWindow : WeldalioWindow
    {
        readonly WeldalioTabControl MainTab = new WeldalioTabControl()
        {
            Margin = new Thickness(0d, 0d, 0, 0),
        };

        TabItem WeldalioIconItem = new TabItem()
        {
            Header = "远航版图标"
        };

        CheckBox btn_TopMost = new CheckBox()
        {
            Content = "置顶",
            IsChecked = false,
            Margin = new Thickness(4, 0, 4, 0),
            VerticalAlignment = VerticalAlignment.Center,
        };
        public UIToolWindow() : base(true, false)
        {
            // Applies the style keyed by the WeldalioWindow type to this subclass.
            this.SetResourceReference(StyleProperty, typeof(WeldalioWindow));

            MainTab.AddItem(new TabItem()
            {
                Header = "UI调试工具",
                Content = new WeldalioUIToolPage()
            });

            MainTab.AddItem(WeldalioIconItem);


            MainTab.AddItem(new TabItem()
            {
                Header = "UI控件模板",
                Content = new Label()
                {
                    FontSize =Weldalio.UI.Theme.Fonts.FontSize28,
                    Content = "敬请期待！",
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                }
            });
            // The topmost check box sits in the tab control's right-hand setting area and sets
            // Topmost through the two handlers below.
            MainTab.RightSettingContent = btn_TopMost;

            btn_TopMost.Checked += new RoutedEventHandler(this.Btn_TopMost_Checked);
            btn_TopMost.Unchecked += new RoutedEventHandler(this.Btn_TopMost_Unchecked);

            MainTab.SelectionChanged += new SelectionChangedEventHandler(this.MainTab_SelectionChanged);
            this.Loaded += UIToolWindow_Loaded;
            this.Content = MainTab;
        }

        private void Btn_TopMost_Checked(object sender, RoutedEventArgs e)
        {
            this.Topmost = true;
        }

        private void Btn_TopMost_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Topmost = false;
        }

        private void MainTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that bubbles up from nested selectors inside the
            // pages; only events whose source is a TabControl go on.
            if (!(e.Source is TabControl))
                return;

            // Null content means the icon page has not been built yet; building it once keeps
            // later selections from rebuilding it.
            if (WeldalioIconItem != null && WeldalioIconItem.IsSelected && WeldalioIconItem.Content == null)
            {
                WeldalioIconItem.Content = new WeldalioIconPage();
            }
        }

        private void UIToolWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetTitleContent("WeldalioUI");
        }
    }
    /// <summary>
    /// Online and offline events from DataCenter start a one-second timer whose tick reads IsOnline
    /// and swaps the icon; Dispose detaches those two handlers.
    /// </summary>
    public class NetworkStatusIcon : UserControl, IDisposable
    {
        /// <summary>
        /// Tag of each address item; UpdateConnectionCheckStatus tells address items apart from
        /// group header items by this type.
        /// </summary>
        public class ServerMenuItemInfo
        {
            public DataServerGroup ServerGroup { get; set; }
            public System.Net.IPAddress IpAddress { get; set; }
        }
        DispatcherTimer SwitchServerTimer = new DispatcherTimer();

        private WeldalioIcon ConnectedIcon = new WeldalioIcon("DrawingGroup.Connected");

        private WeldalioIconConst DisconnectedIcon = new WeldalioIconConst("DrawingGroup.Disconnected");

        public TransparentButton IconButton = new TransparentButton()
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Height = 22,
            Width = 22,
            Padding = new Thickness(3, 2, 3, 0),
            Margin = new Thickness(2, 0, 2, 0),
        };

        /// <summary>
        /// The menu takes the application's resources, and each opening re-runs
        /// UpdateConnectionCheckStatus so check marks follow the current session.
        /// </summary>
        static ContextMenu MakeNetworkMenu()
        {
            ContextMenu NetworkMenu = new ContextMenu();
            NetworkMenu.Resources = Application.Current.Resources;
            NetworkMenu.Opened += (object sender, RoutedEventArgs e) =>
            {
                UpdateConnectionCheckStatus(NetworkMenu);
            };
            return NetworkMenu;
        }

        /// <summary>
        /// v3 server groups appear only for inner users. The icon starts as connected and changes
        /// only on the first timer tick after an online or offline event.
        /// </summary>
        public NetworkStatusIcon()
        {
            this.InitSwitchServerTimer();
            var v2_items = MakeDataServerGroupMenu("v2 默认服务", Weldalio.Sdk.NewProtocol.DataCenter.ServerGroupsV2);
            var v3_items = MakeDataServerGroupMenu("v3 默认服务", Weldalio.Sdk.NewProtocol.DataCenter.ServerGroupsV3);

            var all_items = v2_items as IEnumerable<MenuItem>;

            if (InnerUser.IsInner())
            {
                all_items = v2_items.Concat(v3_items);
            }

            this.ContextMenu = MakeNetworkMenu();

            foreach (var item in all_items)
                this.ContextMenu.Items.Add(item);

            UpdateConnectionCheckStatus(this.ContextMenu);

            IconButton.Content = ConnectedIcon;
            IconButton.Click += (object sender, RoutedEventArgs e) =>
            {
                ContextMenu.IsOpen = true;
            };
            this.Content = IconButton;

            Weldalio.Sdk.NewProtocol.DataCenter.Onlined += OnLined;
            Weldalio.Sdk.NewProtocol.DataCenter.Offlined += OnOffLined;
            this.Cursor = Cursors.Hand;

        }

        /// <summary>
        /// Both events only start the timer inside Dispatcher.Invoke, because the timer and the
        /// icon belong to the UI thread; the offline event is also logged.
        /// </summary>
        void OnOffLined()
        {
            this.Dispatcher.Invoke(() =>
            {
                LogHelper.Quote.LogInfo($" 收到 NewProtocol.DataCenter.Offlined 事件");
                this.SwitchServerTimer.Start();
            });

        }
        void OnLined()
        {
            this.Dispatcher.Invoke(() =>
            {
                this.SwitchServerTimer.Start();
            });
        }

        /// <summary>
        /// Items are walked in menu order: a header whose text finds a session makes that session
        /// current. Each address item after it is checked only when its address equals that
        /// session's connected endpoint address. A header with no session keeps the earlier one
        /// current.
        /// </summary>
        static void UpdateConnectionCheckStatus(ContextMenu networkMenu)
        {
            IDataSession current_session = null;

            foreach (MenuItem item in networkMenu.Items)
            {
                IDataSession session = Weldalio.Sdk.NewProtocol.DataCenter.FindSessionByTags(item.Header as string);
                if (session != null)
                {
                    current_session = session;
                    continue;
                }

                if (item.Tag is ServerMenuItemInfo info)
                {
                    if (current_session != null && current_session.ConnectedEndPoint != null &&
                        info.IpAddress.Equals(current_session.ConnectedEndPoint.Address))
                    {
                        item.IsChecked = true;
                    }
                    else
                    {
                        item.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same refresh as the Opened handler from MakeNetworkMenu, applied to this control's menu.
        /// </summary>
        private void HandleContextMenuOpened(object sender, RoutedEventArgs e)
        {
            NetworkStatusIcon.UpdateConnectionCheckStatus(this.ContextMenu);
        }

        /// <summary>
        /// For each server group, adds a header named by its comma-joined service tags, or
        /// default_name when there are none, followed by one checkable item per address. An
        /// exception stops the build and the items made so far are returned.
        /// </summary>
        private List<MenuItem> MakeDataServerGroupMenu(string default_name, IList<DataServerGroup> server_groups)
        {
            List<MenuItem> results = new List<MenuItem>();
            try
            {
                if (server_groups == null)
                {
                    return results;
                }
                int count = 0;
                foreach (DataServerGroup server_group in server_groups)
                {
                    string tag_string = String.Join(",", server_group.ServiceTags);
                    if (String.IsNullOrEmpty(tag_string))
                        tag_string = default_name;
                    MenuItem tag_item = new MenuItem()
                    {
                        Header = tag_string,
                    };
                    tag_item.SetForegroundKey(BrushKeys.DataUnchanged);
                    results.Add(tag_item);

                    foreach (var ip_address in server_group.AddressList)
                    {
                        var server_info = new ServerMenuItemInfo()
                        {
                            ServerGroup = server_group,
                            IpAddress = ip_address,
                        };
                        MenuItem ip_item = new MenuItem()
                        {
                            Header = ip_address.ToString(),
                            Tag = server_info,
                            IsCheckable = true,
                        };


                        // Each time the item becomes visible, as the menu opens, the address is
                        // pinged again. Under 100 ms reads 快, under 500 ms 中, and anything slower
                        // 慢, so a 230 ms round trip shows the address, 中 and 230 ms. A failed
                        // status or an exception shows 无响应.
                        ip_item.IsVisibleChanged += async (sender, e) =>
                    {
                        if ((bool)e.NewValue)
                        {
                            var ip_str = ip_address.ToString();
                            ip_item.Header = ip_str + "  测速中";

                            System.Net.NetworkInformation.Ping ping = new Ping();
                            try
                            {

                                var t = await ping.SendPingAsync(ip_address);
                                if (t.Status == IPStatus.Success)
                                {
                                    long delay = t.RoundtripTime;
                                    string status = string.Empty;
                                    if (delay < 100)
                                        status = "快";
                                    else if (delay < 500)
                                        status = "中";
                                    else if (delay >= 500)
                                        status = "慢";
                                    ip_item.Header = $"{ip_str} {status} {t.RoundtripTime} ms";
                                }
                                else
                                {
                                    ip_item.Header = ip_str + " 无响应";
                                }
                            }
                            catch
                            {
                                ip_item.Header = ip_str + " 无响应";
                            }
                            finally
                            {
                                ping.Dispose();
                            }
                        }
                    };

                        // The timer is stopped while ManuSwitchSession runs with the group's tag
                        // text and port, then restarted, so the icon refreshes about a second
                        // later; the item is checked only on a successful switch.
                        ip_item.Click += async (sender, e) =>
                    {
                        SwitchServerTimer.Stop();
                        LogHelper.Quote.LogInfo($"手动切换站点");
                        var r = await Weldalio.Sdk.NewProtocol.DataCenter.ManuSwitchSession(tag_string, new IPEndPoint(ip_address, (int)server_group.Port));
                        if (r != null && r.IsSuccess) ip_item.IsChecked = true;
                        SwitchServerTimer.Start();

                    };

                        results.Add(ip_item);

                    }

                    count++;

                    // Non-inner users see only the first group. For the WeldalioFuturePro product
                    // they see the first two groups.
                    if (!InnerUser.IsInner() &&
                        (!ProductInfo.Current.ProductId.Equals("WeldalioFuturePro") || count == 2))
                    {
                        break;
                    }
                }
            }
            catch (Exception) { }
            return results;
        }

        void ShowOnline()
        {
            IconButton.Content = ConnectedIcon;
            ToolTip = "网络已连接";
        }
        void ShowOffline()
        {
            IconButton.Content = DisconnectedIcon;
            ToolTip = "网络未连接";
        }


        /// <summary>
        /// Must run before the events can start the timer, so the constructor calls it first;
        /// calling it again would add a second Tick handler.
        /// </summary>
        public void InitSwitchServerTimer()
        {
            SwitchServerTimer.Interval = new TimeSpan(0, 0, 0, 1);
            SwitchServerTimer.Tick += SwitchServerTimer_Tick;
        }
        /// <summary>
        /// The tick stops the timer, so each online or offline event gives one icon update about a
        /// second later, based on IsOnline at that moment and not on the event itself.
        /// </summary>
        private void SwitchServerTimer_Tick(object sender, EventArgs e)
        {
            LogHelper.Quote.LogInfo($"NewProtocol.DataCenter.IsOnline={Weldalio.Sdk.NewProtocol.DataCenter.IsOnline}");
            this.SwitchServerTimer.Stop();
            if (Weldalio.Sdk.NewProtocol.DataCenter.IsOnline)
            {
                ShowOnline();
            }
            else
            {
                ShowOffline();
            }
        }

        /// <summary>
        /// Detaches the DataCenter handlers so the SDK's events no longer reference this control.
        /// </summary>
        public void Dispose()
        {
            Weldalio.Sdk.NewProtocol.DataCenter.Onlined -= OnLined;
            Weldalio.Sdk.NewProtocol.DataCenter.Offlined -= OnOffLined;
        }
    }
}
