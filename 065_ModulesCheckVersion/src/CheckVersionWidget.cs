/*
 * Shows an online update dialog. It downloads a remote release XML, compares the version in it
 * with the running version and, on request, downloads, verifies and unpacks the new release into a
 * folder next to the current one. The constructor reads a local updater XML under the root folder
 * to get the installed version, the known versions and the feed addresses; if reading fails, it
 * writes a fresh file. StartDataFeed starts the check. A worker task downloads the release XML and
 * passes the result back through the Dispatcher to SetBtnStatus, which sets the visible buttons,
 * texts and progress parts for each CheckStatus. StartUpdate uses the same worker-then-Dispatcher
 * pattern and reads the download address and MD5 from the release file saved by the check, so a
 * successful check must run first. After a verified extraction, user data is copied into the new
 * version folder and the updater XML is rewritten with the new version added.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Net;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Modules.CheckVersion
{
    /// <summary>
    /// Controls are created once as fields and reused; every state change only switches their
    /// Visibility and replaces TipLab's content.
    /// </summary>
    public class CheckVersionWidget : Widget
    {
        /// <summary>
        /// Root panel of the widget, returned by CreateDefaultLayout.
        /// </summary>
        private DockPanel MainDock = new DockPanel();
        private Label TipLab = new Label();
        /// <summary>
        /// Every button starts Hidden and only SetBtnStatus reveals it. Cancel, Later and Know all
        /// share Cancel_Click, which closes the hosting window.
        /// </summary>
        private Button CancelBtn = new DialogButton { Content = "取消", Margin = new Thickness(20, 0, 20, 0), Visibility = Visibility.Hidden };
        private Button KonwBtn = new DialogButton { Content = "我知道了", Visibility = Visibility.Hidden, Margin = new Thickness(20, 0, 20, 0) };
        private Button LaterBtn = new DialogButton { Content = "稍后再说", Visibility = Visibility.Hidden, Margin = new Thickness(20, 0, 20, 0) };
        private Button LinkBtn = new OkButton { Content = "官网下载", Visibility = Visibility.Hidden, Margin = new Thickness(20, 0, 20, 0) };

        private Button UpdateBtn = new DialogButton { Content = "现在更新", Visibility = Visibility.Hidden, Margin = new Thickness(20, 0, 0, 0) };
        
        private Button ReStartBtn = new DialogButton { Content = "立即重启", Visibility = Visibility.Hidden, Margin = new Thickness(20, 0, 0, 0) };
        /// <summary>
        /// The Tag records which step failed, so TryAgain_Click can repeat it. While it still holds
        /// CheckStatus.None, a click does nothing.
        /// </summary>
        private Button TryAgainBtn = new DialogButton { Content = "再试一次", Visibility = Visibility.Hidden, Tag = CheckStatus.None, Margin = new Thickness(20, 0, 0, 0) };
        /// <summary>
        /// Shown only on the failure and update-success screens, as a second line of text beside
        /// the buttons.
        /// </summary>
        private TextBlock ResultBlock = new TextBlock { Margin = new Thickness(20,10,0,0),Visibility = System.Windows.Visibility.Hidden};
        /// <summary>
        /// Maximum is 100. The download fills it up to 90, and the final 100 is set only after the
        /// update succeeds.
        /// </summary>
        private ProgressBar UpdateProgressBar = new ProgressBar { Maximum = 100, Value = 0, Visibility = System.Windows.Visibility.Hidden,VerticalAlignment = System.Windows.VerticalAlignment.Center,Height = 25,Margin = new Thickness(10,0,10,0)};
        /// <summary>
        /// Placed in the same Grid cell as the progress bar, so the percentage text is drawn over
        /// the bar.
        /// </summary>
        private Label UpdateProgressLab = new Label { Margin = new Thickness(10,0,0,0),Visibility = System.Windows.Visibility.Hidden,VerticalAlignment = System.Windows.VerticalAlignment.Center,HorizontalAlignment = System.Windows.HorizontalAlignment.Center};


        /// <summary>
        /// Grandparent folder of the application base directory. The updater XML, the release XML,
        /// the cache folder and each version folder all live directly under it.
        /// </summary>
        private string RootDir = string.Empty;
        private string UpdaterFilePath = string.Empty;
        private string UpdaterBakFilePath = string.Empty;
        /// <summary>
        /// Taken from the updater XML's install_version node, or set to AppVersion when a fresh
        /// config is written. SetBtnStatus compares it with the remote version to detect a release
        /// that is already unpacked.
        /// </summary>
        private string InstallVersion = string.Empty;
        
        
        private string AppVersion = string.Empty;
        /// <summary>
        /// Set when a check succeeds. StartUpdate and MoveUserData use it to name the zip file and
        /// the target version folder.
        /// </summary>
        private string LatestReleaseVersion = string.Empty;

        /// <summary>
        /// Built-in feed addresses, used when the updater XML lacks the matching node or cannot be
        /// read. red_url is written into every config that MakeConnfig produces.
        /// </summary>
        private string release_url = "http://download.example/Version1/Standard/updater/latest_release.xml";
        private string experience_release_url = "http://download.example/Version1/experience/updater/latest_release.xml";
        private string win7release_url = "http://download.example/Version2/Standard/updater/latest_release.xml";
        private string win7experience_release_url = "http://download.example/Version2/experience/updater/latest_release.xml";
        private string red_url = "http://download.example/Version1/Standard/updater/red.xml";

        /// <summary>
        /// Holds the child values of updater/version_list. MoveUserData appends the new release
        /// without checking whether it is already listed, then writes the whole list back.
        /// </summary>
        private List<string> VersionList = new List<string>();
        
        /// <summary>
        /// Feed addresses as read from the updater XML. StartCheck uses only the two experience
        /// addresses; the standard ones are just written back when the config is regenerated.
        /// </summary>
        private string m_StanderReleaseUrl = string.Empty;
        private string m_ExperienceReleaseUrl = string.Empty;
        private string Win7m_StanderReleaseUrl = string.Empty;
        private string Win7m_ExperienceReleaseUrl = string.Empty;

        
        /// <summary>
        /// Local copy of the remote release XML. It is replaced on every check and then read for
        /// the version, the release notes, the download address and the MD5.
        /// </summary>
        private string LatestReleaseFilePath = string.Empty;
        private string ZipLoadFilePath = string.Empty;
        private string ZipLoadUrl = string.Empty;
        private string UsersXmlPath = "\\bin\\users.xml";
        private string UsersFolderPath = "\\bin\\users";
        /// <summary>
        /// Numbered release notes built on the new-version screen and shown again on the
        /// update-success screen.
        /// </summary>
        private string NewTip = string.Empty;
        private string OsName = string.Empty;
        
        /// <summary>
        /// Lock object for writes to IsStop. DownLoadProgress polls IsStop after every 1 KB chunk
        /// and returns false as soon as it is true.
        /// </summary>
        private object _sysobj = new object();

        private bool IsStop = false;
        /// <summary>
        /// Signature of SetProgressBar, used to marshal progress values from the download task to
        /// the UI thread.
        /// </summary>
        public delegate void ProgressBarsetter(double value);
        /// <summary>
        /// Order matters here: OsName and AppVersion are read first, then RootDir and the file
        /// paths are set, and only then is the updater XML loaded, because its fallback writes a
        /// config that uses all of them.
        /// </summary>
        public CheckVersionWidget(ViewableModule parent_module)
            : base(parent_module)
        {

            OsName = misc_helper.GetSystemName();
            
            AppVersion = Weldalio.Sdk.Misc.application.get_version();
            
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); 
            RootDir = dir.Parent.Parent.FullName;
            
            //RootDir = 根目录
            UpdaterFilePath = Path.Combine( RootDir + "\\" + "updater.xml" );
            UpdaterBakFilePath = Path.Combine(  RootDir + "\\" + "updater.xml.bak");
            // These paths must be set before GetVersionList runs. It reads UpdaterFilePath and, on
            // failure, writes both that file and the .bak copy.
            LatestReleaseFilePath = Path.Combine(  RootDir + "\\" +"latest_release.xml" );
            
            //取得版本号列表
            GetVersionList("updater/version_list", UpdaterFilePath);

            // UpdateBtn and ReStartBtn are replaced with OkButton instances here, before the
            // layout and the Click handlers below pick up whatever instance each field holds.
            UpdateBtn = new OkButton { Content = "现在更新" };
            UpdateBtn.Visibility = Visibility.Hidden;
            UpdateBtn.Margin = new Thickness(20, 0, 0, 0);

            ReStartBtn = new OkButton { Content = "立即重启" };
            ReStartBtn.Visibility = Visibility.Hidden;
            ReStartBtn.Margin = new Thickness(20, 0, 0, 0);

            //Tip 用于配制翻译Key
            ContentControlExtension.SetContentKey(CancelBtn, "CheckVersion.Cancel");
            ContentControlExtension.SetContentKey(KonwBtn, "CheckVersion.Konw");
            ContentControlExtension.SetContentKey(LaterBtn, "CheckVersion.Later");
            ContentControlExtension.SetContentKey(LinkBtn, "CheckVersion.Link");
            ContentControlExtension.SetContentKey(UpdateBtn, "CheckVersion.Update");
            ContentControlExtension.SetContentKey(ReStartBtn, "CheckVersion.ReStart");
            ContentControlExtension.SetContentKey(TryAgainBtn, "CheckVersion.TryAgain");

            //界面绘制
            WeldalioIconConst hevoicon = new WeldalioIconConst("DrawingGroup.Updateing");
            // Top area: the update icon docked on the right, and TipLab showing the title and text
            // built by MakeTopTipContent.
            DockPanel topPannel = new DockPanel { MinHeight = 180 };
            Label contentLabel = new Label { Width = 120, Height = 180, Content = hevoicon, Margin = new Thickness(0, 0, 30, 0), VerticalContentAlignment = System.Windows.VerticalAlignment.Center};
            topPannel.AddChild(contentLabel, Dock.Right);
            topPannel.AddChild(TipLab, Dock.Right);

            DockPanel BottomPannel = new DockPanel();
            
            // All buttons share one row. Because hidden buttons use Visibility.Hidden rather than
            // Collapsed, they keep their space and the row height does not change between states.
            DockPanel tmpDockPanel = new DockPanel { VerticalAlignment = System.Windows.VerticalAlignment.Bottom, Margin = new Thickness(0, 0, 0, 10) };
            tmpDockPanel.AddChild(CancelBtn, Dock.Right);
            tmpDockPanel.AddChild(KonwBtn, Dock.Right);
            tmpDockPanel.AddChild(LaterBtn, Dock.Right);
            tmpDockPanel.AddChild(LinkBtn, Dock.Right);
            tmpDockPanel.AddChild(UpdateBtn, Dock.Left);
            tmpDockPanel.AddChild(ReStartBtn, Dock.Left);
            tmpDockPanel.AddChild(TryAgainBtn, Dock.Left);

            BottomPannel.AddChild(tmpDockPanel, Dock.Right);
            BottomPannel.AddChild(ResultBlock, Dock.Left);

            // The bar and its label sit in a single Grid cell; the label is added second, so it is
            // drawn on top.
            Grid updateProgressGrid = new Grid();
            DockPanel progressDockPanel = new DockPanel { VerticalAlignment = System.Windows.VerticalAlignment.Center };
            updateProgressGrid.Children.Add(UpdateProgressBar);
            updateProgressGrid.Children.Add(UpdateProgressLab);
            BottomPannel.AddChild(updateProgressGrid, Dock.Top);

            MainDock.AddChild(topPannel, Dock.Top);
            MainDock.AddChild(BottomPannel, Dock.Top);

            // Fixed width with a minimum height, so the dialog keeps its size while TipLab's
            // content changes.
            this.Padding = new Thickness(10);
            this.Width = 480;
            this.MinHeight = 260;
            

            // Cancel, Later and Know all just close the window, since none of them needs any
            // cleanup.
            CancelBtn.Click += new RoutedEventHandler(Cancel_Click);
            LaterBtn.Click += new RoutedEventHandler(Cancel_Click);
            KonwBtn.Click += new RoutedEventHandler(Cancel_Click);
            TryAgainBtn.Click += new RoutedEventHandler(TryAgain_Click);
            LinkBtn.Click += new RoutedEventHandler(Link_Click);
            UpdateBtn.Click += new RoutedEventHandler(Update_Click);
            ReStartBtn.Click += new RoutedEventHandler(ReStart_Click);

            SetBackgroundKey("Brush.Control");
        }

        /// <summary>
        /// Builds a new panel on each call: a bold title, wrapped body text, and a busy indicator
        /// whose visibility is set by vis. Only the CheckStart screen passes Visible, so the
        /// spinner appears while the check is running.
        /// </summary>
        private object MakeTopTipContent(string title, string text, System.Windows.Visibility vis = System.Windows.Visibility.Collapsed) {
            const int left_margin = 30;

            DockPanel mpanel = new DockPanel();

            Label titlelabel = new Label();
            titlelabel.FontWeight = FontWeights.Bold;
            titlelabel.SetFontSizeKey("FontSize.Biggest");
            titlelabel.Content = title;
            titlelabel.Margin = new Thickness( left_margin, 0, 0, 0);

            TextBlock textBlock = new TextBlock();
            textBlock.Text = text;
            textBlock.Margin = new Thickness(left_margin, 10, 0, 0);
            textBlock.TextWrapping = System.Windows.TextWrapping.Wrap;

            Label busybox = new Label();
            busybox.Visibility = vis;
            busybox.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            busybox.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            BusyBox box = new BusyBox();
            box.Margin = new Thickness(20);
            box.Width = 50;
            box.Height = 50;

            box.Content = new WeldalioIcon("Wait");

            box.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            busybox.Content = box;

            mpanel.AddChild(titlelabel, Dock.Top);
            mpanel.AddChild(textBlock, Dock.Top);
            mpanel.AddChild(busybox, Dock.Top);

            return mpanel;
        }

        /// <summary>
        /// Finds the WeldalioWindow from the clicked button's logical parents. If the widget is not
        /// hosted in such a window, the null-conditional call makes this a no-op.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            WeldalioWindow hw = Helpers.get_nearest_logical_parent_with_type<WeldalioWindow>(sender as DependencyObject);

            hw?.Close();
        }

        /// <summary>
        /// Enables or disables the hosting window's close button. StartUpdate disables it while
        /// verifying and extracting, and enables it again before showing the result. Nothing
        /// happens if there is no parent window.
        /// </summary>
        private void SetCloseBtn(bool flag)
        {
           WeldalioWindow window = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
           if (window != null)
           {
               window.CloseButton.IsEnabled = flag;
           }
        }

        /// <summary>
        /// Reads the status that SetBtnStatus stored in the button's Tag. CheckFailed re-runs the
        /// check, UpdateFailed re-runs the update, and any other value is ignored.
        /// </summary>
        private void TryAgain_Click(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            CheckStatus status = (CheckStatus)btn.Tag;
            if (status.Equals(CheckStatus.CheckFailed))
            {
                StartCheck();
            }
            else if (status.Equals(CheckStatus.UpdateFailed))
            {
                StartUpdate();
            }

        }
        
        /// <summary>
        /// Opens a fixed web page in the browser; it is offered on the failure screen and on the
        /// full-installer screen.
        /// </summary>
        private void Link_Click(object sender, EventArgs e)
        {
            ExplorerHelper.OpenHttp("http://activity.example/html/xb/160809/index.html");
            return;
        }

        /// <summary>
        /// Restarts the application through the SDK helper, passing RootDir.
        /// </summary>
        private void ReStart_Click(object sender, EventArgs e) {
            
            //ReStart
            Weldalio.Sdk.Util.AppHelpers.ReStart(RootDir);
        }
        
        private void Update_Click(object sender, EventArgs e)
        {
            StartUpdate();
            
        }

        #region Http下载文件
        /// <summary>
        /// Downloads Url to the path in to, using 1 KB reads. Any existing target file is deleted
        /// first, so stale content cannot survive a failed check. Any exception closes the streams
        /// and returns false; a partly written file may remain. Used only for the release XML, so
        /// it does not watch IsStop and reports no progress.
        /// </summary>
        private bool HttppDownloadFile(string Url, string to)
        {
            bool b;
            Stream stream = null;
            FileStream fileStream = null;
            try
            {
                if (System.IO.File.Exists(to))
                {
                    System.IO.File.Delete(to);
                }


                HttpWebRequest myRequest1 = WebRequest.Create(@Url) as HttpWebRequest;
                HttpWebResponse myResponse1 = myRequest1.GetResponse() as HttpWebResponse;

                stream = myResponse1.GetResponseStream();
                fileStream = new FileStream(to, FileMode.Create);

                byte[] bufferFile = new byte[1024];
                int read = stream.Read(bufferFile, 0, bufferFile.Length);
                while (read > 0)
                {
                    fileStream.Write(bufferFile, 0, read);
                    read = stream.Read(bufferFile, 0, bufferFile.Length);
                }
            }
            catch (Exception ex)
            {
                if (stream != null) stream.Close();
                if (fileStream != null) fileStream.Close();
                return false;
            }

            b = true;

            if (stream != null) stream.Close();
            if (fileStream != null) fileStream.Close();

            return b;
        }
        #endregion
        /// <summary>
        /// Same download loop, but it reports progress scaled to MaxValue and stops when IsStop is
        /// set. Example: with MaxValue 90, a TotalLength of 2,000,000 and a NowLength of 1,000,000,
        /// long arithmetic gives 90*1,000,000/2,000,000 = 45. When the server sends no length,
        /// ContentLength is -1 and no progress is posted. Exceptions are logged and return false.
        /// </summary>
        private bool DownLoadProgress(string Url, string to, int MaxValue)
        {
            Stream stream = null;
            bool b;
            FileStream fileStream = null;
            try
            {
                if (System.IO.File.Exists(to))
                {
                    System.IO.File.Delete(to);
                }


                HttpWebRequest myRequest1 = WebRequest.Create(@Url) as HttpWebRequest;
                HttpWebResponse myResponse1 = myRequest1.GetResponse() as HttpWebResponse;

                stream = myResponse1.GetResponseStream();

                long TotalLength = myResponse1.ContentLength;

                fileStream = new FileStream(to, FileMode.Create);

                byte[] bufferFile = new byte[1024];
                long NowLength = 0;
                double ProgressValue = 0;

                int read = stream.Read(bufferFile, 0, bufferFile.Length);
                while (read > 0)
                {
                    // A stop request closes both streams and returns false without logging.
                    // StartUpdate then treats the update as failed.
                    if (IsStop)
                    {
                        if (stream != null) stream.Close();
                        if (fileStream != null) fileStream.Close();
                        return false;
                    }
                    fileStream.Write(bufferFile, 0, read);
                    NowLength += read;
                    if (TotalLength > 0)
                    {
                        ProgressValue = MaxValue * NowLength / TotalLength;
                        //调用委托，设置ProgressBar的Value属性

                        UpdateProgressBar.Dispatcher.BeginInvoke(new ProgressBarsetter(SetProgressBar), ProgressValue);
                    }

                    read = stream.Read(bufferFile, 0, bufferFile.Length);
                }
            }
            catch (Exception ex)
            {
                if (stream != null) stream.Close();
                if (fileStream != null) fileStream.Close();
                logger.output(ex.ToString());
                return false;
            }

            b = true;

            if (stream != null) stream.Close();
            if (fileStream != null) fileStream.Close();

            return b;
        }

        public override Weldalio.Sdk.ModuleModel.WidgetLayout CreateDefaultLayout()
        {
            var result = new Weldalio.Sdk.ModuleModel.WidgetLayout()
            {
                Content = MainDock
            };
            return result;

        }
        
        /// <summary>
        /// Switches the dialog to the screen for status, setting every button and progress part
        /// explicitly. It touches controls, so calls from worker tasks are routed through
        /// Dispatcher.BeginInvoke. Some branches call it again with a different status.
        /// </summary>
        private void SetBtnStatus(CheckStatus status)
        {
            //初始化界面
            if (status.Equals(CheckStatus.CheckStart))
            {
                CancelBtn.Visibility = Visibility.Visible;
                KonwBtn.Visibility = Visibility.Hidden;
                LaterBtn.Visibility = Visibility.Hidden;
                LinkBtn.Visibility = Visibility.Hidden;
                UpdateBtn.Visibility = Visibility.Hidden;
                ReStartBtn.Visibility = Visibility.Hidden;
                TryAgainBtn.Visibility = Visibility.Hidden;
                UpdateProgressLab.Visibility = Visibility.Hidden;
                UpdateProgressBar.Visibility = Visibility.Hidden;
                ResultBlock.Visibility = System.Windows.Visibility.Hidden;
                TipLab.Content = MakeTopTipContent("欢迎使用远航版在线更新", "正在检查更新，请耐心等待...",System.Windows.Visibility.Visible);
            }
            else if (status.Equals(CheckStatus.CheckSucess))
            {
                // An empty result (release file missing, unreadable, or lacking the node) is
                // treated as a failed check, which sets the TryAgain Tag to CheckFailed.
                LatestReleaseVersion = GetLatestReleaseInfo(LatestReleaseFilePath, "weldalio/release/latest_version");
                if (string.IsNullOrEmpty(LatestReleaseVersion))
                {
                    SetBtnStatus(CheckStatus.CheckFailed);
                    return;
                }
                // A positive result from compare_version leads to the new-version screens; any
                // other result leads to the "no update needed" screen with only the Know button.
                if (Weldalio.Sdk.Misc.application.compare_version(LatestReleaseVersion, AppVersion) > 0)
                {
                    // The release notes are numbered in order; for example, entries A and B give
                    // "1.A", "2.B", each followed by a line break.
                    List<string> Latestnodes = GetLatestReleaseNodes(LatestReleaseFilePath, "weldalio/release/latest_infos");
                    NewTip = string.Empty;
                    int index = 1;
                    foreach (string str in Latestnodes)
                    {
                        NewTip = NewTip + index.ToString() + "." + str + "\r\n";
                        index++;
                    }
                    
                    logger.output( "IsLatestNetVersion=" + NetHelper.instance.IsLatestNetVersion.ToString());
                    if (IsWin7Above() && Weldalio.Sdk.Misc.application.compare_version(LatestReleaseVersion, "5.6.0.0") >= 0 && (!NetHelper.instance.IsLatestNetVersion))
                    {
                        CancelBtn.Visibility = Visibility.Hidden;
                        KonwBtn.Visibility = Visibility.Hidden;
                        LaterBtn.Visibility = Visibility.Visible;
                        LinkBtn.Visibility = Visibility.Visible;
                        UpdateBtn.Visibility = Visibility.Hidden;
                        ReStartBtn.Visibility = Visibility.Hidden;
                        TryAgainBtn.Visibility = Visibility.Hidden;
                        UpdateProgressLab.Visibility = Visibility.Hidden;
                        UpdateProgressBar.Visibility = Visibility.Hidden;
                        ResultBlock.Visibility = System.Windows.Visibility.Hidden;
                        TipLab.Content = MakeTopTipContent("发现新版本  " + LatestReleaseVersion, "新版本对重要组件进行了升级，需要重新下载完整安装包，并进行安装。",System.Windows.Visibility.Collapsed);

                    }
                    else
                    {


                        if (Weldalio.Sdk.Misc.application.compare_version(LatestReleaseVersion, InstallVersion) > 0)
                        {
                            CancelBtn.Visibility = Visibility.Hidden;
                            KonwBtn.Visibility = Visibility.Hidden;
                            LaterBtn.Visibility = Visibility.Visible;
                            LinkBtn.Visibility = Visibility.Hidden;
                            UpdateBtn.Visibility = Visibility.Visible;
                            ReStartBtn.Visibility = Visibility.Hidden;
                            TryAgainBtn.Visibility = Visibility.Hidden;
                            UpdateProgressLab.Visibility = Visibility.Hidden;
                            UpdateProgressBar.Visibility = Visibility.Hidden;
                            ResultBlock.Visibility = System.Windows.Visibility.Hidden;
                            TipLab.Content = MakeTopTipContent("发现新版本  " + LatestReleaseVersion, NewTip,System.Windows.Visibility.Collapsed);

                        }
                        else
                        {
                            SetBtnStatus(CheckStatus.UpdateSucess);
                        }
                    }



                }
                else
                {
                    CancelBtn.Visibility = Visibility.Hidden;
                    KonwBtn.Visibility = Visibility.Visible;
                    LaterBtn.Visibility = Visibility.Hidden;
                    LinkBtn.Visibility = Visibility.Hidden;
                    UpdateBtn.Visibility = Visibility.Hidden;
                    ReStartBtn.Visibility = Visibility.Hidden;
                    TryAgainBtn.Visibility = Visibility.Hidden;
                    UpdateProgressLab.Visibility = Visibility.Hidden;
                    UpdateProgressBar.Visibility = Visibility.Hidden;
                    ResultBlock.Visibility = System.Windows.Visibility.Hidden;
                    TipLab.Content = MakeTopTipContent("无需更新", string.Format("当前已是最新版本{0}，无需更新",AppVersion),System.Windows.Visibility.Collapsed);
                }
            }
            else if (status.Equals(CheckStatus.CheckFailed) || status.Equals(CheckStatus.UpdateFailed))
            {
                CancelBtn.Visibility = Visibility.Hidden;
                KonwBtn.Visibility = Visibility.Hidden;
                LaterBtn.Visibility = Visibility.Hidden;
                LinkBtn.Visibility = Visibility.Visible;
                UpdateBtn.Visibility = Visibility.Hidden;
                ReStartBtn.Visibility = Visibility.Hidden;
                TryAgainBtn.Visibility = Visibility.Visible;
                ResultBlock.Visibility = System.Windows.Visibility.Visible;
                UpdateProgressLab.Visibility = Visibility.Hidden;
                UpdateProgressBar.Visibility = Visibility.Hidden;
                TryAgainBtn.Tag = status;
                TipLab.Content = MakeTopTipContent("更新失败了", "软件更新失败",System.Windows.Visibility.Collapsed);
                ResultBlock.Text = "请重新尝试或前往官网下载";

            }
            else if (status.Equals(CheckStatus.Updateing))
            {
                CancelBtn.Visibility = Visibility.Hidden;
                KonwBtn.Visibility = Visibility.Hidden;
                LaterBtn.Visibility = Visibility.Hidden;
                LinkBtn.Visibility = Visibility.Hidden;
                UpdateBtn.Visibility = Visibility.Hidden;
                ReStartBtn.Visibility = Visibility.Hidden;
                TryAgainBtn.Visibility = Visibility.Hidden;
                ResultBlock.Visibility = System.Windows.Visibility.Hidden;
                UpdateProgressBar.Value = 0;
                UpdateProgressLab.Visibility = Visibility.Visible;
                UpdateProgressBar.Visibility = Visibility.Visible;
                TipLab.Content = MakeTopTipContent("正在更新", string.Format("正在更新最新版本{0}，请耐心等待...", LatestReleaseVersion),System.Windows.Visibility.Collapsed);
                ResultBlock.Text = "";
            }
            else if (status.Equals(CheckStatus.UpdateSucess))
            {
                CancelBtn.Visibility = Visibility.Hidden;
                KonwBtn.Visibility = Visibility.Hidden;
                LaterBtn.Visibility = Visibility.Visible;
                LinkBtn.Visibility = Visibility.Hidden;
                UpdateBtn.Visibility = Visibility.Hidden;
                ReStartBtn.Visibility = Visibility.Visible;
                TryAgainBtn.Visibility = Visibility.Hidden;
                ResultBlock.Visibility = System.Windows.Visibility.Visible;
                UpdateProgressBar.Value = 0;
                UpdateProgressLab.Visibility = Visibility.Hidden;
                UpdateProgressBar.Visibility = Visibility.Hidden;
                ResultBlock.Text = "重新启动后，即可体验最新版本";
                CancelBtn.Visibility = Visibility.Hidden;
                TipLab.Content = MakeTopTipContent("更新成功", "新版本特性：\r\n" + NewTip,System.Windows.Visibility.Collapsed);
            }
        }

        

        #region 检查最新版本

        

        /// <summary>
        /// Shows the checking screen, then downloads the release XML on a pool task, using the
        /// older-OS or newer-OS experience feed chosen by IsWin7Above. The outcome is posted back
        /// to the UI thread.
        /// </summary>
        private void StartCheck()
        {
            SetBtnStatus(CheckStatus.CheckStart);

            Task.Factory.StartNew(() =>
            {
                var sucess = HttppDownloadFile(IsWin7Above() ? Win7m_ExperienceReleaseUrl : m_ExperienceReleaseUrl, LatestReleaseFilePath);
                this.Dispatcher.BeginInvoke((Action)(() =>//Dispatcher消息队列的请求
                {
                    if (sucess)
                    {
                        SetBtnStatus(CheckStatus.CheckSucess);
                    }
                    else
                    {
                        SetBtnStatus(CheckStatus.CheckFailed);
                    }
                }));


            });
        }

        #endregion

        #region update
        /// <summary>
        /// Runs an update from the release file saved by the last check. The download, MD5 check,
        /// extraction and user-data copy all run on a pool task, and only the final screen change
        /// returns to the UI thread.
        /// </summary>
        private void StartUpdate()
        {

            SetBtnStatus(CheckStatus.Updateing);

            //下载新版本
            string ToPath = Path.Combine(RootDir + "\\" + "cache");
            // CreateDirectory deletes an existing cache folder, so only the current zip is ever
            // present in it.
            CreateDirectory(ToPath);

            ZipLoadFilePath = Path.Combine(ToPath + "\\" + LatestReleaseVersion + ".zip");
            string UpdatePath = Path.Combine(RootDir + "\\" + LatestReleaseVersion);

            //Url 需要取得当前操作系统版本


            string url = IsWin7Above() ? "weldalio/release/win7download_experience_url" : "weldalio/release/download_experience_url";
            //Load Zip
            ZipLoadUrl = GetLatestReleaseInfo(LatestReleaseFilePath, url);

            Task.Factory.StartNew(() =>
            {
                //下载新文件
                var sucess = false;
                // The download fills the bar only up to 90; SetProgressBar(100) is called only
                // after extraction and the user-data copy succeed.
                var DownLoadSucess = DownLoadProgress(ZipLoadUrl, ZipLoadFilePath, 90);
                string SourceMD5 = GetLatestReleaseInfo(LatestReleaseFilePath, "weldalio/release/md5");
                // Posted after the download returns, so the close button is disabled during MD5
                // verification and extraction.
                this.Dispatcher.BeginInvoke((Action)(() =>//Dispatcher消息队列的请求
                {
                    //禁用窗体关闭按钮
                    SetCloseBtn(false);
                }));
                string CalcMD5 = "";
                if (DownLoadSucess)
                {
                    CalcMD5 = misc_helper.CalcMD5(ZipLoadFilePath);
                }
                else
                { logger.output("下载失败"); }


                // The check is an exact string comparison, so the md5 node must match CalcMD5's
                // format, including letter case. A failed download leaves CalcMD5 empty, so this
                // mismatch is logged as well.
                if (SourceMD5 != CalcMD5)
                {
                    logger.output("md5匹配失败,SourceMD5=" + SourceMD5.ToString() + "calcmd5=" + CalcMD5.ToString());

                }
                if (DownLoadSucess && SourceMD5 == CalcMD5)
                {
                    // An existing folder for this version is deleted and recreated empty before
                    // the zip is extracted into it.
                    CreateDirectory(UpdatePath);
                    // 解压文件
                    if (Helpers.Extract_all(UpdatePath, ZipLoadFilePath))
                    {

                        // Runs only after a successful extraction. It copies user data into the
                        // new folder and rewrites the updater XML so that install_version names
                        // the new release.
                        MoveUserData();

                        sucess = true;
                    }
                    else
                    {
                        logger.output("解压失败");
                    }

                }
                this.Dispatcher.BeginInvoke((Action)(() =>//Dispatcher消息队列的请求
                {
                    //启用窗体关闭按钮
                    SetCloseBtn(true);
                    if (sucess)
                    {
                        SetProgressBar(100);
                        SetBtnStatus(CheckStatus.UpdateSucess);
                    }
                    else
                    {
                        //更新失败时，删除目录
                        if (System.IO.Directory.Exists(UpdatePath))
                        {
                            System.IO.Directory.Delete(UpdatePath, true);
                        }

                        SetBtnStatus(CheckStatus.UpdateFailed);
                    }

                }));


            });


        }

        private void MoveUserData()
        {
            string source_path0 = Path.Combine(RootDir + "\\" + AppVersion + UsersXmlPath);
            string temp_path0 = Path.Combine(RootDir + "\\" + LatestReleaseVersion + UsersXmlPath);

            misc_helper.FileCopy(source_path0, temp_path0);
            string source_path1 = Path.Combine(RootDir + "\\" + AppVersion + UsersFolderPath);
            string temp_path1 = Path.Combine(RootDir + "\\" + LatestReleaseVersion + UsersFolderPath);

            misc_helper.FileCopy(source_path1, temp_path1);

            VersionList.Add(LatestReleaseVersion);

            MakeConnfig(UpdaterFilePath, LatestReleaseVersion,m_StanderReleaseUrl,m_ExperienceReleaseUrl,Win7m_StanderReleaseUrl,Win7m_ExperienceReleaseUrl, VersionList);
        }


        #endregion

        #region document read
        /// <summary>
        /// Must run on the UI thread. A value of 45 shows 45 on the bar and a label ending in
        /// "45%".
        /// </summary>
        private void SetProgressBar(double value)
        {
            UpdateProgressBar.Value = value;
            UpdateProgressLab.Content = "正在更新......" + value + "%";
        }

        //获取最新文件指定信息
        private String GetLatestReleaseInfo(string FilePath, string key)
        {
            // Returns the InnerText of the first node matching the XPath key. It returns an empty
            // string when the file is missing or cannot be parsed, or when nothing matches. Errors
            // are logged, not thrown. Setting XmlResolver to null stops external resources from
            // being fetched while loading.
            var node_text = string.Empty;

            try
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(FilePath);
                XmlNode node = document.SelectSingleNode(key);

                if (node != null)
                {

                    node_text = node.InnerText;
                }

            }
            catch (Exception ex)
            { logger.output(ex.ToString()); }


            return node_text;
        }

        //获取最新文件的信息
        private List<string> GetLatestReleaseNodes(string FilePath, string key)
        {
            //循环取得多个值
            List<string> content = new List<string>();
            // Collects the content attribute of each child of the node matching key, in document
            // order. Any failure, including a child without that attribute, gives an empty list. A
            // missing node also gives an empty list.
            try
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(FilePath);

                XmlNode node = document.SelectSingleNode(key);

                if (node != null)
                {
                    foreach (XmlNode cnode in node.ChildNodes)
                    {
                        XmlNode new_node = (XmlNode)cnode;
                        XmlAttribute attr = new_node.Attributes["content"];
                        content.Add(attr.Value);
                    }

                }
            }
            catch (Exception ex)
            {
                content.Clear();
                return content;
            }
            return content;
        }



        /// <summary>
        /// Fills VersionList, InstallVersion and the four feed addresses from the updater XML at
        /// path. If the version_list, release_url or install_version node is missing, the resulting
        /// exception sends control to MakeNewConfing, which clears any versions already added.
        /// </summary>
        private void GetVersionList(string key, string path)
        {
            List<string> content = new List<string>();
            try
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(path);

                XmlNode node = document.SelectSingleNode(key);

                //取得普通版下载地址和体验版下载地址
                XmlNode install_version_node = document.SelectSingleNode("updater/install_version");
                XmlNode release_url_node = document.SelectSingleNode("updater/release_url");
                XmlNode experience_release_url_node = document.SelectSingleNode("updater/experience_release_url");
                XmlNode win7_release_url_node = document.SelectSingleNode("updater/win7release_url");
                XmlNode win7_experience_release_url_node = document.SelectSingleNode("updater/win7experience_release_url");

                foreach (XmlNode cnode in node.ChildNodes)
                {
                    XmlNode new_node = (XmlNode)cnode;
                    VersionList.Add(new_node.InnerText);
                }

                m_StanderReleaseUrl = release_url_node.InnerText;
                InstallVersion = install_version_node.InnerText;
                if (experience_release_url_node != null)
                {
                    m_ExperienceReleaseUrl = experience_release_url_node.InnerText;
                }
                else
                {
                    // Without an experience node, the standard address read from the file is also
                    // replaced by the built-in one, so both addresses come from the same built-in
                    // set.
                    m_ExperienceReleaseUrl = experience_release_url;
                    m_StanderReleaseUrl = release_url;
                }

                if (win7_release_url_node != null)
                {
                    Win7m_StanderReleaseUrl = win7_release_url_node.InnerText;
                }
                else
                {
                    Win7m_StanderReleaseUrl = win7release_url;
                }

                if (win7_experience_release_url_node != null)
                {
                    Win7m_ExperienceReleaseUrl = win7_experience_release_url_node.InnerText;
                }
                else
                {
                    Win7m_ExperienceReleaseUrl = win7experience_release_url;
                }


            }
            catch (Exception ex)
            {
                // Any read failure replaces the config with one built from the running version and
                // the built-in addresses.
                MakeNewConfing(path);
            }

        }

        //创建新的升级配置文件
        private void MakeNewConfing(string path)
        {

            // Treats the running version as the installed one and as the only known version.
            // MakeConnfig then writes this state to path and to the backup file.
            InstallVersion = AppVersion;
            m_StanderReleaseUrl = release_url;
            m_ExperienceReleaseUrl = experience_release_url;
            Win7m_StanderReleaseUrl = win7release_url;
            Win7m_ExperienceReleaseUrl = win7experience_release_url;
            VersionList.Clear();
            VersionList.Add(AppVersion);
            MakeConnfig(path, AppVersion, m_StanderReleaseUrl, m_ExperienceReleaseUrl,Win7m_StanderReleaseUrl,Win7m_ExperienceReleaseUrl, VersionList);
        }


        //创建配置文件
        public void MakeConnfig(string path, string InstallVer, string StanderReleaseUrl, string ExperienceReleaseUrl, string Win7StanderReleaseUrl, string Win7ExperienceReleaseUrl, List<string> verlist)
        {


            // Writes the complete updater XML, replacing the file at path. Its declaration names
            // GBK, and the root element is updater. latest_version, install_version and
            // current_version all receive InstallVer, and red_url always comes from the built-in
            // field.
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "GBK", ""));
            XmlElement root = document.CreateElement("updater");
            document.AppendChild(root);



            //创建元素节点

            //内容开始
            XmlElement key_element = document.CreateElement("release_url");
            key_element.InnerText = StanderReleaseUrl;
            root.AppendChild(key_element);

            key_element = document.CreateElement("experience_release_url");
            key_element.InnerText = ExperienceReleaseUrl;
            root.AppendChild(key_element);

            key_element = document.CreateElement("win7release_url");
            key_element.InnerText = Win7StanderReleaseUrl;
            root.AppendChild(key_element);

            key_element = document.CreateElement("win7experience_release_url");
            key_element.InnerText = Win7ExperienceReleaseUrl;
            root.AppendChild(key_element);

            key_element = document.CreateElement("red_url");
            key_element.InnerText = red_url;
            root.AppendChild(key_element);


            key_element = document.CreateElement("latest_version");
            key_element.InnerText = InstallVer;
            root.AppendChild(key_element);

            key_element = document.CreateElement("install_version");
            key_element.InnerText = InstallVer;
            root.AppendChild(key_element);

            key_element = document.CreateElement("current_version");
            key_element.InnerText = InstallVer;
            root.AppendChild(key_element);

            //版本列表
            XmlElement vlist = document.CreateElement("version_list");
            root.AppendChild(vlist);
            // One version element is written per list entry, in list order, including any
            // duplicates.
            foreach (string str in verlist)
            {
                XmlElement ver = document.CreateElement("version");
                ver.InnerText = str;
                vlist.AppendChild(ver);
            }
            //内容结束

            document.Save(path);

            // The backup always goes to UpdaterBakFilePath, whatever path was passed in.
            misc_helper.FileCopy(path, UpdaterBakFilePath);

        }

        #endregion

        #region util

        /// <summary>
        /// Always leaves an empty folder: any existing folder at dir is deleted with all its
        /// contents, then created again. Errors are only logged, so callers continue even if the
        /// folder could not be created.
        /// </summary>
        private void CreateDirectory(string dir)
        {
            try
            {
                if (System.IO.Directory.Exists(dir))
                {
                    System.IO.Directory.Delete(dir, true);
                }
                System.IO.Directory.CreateDirectory(dir);
            }
            catch (Exception ex)
            {
                logger.output(ex.ToString());
            }
        }

           
        
        #endregion
        
        
        /// <summary>
        /// 判断操作系统是否比Windows 7 Sp0更新
        /// </summary>
        /// <returns></returns>
        private bool IsWin7Above()
        {
            // Only these three exact names count as older systems. Any other value, including an
            // empty or unrecognized name, is treated as newer and selects the newer-OS feeds and
            // download address.
            if (OsName == "Microsoft Windows XP" || OsName == "Microsoft Windows Vista" || OsName == "Microsoft Windows 7 Sp0")
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        
        /// <summary>
        /// The market has no bearing on the update check, so this is left empty.
        /// </summary>
        public override void MarketChanged(string market)
        {
           
        }

        public override void StartDataFeed()
        {
            // The check download does not poll IsStop, so clearing the flag after starting it is
            // enough for a later StartUpdate download to run.
            StartCheck();
            lock (_sysobj)
            {
                IsStop = false;
            }
        }

        /// <summary>
        /// Sets IsStop so a running DownLoadProgress returns false at its next chunk. StartUpdate
        /// then removes the new folder and shows the update-failed screen.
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
