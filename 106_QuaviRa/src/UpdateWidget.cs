/*
 * Drives an in-place self-update of an installed desktop application from a WPF control. The
 * constructor reads command-line arguments, decodes a Base64 UTF-8 XML reply into UpdateInfo and
 * builds four tabs with hidden headers: prompt, in progress, success and failure. Clicking the
 * update button runs Updateing; for forced updates that click is raised automatically once the
 * control becomes visible. Updateing clears a cache folder beside the bin folder, downloads and
 * MD5-checks the main package and an optional Trade component, asks the running main window to
 * close, swaps the extracted folders into place and saves the update config. Progress lives in the
 * shared percentage field, which the download loop, two System.Timers timers and the final ramp
 * all raise, and which reaches the UI only through SetProgressBar on the dispatcher.
 */
namespace QuaviRa
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.IO;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Interop;
    using System.Timers;
    using System.Runtime.InteropServices;
    using System.IO.Compression;
    using System.Net;
    using System.Diagnostics;
    using System.Windows.Threading;
    using System.Security.AccessControl;

    public class UpdateWidget : UserControl
    {

        /// <summary>
        /// Win32 SendMessage, used here to send the custom close message to the main application's
        /// window handle taken from the command line.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        public const int WM_USER = 0x400;
        /// <summary>
        /// Custom message id 0x400 + 1000 = 0x7E8, sent to Hand before the folders are swapped; the
        /// code then checks for remaining processes itself instead of relying on the return value.
        /// </summary>
        public const int WM_WELDALIO_WINDOW_CLOSE = WM_USER + 1000;

        /// <summary>
        /// Parsed update description built in the constructor; every layout and download step reads
        /// TargetVersion, UpdateUrl, MD5Value or ListComponentItems from it, so it must be set
        /// before any Make*Layout call.
        /// </summary>
        public UpdateInfo Info = null;
        public string BinDir = string.Empty;
        /// <summary>
        /// Trade component folder from the TradePath argument; UpdateTradeItem moves it into the
        /// cache and puts the extracted package in its place.
        /// </summary>
        public string TradeDir = string.Empty;

        /// <summary>
        /// Decoded XML reply kept verbatim so it can be saved as the new config when a Trade
        /// component was installed.
        /// </summary>
        string ReplyXml = string.Empty;
        /// <summary>
        /// Tabs in fixed order: 0 prompt, 1 in progress, 2 success, 3 failure; OkBtn_ClickAsync
        /// advances with SelectedIndex++, so inserting a tab would shift that flow.
        /// </summary>
        TabControl MainTab = new TabControl() { Background = Brushes.Transparent, BorderThickness = new Thickness(0) };
        /// <summary>
        /// Created in the constructor before MakeTitle docks it; hidden for forced updates and
        /// disabled while folders are being replaced.
        /// </summary>
        CloseButton CloseBtn = null;
        /// <summary>
        /// Range 0 to 100 matches SetProgressBar, which ignores anything above 100.
        /// </summary>
        ProgressBar UpdateProgressBar = new ProgressBar()
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Bottom,
            Width = 390,
            Maximum = 100,
            Value = 0,
            Height = 25,
            Margin = new Thickness(0, 0, 0, 30)
        };
        TextBlock UpdateProgressLab = new TextBlock()
        {
            Height = 25,
            Margin = new Thickness(0, 0, 0, 30),
            Padding = new Thickness(0, 3, 0, 3),
            VerticalAlignment = VerticalAlignment.Bottom,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        Grid MainGrid = new Grid() { MinHeight = 260 };
        /// <summary>
        /// Kept as a field so a forced update can raise its Click event programmatically from the
        /// visibility handler.
        /// </summary>
        OkButton UpdateNowBtn = new OkButton() { Content = "现在更新" };
        /// <summary>
        /// Held so failure paths can select it by item instead of by index.
        /// </summary>
        TabItem FailedItem = null;
        /// <summary>
        /// Window handle of the main application parsed from MainHandle; stays IntPtr.Zero when
        /// parsing fails.
        /// </summary>
        IntPtr Hand = IntPtr.Zero;
        /// <summary>
        /// Shared by the in-progress tab; Updateing switches its text from the downloading message
        /// to the installing message.
        /// </summary>
        TextBlock UpdateingTipBlock = new TextBlock() { Margin = new Thickness(0, 8, 0, 0), TextWrapping = TextWrapping.Wrap };

        /// <summary>
        /// Icon associated with the entry assembly's file, read once when the type is first used.
        /// </summary>
        private static System.Drawing.Icon AppIcon { get; } = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
        /// <summary>
        /// Lazily filled cache for CreateIconImageSource.
        /// </summary>
        private static ImageSource IconImageSource { get; set; } = null;

        /// <summary>
        /// Ticks every second on a thread-pool thread while the cache folder is cleared, nudging
        /// percentage toward 10.
        /// </summary>
        Timer UpdateTimer = new Timer()
        {
            Interval = 1000,
            AutoReset = true
        };
        /// <summary>
        /// Ticks every second while the downloaded packages are installed, nudging percentage
        /// toward 95 so the bar keeps moving during long folder moves.
        /// </summary>
        Timer DoOtherTimer = new Timer()
        {
            Interval = 1000,
            AutoReset = true
        };
        /// <summary>
        /// Progress base shared by the UI thread, timer callbacks and the download loop: 10 after
        /// the cache is ready, raised by each package's share once that package is verified, set to
        /// 60 before installing and ramped past 100 at the end.
        /// </summary>
        long percentage = 0;

        /// <summary>
        /// Needs the UserId, BinPath, MainHandle, UpdateValue and TradePath arguments; if any is
        /// missing it blocks on sending the error report and exits the process with code 0.
        /// </summary>
        public UpdateWidget(string[] args)
        {
            var controlTemplates = new ResourceDictionary() { Source = new Uri("pack://Application:,,,/QuaviRa;component/Themes/UpdateStyles.xaml") };
            var colorsControlTemplates = new ResourceDictionary() { Source = new Uri("pack://Application:,,,/QuaviRa;component/Themes/ColorGray.xaml") };
            var drawingsControlTemplates = new ResourceDictionary() { Source = new Uri("pack://Application:,,,/QuaviRa;component/Themes/UpdateDrawings.xaml") };
            var moduleControlTemplates = new ResourceDictionary() { Source = new Uri("pack://Application:,,,/QuaviRa;component/Themes/UpdateModuleStyles.xaml") };
            // Replaces the application's resource dictionary with the merged update themes, so the
            // style, brush, font and drawing keys referenced below resolve through these
            // dictionaries.
            var appResource = new System.Windows.ResourceDictionary() { MergedDictionaries = { controlTemplates, colorsControlTemplates, drawingsControlTemplates, moduleControlTemplates, new ResourceDictionary() } };
            System.Windows.Application.Current.Resources = appResource;
            CloseBtn = MakeCloseButton("DrawingGroup.CloseBtn");
            FontSize = 14;
            Width = 480;

            // Joins the raw arguments with a trailing space, only for the log line.
            string argstr = string.Empty;
            foreach (string arg in args)
            {
                argstr += arg + " ";
            }
            Helps.OutPut($"args={argstr}");

            var commandLine = new CommandLineArgs(args);
            if (!commandLine.ContainsKey("UserId") || !commandLine.ContainsKey("BinPath")
                || !commandLine.ContainsKey("MainHandle") || !commandLine.ContainsKey("UpdateValue")
                || !commandLine.ContainsKey("TradePath"))
            {
                Helps.OutPut("缺少必要参数");
                // Wait blocks until the report send completes, so Environment.Exit on the next
                // line does not cut it off.
                Task.Run(() => SendErrorReportAsync()).Wait();
                Environment.Exit(0);
            }

            Helps.CurrentUserId = commandLine["UserId"];
            BinDir = commandLine["BinPath"];
            TradeDir = commandLine["TradePath"];

            // On parse failure only a log line is written; hand stays 0, so the close message
            // later goes to IntPtr.Zero.
            if (!long.TryParse(commandLine["MainHandle"], out var hand))
            {
                Helps.OutPut("happ.exe 窗口句柄转换失败");
            }
            Hand = (IntPtr)hand;
            var updatevalue = commandLine["UpdateValue"];
            // UpdateValue is Base64 of UTF-8 XML; a malformed value throws FormatException here,
            // and the constructor does not catch it.
            var rawbyte = Convert.FromBase64String(updatevalue);
            ReplyXml = Encoding.UTF8.GetString(rawbyte);

            Info = new UpdateInfo(ReplyXml, BinDir);

            Helps.OutPut("Hand=" + commandLine["MainHandle"]);
            Helps.OutPut("bindir=" + BinDir);
            Helps.OutPut("updatevalue=" + ReplyXml);

            // A missing install folder is only logged; construction continues.
            if (!Directory.Exists(BinDir))
            {
                Helps.OutPut("安装路径不存在");
            }

            // The insertion order here fixes the tab indices that OkBtn_ClickAsync relies on.
            MainTab.Items.Add(MakeFirstLayout());
            MainTab.Items.Add(MakeUpdateingLayout());
            MainTab.Items.Add(MakeSuccessLayout());
            FailedItem = MakeFailedLayout();
            MainTab.Items.Add(FailedItem);
            MainTab.HideHeader();

            var Updateimage = new Image() { Width = 120, Height = 180, VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 70, 50, 0) };
            Updateimage.SetResourceReference(Image.SourceProperty, "DrawingGroup.Updateing");

            var main = new DockPanel();
            MainGrid.Children.Add(MainTab);
            MainGrid.Children.Add(Updateimage);
            main.AddChild(MakeTitle("更新"), Dock.Top);
            main.AddChild(MainGrid, Dock.Top);
            this.SetBackgroundKey(BrushKeys.BaseBrush25);
            // Forced updates cannot be dismissed from the title bar; the finally block of
            // OkBtn_ClickAsync makes the button visible again when the update ends.
            if (Info.ForceUpdate)
            {
                CloseBtn.Visibility = System.Windows.Visibility.Collapsed;
            }

            this.IsVisibleChanged += UpdateWidget_IsVisibleChanged;

            Content = main;
        }

        /// <summary>
        /// For forced updates, starts the update as soon as the control becomes visible by raising
        /// Click on UpdateNowBtn; BeginInvoke defers the click until the dispatcher has finished
        /// the current visibility change. Each change to visible raises it again.
        /// </summary>
        private void UpdateWidget_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (Info.ForceUpdate && (bool)e.NewValue)
            {
                // A MouseButtonEventArgs carrying ButtonBase.ClickEvent reaches the
                // RoutedEventHandler attached in MakeFirstLayout.
                var arg = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                {
                    RoutedEvent = System.Windows.Controls.Primitives.ButtonBase.ClickEvent
                };
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateNowBtn.RaiseEvent(arg);
                }));
            }
        }

        /// <summary>
        /// Title bar with the app icon, the given caption and the shared close button; it also
        /// attaches CloseBtn_Click, so a second call would attach that handler twice.
        /// </summary>
        DockPanel MakeTitle(string tip)
        {
            var tdp = new DockPanel() { VerticalAlignment = VerticalAlignment.Top, LastChildFill = false };
            var title = new Label() { Content = tip, Margin = new Thickness(2, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            var img = new Image()
            {
                Source = CreateIconImageSource(),
                Height = 24,
                Width = 24,
                Margin = new Thickness(5, 4, 8, 4)
            };
            tdp.SetBackgroundKey("WeldalioWindow.TitleBackground");
            tdp.AddChild(img, Dock.Left);
            tdp.AddChild(title, Dock.Left);
            tdp.AddChild(CloseBtn, Dock.Right);
            CloseBtn.Click += CloseBtn_Click; ;
            return tdp;
        }

        /// <summary>
        /// Prompt tab with a version header, the description text and the update-now and later
        /// buttons; the Trade component note appears only when Info lists an item of type Trade.
        /// </summary>
        public TabItem MakeFirstLayout()
        {
            var tab = new TabItem();
            var grid = new Grid();
            var topcontent = new DockPanel() { VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(24, 16, 0, 0) };
            var toptitle = new Label() { FontWeight = FontWeights.Bold, Content = "发现新版本：" + Info.TargetVersion, Padding = new Thickness(0, 2, 2, 2) };
            toptitle.SetFontSizeKey(FontKeys.Bigger);
            topcontent.AddChild(toptitle, Dock.Left);
            if (TryGetComponentItem("Trade", out var TradeItem))
            {
                var toptrade = new TextBlock() { Text = "--本次更新将升级" + TradeItem.Name + "组件", VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(4, 2, 4, 0) };
                toptrade.SetForegroundKey(BrushKeys.DataMacro);
                toptrade.SetFontSizeKey(FontKeys.Smaller);
                topcontent.AddChild(toptrade, Dock.Left);
            }

            TextBlock TopTip = new TextBlock() { Text = Info.UpdateDescription, Margin = new Thickness(24, 16, 0, 0), TextWrapping = TextWrapping.Wrap };

            var topcontent2 = new DockPanel();
            topcontent2.AddChild(topcontent, Dock.Top);
            topcontent2.AddChild(TopTip, Dock.Top);
            grid.Children.Add(topcontent2);

            var link = new DockPanel() { LastChildFill = false, VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 24, 16) };
            var record = new DialogButton() { Content = "以后再说", Margin = new Thickness(30, 0, 0, 0) };
            link.AddChild(UpdateNowBtn, Dock.Left);
            link.AddChild(record, Dock.Left);
            grid.Children.Add(link);

            // UpdateNowBtn starts the update; the later button sends the later ping and shuts the
            // application down.
            UpdateNowBtn.Click += OkBtn_ClickAsync;
            record.Click += CancelBtn_Click;

            tab.Content = grid;
            return tab;
        }

        private void Testbutton_ClickAsync(object sender, RoutedEventArgs e)
        {
            SendErrorReportAsync();
        }

        /// <summary>
        /// Sends the collected log through Helps.TrySend only for the two product ids checked; for
        /// other products it does nothing.
        /// </summary>
        private async Task SendErrorReportAsync()
        {
            if (ProductInfo.Current.ProductId == "WeldalioB2C" ||
               ProductInfo.Current.ProductId == "WeldalioFuturePro")
            {
                await Helps.TrySend(Helps.loggerStr);
            }
        }

        /// <summary>
        /// In-progress tab: header, shared tip block, description, and the progress bar and label
        /// that SetProgressBar updates.
        /// </summary>
        public TabItem MakeUpdateingLayout()
        {
            var tab = new TabItem();
            var grid = new Grid();
            var topcontent = new DockPanel() { VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(24, 16, 0, 0) };
            var toptype = new DockPanel();
            var toptitle = new Label() { FontWeight = FontWeights.Bold, Content = "正在更新", Padding = new Thickness(0, 2, 2, 2) };
            toptitle.SetFontSizeKey(FontKeys.Bigger);
            toptype.AddChild(toptitle, Dock.Left);

            if (TryGetComponentItem("Trade", out var TradeItem))
            {
                var toptrade = new TextBlock() { Text = "--本次更新将升级" + TradeItem.Name + "组件", VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(4, 2, 4, 0) };
                toptrade.SetForegroundKey(BrushKeys.DataMacro);
                toptrade.SetFontSizeKey(FontKeys.Smaller);
                toptype.AddChild(toptrade, Dock.Left);
            }
            topcontent.AddChild(toptype, Dock.Top);
            topcontent.AddChild(UpdateingTipBlock, Dock.Top);

            var contenttext = new TextBlock() { Text = Info.UpdateDescription, Margin = new Thickness(0, 8, 0, 0), TextWrapping = TextWrapping.Wrap };
            topcontent.AddChild(contenttext, Dock.Top);

            // Initial text; Updateing replaces it with the installing message once the downloads
            // are done.
            UpdateingTipBlock.Text = $"正在下载新版本 {Info.TargetVersion},请耐心等待";



            grid.Children.Add(topcontent);
            grid.Children.Add(UpdateProgressBar);
            grid.Children.Add(UpdateProgressLab);
            UpdateProgressLab.SetForegroundKey(BrushKeys.DataWhite);
            tab.Content = grid;
            return tab;
        }

        /// <summary>
        /// Success tab whose run button starts the application again from BinDir and ends this
        /// process.
        /// </summary>
        public TabItem MakeSuccessLayout()
        {
            var success = new TabItem();
            var grid = new Grid();
            var topcontent = MakeTopTipContent("更新成功 ", Info.UpdateDescription);
            grid.Children.Add(topcontent);

            var link = new DockPanel() { LastChildFill = false, VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 30, 15) };
            var record = new TextBlock() { Margin = new Thickness(0, 0, 10, 0), FontSize = 12, VerticalAlignment = VerticalAlignment.Center };
            record.Text = "立即运行，即可体验新版本";
            var Onkbtn = new OkButton() { Content = "立即运行" };

            link.AddChild(record, Dock.Left);
            link.AddChild(Onkbtn, Dock.Left);

            Onkbtn.Click += RestartBtn_Click;

            grid.Children.Add(link);
            success.Content = grid;
            return success;
        }
        private void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Starts the main executable in BinDir, with BinDir as working directory, when the file
        /// exists; the finally block exits this process with code 0 in every case, including after
        /// a thrown exception.
        /// </summary>
        private void RestartBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var path = Path.Combine(BinDir, "happ.exe");
                Helps.OutPut("启动路径=" + path);
                ProcessStartInfo startInfo = new ProcessStartInfo(path);
                //设置程序的工作目录
                startInfo.WorkingDirectory = BinDir;
                if (File.Exists(path))
                {
                    Process.Start(startInfo);
                }
            }
            catch (Exception ee)
            {
                Helps.OutPut("Restart失败=" + ee.ToString());
            }
            finally
            {
                Environment.Exit(0);
            }
        }



        /// <summary>
        /// Failure tab whose button opens the official download address and shuts down.
        /// </summary>
        public TabItem MakeFailedLayout()
        {
            var tab = new TabItem();
            var grid = new Grid();
            var topcontent = MakeTopTipContent("更新失败 ", "软件更新失败");
            grid.Children.Add(topcontent);

            var link = new DockPanel() { LastChildFill = false, VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 30, 15) };
            var record = new TextBlock() { Margin = new Thickness(0, 0, 60, 0), FontSize = 12, VerticalAlignment = VerticalAlignment.Center };
            record.Text = "请去官网手动下载最新版本";
            var Cancelkbtn = new DialogButton() { Content = "官网下载" };

            link.AddChild(record, Dock.Left);
            link.AddChild(Cancelkbtn, Dock.Left);




            grid.Children.Add(link);
            tab.Content = grid;

            Cancelkbtn.Click += WebBtn_Click;
            return tab;
        }
        /// <summary>
        /// Streams Url into the file at to and reports progress as percentage plus this file's
        /// MaxValue share, scaled by bytes read. Returns false on a non-success status or any
        /// exception; the finally block closes the streams, response and client on every path,
        /// including the early return.
        /// </summary>
        private async Task<bool> DownLoadFileAsync(string Url, string to, int MaxValue)
        {
            Helps.OutPut($"开始下载Url={Url}");
            bool sucess = false;
            Stream responseStream = null;
            FileStream stream = null;
            var handle = new WebRequestHandler();
            var httpClient = new HttpClient(handle);
            // With ResponseHeadersRead the 15 s client timeout covers the wait for headers; body
            // reads use the 15 s ReadTimeout set below.
            httpClient.Timeout = TimeSpan.FromSeconds(15);
            HttpResponseMessage response = null;
            try
            {
                // A leftover file from an earlier attempt is removed before writing, so a retry
                // starts from an empty file.
                if (File.Exists(to))
                {
                    File.Delete(to);
                }
                Helps.OutPut("开始获取头信息");
                // ResponseHeadersRead returns once the headers arrive, so the body is streamed to
                // disk instead of buffered in memory.
                response = await httpClient.GetAsync(Url, HttpCompletionOption.ResponseHeadersRead);

                var contentlength = response.Content.Headers.ContentLength;

                if (!response.IsSuccessStatusCode)
                {
                    Helps.OutPut($"http访问失败={response.StatusCode}");
                    return false;
                }

                responseStream = await response.Content.ReadAsStreamAsync();
                responseStream.ReadTimeout = 15000;
                stream = new FileStream(to, FileMode.Create);

                //响应流长度
                long AllSize = 0;
                // 读取的缓存
                byte[] bArry = new byte[WM_USER];
                // Buffer length reuses WM_USER, 0x400 = 1024 bytes, so data is read in chunks of
                // at most 1 KB.
                var size = await responseStream.ReadAsync(bArry, 0, bArry.Length);
                Helps.OutPut("开始写盘");
                long downloadage = 0;
                while (size > 0)
                {
                    //写入文件流
                    stream.Write(bArry, 0, size);
                    //计算当前下载的大小
                    AllSize += size;
                    // Integer share of MaxValue for the bytes so far. For example, MaxValue 25
                    // with 400,000 of 1,000,000 bytes read gives 25*400000/1000000 = 10, shown as
                    // percentage + 10. Without a positive Content-Length the share is 0 and the
                    // bar stays at percentage.
                    downloadage = contentlength > 0 ? (MaxValue * AllSize) / contentlength.Value : 0;
                    // Dispatcher.Invoke runs SetProgressBar on the label's UI thread and waits for
                    // it, whichever thread this loop is on.
                    UpdateProgressLab.Dispatcher.Invoke(
                        new ProgressBarsetter(SetProgressBar),
                        percentage + downloadage);
                    size = await responseStream.ReadAsync(bArry, 0, bArry.Length);
                }
                Helps.OutPut($"结束写盘length={contentlength}");
            }
            catch (Exception e)
            {
                Helps.OutPut("下载失败：" + e.ToString());
                return sucess;
            }
            finally
            {
                responseStream?.Close();
                stream?.Close();
                response?.Dispose();
                httpClient.Dispose();
            }
            sucess = true;
            return sucess;
        }

        private IPEndPoint BindIPEndPoint(ServicePoint servpoint, IPEndPoint remoteEndPoint, int reterycount)
        {
            Helps.OutPut("下载服务器：" + remoteEndPoint.Address.ToString() + ":" + remoteEndPoint.Port.ToString());
            return new IPEndPoint(IPAddress.Any, 0);
        }

        /// <summary>
        /// Ignores values above 100, so the final ramp and overshooting timers cannot push the bar
        /// past full; otherwise sets both the bar and the percent label. Must run on the UI thread.
        /// </summary>
        private void SetProgressBar(double value)
        {
            if (value > 100)
            { return; }
            UpdateProgressBar.Value = value;
            UpdateProgressLab.Text = "正在更新......" + value.ToString() + "%";
        }


        /// <summary>
        /// Opens the official download address only when it is non-empty, then shuts down either
        /// way.
        /// </summary>
        private void WebBtn_Click(object sender, RoutedEventArgs e)
        {
            Helps.OutPut($"{ProductInfo.Current.OfficialDownloadUrl}");
            if (ProductInfo.Current.OfficialDownloadUrl.Length > 0)
                Helps.OpenHttp(ProductInfo.Current.OfficialDownloadUrl);

            System.Windows.Application.Current.Shutdown();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            SendMaiDian(UpdateStatues.Later);
            System.Windows.Application.Current.Shutdown();
        }


        /// <summary>
        /// 下载升级包并比较MD5
        /// 打开文件进度条开始
        /// 关闭 happ.exe 进程
        /// 解压新文件并替换程序目录
        /// 显示结果
        /// </summary>
        private async void OkBtn_ClickAsync(object sender, RoutedEventArgs e)
        {
            // Moves from the prompt tab (0) to the in-progress tab (1) before any work starts, so
            // progress is visible.
            MainTab.SelectedIndex++;
            try
            {
                //发送埋点
                SendMaiDian(UpdateStatues.Now);
                // DoOtherTimer can still be running after a failed install step, so it is stopped
                // here for every result.
                var result = await Updateing(BinDir);
                DoOtherTimer.Stop();
                if (result)
                {
                    SetProgressBar(100);
                    //发送埋点
                    SendMaiDian(UpdateStatues.Success);
                    // From the in-progress tab (1) to the success tab (2).
                    MainTab.SelectedIndex++;
                }
                else
                {
                    UpdateTimer.Stop();
                    //发送埋点
                    SendMaiDian(UpdateStatues.Failed);
                    Helps.OutPut($"{ProductInfo.Current.ProductId}:更新失败");
                    // Not awaited: the log upload runs in the background while the failure tab is
                    // shown.
                    SendErrorReportAsync();
                    MainTab.SelectedItem = FailedItem;
                }
            }
            catch (Exception ee)
            {
                // An exception from Updateing, such as one thrown while copying user data or
                // setting folder permissions, ends on the failure tab without a failed ping.
                this.CloseBtn.IsEnabled = true;
                Helps.OutPut(ee.ToString());
                MainTab.SelectedItem = FailedItem;
            }
            finally
            {
                // Runs on every outcome, so even a forced update ends with a visible, enabled
                // close button.
                this.CloseBtn.IsEnabled = true;
                this.CloseBtn.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 下载主程序的ZIP与交易组件的ZIP包
        /// </summary>
        private async Task<bool> DownLoadPackagesAsync(string BinPath)
        {
            //取得bin的父目录
            DirectoryInfo directory = new DirectoryInfo(BinPath);
            // The cache folder sits beside the bin folder, under its parent; Updateing has already
            // emptied and recreated it.
            string targetCachedir = Path.Combine(directory.Parent.FullName, "cache");
            string ZipLoadFilePath = Path.Combine(targetCachedir, Info.TargetVersion + ".zip");
            bool MainFlag = false;
            // The main package gets the larger share of the 50 download points: with one component
            // item zipcount is 2 and the share is 25; with two items it is 16 + 2 = 18.
            MainFlag = await DownLoadFileAsync(Info.UpdateUrl, ZipLoadFilePath, GetProgressBarValue(50, IsMainPack: true));
            var Maincalcmd5 = Helps.GetMD5FromFile(ZipLoadFilePath);
            // One retry when the download failed or the uppercased expected MD5 differs from
            // Helps.GetMD5FromFile; the bar is reset to percentage first, so the retry counts up
            // from the same base.
            if (!MainFlag || Info.MD5Value.ToUpper() != Maincalcmd5)
            {
                Helps.OutPut("主程序升级包下载失败，重新下载一次");
                SetProgressBar(percentage);
                MainFlag = await DownLoadFileAsync(Info.UpdateUrl, ZipLoadFilePath, GetProgressBarValue(50, IsMainPack: true));
            }

            if (!MainFlag)
            {
                Helps.OutPut("主程序升级包下载失败");
                return false;
            }

            Helps.OutPut("主程序升级包下载成功");
            // The MD5 is computed again after a possible retry; a mismatch on the final file fails
            // the update.
            Maincalcmd5 = Helps.GetMD5FromFile(ZipLoadFilePath);
            if (Info.MD5Value.ToUpper() != Maincalcmd5)
            {
                Helps.OutPut($"主程序升级包MD5值不一致,计算的MD5={Maincalcmd5}***服务器的MD5={Info.MD5Value.ToUpper()}");
                return false;
            }
            // Adds the main share to the base only after the file is verified, so the Trade
            // download reports on top of it.
            percentage += GetProgressBarValue(50, IsMainPack: true);

            //检查程序是否需要升级交易组件
            if (TryGetComponentItem("Trade", out var TradeItem))
            {
                // The Trade package always goes to the fixed name trade.zip in the cache.
                var ZipLoad_Trade_Path = Path.Combine(targetCachedir, "trade.zip");
                bool TradeFlag = false;
                TradeFlag = await DownLoadFileAsync(TradeItem.UpdateUrl, ZipLoad_Trade_Path, GetProgressBarValue(50, IsMainPack: false));
                var calcmd5 = Helps.GetMD5FromFile(ZipLoad_Trade_Path);
                if (!TradeFlag || TradeItem.MD5.ToUpper() != calcmd5)
                {
                    Helps.OutPut($"{TradeItem.ItemType}升级包下载失败，重新下载一次");
                    SetProgressBar(percentage);
                    TradeFlag = await DownLoadFileAsync(TradeItem.UpdateUrl, ZipLoad_Trade_Path, GetProgressBarValue(50, IsMainPack: false));

                }
                if (!TradeFlag)
                {
                    Helps.OutPut($"{TradeItem.ItemType}升级包下载失败");
                    return false;
                }
                Helps.OutPut($"{TradeItem.ItemType}升级包下载成功");
                calcmd5 = Helps.GetMD5FromFile(ZipLoad_Trade_Path);
                if (TradeItem.MD5.ToUpper() != calcmd5)
                {
                    Helps.OutPut($"{TradeItem.ItemType}升级包MD5值不一致,计算的MD5={calcmd5}***服务器的MD5={TradeItem.MD5.ToUpper()}");
                    return false;
                }

                //保存交易组件的新的ZIP包路径
                TradeItem.ZipDownLoadPath = ZipLoad_Trade_Path;
            }
            return true;
        }

        /// <summary>
        /// Runs the whole update: cache preparation, downloads, closing the main app, main and
        /// Trade install with rollback, config save and the final bar ramp. Returns false on any
        /// failed step; exceptions not handled here propagate to OkBtn_ClickAsync.
        /// </summary>
        private async Task<bool> Updateing(string binpath)
        {
            var directory = new DirectoryInfo(binpath);
            var targetCachedir = Path.Combine(directory.Parent.FullName, "cache");

            // The handlers are attached on each call; the timers are started and stopped around
            // the slow steps.
            UpdateTimer.Elapsed += UpdateTimer_Elapsed;
            DoOtherTimer.Elapsed += DoOtherTimer_Elapsed;

            UpdateTimer.Start();
            // Deleting, recreating and setting permissions on the cache run off the UI thread
            // while UpdateTimer moves the bar; an existing cache folder is deleted through the
            // shell operation.
            await Task.Run(() =>
            {
                if (Directory.Exists(targetCachedir))
                {
                    ShellExecute(targetCachedir, "", FO_Func.FO_DELETE);
                }
                Helps.CreateDirectory(targetCachedir);
                SetFileSecurity(targetCachedir);
            });
            UpdateTimer.Stop();

            // Fixed base of 10 after cache preparation, however far the timer got.
            percentage = 10;
            SetProgressBar(percentage);

            bool IsSuccess = await DownLoadPackagesAsync(binpath);
            if (!IsSuccess)
            {
                return false;
            }

            //主程序解压失败，不存储版本，下次自动升级
            //主程序升级成功，交易组件更新失败，不存储版本，下次自动升级
            //主程序和交易更新成功，存储版本
            percentage = 60;

            // The base jumps to 60 after the downloads, whatever the download shares added;
            // DoOtherTimer then adds one per second and shows values up to 94 during the install.
            DoOtherTimer.Start();
            SetProgressBar(percentage);

            // Closing stays disabled from here until the finally block in OkBtn_ClickAsync,
            // because the folders are about to be moved.
            CloseBtn.IsEnabled = false;
            Helps.OutPut($"开始杀死happ.exe={binpath}\\happ.exe***hand={Hand}");
            // SendMessage returns only after the target window has processed the message.
            SendMessage(Hand, WM_WELDALIO_WINDOW_CLOSE, 13, 14);
            Helps.OutPut("happ.exe成功杀死");

            //检查子进程
            var runfilepath = string.Empty;
            // Looks for any process whose executable path contains the install root; browser
            // subprocesses found there are killed, and any other match counts as still running.
            var isrun = IsRunHapp(directory.Parent.FullName, ref runfilepath);
            Helps.OutPut($"isrun1={isrun}******runfilepath1={runfilepath}");
            if (isrun)
            {
                // Gives the main application 1.5 s to exit before checking again; if it is still
                // running, a modal dialog asks the user, and a false result aborts the update.
                await Task.Delay(1500);
                isrun = IsRunHapp(directory.Parent.FullName, ref runfilepath);
                Helps.OutPut($"isrun2={isrun}******runfilepath2={runfilepath}");
                if (isrun)
                {
                    //弹出框，提示用户程序未关闭，升级无法继续，是否强制关闭相关程序
                    var message = "检测到 " + runfilepath + " 正在运行，更新无法继续，请手动关闭相应的进程重试或“强制关闭”！";
                    var box = new WeldalioMessageBox();
                    box.InitOtherLayout(message, directory.Parent.FullName);
                    // The timer is paused while the dialog is open and started again below once
                    // the user continues.
                    DoOtherTimer.Stop();
                    var dialogResult = box.ShowDialog();
                    if (!(bool)dialogResult)
                    {
                        Helps.OutPut($"用户未关闭应用程序{runfilepath},退出本次更新");
                        return false;
                    }
                }
            }
            DoOtherTimer.Start();
            //开始更新主程序
            UpdateingTipBlock.Text = $"正在安装新版本 {Info.TargetVersion},请耐心等待";

            // The main install runs on a worker thread; on failure ReturnMainexe tries to restore
            // the previous bin folder, and the update returns false whatever that restore returns.
            var Mainsuccess = await Task.Run(() => UpdateMainExe(binpath));
            if (!Mainsuccess)
            {
                //回滚
                var returnsucess = await Task.Run(() => ReturnMainexe(binpath));
                return false;
            }
            Helps.OutPut("主程序升级成功");


            //判断是否交易组件需要更新
            var Tradesuccess = await Task.Run(() => UpdateTradeItem(binpath));
            if (!Tradesuccess)
            {
                var returnsucess = await Task.Run(() => ReturnMainexe(binpath));
                //回退主程序
                return false;
            }

            //更新成功后，保存配置信息
            if (TryGetComponentItem("Trade", out var TradeItem))
            {
                Info.SaveWeldalioUpdateConfig(ReplyXml);
                Helps.OutPut($"保存新的组件信息");
            }
            else
            {
                Info.SaveWeldalioUpdateConfig(Info.HistoryReplyXml);
                Helps.OutPut($"保存旧的组件信息");
            }

            DoOtherTimer.Stop();
            // Ramps the bar from the current base to 100 in steps of 1 every 50 ms on a worker
            // thread; from a base of 94 that is 7 steps, about 350 ms. The loop leaves percentage
            // at 101.
            await Task.Run(() =>
            {
                while (percentage <= 100)
                {
                    System.Threading.Thread.Sleep(50);
                    UpdateProgressLab.Dispatcher.Invoke(
                        new ProgressBarsetter(SetProgressBar), percentage);
                    percentage += 1;
                }
            });
            return true;
        }

        /// <summary>
        /// Extracts cache/&lt;TargetVersion&gt;.zip into cache/&lt;TargetVersion&gt; and carries
        /// user history, the users folder and channel_info.xml from the live bin into it. It then
        /// moves the live bin to cache/&lt;current exe version&gt; and moves the extracted folder
        /// into its place. Extraction and the two moves return false on failure, while copy
        /// exceptions propagate.
        /// </summary>
        private bool UpdateMainExe(string BinPath)
        {
            DirectoryInfo directory = new DirectoryInfo(BinPath);
            var targetCachedir = Path.Combine(directory.Parent.FullName, "cache");
            var ZipLoadFilePath = Path.Combine(targetCachedir, Info.TargetVersion + ".zip");
            var ExtractToPath = Path.Combine(targetCachedir, Info.TargetVersion);

            //解压
            Helps.CreateDirectory(ExtractToPath);
            // ExtractToDirectory throws when a target file already exists, so this step relies on
            // Updateing having emptied the cache.
            SetFileSecurity(ExtractToPath);
            try
            {
                ZipFile.ExtractToDirectory(ZipLoadFilePath, ExtractToPath);
            }
            catch (Exception e)
            {
                Helps.OutPut("主程序升级包解压失败=" + e.ToString());
                return false;
            }

            Helps.OutPut("directory.Parent.FullName=" + directory.Parent.FullName);

            var UserHistoryFrom = Path.Combine(BinPath, "workspace", "UserHistory.xml");
            var UserHistoryTo = Path.Combine(ExtractToPath, "workspace", "UserHistory.xml");
            Helps.OutPut("UserHistoryFrom=" + UserHistoryFrom);
            Helps.OutPut("UserHistoryTo=" + UserHistoryTo);

            var users_p1 = Path.Combine(BinPath, "users");
            var users_p2 = Path.Combine(ExtractToPath);
            Helps.OutPut("users_p1=" + users_p1);
            Helps.OutPut("users_p2=" + users_p2);

            if (File.Exists(UserHistoryFrom))
            {
                // Overwrites the packaged copy so the user's history carries over; the workspace
                // folder must exist in the extracted package or File.Copy throws.
                File.Copy(UserHistoryFrom, UserHistoryTo, true);
            }

            if (Directory.Exists(users_p1))
            {
                // The whole users folder is copied into the extracted root with the shell copy
                // operation.
                ShellExecute(users_p1, users_p2, FO_Func.FO_COPY);
            }

            var chanl_p1 = Path.Combine(BinPath, "channel_info.xml");
            var chanl_p2 = Path.Combine(ExtractToPath, "channel_info.xml");
            if (File.Exists(chanl_p1))
            {
                File.Copy(chanl_p1, chanl_p2, true);
            }

            Helps.OutPut("迁移数据成功");
            //删除bin目录
            var s = ShellExecute(BinPath, Path.Combine(targetCachedir, Helps.GetExeVersion()), FO_Func.FO_MOVE);
            if (!s)
            {
                Helps.OutPut("剪切源主程序bin目录失败");
                return false;
            }
            // If this second move fails, BinPath is empty and the caller's rollback moves the old
            // copy back.
            s = ShellExecute(ExtractToPath, BinPath, FO_Func.FO_MOVE);
            if (!s)
            {
                Helps.OutPut("剪切主程序升级包目录失败");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Restores the previous bin from cache/&lt;GetExeVersion()&gt;: any current bin is first
        /// moved to cache/&lt;TargetVersion&gt;, then the old copy is moved back. If no old copy
        /// exists nothing is moved, and it still returns true.
        /// </summary>
        private bool ReturnMainexe(string BinPath)
        {
            Helps.OutPut("开始回退主程序");
            DirectoryInfo directory = new DirectoryInfo(BinPath);
            var targetCachedir = Path.Combine(directory.Parent.FullName, "cache");
            //要回退的主程序，直接用解压后的文件夹返回
            var ExtractToPath = Path.Combine(targetCachedir, Info.TargetVersion);
            var OldExtractToPath = Path.Combine(targetCachedir, Helps.GetExeVersion());

            //如果本地有原主程序
            if (Directory.Exists(OldExtractToPath))
            {
                //存在升级后的主程序，把升级后的主程序移除
                if (Directory.Exists(BinPath))
                {
                    // Frees the BinPath name so the old copy can be moved back under it.
                    var s1 = ShellExecute(BinPath, ExtractToPath, FO_Func.FO_MOVE);
                    if (!s1)
                    {
                        Helps.OutPut("剪切升级后的主程序失败");
                        return false; ;
                    }
                }

                var s2 = ShellExecute(OldExtractToPath, BinPath, FO_Func.FO_MOVE);
                if (!s2)
                {
                    Helps.OutPut("剪切回退主程序失败");
                    return false;
                }
            }
            Helps.OutPut("回退主程序成功");
            return true;
        }

        /// <summary>
        /// Installs the Trade package: extracts trade.zip to cache/trade and merges the current
        /// TradeDir into it with Helps.DirctoryCopyOverWrite_False. It then moves the old TradeDir
        /// to cache/transaction and the result into TradeDir. Returns true when there is no Trade
        /// item; when TradeDir doesn't exist, the extracted folder is moved there without merging.
        /// </summary>
        private bool UpdateTradeItem(string BinPath)
        {
            //检查程序是否需要升级交易组件
            if (!TryGetComponentItem("Trade", out var TradeItem))
            {
                Helps.OutPut($"不需要升级交易组件");
                return true;
            }

            DirectoryInfo directory = new DirectoryInfo(BinPath);
            var parentdir = directory.Parent.FullName;
            var targetCachedir = Path.Combine(parentdir, "cache");
            var ExtractToPath = Path.Combine(targetCachedir, "trade");

            // ZipDownLoadPath is set only by DownLoadPackagesAsync, after a verified download.
            if (!File.Exists(TradeItem.ZipDownLoadPath))
            {
                Helps.OutPut($"{ TradeItem.Name}升级包不存在");
                return false;
            }

            try
            {
                ZipFile.ExtractToDirectory(TradeItem.ZipDownLoadPath, ExtractToPath);
            }
            catch (Exception e)
            {
                Helps.OutPut(TradeItem.Name + "升级包解压失败=" + e.ToString());
                return false;
            }

            //迁移数据
            if (Directory.Exists(TradeDir))
            {
                //复制用户数据到新的transaction
                var success = Helps.DirctoryCopyOverWrite_False(TradeDir, ExtractToPath);
                if (!success)
                {
                    Helps.OutPut("迁移交易的用户数据失败");
                    return false;
                }

                //删除旧的transaction到cache中
                var s1 = ShellExecute(TradeDir, Path.Combine(targetCachedir, "transaction"), FO_Func.FO_MOVE);
                if (!s1)
                {
                    Helps.OutPut("剪切源交易目录失败");
                    return false;
                }
            }
            //移动新的到bin目录下
            var s3 = ShellExecute(ExtractToPath, TradeDir, FO_Func.FO_MOVE);
            if (!s3)
            {
                Helps.OutPut("剪切交易升级包目录失败");
                return false;
            }
            Helps.OutPut("交易组件升级成功");
            return true;
        }



        /// <summary>
        /// Each tick adds 1 and, while below 10, adds another and shows the value, so the bar
        /// climbs by 2 per second (0, 2, 4 … 10). Once 10 is reached it only logs a timeout line
        /// each second until stopped. Runs on a thread-pool thread, hence Dispatcher.Invoke.
        /// </summary>
        private void UpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            percentage += 1;
            if (percentage < 10)
            {
                percentage += 1;
                UpdateProgressLab.Dispatcher.Invoke(
                   new ProgressBarsetter(SetProgressBar), percentage);
            }
            else
            {
                Helps.OutPut($"删除缓存超时");
            }

        }
        /// <summary>
        /// Adds 1 per second and shows the value while it is below 95; from 95 on it keeps counting
        /// without display and logs a timeout line each tick.
        /// </summary>
        private void DoOtherTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            percentage += 1;
            if (percentage < 95)
            {
                Helps.OutPut($"percentage={percentage}");
                UpdateProgressLab.Dispatcher.Invoke(
                    new ProgressBarsetter(SetProgressBar), percentage);
            }
            else
            {
                Helps.OutPut($"备份数据，替换程序超时");
            }
        }
        /// <summary>
        /// Shuts down without sending a ping.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Bold header label above a wrapped text block, used by the success and failure tabs.
        /// </summary>
        private DockPanel MakeTopTipContent(string title, string text)
        {
            var tdp = new DockPanel() { VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(24, 16, 0, 0) };
            var type = new Label() { FontWeight = FontWeights.Bold, Content = title, Padding = new Thickness(0, 2, 2, 2) };
            type.SetFontSizeKey(FontKeys.Bigger);
            var successblock = new TextBlock() { Text = text, Margin = new Thickness(0, 16, 0, 0), TextWrapping = TextWrapping.Wrap };
            tdp.AddChild(type, Dock.Top);
            tdp.AddChild(successblock, Dock.Top);
            return tdp;
        }

        /// <summary>
        /// Builds a button whose content is a Path glyph, with geometry from the drawkey resource
        /// and fill from the Text brush; the hover highlight is wired only for the close-button
        /// drawing key.
        /// </summary>
        private CloseButton MakeCloseButton(string drawkey)
        {
            var img = new System.Windows.Shapes.Path();
            img.SetResourceReference(System.Windows.Shapes.Path.FillProperty, BrushKeys.Text);
            img.SetResourceReference(System.Windows.Shapes.Path.DataProperty, drawkey);

            var closeb = new CloseButton()
            {
                MinHeight = 30,
                MinWidth = 30,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(0),
                Content = img
            };
            closeb.SetFontSizeKey(FontKeys.Bigger);
            closeb.SetResourceReference(System.Windows.Controls.Control.FontFamilyProperty, FontKeys.SystemButton);

            if (drawkey == "DrawingGroup.CloseBtn")
            {
                closeb.MouseEnter += delegate (object sender, MouseEventArgs e)
                {
                    img.SetResourceReference(System.Windows.Shapes.Path.FillProperty, BrushKeys.TextHighlight);
                };
                closeb.MouseLeave += delegate (object sender, MouseEventArgs e)
                {
                    img.SetResourceReference(System.Windows.Shapes.Path.FillProperty, BrushKeys.Text);
                };
            }
            return closeb;
        }

        /// <summary>
        /// 通过类型尝试从Info中获得组件模型
        /// </summary>
        /// <param name="type">组件类型，如Trade</param>
        /// <param name="TargetItem">第一数据</param>
        private bool TryGetComponentItem(string type, out ComponentItem TargetItem)
        {
            TargetItem = null;
            // List.Find returns the first item whose ItemType is equal to type by case-sensitive
            // string equality, or null when none matches; callers treat a found Trade item as
            // meaning this update includes the Trade component.
            var temp = Info.ListComponentItems.Find(i => i.ItemType.Equals(type));
            if (temp != null)
            {
                TargetItem = temp;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检测产品是否在运行
        /// </summary>
        private bool IsRunHapp(string Installpath, ref string filePath)
        {
            Helps.OutPut("Installpath=" + Installpath);
            // The path match is a case-sensitive substring test against the install root. Reading
            // MainModule can throw for processes this one cannot inspect, and the empty catch
            // skips them. The finally block disposes every Process object, including after
            // continue and after the matching return.
            var arr = Process.GetProcesses();
            foreach (var item in arr)
            {
                try
                {
                    if (item.MainModule.FileName.Contains(Installpath))
                    {
                        filePath = item.MainModule.FileName;

                        //自动关闭CefSharp的浏览子进程
                        if (filePath.Contains("CefSharp.BrowserSubprocess.exe"))
                        {
                            item.Kill();
                            continue;
                        }
                        else
                            return true;
                    }
                }
                catch
                { }
                finally
                {
                    item.Dispose();
                }
            }
            return false;
        }


        /// <summary>
        /// Maps a status to the statistics id for the current product; any product other than the
        /// two checked gets an empty string.
        /// </summary>
        public static string GetId(UpdateStatues statue)
        {
            string mailwidsuffix = string.Empty;
            switch (statue)
            {
                case UpdateStatues.Now:
                    {
                        if (ProductInfo.Current.ProductId == "WeldalioB2C")
                            mailwidsuffix = "Weldalio_5ebe0657_529"; ;
                        if (ProductInfo.Current.ProductId == "WeldalioFuturePro")
                            mailwidsuffix = "Weldalio_5ebe08e4_829"; ;
                    }
                    break;
                case UpdateStatues.Later:
                    {
                        if (ProductInfo.Current.ProductId == "WeldalioB2C")
                            mailwidsuffix = "Weldalio_5ebe0753_381";
                        if (ProductInfo.Current.ProductId == "WeldalioFuturePro")
                            mailwidsuffix = "Weldalio_5ebe0929_819";
                    }
                    break;
                case UpdateStatues.Success:
                    {
                        if (ProductInfo.Current.ProductId == "WeldalioB2C")
                            mailwidsuffix = "Weldalio_5ebe07b9_753";
                        if (ProductInfo.Current.ProductId == "WeldalioFuturePro")
                            mailwidsuffix = "Weldalio_5ebe095e_750";
                    }
                    break;
                case UpdateStatues.Failed:
                    {
                        if (ProductInfo.Current.ProductId == "WeldalioB2C")
                            mailwidsuffix = "Weldalio_5ebe07f3_823";
                        if (ProductInfo.Current.ProductId == "WeldalioFuturePro")
                            mailwidsuffix = "Weldalio_5ebe0989_69";
                    }
                    break;
            }
            return mailwidsuffix;
        }

        private bool DirectoryDelete(string destDirName)
        {
            // 删除目录下的文件
            foreach (var file in Directory.GetFiles(destDirName, "*", SearchOption.TopDirectoryOnly))
            {
                bool s = ShellExecute(file, String.Empty, FO_Func.FO_DELETE);
                if (!s)
                {
                    Helps.OutPut($"删除{file}文件失败");
                    return false;
                }
            }
            // 删除子目录
            foreach (var subDir in Directory.GetDirectories(destDirName, "*", SearchOption.TopDirectoryOnly))
            {
                bool s = ShellExecute(subDir, String.Empty, FO_Func.FO_DELETE);
                if (!s)
                {
                    Helps.OutPut($"删除{subDir}目录失败");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fire-and-forget GET to the statistics endpoint with the local time and GetId's value,
        /// sent only for the two product ids. The continuation disposes the response when the
        /// request completed and disposes the client in every case; failures are not reported.
        /// </summary>
        public static void SendMaiDian(UpdateStatues statue)
        {
            if (ProductInfo.Current.ProductId == "WeldalioB2C" ||
               ProductInfo.Current.ProductId == "WeldalioFuturePro")
            {
                var time = DateTime.Now;
                var httpstr = $"http://stat.weldalio.example/q?ts={time.ToString()}&ld=client&id={ GetId(statue)}";
                var mailrequest = new HttpClient();
                var r = mailrequest.GetAsync(httpstr).ContinueWith(t =>
                {
                    if (t.Status == TaskStatus.RanToCompletion)
                        t.Result.Dispose();
                    mailrequest.Dispose();
                });
            }
        }

        /// <summary>
        /// 进度条总共为50步，主程序与各组件的ZIP平分，余数计入主程序
        /// </summary>
        private int GetProgressBarValue(int size, bool IsMainPack)
        {
            // One main package plus each component item. For example, 50 points with two items
            // gives zipcount 3, avg 16 and remain 2, so the main package gets 18 and each
            // component 16, totalling 50.
            int zipcount = Info.ListComponentItems.Count + 1;
            int avg = size / zipcount;
            int remain = size % zipcount;
            if (IsMainPack)
            {
                return avg + remain;
            }
            else
            {
                return avg;
            }
        }

        /// <summary>
        /// 设置文件夹权限
        /// </summary>
        /// <param name="foldPath">文件夹路径</param>
        public void SetFileSecurity(string foldPath)
        {
            // A new DirectorySecurity with a single Allow rule giving Everyone full control,
            // inherited by subfolders and files; SetAccessControl applies it to the folder.
            var directorySecurity = new DirectorySecurity();
            directorySecurity.AddAccessRule
                    (new FileSystemAccessRule("Everyone",
                                               FileSystemRights.FullControl,
                                               InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                               PropagationFlags.None,
                                               AccessControlType.Allow));

            Directory.SetAccessControl(foldPath, directorySecurity);
        }

        /// <summary>
        /// Wraps InteropSHFileOperation with source, target and operation and returns its Execute
        /// result; callers treat false as a failed delete, copy or move.
        /// </summary>
        private bool ShellExecute(string pFrom, string pTo, FO_Func func)
        {
            var opt = new InteropSHFileOperation()
            {
                pFrom = pFrom,
                pTo = pTo,
                wFunc = func
            };
            return opt.Execute();
        }
        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);

        readonly public static IntPtr HFILE_ERROR = new System.IntPtr(-1);

        public const int OF_READWRITE = 2;
        public const int OF_SHARE_DENY_NONE = 0x40;
        [DllImport("kernel32.dll")]
        public static extern IntPtr _lopen(string lpPathName, int ReadWrite);

        /// <summary>
        /// Opens the file read/write with share-deny-none through _lopen, closes the handle at
        /// once, and returns true when the open failed with HFILE_ERROR.
        /// </summary>
        public static bool IsFileOccupied(string filePath)
        {
            IntPtr vHandle = _lopen(filePath, OF_READWRITE | OF_SHARE_DENY_NONE);
            CloseHandle(vHandle);
            return vHandle == HFILE_ERROR;
        }

        /// <summary>
        /// Creates the bitmap from AppIcon's handle on first use and caches it; each call returns a
        /// Clone of the cached source.
        /// </summary>
        public static System.Windows.Media.ImageSource CreateIconImageSource()
        {
            if (IconImageSource == null)
                IconImageSource = Imaging.CreateBitmapSourceFromHIcon(AppIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            return IconImageSource.Clone();
        }
    }
}
