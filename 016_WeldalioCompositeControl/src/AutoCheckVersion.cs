/*
 * Asks an update server whether a newer client build exists and, if one is offered, starts a
 * separate updater executable from a fresh temp folder. CheckVersionAsync does the HTTP GET and
 * turns the XML reply into an UpdateInfo. StartHandCheckAsync (shows a progress window) and
 * StartAutoCheckAsync (silent) both call it and, when IsUpdate is true and the OS check passes,
 * call OpenWeldalioUpdate. The window's tab pages are rebuilt on every ShowWindow call, and the
 * manual check picks pages by index, so the order of items in InitCheckContent must match those
 * indices. On application exit the launched updater's main window is asked to close.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Sdk;
using Jalsavan.Sdk;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using Weldalio.Api.Quotes;
using Weldalio.Bratenor;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;

namespace Weldalio.CompositeControl
{
    public class AutoCheckVersion
    {
        /// <summary>
        /// Created on first access of Current, with no locking. The constructor reads
        /// Application.Current, so that first access needs a running WPF Application.
        /// </summary>
        static AutoCheckVersion _Current;
        public static AutoCheckVersion Current
        {
            get
            {
                if (_Current == null)
                {
                    _Current = new AutoCheckVersion();
                }
                return _Current;
            }
        }

        /// <summary>
        /// Set by OpenWeldalioUpdate and read only by CloseUpdateExe when the application exits.
        /// </summary>
        Process UpdateProcess;
        /// <summary>
        /// One grid is reused by every window this class opens. ShowWindow empties it and fills it
        /// again each time.
        /// </summary>
        Grid MainGrid = new Grid() { Width = 480, MinHeight = 260 };
        /// <summary>
        /// Null while no window is open; the Closed handler in ShowWindow sets it back to null.
        /// </summary>
        WeldalioWindow CheckingWin;
        /// <summary>
        /// Its headers are hidden, so the pages act as switchable views. Index 0 is checking, 1 is
        /// already up to date, 2 is an unsupported older Windows.
        /// </summary>
        TabControl CheckTab = new TabControl()
        {
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(0),
        };

        AutoCheckVersion()
        {
            Application.Current.Exit += new ExitEventHandler(OnApplicationExit);
        }
        private void OnApplicationExit(object sender, EventArgs e)
        {
            CloseUpdateExe();
        }    
        /// <summary>
        /// Never throws for network or parse errors. A failed request returns a default UpdateInfo
        /// with IsUpdate false. A parse failure keeps any fields assigned before the bad element
        /// and forces IsUpdate and ForceUpdate to false. The reply must have a WeldalioUpdate child
        /// holding all seven elements. A missing one makes Element return null, and the resulting
        /// NullReferenceException is caught below.
        /// </summary>
        public async Task<UpdateInfo> CheckVersionAsync(string address)
        {
            UpdateInfo info = new Weldalio.CompositeControl.UpdateInfo();
            string result = "";
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // A timeout surfaces as an exception from GetStringAsync and takes the first
                    // catch, like any HTTP or DNS failure.
                    client.Timeout = TimeSpan.FromSeconds(3);//超时时间为3秒
                    result = await client.GetStringAsync(address);
                }
            }
            catch (Exception ex)
            {
                Weldalio.Util.LogHelper.Quote.LogError(ex.ToString());
                Weldalio.Util.APMBussinessLog.ClientUpdateFailed("CheckVersion", address, ex.ToString());
                return info;
            }
            try
            {
                LogHelper.Quote.LogInfo(result);
                var xres = XElement.Parse(result);
                info.UpdateUrl = xres.Element("WeldalioUpdate")
                                                .Element("UpdateUrl").Value;
                info.UpdateDescription = xres.Element("WeldalioUpdate")
                                                .Element("UpdateDescription").Value;
                var isupdate = xres.Element("WeldalioUpdate")
                                                .Element("IsUpdate").Value;
                var forceupdate = xres.Element("WeldalioUpdate")
                                                .Element("ForceUpdate").Value;
                var updatesize = xres.Element("WeldalioUpdate")
                                                .Element("UpdateSize").Value;
                info.MD5Value = xres.Element("WeldalioUpdate")
                                                .Element("MD5Value").Value;
                info.TargetVersion = xres.Element("WeldalioUpdate")
                                                .Element("TargetVersion").Value;
                // bool.Parse accepts "true" or "False" in any letter case. Any other text throws
                // FormatException and lands in the second catch after the string fields are
                // already set.
                info.IsUpdate = bool.Parse(isupdate);
                info.ForceUpdate = bool.Parse(forceupdate);
                // Invariant culture means "12.5" parses as 12.5 even when the machine's locale
                // uses a comma as the decimal separator.
                info.UpdateSize = double.Parse(updatesize, System.Globalization.CultureInfo.InvariantCulture);
                // The raw XML is kept so OpenWeldalioUpdate can pass it, Base64-encoded, to the
                // updater.
                info.ReplyFromUpdateServer = result;
                return info;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                info.IsUpdate = false;
                info.ForceUpdate = false;
                // Logs the raw reply rather than the exception, so the server's text can be
                // inspected.
                Weldalio.Util.APMBussinessLog.ClientUpdateFailed("CheckVersion", address, result);
                return info;
            }
        }

        /// <summary>
        /// Shows the window on page 0 first, then sends the check with an empty type value. A
        /// failed check also yields IsUpdate false, so errors end on page 1 as well.
        /// </summary>
        public async void StartHandCheckAsync()
        {
            ShowWindow();
            var info = await CheckVersionAsync(ProductInfo.Current.CheckUrl + "?tag=" + ProductInfo.Current.ProductId + "&version=" + ApplicationHelper.GetExeVersion() + "&userid=" + NewProtocol.CurrentToken.Info.UserID + "&type=" + "&components=" + ProductInfo.Current.GetComponent());
            if (info.IsUpdate)
            {
                if (Weldalio.Sdk.Helpers.OSIsBelowWin7SP0())
                {
                    // The window stays open on the older-Windows page, and no updater is started.
                    CheckTab.SelectedIndex = 2;
                    return;
                }
                // The progress window is closed before the updater starts. Its Closed handler
                // clears CheckingWin.
                CheckingWin?.Close();
                Weldalio.Sdk.BratenorControl.SendActionInPage(25096, BratenorBurying.BdMp, new string[] { "手动更新" });
                OpenWeldalioUpdate(info);
            }
            else
            {
                CheckTab.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Same query as the manual check but with type=Auto and no UI. On older Windows, or when
        /// no update is offered, it returns without doing anything. Callers can await the returned
        /// Task.
        /// </summary>
        public async Task StartAutoCheckAsync()
        {
            LogHelper.Quote.LogInfo("AutoUpdate Start");
            var info = await CheckVersionAsync(ProductInfo.Current.CheckUrl + "?tag=" + ProductInfo.Current.ProductId + "&version=" + ApplicationHelper.GetExeVersion() + "&userid=" + NewProtocol.CurrentToken.Info.UserID + "&type=" + "Auto" + "&components=" + ProductInfo.Current.GetComponent());
            if (info.IsUpdate)
            {
                if (Weldalio.Sdk.Helpers.OSIsBelowWin7SP0())
                {
                    return;
                }
                OpenWeldalioUpdate(info);
            }
        }


        /// <summary>
        /// MainGrid was just cleared by ShowWindow, so CheckTab is re-added here. Items.Clear stops
        /// pages from piling up over repeated calls. The icon is added after the tab control, so it
        /// draws on top of the page.
        /// </summary>
        void InitCheckContent()
        {
            var downIcon = new WeldalioIconConst("DrawingGroup.Updateing")
            {
                Width = 120,
                Height = 180,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 70, 50, 0)
            };
            MainGrid.Children.Add(CheckTab);
            MainGrid.Children.Add(downIcon);
            CheckTab.Items.Clear();
            CheckTab.Items.Add(MakeCheckingContent("欢迎使用" + ProductInfo.Current.ProductName + "在线更新", "正在检查更新，请耐心等待..."));
            CheckTab.Items.Add(MakeTopTipContent("无需更新 ", "当前已是最新版本 " + ApplicationHelper.GetExeVersion() + "，无需更新"));
            CheckTab.Items.Add(MakeTopTipContent("无需升级 ", "当前您的Windows版本较老，为Window7 SP0及以下，\r\n高版本期货通不支持此Windows版本。\r\n有疑问请在右上角反馈中联系我们。"));
            CheckTab.SelectedIndex = 0;
            MainGrid.SetBackgroundKey(BrushKeys.F2);
            CheckTab.HideHeader();
        }

        /// <summary>
        /// Closes whichever window holds the clicked button. For the check window this also runs
        /// the Closed handler that resets CheckingWin.
        /// </summary>
        void KnowBtn_Click(object sender, RoutedEventArgs e)
        {
            var win = WeldalioWindow.GetParentWindow(sender as DependencyObject);
            win?.Close();
        }

        /// <summary>
        /// Builds the page with a title and a wrapped text and no button. It is left only by
        /// closing the window or by switching to another page.
        /// </summary>
        TabItem MakeCheckingContent(string title, string text)
        {
            TabItem close = new TabItem();
            DockPanel doc = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(24, 16, 0, 0)
            };
            Label labTitle = new Label() { FontWeight = FontWeights.Bold, Content = title };
            labTitle.SetFontSizeKey(FontKeys.Bigger);
            TextBlock tbInfo = new TextBlock() { Text = text, Margin = new Thickness(0, 16, 0, 0), TextWrapping = TextWrapping.Wrap };
            tbInfo.SetForegroundKey(BrushKeys.C2);
            doc.AddChild(labTitle, Dock.Top);
            doc.AddChild(tbInfo, Dock.Top);
            close.Content = doc;
            return close;
        }

        TabItem MakeTopTipContent(string title, string text)
        {
            Grid grid = new Grid() { };
            TabItem close = new TabItem();
            // LastChildFill is false, so the button docked to the bottom keeps its own size
            // instead of stretching over the space left.
            DockPanel doc = new DockPanel()
            {
                LastChildFill = false,
                Margin = new Thickness(24, 16, 0, 0),
            };

            Label labTitle = new Label() { FontWeight = FontWeights.Bold, Content = title };
            labTitle.SetFontSizeKey(FontKeys.Bigger);
            TextBlock tbInfo = new TextBlock() { Text = text, Margin = new Thickness(0, 16, 0, 0), TextWrapping = TextWrapping.Wrap };
            tbInfo.SetForegroundKey(BrushKeys.C2);

            var knowBtn = new DialogButton() { Content = "我知道了", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 24, 16) };
            doc.AddChild(labTitle, Dock.Top);
            doc.AddChild(tbInfo, Dock.Top);
            doc.AddChild(knowBtn, Dock.Bottom);
            grid.Children.Add(doc);
            knowBtn.Click += KnowBtn_Click;


            close.Content = grid;
            return close;
        }

        /// <summary>
        /// Reuses the open window if there is one; otherwise creates it. Either way the content is
        /// rebuilt and the first page selected before Show.
        /// </summary>
        public WeldalioWindow ShowWindow()
        {
            MainGrid.Children.Clear();
            InitCheckContent();
            if (CheckingWin == null)
            {
                CheckingWin = new WeldalioWindow(false, false)
                {
                    Content = MainGrid,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    Owner = LayoutWindowManager.GetWindowWithInCursor(),
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                };
                CheckingWin.Focus();
                CheckingWin.SetShowInTaskbar(false);
                CheckingWin.HideMaxAndMinBtn();
                // The title text and its margin are applied once the window has loaded.
                CheckingWin.Loaded += (sender2, e2) =>
                {
                    CheckingWin.SetTitleContent("更新");
                    CheckingWin.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                };
                CheckingWin.Closed += (sender3, e3) =>
                {
                    // Detaching the content frees MainGrid. A WPF element can have only one
                    // parent, so the next window can then use it.
                    CheckingWin.Content = null;
                    CheckingWin = null;
                };
            }
            CheckingWin.Show();
            return CheckingWin;
        }
        /// <summary>
        /// Saves the chart config first, then makes %TEMP%\ProductId\version\ and copies
        /// WeldalioUpdate.exe and Product.xml into it. It launches the copy from there, so the copy
        /// runs outside the application folder. Every failure is logged and reported but not
        /// rethrown, so callers never see an error.
        /// </summary>
        private void OpenWeldalioUpdate(UpdateInfo info)
        {
            try
            {
                ChartConfigManager.SaveChartConfigFile();
                LogHelper.Quote.LogInfo("触发升级，保存chartconfig配置文件。");

                // Base64 turns the XML, with its spaces and quotes, into one command-line token.
                // For example, "<a/>" becomes "PGEvPg==".
                var updateName = Convert.ToBase64String(Encoding.UTF8.GetBytes(info.ReplyFromUpdateServer));
                var tempPath = System.IO.Path.GetTempPath();
                var dir = tempPath + ProductInfo.Current.ProductId + "\\" + ApplicationHelper.GetExeVersion() + "\\";//更新临时文件夹地址
                // Any earlier folder for this version is deleted and created again. If that fails
                // it is only logged, and a later copy may throw into the catch below.
                CreateDirectory(dir);
                var upfileName = System.IO.Path.Combine(dir, "WeldalioUpdate.exe");
                var productDir = System.IO.Path.Combine(dir, "Product.xml");
                if (File.Exists(upfileName))
                {
                    File.Delete(upfileName);
                }
                if (File.Exists(productDir))
                {
                    File.Delete(productDir);
                }
                string movefile = AppDomain.CurrentDomain.BaseDirectory;
                string movetrade = AppDomain.CurrentDomain.BaseDirectory + @"..\transaction";
                // When BaseDirectory ends in a separator, as it normally does, GetParent returns
                // that same folder. The files are then copied from the application's own folder.
                string currentPath = Directory.GetParent(movefile).FullName;
                string sourceFile = System.IO.Path.Combine(currentPath, "WeldalioUpdate.exe");
                string sourcefile = System.IO.Path.Combine(currentPath, "Product.xml");
                File.Copy(sourceFile, upfileName, true);
                File.Copy(sourcefile, productDir, true);
                ProcessStartInfo p = new ProcessStartInfo();
                p.UseShellExecute = true;//通过新的进程打开HevoUpdate.exe 不保留本进程数据
                p.FileName = upfileName;
                p.WorkingDirectory = dir;
                // Example: --UserId U --BinPath "C:\app" --TradePath "C:\app\..\transaction"
                // --MainHandle 1234 --UpdateValue PGEvPg==. The trade path is passed without being
                // normalised.
                p.Arguments = "--UserId " + NewProtocol.CurrentToken.Info.UserID
                              + " --BinPath \"" +  Directory.GetParent(movefile).FullName + "\""
                              + " --TradePath \"" + movetrade + "\" "
                              + String.Format("--MainHandle {0}", trader_instance.instance.handle_mainwindow)
                              + " --UpdateValue " + updateName;
                // The process is kept so CloseUpdateExe can reach it when the application exits.
                UpdateProcess = Process.Start(p);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                Weldalio.Util.APMBussinessLog.ClientUpdateFailed("OpenWeldalioUpdate", "", ex.ToString());

            }
        }
        void CloseUpdateExe()
        {
            if (UpdateProcess != null && !UpdateProcess.HasExited)
            {
                // CloseMainWindow only asks the updater's main window to close and does not kill
                // the process. It returns false if the process has no main window.
                UpdateProcess?.CloseMainWindow();
            }
        }
        /// <summary>
        /// Recursively deletes an existing folder before creating it, so stale files from an
        /// earlier run are gone. Errors are logged and swallowed.
        /// </summary>
        void CreateDirectory(string dir)
        {
            try
            {
                if (Directory.Exists(dir))
                {
                    LogHelper.Quote.LogInfo("删除dir=" + dir);
                    Directory.Delete(dir, true);
                }
                DirectoryInfo t = Directory.CreateDirectory(dir);
                LogHelper.Quote.LogInfo("创建t=" + t.Name);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
            
        }
    }
    /// <summary>
    /// Its defaults (IsUpdate false, ForceUpdate false, size 0, empty strings) form the "no update"
    /// result returned when a check fails.
    /// </summary>
    public class UpdateInfo
    {
        public bool IsUpdate;
        public bool ForceUpdate;
        public double UpdateSize;
        public string UpdateUrl = string.Empty;
        public string UpdateDescription = string.Empty;
        public string MD5Value = string.Empty;
        public string TargetVersion = string.Empty;
        public string ReplyFromUpdateServer = string.Empty;

        public UpdateInfo()
        {

        }
        /// <summary>
        /// Values are inserted as is, with no URL encoding. Bools appear as "True"/"False", and
        /// UpdateSize uses the current culture, so 12.5 can print as "12,5".
        /// </summary>
        public string FormatPram()
        {
            return string.Format("UpdateUrl={0}&UpdateDescription={1}&IsUpdate={2}&ForceUpdate={3}&UpdateSize={4}&MD5Value={5}&TargetVersion={6}", UpdateUrl, UpdateDescription, IsUpdate,ForceUpdate, UpdateSize, MD5Value, TargetVersion);
        }
    }
}
