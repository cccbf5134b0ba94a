/*
 * Runs an in-app update dialog. It reads a local updater.xml for release URLs, the installed
 * version and the version history, and rebuilds that file from built-in defaults if reading fails.
 * It then downloads a remote release manifest on a background task and compares its latest version
 * with the running one. SetBtnStatus is the single place that turns a CheckStatus into visible
 * buttons, texts and progress controls, and each background task hands its result back through the
 * Dispatcher to call it. An accepted update downloads a zip into a cache folder, checks its MD5
 * against the manifest, extracts it into a folder named after the new version, copies user data
 * across and rewrites updater.xml, after which the user can restart.
 */
using Weldalio.Api.Quotes;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Modules.CheckVersion;
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Xml;
using System.IO;
using System.Text;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Widget hosting the whole check-and-update flow. Its fields carry state from the check
    /// (LatestReleaseVersion, NewTip, the downloaded manifest) to the later update, so StartUpdate
    /// depends on a successful check in the same instance.
    /// </summary>
    public class CheckVersionWidget : Widget
    {
        private DockPanel MainDock = new DockPanel();
        private Label TipLab = new Label();
        /// <summary>
        /// Every button starts collapsed; SetBtnStatus decides which ones are shown in each state.
        /// </summary>
        private Button CancelBtn = new WeldalioSecondaryButton { Content = "取消", Margin = new Thickness(20, 0, 20, 0), Visibility = Visibility.Collapsed };
        private Button KonwBtn = new WeldalioSecondaryButton { Content = "我知道了", Visibility = Visibility.Collapsed, Margin = new Thickness(20, 0, 20, 0) };
        private Button LaterBtn = new WeldalioSecondaryButton { Content = "稍后再说", Visibility = Visibility.Collapsed, Margin = new Thickness(20, 0, 20, 0) };
        private Button LinkBtn = new WeldalioPrimaryButton { Content = "官网下载", Visibility = Visibility.Collapsed, Margin = new Thickness(20, 0, 20, 0) };
        private Button UpdateBtn = new WeldalioSecondaryButton { Content = "现在更新", Visibility = Visibility.Collapsed, Margin = new Thickness(20, 0, 0, 0) };
        private Button ReStartBtn = new WeldalioSecondaryButton { Content = "立即重启", Visibility = Visibility.Collapsed, Margin = new Thickness(20, 0, 0, 0) };
        /// <summary>
        /// Tag starts as CheckStatus.None, which TryAgain_Click ignores. SetBtnStatus stores
        /// CheckFailed or UpdateFailed here, so a retry repeats the step that failed.
        /// </summary>
        private Button TryAgainBtn = new WeldalioSecondaryButton { Content = "再试一次", Visibility = Visibility.Collapsed, Tag = CheckStatus.None, Margin = new Thickness(20, 0, 0, 0) };
        private TextBlock ResultBlock = new TextBlock() { Margin = new Thickness(20, 10, 0, 0), Visibility = Visibility.Collapsed };
        /// <summary>
        /// Maximum is 100 while StartUpdate passes 90 to DownLoadProgress. This leaves the last
        /// part of the bar for verification and extraction, after which the bar is set to 100.
        /// </summary>
        private ProgressBar UpdateProgressBar = new ProgressBar() { Maximum = 100, Value = 0, Visibility = Visibility.Collapsed, VerticalAlignment = VerticalAlignment.Center, Height = 25, Margin = new Thickness(10, 0, 10, 0) };
        private Label UpdateProgressLab = new Label() { Margin = new Thickness(10, 0, 0, 0), Visibility = Visibility.Collapsed, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// Always reports true and ignores assignments.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }

        /// <summary>
        /// Folder two levels above the executable's base directory. The update paths treat it as
        /// holding one subfolder per version, each with its own bin folder.
        /// </summary>
        private string RootDir = string.Empty;
        private string UpdaterFilePath = string.Empty;
        private string UpdaterBakFilePath = string.Empty;
        /// <summary>
        /// The install_version read from updater.xml. It can be ahead of AppVersion when a newer
        /// version was extracted here but the app has not been restarted yet.
        /// </summary>
        private string InstallVersion = string.Empty;
        private string AppVersion = string.Empty;
        /// <summary>
        /// Filled from the downloaded manifest in the CheckSucess state. It names the cache zip,
        /// the target folder and the version written into updater.xml; the Update button is only
        /// shown once it is non-empty.
        /// </summary>
        private string LatestReleaseVersion = string.Empty;//最新版本

        /// <summary>
        /// Built-in manifest addresses, used when updater.xml is missing, unreadable or lacks the
        /// matching nodes. MakeConnfig writes them back into a fresh updater.xml.
        /// </summary>
        private string release_url = "http://download.example/Version1/Standard/updater/latest_release.xml";
        private string experience_release_url = "http://download.example/Version1/experience/updater/latest_release.xml";
        private string win7release_url = "http://download.example/Version2/Standard/updater/latest_release.xml";
        private string win7experience_release_url = "http://download.example/Version2/experience/updater/latest_release.xml";
        /// <summary>
        /// Only written into updater.xml by MakeConnfig; nothing here reads it back.
        /// </summary>
        private string red_url = "http://download.example/Version1/Standard/updater/red.xml";

        /// <summary>
        /// Version history mirrored into updater.xml's version_list. GetVersionList loads it,
        /// MoveUserData extends it on each successful update, and MakeConnfig rewrites it in full
        /// each time.
        /// </summary>
        List<string> VersionList = new List<string>();

        /// <summary>
        /// Effective manifest URLs after GetVersionList or MakeNewConfing. StartCheck uses only the
        /// two experience URLs, while MakeConnfig persists all four.
        /// </summary>
        private string m_StanderReleaseUrl = string.Empty;
        private string m_ExperienceReleaseUrl = string.Empty;
        private string Win7m_StanderReleaseUrl = string.Empty;
        private string Win7m_ExperienceReleaseUrl = string.Empty;
        private string LatestReleaseFilePath = string.Empty;
        private string ZipLoadFilePath = string.Empty;
        private string ZipLoadUrl = string.Empty;
        /// <summary>
        /// Suffixes appended to RootDir plus a version folder name. MoveUserData uses them to copy
        /// user history and user folders from the running version's tree to the new one.
        /// </summary>
        private string UsersXmlPath = "\\bin\\workspace\\UserHistory.xml";
        private string UsersFolderPath = "\\bin\\users";
        private string NewTip = string.Empty;
        string OsName = string.Empty;
        /// <summary>
        /// Lock object guarding writes to IsStop.
        /// </summary>
        private object _sysobj = new object();

        /// <summary>
        /// Polled by DownLoadProgress on the worker thread between 1 KB chunks. StopDataFeed sets
        /// it and StartDataFeed clears it.
        /// </summary>
        private bool IsStop = false;

        public CheckVersionWidget(ViewableModule parent_module) : base(parent_module)
        {
            // Wraps MainDock before it is filled further down. The panel's later children still
            // show because the control holds the same panel instance.
            this.Child = CreateDefaultLayout();

            this.WidgetKey = WidgetKeys.CheckVersion;
            this.OsName = SystemInfosHelper.GetWindowsVersionName();

            AppVersion = AppHelpers.GetExeVersion();
            DirectoryInfo dinfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            RootDir = dinfo.Parent.Parent.FullName;
            // Path.Combine over a single-element array just returns that string, so these paths
            // are plain concatenations with a backslash.
            UpdaterFilePath = Path.Combine(new string[] { RootDir + "\\updater.xml" });
            UpdaterBakFilePath = Path.Combine(new string[] { RootDir + "\\updater.xml.bak" });
            LatestReleaseFilePath= Path.Combine(new string[] { RootDir + "\\latest_release.xml" });
            // Must run after AppVersion and UpdaterFilePath are set. On any read failure it falls
            // back to MakeNewConfing, which records AppVersion as installed and writes updater.xml
            // at this path.
            GetVersionList("updater/version_list", UpdaterFilePath); 


            // These replace the instances created by the field initializers before anything is
            // added to the layout or wired to Click. The layout and handlers therefore see only
            // these primary-styled buttons.
            UpdateBtn = new WeldalioPrimaryButton { Content = "现在更新", Width = 80, Visibility = Visibility.Collapsed, Margin = new Thickness(20, 0, 0, 0) };
            ReStartBtn = new WeldalioPrimaryButton { Content = "立即重启", Width = 80, Visibility = Visibility.Collapsed, Margin = new Thickness(20, 0, 0, 0) };

            this.CancelBtn.SetContentKey("CheckVersion.Cancel");
            this.KonwBtn.SetContentKey("CheckVersion.Konw");
            this.LaterBtn.SetContentKey("CheckVersion.Later");
            this.LinkBtn.SetContentKey("CheckVersion.Link");
            this.UpdateBtn.SetContentKey("CheckVersion.Update");
            this.ReStartBtn.SetContentKey("CheckVersion.ReStart");
            this.TryAgainBtn.SetContentKey("CheckVersion.TryAgain");
            //常量
            WeldalioIconConst uping = new WeldalioIconConst("DrawingGroup.Updateing");

            //1
            DockPanel dk1 = new DockPanel() { MinHeight = 180 };
            // Icon sits at the right edge and TipLab fills the rest; SetBtnStatus swaps TipLab's
            // content on each state change.
            Label ico = new Label { Width = 120, Height = 180, Content = uping, Margin = new Thickness(0, 0, 30, 0), VerticalContentAlignment = VerticalAlignment.Center };
            dk1.AddChild(ico, Dock.Right);
            dk1.AddChild(TipLab, Dock.Right);

            //2
            DockPanel dk2 = new DockPanel();
            // Right-docked buttons fill inward from the right edge in insertion order, and
            // left-docked ones fill from the left. SetBtnStatus keeps only a few visible at once.
            DockPanel dp = new DockPanel { VerticalAlignment = VerticalAlignment.Bottom, Margin = new Thickness(0, 0, 0, 10) };
            dp.AddChild(CancelBtn, Dock.Right);
            dp.AddChild(KonwBtn, Dock.Right);
            dp.AddChild(LaterBtn, Dock.Right);
            dp.AddChild(LinkBtn, Dock.Right);
            dp.AddChild(UpdateBtn, Dock.Left);
            dp.AddChild(ReStartBtn, Dock.Left);
            dp.AddChild(TryAgainBtn, Dock.Left);

            dk2.AddChild(dp, Dock.Right);
            // ResultBlock shows the short follow-up text for the failure and success states.
            dk2.AddChild(ResultBlock, Dock.Left);
            DockPanel tDock = new DockPanel() { VerticalAlignment = VerticalAlignment.Center };
            Grid ss1 = new Grid();
            ss1.Children.Add(UpdateProgressBar);
            ss1.Children.Add(UpdateProgressLab);

            // The bar and its label share one grid cell, so the percentage text overlays the bar.
            dk2.AddChild(ss1, Dock.Top);

            MainDock.AddChild(dk1, Dock.Top);
            MainDock.AddChild(dk2, Dock.Top);

            //事件
            this.Padding = new Thickness(10);
            // Fixed width with only a minimum height, so long release notes make the dialog grow
            // vertically.
            this.Width = 480;
            this.MinHeight = 260;
            // Cancel, Later and Know all simply close the hosting window through Cancel_Click.
            this.CancelBtn.Click += new RoutedEventHandler(Cancel_Click);
            LaterBtn.Click += new RoutedEventHandler(Cancel_Click);
            KonwBtn.Click += new RoutedEventHandler(Cancel_Click);
            this.TryAgainBtn.Click += new RoutedEventHandler(TryAgain_Click);
            this.LinkBtn.Click += new RoutedEventHandler(Link_Click);
            this.UpdateBtn.Click += new RoutedEventHandler(Update_Click);
            this.ReStartBtn.Click += new RoutedEventHandler(ReStart_Click);
            this.SetBackgroundKey(BrushKeys.F3);
        }

        /// <summary>
        /// Builds the tip area: a bold title, a wrapping body text and a busy indicator. The
        /// indicator's visibility comes from vis, which only the CheckStart state sets to Visible.
        /// </summary>
        private object MakeTopTipContent(string title, string text, Visibility vis = Visibility.Collapsed)
        {
            DockPanel dp = new DockPanel();
            Label titlelab = new Label() { FontWeight = FontWeights.Bold, Content = title, Margin = new Thickness(30, 0, 0, 0) };
            titlelab.SetFontSizeKey(FontKeys.Bigger);
            TextBlock textblock = new TextBlock() { Text = text, Margin = new Thickness(30, 10, 0, 0), TextWrapping = System.Windows.TextWrapping.Wrap };
            Label wait = new Label()
            {
                Content = new BusyBox() { Margin = new Thickness(20), Width = 50, Height = 50, Content = new WeldalioIcon("Wait"), HorizontalAlignment = HorizontalAlignment.Center },
                Visibility = vis,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            dp.AddChild(titlelab, Dock.Top);
            dp.AddChild(textblock, Dock.Top);
            dp.AddChild(wait, Dock.Top);
            return dp;
        }

        /// <summary>
        /// Closes the window that contains the clicked button, and does nothing if no such window
        /// is found.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            WeldalioWindow wnd = WeldalioWindow.GetParentWindow(sender as DependencyObject);
            wnd?.Close();
        }

        /// <summary>
        /// Enables or disables the hosting window's close button. StartUpdate turns it off for MD5
        /// checking and extraction, then back on before reporting the result.
        /// </summary>
        private void SetCloseBtn(bool flag)
        {
            var wnd = WeldalioWindow.GetParentWindow(this as DependencyObject);
            if (wnd != null)
            {
                wnd.CloseButton.IsEnabled = flag;
            }
        }

        /// <summary>
        /// Reads the failed step that SetBtnStatus stored in the button's Tag. CheckFailed repeats
        /// the manifest download, UpdateFailed repeats the whole update, and any other value does
        /// nothing.
        /// </summary>
        private void TryAgain_Click(object sender, EventArgs e)
        {
            CheckStatus status = (CheckStatus)(sender as Button).Tag;
            if (status == CheckStatus.CheckFailed)
            {
                this.StartCheck();
            }
            else if (status == CheckStatus.UpdateFailed)
            {
                this.StartUpdate();
            }
        }

        private void Link_Click(object sender, EventArgs e)
        {
            ExplorerHelper.OpenHttp("http://activity.example/html/xb/160809/index.html");
        }

        /// <summary>
        /// Offered only in the UpdateSucess state.
        /// </summary>
        private void ReStart_Click(object sender, EventArgs e)
        {
            AppHelpers.ReStart(RootDir);
        }

        private void Update_Click(object sender, EventArgs e)
        {
            this.StartUpdate();
        }

        /// <summary>
        /// Downloads Url into the file at to in 1 KB chunks, without progress reporting; used for
        /// the small manifest. It returns true only if the request and the whole read finished
        /// without an exception. Any exception closes whatever was opened and returns false.
        /// </summary>
        private bool HttppDownloadFile(string Url, string to)
        {
            bool ret = false;
            Stream stream = null;
            FileStream filestream = null;
            HttpWebResponse response = null;
            try
            {
                // Removing the old copy first means that when the request itself fails, no earlier
                // manifest is left on disk.
                if (File.Exists(to))
                {
                    File.Delete(to);
                }
                HttpWebRequest httpreqeust = WebRequest.Create(Url) as HttpWebRequest;
                response = httpreqeust.GetResponse() as HttpWebResponse;
                stream = response.GetResponseStream();
                filestream = new FileStream(to, FileMode.Create);
                byte[] buffer = new byte[1024];
                int bytesRead = stream.Read(buffer, 0, buffer.Length);
                while (bytesRead > 0)
                {
                    filestream.Write(buffer, 0, bytesRead);
                    bytesRead = stream.Read(buffer, 0, buffer.Length);
                }
            }
            catch (Exception)
            {
                if (stream != null)
                {
                    stream.Close();
                }
                if (filestream != null)
                {
                    filestream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
                return ret;
            }
            ret = true;
            if (stream != null)
            {
                stream.Close();
            }
            if (filestream != null)
            {
                filestream.Close();
            }
            if (response != null)
            {
                response.Close();
            }
            return ret;
        }

        public delegate void ProgressBarsetter(double value);

        /// <summary>
        /// Same download loop as HttppDownloadFile, plus cancellation through IsStop and progress
        /// reporting scaled to MaxValue. It returns false on cancellation or on any exception, and
        /// in either case the partial file stays on disk.
        /// </summary>
        private bool DownLoadProgress(string Url, string to, int MaxValue)
        {
            bool ret = false;
            Stream stream = null;
            FileStream filestream = null;
            HttpWebResponse response = null;
            try
            {
                if (File.Exists(to))
                {
                    File.Delete(to);
                }
                HttpWebRequest httpreqeust = WebRequest.Create(Url) as HttpWebRequest;
                response = httpreqeust.GetResponse() as HttpWebResponse;
                stream = response.GetResponseStream();
                // ContentLength is -1 when the server sends no length. The loop then still
                // downloads everything but never moves the bar.
                long ContentLength = response.ContentLength;
                filestream = new FileStream(to, FileMode.Create);
                long dowlen = 0;
                long progressValue = 0;
                byte[] buffer = new byte[1024];

                int bytesRead = stream.Read(buffer, 0, buffer.Length);
                while (bytesRead > 0)
                {
                    // Checked before each write, so a stop takes effect within one chunk. The
                    // false result is treated by StartUpdate as a failed update.
                    if (IsStop)
                    {
                        if (stream != null)
                        {
                            stream.Close();
                        }
                        if (filestream != null)
                        {
                            filestream.Close();
                        }
                        return false;
                    }
                    filestream.Write(buffer, 0, bytesRead);
                    dowlen += bytesRead;
                    if (ContentLength > 0)
                    {
                        // Integer arithmetic on longs. For example, with MaxValue 90 and 1024 of
                        // 2000 bytes read, 92160 / 2000 gives 46, and the value reaches 90 when
                        // dowlen equals ContentLength.
                        progressValue = MaxValue * dowlen / ContentLength;
                        // BeginInvoke queues the update on the bar's UI thread without blocking
                        // the download, since this loop runs on a worker task.
                        UpdateProgressBar.Dispatcher.BeginInvoke(new ProgressBarsetter(SetProgressBar), progressValue);
                    }
                    bytesRead = stream.Read(buffer, 0, buffer.Length);
                }
            }
            catch (Exception)
            {
                if (stream != null)
                {
                    stream.Close();
                }
                if (filestream != null)
                {
                    filestream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
                return ret;
            }
            ret = true;
            if (stream != null)
            {
                stream.Close();
            }
            if (filestream != null)
            {
                filestream.Close();
            }
            if (response != null)
            {
                response.Close();
            }
            return ret;
        }

        /// <summary>
        /// Wraps MainDock in a UserControl with the default font settings; the constructor calls it
        /// once to set the widget's Child.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            var userControl = new UserControl
            {
                Content = MainDock,
            };

            userControl.SetDefaultFontConfig();
            return userControl;
        }

        /// <summary>
        /// Central state switch: each handled CheckStatus sets the visibility of every button and
        /// progress control and replaces the tip content. It touches controls, so it must run on
        /// the UI thread; the background tasks reach it through Dispatcher.Invoke. Statuses not
        /// listed leave the UI unchanged.
        /// </summary>
        private void SetBtnStatus(CheckStatus status)
        {
            if (status.Equals(CheckStatus.CheckStart))
            {
                CancelBtn.Visibility = Visibility.Visible;
                KonwBtn.Visibility = Visibility.Collapsed;
                LaterBtn.Visibility = Visibility.Collapsed;
                LinkBtn.Visibility = Visibility.Collapsed;
                UpdateBtn.Visibility = Visibility.Collapsed;
                ReStartBtn.Visibility = Visibility.Collapsed;
                TryAgainBtn.Visibility = Visibility.Collapsed;
                UpdateProgressLab.Visibility = Visibility.Collapsed;
                UpdateProgressBar.Visibility = Visibility.Collapsed;
                ResultBlock.Visibility = Visibility.Collapsed;
                TipLab.Content = MakeTopTipContent("欢迎使用远航版在线更新", "正在检查更新，请耐心等待...", Visibility.Visible);
            }
            else if (status.Equals(CheckStatus.CheckSucess))
            {
                // Reads the version from the manifest StartCheck just downloaded. An empty result,
                // from a missing file, bad XML or a missing node, is treated as a failed check.
                LatestReleaseVersion = GetLatestReleaseInfo(LatestReleaseFilePath, "weldalio/release/latest_version");
                if (string.IsNullOrEmpty(LatestReleaseVersion))
                {
                    SetBtnStatus(CheckStatus.CheckFailed);
                    return;
                }
                // A positive result from compare_version(LatestReleaseVersion, AppVersion) leads
                // to the update branches. Zero or negative shows the no-update message.
                if (Weldalio.Sdk.Misc.application.compare_version(LatestReleaseVersion,AppVersion)>0)
                {
                    List<string> NewList = this.GetLatestReleaseNodes(LatestReleaseFilePath, "weldalio/release/latest_infos");
                    NewTip = string.Empty;

                    // Numbers each release note, so notes A and B become "1.A\r\n2.B\r\n". NewTip
                    // is reused in the UpdateSucess text.
                    int count = 1;
                    foreach (string info in NewList)
                    {
                        NewTip += count + "." + info + "\r\n";
                        count += 1;
                    }

                    //Win7 && release 5.6.0.0

                    if (IsWin7Above()&& Weldalio.Sdk.Misc.application.compare_version(LatestReleaseVersion, "5.6.0.0") >= 0&& !DotNetEnvHelper.IsLatestDotnetVersion())
                    {
                        CancelBtn.Visibility = Visibility.Collapsed;
                        KonwBtn.Visibility = Visibility.Collapsed;
                        LaterBtn.Visibility = Visibility.Visible;
                        LinkBtn.Visibility = Visibility.Visible;
                        UpdateBtn.Visibility = Visibility.Collapsed;
                        ReStartBtn.Visibility = Visibility.Collapsed;
                        TryAgainBtn.Visibility = Visibility.Collapsed;
                        UpdateProgressLab.Visibility = Visibility.Collapsed;
                        UpdateProgressBar.Visibility = Visibility.Collapsed;
                        ResultBlock.Visibility = Visibility.Collapsed;
                        TipLab.Content = MakeTopTipContent("发现新版本  " + LatestReleaseVersion, "新版本对重要组件进行了升级，需要重新下载完整安装包，并进行安装。", Visibility.Collapsed);
                    }
                    else if (Weldalio.Sdk.Misc.application.compare_version(LatestReleaseVersion, InstallVersion)>0)
                    {
                        // The manifest version is also past install_version from updater.xml, so
                        // an in-place update is offered.
                        CancelBtn.Visibility = Visibility.Collapsed;
                        KonwBtn.Visibility = Visibility.Collapsed;
                        LaterBtn.Visibility = Visibility.Visible;
                        LinkBtn.Visibility = Visibility.Collapsed;
                        UpdateBtn.Visibility = Visibility.Visible;
                        ReStartBtn.Visibility = Visibility.Collapsed;
                        TryAgainBtn.Visibility = Visibility.Collapsed;
                        UpdateProgressLab.Visibility = Visibility.Collapsed;
                        UpdateProgressBar.Visibility = Visibility.Collapsed;
                        ResultBlock.Visibility = Visibility.Collapsed;

                        TipLab.Content = MakeTopTipContent("发现新版本  " + LatestReleaseVersion, NewTip, Visibility.Collapsed);
                    }
                    else
                    {
                        // The manifest version is no newer than install_version. This happens
                        // after an earlier update here recorded it in updater.xml but the app was
                        // not restarted, so the dialog goes straight to the restart prompt.
                        this.SetBtnStatus(CheckStatus.UpdateSucess);
                    }
                }
                else
                {
                    // Nothing newer than the running version: only Know is shown, and it closes
                    // the window.
                    CancelBtn.Visibility = Visibility.Collapsed;
                    KonwBtn.Visibility = Visibility.Visible;
                    LaterBtn.Visibility = Visibility.Collapsed;
                    LinkBtn.Visibility = Visibility.Collapsed;
                    UpdateBtn.Visibility = Visibility.Collapsed;
                    ReStartBtn.Visibility = Visibility.Collapsed;
                    TryAgainBtn.Visibility = Visibility.Collapsed;
                    UpdateProgressLab.Visibility = Visibility.Collapsed;
                    UpdateProgressBar.Visibility = Visibility.Collapsed;
                    ResultBlock.Visibility = Visibility.Collapsed;

                    TipLab.Content = MakeTopTipContent("无需更新", string.Format("当前已是最新版本{0}，无需更新", AppVersion), Visibility.Collapsed);
                }
            }
            else if (status.Equals(CheckStatus.CheckFailed) || status.Equals(CheckStatus.UpdateFailed))
            {
                // Both failure kinds share one layout. Storing status in the TryAgain Tag is what
                // lets TryAgain_Click repeat the right step.
                CancelBtn.Visibility = Visibility.Collapsed;
                KonwBtn.Visibility = Visibility.Collapsed;
                LaterBtn.Visibility = Visibility.Collapsed;
                LinkBtn.Visibility = Visibility.Visible;
                UpdateBtn.Visibility = Visibility.Collapsed;
                ReStartBtn.Visibility = Visibility.Collapsed;
                TryAgainBtn.Visibility = Visibility.Visible;
                ResultBlock.Visibility = Visibility.Visible;
                UpdateProgressLab.Visibility = Visibility.Collapsed;
                UpdateProgressBar.Visibility = Visibility.Collapsed;
                TryAgainBtn.Tag = status;

                TipLab.Content = MakeTopTipContent("更新失败了", "软件更新失败", Visibility.Collapsed);
                ResultBlock.Text = "请重新尝试或前往官网下载";
            }
            else if (status.Equals(CheckStatus.Updateing))
            {
                CancelBtn.Visibility = Visibility.Collapsed;
                KonwBtn.Visibility = Visibility.Collapsed;
                LaterBtn.Visibility = Visibility.Collapsed;
                LinkBtn.Visibility = Visibility.Collapsed;
                UpdateBtn.Visibility = Visibility.Collapsed;
                ReStartBtn.Visibility = Visibility.Collapsed;
                TryAgainBtn.Visibility = Visibility.Collapsed;
                ResultBlock.Visibility = Visibility.Collapsed;
                // Resets the bar before the download starts reporting. The busy spinner stays
                // hidden because the bar shows progress instead.
                UpdateProgressBar.Value = 0;
                UpdateProgressLab.Visibility = Visibility.Visible;
                UpdateProgressBar.Visibility = Visibility.Visible;

                TipLab.Content = MakeTopTipContent("正在更新", string.Format("正在更新最新版本{0}，请耐心等待...", LatestReleaseVersion), Visibility.Collapsed);
                ResultBlock.Text = "";
            }
            else if (status.Equals(CheckStatus.UpdateSucess))
            {
                CancelBtn.Visibility = Visibility.Collapsed;
                KonwBtn.Visibility = Visibility.Collapsed;
                LaterBtn.Visibility = Visibility.Visible;
                LinkBtn.Visibility = Visibility.Collapsed;
                UpdateBtn.Visibility = Visibility.Collapsed;
                ReStartBtn.Visibility = Visibility.Visible;
                TryAgainBtn.Visibility = Visibility.Collapsed;
                ResultBlock.Visibility = Visibility.Visible;
                // Hides the bar and offers Restart or Later. NewTip may be empty if no release
                // notes were parsed.
                UpdateProgressBar.Value = 0;
                UpdateProgressLab.Visibility = Visibility.Collapsed;
                UpdateProgressBar.Visibility = Visibility.Collapsed;
                ResultBlock.Text = "重新启动后，即可体验最新版本";

                CancelBtn.Visibility = Visibility.Collapsed;
                TipLab.Content = MakeTopTipContent("更新成功", "新版本特性：\r\n" + NewTip, Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Shows the checking state, then downloads the manifest on a thread-pool task so the UI
        /// stays responsive, and marshals the outcome back with Dispatcher.Invoke. Only an
        /// experience manifest URL is used; IsWin7Above picks the Win7-prefixed one when it returns
        /// true.
        /// </summary>
        void StartCheck()
        {
            this.SetBtnStatus(CheckStatus.CheckStart);
            Task.Factory.StartNew(() =>
            {
                bool sucess = this.HttppDownloadFile(IsWin7Above() ? this.Win7m_ExperienceReleaseUrl : this.m_ExperienceReleaseUrl, LatestReleaseFilePath);
                this.Dispatcher.Invoke(() =>
                {
                    if (sucess)
                    {
                        this.SetBtnStatus(CheckStatus.CheckSucess);
                    }
                    else
                    {
                        this.SetBtnStatus(CheckStatus.CheckFailed);
                    }
                });
            });
        }

        /// <summary>
        /// Relies on LatestReleaseVersion and the manifest file left by a successful StartCheck.
        /// The download, MD5 check, extraction and user-data migration all run on one worker task,
        /// and the UI thread receives the outcome through Dispatcher.Invoke.
        /// </summary>
        void StartUpdate()
        {
            this.SetBtnStatus(CheckStatus.Updateing);

            string CacheDir = Path.Combine(new string[] { RootDir + "\\cache" });
            // CreateDirectory deletes an existing folder before recreating it, so any earlier
            // cached zip is removed here.
            CreateDirectory(CacheDir);

            ZipLoadFilePath = Path.Combine(new string[] { CacheDir + "\\" + LatestReleaseVersion + ".zip" });
            // The target folder sits under RootDir beside the running version's folder, and it is
            // wiped and recreated before extraction.
            string ToPath = Path.Combine(new string[] { RootDir + "\\" + LatestReleaseVersion });
            string key = IsWin7Above() ? "weldalio/release/win7download_experience_url" : "weldalio/release/download_experience_url";
            // Empty when the manifest lacks the key. WebRequest.Create then throws inside
            // DownLoadProgress, and the update reports failure.
            ZipLoadUrl = GetLatestReleaseInfo(LatestReleaseFilePath, key);
            Task.Factory.StartNew(() =>
            {
                bool download = false;
                bool sucess = false;
                download = DownLoadProgress(ZipLoadUrl, ZipLoadFilePath, 90);
                string FileMd5 = GetLatestReleaseInfo(LatestReleaseFilePath, "weldalio/release/md5");

                this.Dispatcher.Invoke(() =>
                {
                    SetCloseBtn(false);
                });

                // Stays empty when the download failed; the download check keeps it from matching
                // an empty manifest md5.
                string zipFileMd5 = "";

                if (download)
                {
                    zipFileMd5 = GetMD5FromFile(ZipLoadFilePath);
                }
                // Ordinal, case-sensitive comparison. GetMD5FromFile returns upper-case hex, so
                // the manifest md5 must also be upper-case to match.
                if (download && FileMd5 == zipFileMd5)
                {
                    CreateDirectory(ToPath);
                    try
                    {
                        ZipFile.ExtractToDirectory(ZipLoadFilePath, ToPath);
                        // MoveUserData throws when updater.xml could not be rewritten. That lands
                        // in the empty catch and leaves sucess false, so the extracted folder is
                        // deleted below.
                        MoveUserData();
                        sucess = true;
                    }
                    catch (Exception)
                    {

                    }
                }
                this.Dispatcher.Invoke(() =>
                {
                    SetCloseBtn(true);
                    if (sucess)
                    {
                        SetProgressBar(100);
                        this.SetBtnStatus(CheckStatus.UpdateSucess);
                    }
                    else
                    {
                        // Removes the unverified or partly installed version folder, so a retry
                        // starts clean.
                        if (Directory.Exists(ToPath))
                        {
                            Directory.Delete(ToPath, true);
                        }
                        this.SetBtnStatus(CheckStatus.UpdateFailed);
                    }
                });
            });
        }

        /// <summary>
        /// Copies the running version's UserHistory.xml and users folder into the new version's
        /// tree. It then records the new version in VersionList and rewrites updater.xml with it as
        /// installed. Any exception propagates to StartUpdate, which treats the whole update as
        /// failed.
        /// </summary>
        void MoveUserData()
        {
            //移动用户数据
            try
            {
                string UsersXmlOld = Path.Combine(new string[] { RootDir + "\\" + AppVersion + UsersXmlPath });
                string UsersXmlNew = Path.Combine(new string[] { RootDir + "\\" + LatestReleaseVersion + UsersXmlPath });
                string Dir = Path.GetDirectoryName(UsersXmlNew);
                if (!Directory.Exists(Dir))
                {
                    Directory.CreateDirectory(Dir);
                }
                // Missing source data is skipped rather than treated as an error, so an install
                // with no history still updates.
                if (File.Exists(UsersXmlOld))
                {
                    File.Copy(UsersXmlOld, UsersXmlNew, true);
                }


                string UsersFolderOld = Path.Combine(new string[] { RootDir + "\\" + AppVersion + UsersFolderPath });
                string UsersFolderNew = Path.Combine(new string[] { RootDir + "\\" + LatestReleaseVersion + UsersFolderPath });
                if (Directory.Exists(UsersFolderOld))
                {
                    Weldalio.Sdk.Misc.application.DirctoryCopy(UsersFolderOld, UsersFolderNew);
                }

                // Appends without checking for duplicates, so updating to the same version twice
                // lists it twice.
                VersionList.Add(LatestReleaseVersion);
                MakeConnfig(UpdaterFilePath, LatestReleaseVersion, m_StanderReleaseUrl, m_ExperienceReleaseUrl, Win7m_StanderReleaseUrl, Win7m_ExperienceReleaseUrl, VersionList);
                // MakeConnfig swallows save errors, so reading install_version back is how a
                // failed write is noticed. A mismatch aborts through the exception below.
                if (GetLatestReleaseInfo(UpdaterFilePath, "updater/install_version") != LatestReleaseVersion)
                {
                    throw new IOException("Updater config was not written.");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

       /// <summary>
       /// Runs on the UI thread. The label shows the raw value followed by a percent sign, so 46
       /// shows as 46%.
       /// </summary>
       void SetProgressBar(double value)
        {
            UpdateProgressBar.Value = value;
            UpdateProgressLab.Content = "正在更新......" + value + "%";
        }

        /// <summary>
        /// Loads the XML at FilePath and returns the inner text of the first node matching the
        /// XPath key. It returns an empty string for a missing file, invalid XML or an absent node.
        /// The local InstallVersion shadows the field, so this method never changes the field.
        /// </summary>
        private string GetLatestReleaseInfo(string FilePath, string key)
        {
            string InstallVersion = string.Empty;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FilePath);
                XmlNode node = doc.SelectSingleNode(key);
                if (node != null)
                {
                    InstallVersion = node.InnerText;
                }
            }
            catch (Exception)
            {

            }

            return InstallVersion;
        }

        /// <summary>
        /// Returns the content attribute of each child of the node at key. If any child lacks that
        /// attribute or has no attributes, the exception clears the whole list, so one bad entry
        /// yields no release notes at all.
        /// </summary>
        private List<string> GetLatestReleaseNodes(string FilePath, string key)
        {
            List<string> List = new List<string>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FilePath);
                XmlNode node = doc.SelectSingleNode(key);
                if (node!=null)
                {
                    foreach (XmlNode nodeChild in node.ChildNodes)
                    {
                        XmlAttribute Attribute = nodeChild.Attributes.GetNamedItem("content") as XmlAttribute;
                        List.Add(Attribute.Value);
                    }
                }
            }
            catch (Exception)
            {
                List.Clear();
                return List;
            }
            return List;
        }

        /// <summary>
        /// Loads updater.xml into the fields: the version list, the install version and the four
        /// manifest URLs. The version_list, release_url and install_version nodes are required. A
        /// missing one throws, and the catch hands over to MakeNewConfing, which overwrites the
        /// file with defaults.
        /// </summary>
        private void GetVersionList(string key, string path)
        {
            List<string> List = new List<string>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                XmlNode node = doc.SelectSingleNode(key);
                XmlNode nodeins = doc.SelectSingleNode("updater/install_version");
                XmlNode nodereleaseurl = doc.SelectSingleNode("updater/release_url");
                XmlNode nodeexpreleaseurl = doc.SelectSingleNode("updater/experience_release_url");

                XmlNode Win7urlNode = doc.SelectSingleNode("updater/win7release_url");
                XmlNode Win7experienceNode = doc.SelectSingleNode("updater/win7experience_release_url");

                
                // Entries are appended to VersionList as they are read; anything added before a
                // later throw is dropped by MakeNewConfing's Clear.
                foreach (XmlNode nodeChild in node.ChildNodes)
                {
                    VersionList.Add(nodeChild.InnerText);
                }

                m_StanderReleaseUrl = nodereleaseurl.InnerText;
                InstallVersion = nodeins.InnerText;
                if (nodeexpreleaseurl!=null)
                {
                    m_ExperienceReleaseUrl = nodeexpreleaseurl.InnerText;
                }
                else
                {
                    // Without an experience_release_url node, the standard URL read above is also
                    // replaced by the built-in default.
                    m_ExperienceReleaseUrl = experience_release_url;
                    m_StanderReleaseUrl = release_url;
                }

                // The two Win7 URLs are optional, and each falls back to its default
                // independently.
                Win7m_StanderReleaseUrl = Win7urlNode !=null ? Win7urlNode.InnerText : this.win7release_url;
                Win7m_ExperienceReleaseUrl = Win7experienceNode != null ? Win7experienceNode.InnerText : this.win7experience_release_url;
            }
            catch (Exception)
            {
                MakeNewConfing(path);
            }

        }

        /// <summary>
        /// Resets state so the running version is the only installed one, with built-in URLs, and
        /// writes that out as a new updater.xml at path.
        /// </summary>
        private void MakeNewConfing(string path)
        {
            InstallVersion = AppVersion;
            m_StanderReleaseUrl = release_url;
            m_ExperienceReleaseUrl = experience_release_url;
            Win7m_StanderReleaseUrl = win7release_url;
            Win7m_ExperienceReleaseUrl = win7experience_release_url;
            VersionList.Clear();
            VersionList.Add(AppVersion);
            MakeConnfig(path, AppVersion, m_StanderReleaseUrl, m_ExperienceReleaseUrl, Win7m_StanderReleaseUrl, Win7m_ExperienceReleaseUrl, VersionList);
        }

        /// <summary>
        /// Builds a fresh updater document from the arguments, writing InstallVer into
        /// latest_version, install_version and current_version alike. It saves the document to path
        /// and copies it to the .bak file. Save or copy errors are swallowed, so a caller that
        /// needs certainty must read the file back, as MoveUserData does.
        /// </summary>
        public void MakeConnfig(string path,string InstallVer,string StanderReleaseUrl,string ExperienceReleaseUrl,string Win7StanderReleaseUrl, string Win7ExperienceReleaseUrl, List<string> verlist)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "GBK", ""));

            XmlElement elRoot = doc.CreateElement("updater");
            doc.AppendChild(elRoot);

            XmlElement elrelease_url = doc.CreateElement("release_url");
            elrelease_url.InnerText = StanderReleaseUrl;
            elRoot.AppendChild(elrelease_url);

            elrelease_url = doc.CreateElement("experience_release_url");
            elrelease_url.InnerText =ExperienceReleaseUrl;
            elRoot.AppendChild(elrelease_url);

            elrelease_url = doc.CreateElement("win7release_url");
            elrelease_url.InnerText = Win7StanderReleaseUrl;
            elRoot.AppendChild(elrelease_url);

            elrelease_url = doc.CreateElement("win7experience_release_url");
            elrelease_url.InnerText = Win7ExperienceReleaseUrl;
            elRoot.AppendChild(elrelease_url);

            elrelease_url = doc.CreateElement("red_url");
            elrelease_url.InnerText =red_url;
            elRoot.AppendChild(elrelease_url);

            elrelease_url = doc.CreateElement("latest_version");
            elrelease_url.InnerText = InstallVer;
            elRoot.AppendChild(elrelease_url);

            elrelease_url = doc.CreateElement("install_version");
            elrelease_url.InnerText = InstallVer;
            elRoot.AppendChild(elrelease_url);

            elrelease_url = doc.CreateElement("current_version");
            elrelease_url.InnerText = InstallVer;
            elRoot.AppendChild(elrelease_url);

            XmlElement elversion_list = doc.CreateElement("version_list");
            elRoot.AppendChild(elversion_list);

            // Writes one version element per list entry, in list order, duplicates included.
            foreach (var item in verlist)
            {
                XmlElement elmsg = doc.CreateElement("version");
                elmsg.InnerText = item;
                elversion_list.AppendChild(elmsg);
            }
            try
            {
                doc.Save(path);
                File.Copy(path, UpdaterBakFilePath, true);
            }
            catch (Exception)
            {


            }

        }

        /// <summary>
        /// Leaves an empty directory: an existing one is deleted with all its contents and then
        /// recreated. Errors are ignored.
        /// </summary>
        private void CreateDirectory(string dir)
        {
            try
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
                Directory.CreateDirectory(dir);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns false only for three exact OS name strings. Any other name, including an empty
        /// or unrecognised one, returns true and selects the Win7-prefixed URLs and manifest keys.
        /// </summary>
        private bool IsWin7Above()
        {
            if (OsName== "Microsoft Windows XP" || OsName == "Microsoft Windows Vista" || OsName == "Microsoft Windows 7 Sp0")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hashes the whole file and returns the 16-byte digest as 32 upper-case hex characters.
        /// Returns an empty string when the file does not exist.
        /// </summary>
        public string GetMD5FromFile(string path)
        {
            MD5 md5Hash = MD5.Create();
            if (File.Exists(path))
            {
                using (FileStream files = File.OpenRead(path))
                {
                    byte[] buffer = md5Hash.ComputeHash(files);
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        sb.Append(buffer[i].ToString("x2"));
                    }
                    return sb.ToString().ToUpper();
                }
            }
            return "";
        }

        public override void MarketChanged(string market)
        {

        }



        /// <summary>
        /// Starts the check immediately and clears IsStop afterwards under the lock; the check
        /// itself never reads the flag.
        /// </summary>
        public override void StartDataFeed()
        {
            this.StartCheck();
            lock (_sysobj)
            {
                IsStop = false;
            }
        }

        /// <summary>
        /// Only an update download in DownLoadProgress reacts to this, stopping at its next chunk
        /// and reporting a failed update. A running manifest check is not affected.
        /// </summary>
        public override void StopDataFeed()
        {
            lock (_sysobj)
            {
                IsStop = true;
            }
        }
    }
}
