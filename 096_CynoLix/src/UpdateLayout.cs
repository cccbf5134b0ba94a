/*
 * Runs a self-update inside a WPF user control. It reads base64-encoded update info and target
 * directories from the command line, builds a three-page tab UI (in progress, success, failure),
 * and starts the update when the control is loaded. The worker thread uses 7z.exe to extract the
 * install archive and a core archive into a per-version cache folder, copies user data into that
 * new build, and kills processes running from the install directory. It then swaps the live bin
 * and transaction folders with backups through shell move operations, and rolls back if either
 * swap fails. A 50 ms timer and a final loop share a percentage counter that drives the progress
 * bar. The outcome then selects the result page and sends telemetry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Text;
using System.Text.Json;
using Path = System.IO.Path;

namespace CynoLix
{
    // 单个软件更新处理页面
    public class UpdateLayout : UserControl
    {
        /// <summary>
        /// Only subscribes to Loaded. The update started there reads _userBinDir and _cmdArgs, and
        /// only InitData sets them, so callers reach a working update through the args overload
        /// below.
        /// </summary>
        public UpdateLayout()
        {
            Loaded += UpdateLayout_Loaded;
        }

        /// <summary>
        /// InitData must run before InitLayou because the updating and success pages read
        /// _info.UpdateDescription while they are being built.
        /// </summary>
        public UpdateLayout(string[] args) : this()
        {
            InitData(args);
            InitTheme();
            InitLayou();
        }

        /// <summary>
        /// Hides the host window from the taskbar while the update runs. StartUpdateAsync shows it
        /// again in its finally block, whatever the outcome.
        /// </summary>
        private async void UpdateLayout_Loaded(object sender, RoutedEventArgs e)
        {
            ShowWindowInTaskbar(false);
            await StartUpdateAsync();
        }

        /// <summary>
        /// Sets up the log under temp\&lt;product id&gt;\&lt;exe version&gt; and logs every
        /// key/value pair. RunMode, UserBinDir, HistoryVersion and UpdateValue must all be present,
        /// and UserBinDir must exist on disk.
        /// </summary>
        private void InitData(string[] args)
        {
            Helps.InitLoger(Path.Combine(Path.GetTempPath(), ProductInfo.Current.ProductId, Helps.GetExeVersion()), "UpdateLoggerC#.txt");
            Helps.OutPut("********C# UpdateLayout 部分********");
            _cmdArgs = new CommandLineArgs(args);
            foreach (var item in _cmdArgs.Keys)
            {
                Helps.OutPut("args:" + item + "=" + _cmdArgs[item]);
            }
            if (!_cmdArgs.ContainsKey("RunMode") ||
                !_cmdArgs.ContainsKey("UserBinDir") ||
                !_cmdArgs.ContainsKey("HistoryVersion") ||
                !_cmdArgs.ContainsKey("UpdateValue") ||
                !Directory.Exists(_cmdArgs["UserBinDir"]))
            {
                // On bad arguments a modal dialog is shown, and the process exits with code 0 once
                // the dialog closes, so nothing after this runs.
                Helps.OutPut("CommandLineArgs参数错误");
                var messageBox = new WeldalioMessageBox("更新", "命令行参数错误！");
                messageBox.ShowDialog();
                Environment.Exit(0);
            }
            _cmdArgs = new CommandLineArgs(args);
            // The timer only starts in UpdateAsync, so hooking Elapsed here does not yet move the
            // progress bar.
            _updateTime.Elapsed += UpdateTimer_Elapsed;
            _userBinDir = _cmdArgs["UserBinDir"];
            // The transaction folder is a sibling of the bin folder: for UserBinDir C:\App\bin it
            // becomes C:\App\transaction.
            string? parentDir = Directory.GetParent(_userBinDir)?.FullName;
            _userTransactionDir = Path.Combine(parentDir, $"transaction");
            Helps.OutPut("_userTransactionDir=" + _userTransactionDir);
            Helps.CurrentUserId = _cmdArgs["UserId"];
            // UpdateValue carries UTF-8 text encoded as base64. A value that is not valid base64
            // makes Convert.FromBase64String throw here, before the UI exists.
            var buffer = Convert.FromBase64String(_cmdArgs["UpdateValue"]);
            string update = Encoding.UTF8.GetString(buffer);
            Helps.OutPut("updatevalue=" + update);
            _info = new UpdateInfo(update);
        }
        /// <summary>
        /// Replaces the whole application resource dictionary, dropping any resources set earlier.
        /// It merges four theme dictionaries from this assembly plus an empty one. Keys such as
        /// DrawingGroup.Updateing and the BrushKeys values used later resolve from these. When
        /// merged dictionaries share a key, the later one wins.
        /// </summary>
        internal static void InitTheme()
        {
            var msStylesSkin = new ResourceDictionary { Source = new Uri("pack://Application:,,,/CynoLix;component/Themes/InstallStyles.xaml") };
            var msStylesColors = new ResourceDictionary { Source = new Uri("pack://Application:,,,/CynoLix;component/Themes/ColorGray.xaml") };
            var msStylesDrawings = new ResourceDictionary { Source = new Uri("pack://Application:,,,/CynoLix;component/Themes/InstallDrawings.xaml") };
            var msStylesControls = new ResourceDictionary { Source = new Uri("pack://Application:,,,/CynoLix;component/Themes/InstallModuleStyles.xaml") };

            Application.Current.Resources = new ResourceDictionary
            {
                MergedDictionaries =
                {
                    msStylesSkin,
                    msStylesColors,
                    msStylesDrawings,
                    msStylesControls,
                    new ResourceDictionary()
               }
            };
        }

        /// <summary>
        /// Builds the 480x290 content: a title bar docked on top, then a grid that overlays the tab
        /// control and the decorative image in the same cell.
        /// </summary>
        private void InitLayou()
        {
            Width = 480;
            Height = 290;
            FontSize = 14;

            var dockPanel = new DockPanel();
            dockPanel.AddChild(MakeTitle("更新"), Dock.Top);
            dockPanel.AddChild(_mainGrid, Dock.Top);

            // The insertion order fixes the page indexes: 0 is updating, 1 is success and 2 is
            // failure. StartUpdateAsync selects index 1 on success, so this order must not change.
            _mainTab.Items.Add(MakeUpdateingLayout());
            _mainTab.Items.Add(MakeSuccessLayout());
            _failedItem = MakeFailedLayout();
            _mainTab.Items.Add(_failedItem);
            _mainTab.HideHeader();
            _mainGrid.Children.Add(_mainTab);
            _mainGrid.Children.Add(MakeImage());

            this.SetBackgroundKey(BrushKeys.Window);

            // Starts on the updating page. The other pages are reached only through code, in
            // StartUpdateAsync.
            _mainTab.SelectedIndex = 0;
            this.Content = dockPanel;
        }

        /// <summary>
        /// Builds the title bar: icon and caption on the left, close button on the right.
        /// LastChildFill is false so the close button keeps its own size instead of stretching.
        /// </summary>
        private DockPanel MakeTitle(string tip)
        {
            var dockPanel = new DockPanel() { VerticalAlignment = VerticalAlignment.Top, LastChildFill = false };
            var label = new Label() { Content = tip, Margin = new Thickness(2, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            var image = new Image() { Height = 24, Width = 24, Margin = new Thickness(5, 4, 8, 4) };
            image.SetResourceReference(Image.SourceProperty, "DrawingGroup.Updateing");
            _closeBtn = MakeCloseButton("DrawingGroup.CloseBtn");
            _closeBtn.Click += CloseBtn_Click;
            dockPanel.SetBackgroundKey("WeldalioWindow.TitleBackground");
            dockPanel.AddChild(image, Dock.Left);
            dockPanel.AddChild(label, Dock.Left);
            dockPanel.AddChild(_closeBtn, Dock.Right);
            // The close button stays hidden while the update runs and is shown only in
            // StartUpdateAsync's finally block.
            _closeBtn.Visibility = Visibility.Hidden;
            return dockPanel;
        }

        /// <summary>
        /// Adds the picture anchored top-right inside the content grid. It uses the same drawing
        /// key as the title icon.
        /// </summary>
        private UIElement MakeImage()
        {
            var update = new Image()
            {
                Width = 120,
                Height = 180,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 70, 50, 0)
            };
            update.SetResourceReference(Image.SourceProperty, "DrawingGroup.Updateing");
            return update;
        }

        /// <summary>
        /// Builds the updating page. The shared progress bar and label fields are added straight
        /// into its grid, and the timer and SetProgressBar update them later.
        /// </summary>
        public TabItem MakeUpdateingLayout()
        {
            var tabItem = new TabItem();
            var grid = new Grid();
            grid.SetBackgroundKey(BrushKeys.Window);

            var dockPanel = new DockPanel() { VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(24, 16, 0, 0) };

            var tipPanel = new DockPanel();
            var label = new Label() { FontWeight = FontWeights.Bold, Content = $"正在更新", Padding = new Thickness(0, 2, 2, 2) };
            var tipText = new TextBlock() { Margin = new Thickness(0, 8, 0, 0), TextWrapping = TextWrapping.Wrap };
            label.SetFontSizeKey(FontKeys.Bigger);
            tipPanel.AddChild(label, Dock.Left);
            dockPanel.AddChild(tipPanel, Dock.Top);
            dockPanel.AddChild(tipText, Dock.Top);

            var desText = new TextBlock
            {
                Text = _info.UpdateDescription,
                Margin = new Thickness(0, 8, 0, 0),
                TextWrapping = TextWrapping.Wrap
            };
            dockPanel.AddChild(desText, Dock.Top);
            // The version shown is the running executable's version. UpdateAsync uses the same
            // value to name the cache folder for the new build.
            tipText.Text = "正在安装新版本 " + Helps.GetExeVersion() + ",请耐心等待";
            tipText.SetForegroundKey(BrushKeys.Text);
            grid.Children.Add(dockPanel);
            grid.Children.Add(_updateProgressBar);
            grid.Children.Add(_updateProgressLab);
            _updateProgressLab.SetForegroundKey(BrushKeys.DataWhite);
            desText.SetForegroundKey(BrushKeys.Text);
            tabItem.Content = grid;
            return tabItem;

        }

        /// <summary>
        /// Builds the failure page. Its single button opens the download site through WebBtn_Click
        /// and closes the window.
        /// </summary>
        public TabItem MakeFailedLayout()
        {
            var tabItem = new TabItem();
            var grid = new Grid();
            grid.SetBackgroundKey(BrushKeys.Window);
            var tipPanel = MakeTopTipContent("更新失败 ", "软件更新失败");
            grid.Children.Add(tipPanel);

            var bottomPanel = new DockPanel() { VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Right, LastChildFill = false };
            bottomPanel.Margin = new Thickness(0, 0, 30, 15);
            var moreText = new TextBlock { Margin = new Thickness(0, 0, 60, 0), FontSize = 12, VerticalAlignment = VerticalAlignment.Center };
            moreText.Text = "请去官网手动下载最新版本";
            var adoBtn = new DialogButton { Content = "官网下载", MinHeight = 28 };
            bottomPanel.AddChild(moreText, Dock.Left);
            bottomPanel.AddChild(adoBtn, Dock.Left);
            adoBtn.Click += WebBtn_Click;
            grid.Children.Add(bottomPanel);
            tabItem.Content = grid;

            return tabItem;
        }
        /// <summary>
        /// Builds the success page. The run button starts happ.exe from the bin folder and ends
        /// this process.
        /// </summary>
        public TabItem MakeSuccessLayout()
        {
            var tabItem = new TabItem();
            var grid = new Grid();
            grid.SetBackgroundKey(BrushKeys.Window);
            var tipPanel = MakeTopTipContent("更新成功 ", _info.UpdateDescription);
            grid.Children.Add(tipPanel);

            var bottomPanel = new DockPanel() { VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Right, LastChildFill = false };
            bottomPanel.Margin = new Thickness(0, 0, 30, 15);
            var moreText = new TextBlock { Margin = new Thickness(0, 0, 10, 0), FontSize = 12, VerticalAlignment = VerticalAlignment.Center };
            moreText.Text = "立即运行，即可体验新版本";
            moreText.SetForegroundKey(BrushKeys.Text);
            var adoBtn = new OkButton { Content = "立即运行", MinHeight = 28 };
            bottomPanel.AddChild(moreText, Dock.Left);
            bottomPanel.AddChild(adoBtn, Dock.Left);
            adoBtn.Click += RestartBtn_Click;
            grid.Children.Add(bottomPanel);
            tabItem.Content = grid;

            return tabItem;
        }

        /// <summary>
        /// Shared by the success and failure pages: a bold, larger title above a wrapping line of
        /// text.
        /// </summary>
        private DockPanel MakeTopTipContent(string title, string text)
        {
            var dockPanel = new DockPanel() { VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(24, 16, 0, 0) };
            var label = new Label() { FontWeight = FontWeights.Bold, Content = $"" + title, Padding = new Thickness(0, 2, 2, 2) };
            label.SetFontSizeKey(FontKeys.Bigger);
            var tipText = new TextBlock { Text = text, Margin = new Thickness(0, 16, 0, 0), TextWrapping = TextWrapping.Wrap };
            tipText.SetForegroundKey(BrushKeys.Text);
            dockPanel.AddChild(label, Dock.Top);
            dockPanel.AddChild(tipText, Dock.Top);
            return dockPanel;
        }

        /// <summary>
        /// Ends the application. The button only becomes visible after StartUpdateAsync finishes,
        /// so this cannot interrupt the file moves.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Logs the download URL and, if it is non-empty, passes a shell start command to
        /// Helps.ExecuteCommand. The host window closes either way.
        /// </summary>
        private void WebBtn_Click(object sender, RoutedEventArgs e)
        {
            Helps.OutPut(ProductInfo.Current.OfficialDownloadUrl ?? "");
            if (ProductInfo.Current.OfficialDownloadUrl.Length > 0)
            {
                Helps.ExecuteCommand("start " + ProductInfo.Current.OfficialDownloadUrl);
            }
            Window.GetWindow(this)?.Close();
        }

        /// <summary>
        /// Launches happ.exe with the bin folder as its working directory, and only if the file
        /// exists. Any exception is logged. The finally block always exits with code 0, so the
        /// updater ends whether or not the launch worked.
        /// </summary>
        private void RestartBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string happFilePath = Path.Combine(_userBinDir, "happ.exe");
                Helps.OutPut("启动路径=" + happFilePath);
                ProcessStartInfo startInfo = new ProcessStartInfo(happFilePath);
                startInfo.WorkingDirectory = _userBinDir;
                if (File.Exists(happFilePath))
                {
                    Process.Start(startInfo);
                }
            }
            catch (Exception ex)
            {
                Helps.OutPut("Restart失败=" + ex.ToString());
            }
            finally
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Builds a button whose content is a vector path. The path takes its geometry from drawkey
        /// and its fill from the Text brush.
        /// </summary>
        private CloseButton MakeCloseButton(string drawkey)
        {
            var img = new System.Windows.Shapes.Path();
            img.SetResourceReference(Shape.FillProperty, BrushKeys.Text);
            img.SetResourceReference(System.Windows.Shapes.Path.DataProperty, drawkey);
            var close = new CloseButton
            {
                MinHeight = 30,
                MinWidth = 30,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(0),
                Content = img
            };
            close.SetFontSizeKey(FontKeys.Bigger);
            close.SetResourceReference(FontFamilyProperty, FontKeys.SystemButton);
            // Hover highlighting is wired only for the close-button drawing. Any other key keeps
            // the plain Text fill.
            if (drawkey == "DrawingGroup.CloseBtn")
            {
                close.MouseEnter += delegate
                {
                    img.SetResourceReference(Shape.FillProperty, BrushKeys.TextHighlight);
                };
                close.MouseLeave += delegate
                {
                    img.SetResourceReference(Shape.FillProperty, BrushKeys.Text);
                };
            }
            return close;
        }

        /// <summary>
        /// Runs UpdateAsync, and any exception it throws counts as a failure. Because it is awaited
        /// from the Loaded handler, the finally block resumes on the UI thread, so it can touch
        /// controls directly.
        /// </summary>
        private async Task<bool> StartUpdateAsync()
        {
            var updateIsok = false;
            try
            {
                updateIsok = await UpdateAsync(_userBinDir, _userTransactionDir);
            }
            catch (Exception e)
            {
                Helps.OutPut(e.ToString());
            }
            finally
            {
                // Stops the timer so no further ticks overwrite the final progress value, then
                // makes the window and close button available again.
                _updateTime.Stop();
                ShowWindowInTaskbar(true);
                _closeBtn.Visibility = Visibility.Visible;
                if (updateIsok)
                {
                    // Success overwrites the default telemetry fields: result code 1 and the
                    // success text. On failure the defaults set in the field initializers are sent
                    // instead.
                    _codeReuslt = 1;
                    _errorCode = "升级成功";
                    _mainTab.SelectedIndex = 1;
                    SendMaiDian(UpdateStatues.Success);
                    Helps.OutPut("本次升级成功");
                }
                else
                {
                    _mainTab.SelectedItem = _failedItem;
                    Helps.OutPut("本次升级失败");
                    SendMaiDian(UpdateStatues.Failed);
                    // Started without awaiting, so the ELK send below does not wait for the error
                    // report.
                    SendErrorReportAsync();
                }
                // Runs for both outcomes, after the page and the result fields are set.
                await SendToElk();
            }
            return updateIsok;
        }

        /// <summary>
        /// Starts the progress timer and does all the file work on a thread-pool thread, so the UI
        /// keeps rendering. updateResult is captured by the lambda and read after the await
        /// finishes.
        /// </summary>
        private async Task<bool> UpdateAsync(string userBinDir, string userTransactionDir)
        {
            bool updateResult = false;
            _updateTime.Start();
            await Task.Run(async () =>
            {
                Helps.OutPut("*******开始解压*******");
                // BaseDirectory ends with a separator, so the first GetParent only strips it. For
                // a base of C:\pkg\tool\ the result is C:\pkg, the folder above the executable's
                // own folder, where 7z.exe and the archives are expected.
                string presentDir = Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory)?.FullName)?.FullName;
                //缓存目录用用户目录用户目录
                var cacheDir = Path.Combine(Directory.GetParent(userBinDir)?.FullName, "cache");
                //先删除整个缓存目录
                if (Directory.Exists(cacheDir))
                {
                    // Deletes the whole cache through a shell file operation, so files left by an
                    // earlier run cannot mix with this extraction.
                    var delCacheResult = Helps.ShellExecute(cacheDir, "", FO_Func.FO_DELETE);
                    Helps.OutPut($"删除缓存目录{cacheDir}**delCacheResult={delCacheResult}");
                }
                // Recreates the cache folder and sets its file security before anything is
                // extracted into it.
                Helps.CreateDirectory(cacheDir);
                Helps.SetFileSecurity(cacheDir);
                //缓存目录中当前版本的目录
                var cacheCurrentVerDir = Path.Combine(cacheDir, Helps.GetExeVersion() ?? "");
                //7z的路径
                var z7filePath = Path.Combine(presentDir ?? "", "7z.exe");
                // Both archives are looked up in presentDir, beside 7z.exe. The core archive is
                // named after ProductInfo.Current.SystemCoreFolderName.
                var installfilePath = Path.Combine(presentDir, "install.7z");
                var corefilePath = Path.Combine(presentDir, ProductInfo.Current.SystemCoreFolderName + ".7z");
                Helps.OutPut("_pparentDir=" + presentDir);
                Helps.OutPut($"7z.exe filePath={z7filePath}****isExists={File.Exists(z7filePath)}");
                Helps.OutPut($"install.7z filePath={installfilePath}****isExists={File.Exists(installfilePath)}");
                Helps.OutPut($"{ProductInfo.Current.SystemCoreFolderName}.7z filePath={corefilePath}****isExists={File.Exists(corefilePath)}");
                // 7z's x extracts with full paths and -y answers yes to all prompts. The -o switch
                // takes its path with no space. For exe version 2.1.0 the install archive lands in
                // cache\2.1.0.
                var installUn7zResult = Helps.ExecuteCommand(
                        z7filePath,
                presentDir,
                new List<string>
                {
                    "x",
                    "-y",
                    installfilePath ?? "",
                    "-o" + cacheCurrentVerDir
                });

                //底层单独解压到bin目录
                var coreUn7zResult = Helps.ExecuteCommand(
                        z7filePath,
                        presentDir,
                        new List<string>
                        {
                        "x",
                        "-y",
                        corefilePath ?? "",
                        @"-o" + Path.Combine(cacheCurrentVerDir, "bin")
                        });
                // The red folder's copy result is only logged. Unlike the two extractions, it
                // cannot fail the update.
                var redCopyResult = Helps.CopyDirectory(Path.Combine(presentDir, "red"), Path.Combine(cacheCurrentVerDir, "bin", "red"));
                Helps.OutPut($"installUn7zResult={installUn7zResult}***coreUn7zResult={coreUn7zResult}***redCopyResult={redCopyResult}");
                // This return only ends the Task.Run body. UpdateAsync then returns false without
                // having touched the live folders.
                if (!installUn7zResult || !coreUn7zResult)
                {
                    Helps.OutPut("解压失败");
                    updateResult = false;
                    return;
                }
                var runningFilePath = string.Empty;
                // Kills every process whose executable path contains the install folder, then
                // waits 1.5 s so files can be released before user data is read.
                if (IsRunHapp(Directory.GetParent(userBinDir).FullName, ref runningFilePath))
                {
                    await Task.Delay(1500);
                }
                // User data is copied into the new build before the swap, so the bin and
                // transaction folders moved into place already contain it.
                MoveUserData(cacheCurrentVerDir, userBinDir, userTransactionDir);
                updateResult = await UpdateExeAsync(cacheDir, userBinDir, userTransactionDir);
                // Stops the timer here, so its 50 ms ticks do not race with the loop below.
                _updateTime.Stop();
                if (updateResult)
                {
                    // Only on success, the bar is stepped to 100 at 10 ms per step. From 60 that
                    // is about 41 steps, roughly 0.4 s. BeginInvoke is needed because this runs
                    // off the UI thread.
                    while (percentage <= 100)
                    {
                        System.Threading.Thread.Sleep(10);
                        percentage++;
                        _updateProgressBar.Dispatcher.BeginInvoke(new ProgressBarsetter(SetProgressBar), percentage);
                    }
                }
            });
            return updateResult;
        }

        /// <summary>
        /// Copies state from the live installation into the extracted build. Each step runs only if
        /// its source exists, and every result is only logged, so a failed migration never fails
        /// the update.
        /// </summary>
        private void MoveUserData(string cacheCurrentVerDir, string userBinDir, string userTransactionDir)
        {
            //将老数据迁移过来
            Helps.OutPut("*******开始迁移行情客户端用户数据*******");
            var userFrom = Path.Combine(userBinDir, "users");
            var userTo = Path.Combine(cacheCurrentVerDir, "bin");
            Helps.OutPut("userFrom=" + userFrom + "***userTo=" + userTo);
            if (Directory.Exists(userFrom))
            {
                var copyUsersResult = Helps.ShellExecute(userFrom, userTo, FO_Func.FO_COPY);
                Helps.OutPut($"copyUsersResult={copyUsersResult}");
            }

            var oldChannelFile = Path.Combine(userBinDir, "channel_info.xml");
            var newChannelFile = Path.Combine(cacheCurrentVerDir, "bin", "channel_info.xml");
            if (File.Exists(oldChannelFile))
            {
                // channel_info.xml from the old bin overwrites any copy shipped in the package.
                File.Copy(oldChannelFile, newChannelFile, true);
            }

            Helps.OutPut("*******开始迁移交易数据*******");
            var userTransactionDirNew = Path.Combine(cacheCurrentVerDir, "transaction");
            // Transaction data is migrated only when both the live transaction folder and the
            // package's transaction folder exist, using Helps.DirctoryCopyOverWrite_False.
            if (Directory.Exists(userTransactionDir) && Directory.Exists(userTransactionDirNew))
            {
                //迁移本地用户交易
                var result = Helps.DirctoryCopyOverWrite_False(userTransactionDir, userTransactionDirNew);
                Helps.OutPut($"迁移交易数据result={result}");
            }
            else
            {
                Helps.OutPut("本地没有交易，或者升级包没有带交易，交易无需升级，不需要迁移用户数据");
            }
            //将老的卸载程序，升级到新目录
            var uninstFilePathFrom = Path.Combine(userBinDir, "WeldalioUnist.exe");
            var uninstFilePathTo = Path.Combine(cacheCurrentVerDir, "bin", "WeldalioUnist.exe");
            Helps.OutPut("uninstFilePathFrom=" + uninstFilePathFrom + "***uninstFilePathTo=" + uninstFilePathTo);
            if (File.Exists(uninstFilePathFrom))
            {
                var uninstCopyResult = Helps.ShellExecute(uninstFilePathFrom, uninstFilePathTo, FO_Func.FO_COPY);
                Helps.OutPut($"uninstFile copy result={uninstCopyResult}");
            }

            //重新设置开机自启动
            if (Helps.IsAutoStart(ProductInfo.Current.ProductName))
            {
                // Autostart is rewritten only if it is already enabled for the product name. For
                // C:\App\bin the command is cmd /c start "" /d "C:\App\bin\"
                // "C:\App\bin\happ.exe"; the empty quotes are start's window-title argument.
                var disk = userBinDir + @"\";
                var param = $"cmd /c start \"\" /d \"{disk}\" \"{Path.Combine(userBinDir, "happ.exe")}\"";
                Helps.SetAutostart(ProductInfo.Current.ProductName, param);
                Helps.OutPut($"重新设置开机自启动param=" + param);
            }
        }

        /// <summary>
        /// 升级配置json文件列表里面的文件
        /// </summary>
        private bool UpdateFiles(string userBinDir)
        {
            // Runs after a successful swap, so Update.json is read from the new bin. A missing
            // file leaves status true.
            bool status = true;
            try
            {
                string updateJsonpath = Path.Combine(userBinDir, "UpdateFiles", "Update.json");
                // Source and destination paths in the JSON are relative to the install folder, the
                // parent of bin.
                string hexshellPath = Directory.GetParent(userBinDir).FullName;
                var isExistUpdateJson = File.Exists(updateJsonpath);
                Helps.OutPut($"updateJsonpath={updateJsonpath},isExistUpdateJson={isExistUpdateJson}");
                if (isExistUpdateJson)
                {
                    var json = JsonSerializer.Deserialize<UpdateFileData>(File.ReadAllText(updateJsonpath));
                    foreach (var file in json.FileList)
                    {
                        var sourceFilePath = Path.Combine(hexshellPath, file.SourceFilePath);
                        var destFilePath = Path.Combine(hexshellPath, file.DestFilePath);
                        var isExistSourceFile = File.Exists(sourceFilePath);
                        var isExistDestFile = File.Exists(destFilePath);
                        Helps.OutPut($"sourceFilePath={sourceFilePath},isExistSourceFile={isExistSourceFile};destFilePath={destFilePath},isExistDestFile={isExistDestFile}");
                        // An entry is skipped unless both files exist. A copy happens only when
                        // the destination's MD5 differs from the value listed in the JSON.
                        if (isExistSourceFile && isExistDestFile)
                        {
                            //判断md5，如果md5值不相同，则覆盖文件
                            var destFileMd5 = Helps.GetMD5FromFile(destFilePath);
                            Helps.OutPut("sourceFileMd5=" + file.Md5Value + ";destFileMd5=" + destFileMd5);
                            if (destFileMd5 != file.Md5Value)
                            {
                                var copyResult = Helps.CopyFile(sourceFilePath, destFilePath);
                                Helps.OutPut($"{file.FileName} copyResult={copyResult}");
                                if (!copyResult)
                                {
                                    // A failed copy marks the result false but does not stop the
                                    // loop, so later entries are still processed.
                                    status = false;
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as malformed JSON or an unreadable file, ends the whole pass
                // and returns false.
                Helps.OutPut(e.ToString() ?? "");
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Coordinates the swap. The backup folder is cache\&lt;HistoryVersion&gt;, and the new
        /// build sits in cache\&lt;exe version&gt;.
        /// </summary>
        private async Task<bool> UpdateExeAsync(string cacheDir, string userBinDir, string userTransactionDir)
        {
            //备份目录的版本
            string backupDir = Path.Combine(cacheDir, _cmdArgs["HistoryVersion"] ?? "");
            var cacheCurrentVerDir = Path.Combine(cacheDir, Helps.GetExeVersion() ?? "");
            //如果升级版本和当前版本相同，则会出现交易和主程序备份目录相同，为了避免，交易的备份目录重命名
            if (_cmdArgs["HistoryVersion"] == Helps.GetExeVersion())
            {
                // If both versions are 2.1.0, the backup becomes cache\2.1.0Old, so moving the old
                // bin there cannot land inside the new build's folder.
                backupDir = Path.Combine(cacheDir, _cmdArgs["HistoryVersion"] + "Old");
            }
            var installPath = Directory.GetParent(userBinDir)?.FullName;
            Helps.OutPut("userInstallDir=" + installPath);
            //如果正在运行的主程序运行，则杀死且等待1.5秒
            string Runfilepath = string.Empty;
            // Kills, waits 1.5 s, then kills again to catch anything that started in between. The
            // result of the second pass is ignored.
            if (IsRunHapp(installPath, ref Runfilepath))
            {
                await Task.Delay(1500);
                IsRunHapp(installPath, ref Runfilepath);
            }

            //开始升级主程序
            bool updateMainResult = false;
            updateMainResult = UpdateMain(cacheCurrentVerDir, backupDir, userBinDir);
            //开始升级交易
            bool updateTradeResult = false;
            // The transaction swap is attempted only after the main swap succeeds. Either failure
            // triggers Return, which restores whatever backups exist.
            if (updateMainResult)
            {
                updateTradeResult = UpdateTrade(cacheCurrentVerDir, backupDir, userTransactionDir);
            }
            if (!updateMainResult || !updateTradeResult)
            {
                Return(cacheCurrentVerDir, backupDir, userBinDir, userTransactionDir);
            }
            else
            {
                // The MD5-based file fix-ups run only after a complete swap, and their result is
                // logged without affecting the return value.
                var updateFilesResult = UpdateFiles(userBinDir);
                Helps.OutPut($"updateFilesResult={updateFilesResult}");
            }
            return updateMainResult & updateTradeResult;
        }

        /// <summary>
        /// Swaps in two moves: live bin to backup\bin, then cache\&lt;ver&gt;\bin to the live bin.
        /// If the first move fails nothing has changed. If the second fails, the old build is in
        /// backup\bin for Return to restore.
        /// </summary>
        private bool UpdateMain(string cacheCurrentVerDir, string backupDir, string userBinDir)
        {
            //先将当前主程序剪贴到备份目录
            var cacheMainDir = Path.Combine(cacheCurrentVerDir, "bin");
            var backupMainDir = Path.Combine(backupDir, "bin");
            Helps.OutPut("备份主程序:" + userBinDir + "***到***" + backupMainDir);
            var moveBinResult = Helps.ShellExecute(userBinDir, backupMainDir, FO_Func.FO_MOVE);
            Helps.OutPut($"moveBinResult={moveBinResult}");
            if (!moveBinResult)
            {
                Helps.OutPut("主程序升级失败");
                return false;
            }
            //再将新版本的主程序剪贴到当前目录
            Helps.OutPut("剪切主程序:" + cacheMainDir + "***到***" + userBinDir);
            var movehsetupBinResult = Helps.ShellExecute(cacheMainDir, userBinDir, FO_Func.FO_MOVE);
            Helps.OutPut($"movehsetupBinResult={movehsetupBinResult}");
            if (!movehsetupBinResult)
            {
                Helps.OutPut("主程序升级失败");
                return false;
            }
            Helps.OutPut("主程序升级成功");
            return true;
        }

        /// <summary>
        /// If either the live or the packaged transaction folder is missing, nothing is touched and
        /// the result is true, so a package without trading files still succeeds.
        /// </summary>
        private bool UpdateTrade(string cacheCurrentVerDir, string backupDir, string userTransactionDir)
        {
            //如果要升级的文件夹不存在则不升级
            var cacheTransDir = Path.Combine(cacheCurrentVerDir, "transaction");
            var bacupTransDir = Path.Combine(backupDir, "transaction");
            if (Directory.Exists(userTransactionDir) && Directory.Exists(cacheTransDir))
            {
                //备份交易
                Helps.OutPut("备份交易程序:" + userTransactionDir + "***剪贴到***" + bacupTransDir);
                // Uses the same two-step pattern as UpdateMain: back up the live folder by moving
                // it, then move the new folder into its place.
                var moveTransactionResult = Helps.ShellExecute(userTransactionDir, bacupTransDir, FO_Func.FO_MOVE);
                Helps.OutPut($"moveTransactionResult={moveTransactionResult}");
                if (!moveTransactionResult)
                {
                    Helps.OutPut("交易升级失败");
                    return false;
                }

                Helps.OutPut("剪切交易:" + cacheTransDir + "***剪贴到***" + userTransactionDir);
                var movehTransactionResult = Helps.ShellExecute(cacheTransDir, userTransactionDir, FO_Func.FO_MOVE);
                Helps.OutPut($"movehTransactionResult={movehTransactionResult}");
                if (!movehTransactionResult)
                {
                    Helps.OutPut("交易升级失败");
                    return false;
                }
                Helps.OutPut("交易升级成功");
            }
            else
            {
                Helps.OutPut("本地没有交易，或者升级包没有带交易，交易无需升级");
                return true;
            }
            return true;
        }

        /// <summary>
        /// Rolls back bin and transaction independently, and only where a backup folder exists. Any
        /// folder at the live location is first moved back into the cache, then the backup moves
        /// into place. The results are logged only.
        /// </summary>
        private void Return(string cacheCurrentVerDir, string backupDir, string userBinDir, string userTransactionDir)
        {
            var cacheMainDir = Path.Combine(cacheCurrentVerDir, "bin");
            var cacheTradeDir = Path.Combine(cacheCurrentVerDir, "transaction");
            var bacupMainDir = Path.Combine(backupDir, "bin");
            var bacupTradeDir = Path.Combine(backupDir, "transaction");
            //主程序存在备份则开始回退
            if (Directory.Exists(bacupMainDir))
            {
                //先把已升级的主程序剪贴到缓存目录
                if (Directory.Exists(userBinDir))
                {
                    Helps.OutPut("剪贴已升级的主程序：从" + userBinDir + "剪贴到" + cacheMainDir);
                    var backUpBinResult = Helps.ShellExecute(userBinDir, cacheMainDir, FO_Func.FO_MOVE);
                    Helps.OutPut($"backUpBinResult={backUpBinResult}");
                }
                //再把备份的主程序剪贴到用户目录，即回退
                Helps.OutPut("主程序回退：从" + bacupMainDir + "剪贴到" + userBinDir);
                var rollwBackBinResult = Helps.ShellExecute(bacupMainDir, userBinDir, FO_Func.FO_MOVE);
                Helps.OutPut($"主程序回退结果：rollwBackBinResult={rollwBackBinResult}");
            }
            //交易存在备份则开始回退
            if (Directory.Exists(bacupTradeDir))
            {
                //先把已升级的交易程序剪贴到缓存目录
                if (Directory.Exists(userTransactionDir))
                {
                    Helps.OutPut("剪贴已升级的交易：从" + userTransactionDir + "剪贴到" + cacheTradeDir);
                    var backUpTransactionResult = Helps.ShellExecute(userTransactionDir, cacheTradeDir, FO_Func.FO_MOVE);
                    Helps.OutPut($"backUpTransactionResult={backUpTransactionResult}");
                }
                Helps.OutPut("交易回退：从" + bacupTradeDir + "剪贴到" + userTransactionDir);
                var rollwBackTransactionResult = Helps.ShellExecute(bacupTradeDir, userTransactionDir, FO_Func.FO_MOVE);
                Helps.OutPut($"交易程序退结果：rollwBackTransactionResult={rollwBackTransactionResult}");
            }
        }


        /// <summary>
        /// Runs on a thread-pool thread every 50 ms. It posts only values below 100, so during the
        /// work the bar stops at 99. For example, 3 s of work gives 60 ticks, which shows 60%.
        /// </summary>
        private void UpdateTimer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            percentage++;
            if (percentage < 100)
            {
                _updateProgressBar.Dispatcher.BeginInvoke(new ProgressBarsetter(SetProgressBar), percentage);
            }
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher. Any value of 100 or more shows the
        /// completion text with a fixed 100%.
        /// </summary>
        private void SetProgressBar(double value)
        {
            _updateProgressBar.Value = value;
            if (value >= 100)
            {
                _updateProgressLab.Text = "更新完成" + 100.ToString() + "%";
            }
            else
            {
                _updateProgressLab.Text = "正在更新......" + value.ToString() + "%";
            }
        }

        /// <summary>
        /// GetWindow returns null while the control is not hosted in a window; in that case the
        /// call does nothing.
        /// </summary>
        private void ShowWindowInTaskbar(bool isShow)
        {
            var timer = Window.GetWindow(this);
            if (timer != null)
            {
                timer.ShowInTaskbar = isShow;
            }
        }

        /// <summary>
        /// Scans every process. Reading MainModule throws for processes this one cannot inspect,
        /// and the empty catch skips them. filePath ends up holding the last matching path, and
        /// each Process object is disposed.
        /// </summary>
        private bool IsRunHapp(string Installpath, ref string filePath)
        {
            Helps.OutPut("检测安装目录Installpath=" + Installpath + " 是否有进程运行");
            var result = false;
            Process[] processes = Process.GetProcesses();
            foreach (var item in processes)
            {
                try
                {
                    // The match is a plain substring test on the executable path against the
                    // install folder.
                    if (item.MainModule.FileName.Contains(Installpath))
                    {
                        filePath = item.MainModule.FileName;
                        Helps.OutPut("杀死进程 Process=" + item.MainModule.FileName);
                        item.Kill();
                        result = true;
                    }
                }
                catch
                {
                }
                finally
                {
                    item.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Maps an update status and product id to a fixed event id. Any other product id or status
        /// gives an empty string.
        /// </summary>
        private static string GetId(UpdateStatues statue)
        {
            string elkId = string.Empty;
            switch (statue)
            {
                case UpdateStatues.Now:
                    if (ProductInfo.Current.ProductId == "WeldalioB2C")
                    {
                        elkId = "Weldalio_5ebe0657_529";
                    }
                    else if (ProductInfo.Current.ProductId == "WeldalioFuturePro")
                    {
                        elkId = "Weldalio_5ebe08e4_829";
                    }

                    break;

                case UpdateStatues.Later:
                    if (ProductInfo.Current.ProductId == "WeldalioB2C")
                    {
                        elkId = "Weldalio_5ebe0753_381";
                    }
                    else if (ProductInfo.Current.ProductId == "WeldalioFuturePro")
                    {
                        elkId = "Weldalio_5ebe0929_819";
                    }
                    break;

                case UpdateStatues.Success:
                    if (ProductInfo.Current.ProductId == "WeldalioB2C")
                    {
                        elkId = "Weldalio_5ebe07b9_753";
                    }
                    else if (ProductInfo.Current.ProductId == "WeldalioFuturePro")
                    {
                        elkId = "Weldalio_5ebe095e_750";
                    }
                    break;

                case UpdateStatues.Failed:
                    if (ProductInfo.Current.ProductId == "WeldalioB2C")
                    {
                        elkId = "Weldalio_5ebe07f3_823";
                    }
                    else if (ProductInfo.Current.ProductId == "WeldalioFuturePro")
                    {
                        elkId = "Weldalio_5ebe0989_69";
                    }
                    break;
                default:
                    break;
            }
            return elkId;
        }

        /// <summary>
        /// Sends a GET with the current timestamp and event id for two product ids only. The
        /// request is not awaited, so its result and any error are never observed here.
        /// </summary>
        private static void SendMaiDian(UpdateStatues statue)
        {
            if (ProductInfo.Current.ProductId == "WeldalioB2C" || ProductInfo.Current.ProductId == "WeldalioFuturePro")
            {
                var nowDate = DateTime.Now;
                string temp = $"http://stat.telemetry.example/q?ts={nowDate.ToString()}&ld=client&id={GetId(statue)}";
                var client = new HttpClient();
                client.GetAsync(temp);
            }
        }

        /// <summary>
        /// Reads the log file UpdateLogger.txt via Helps.GetLoggerStr and sends it, appended to
        /// Helps.LoggerStr, for two product ids. Being async void, the caller cannot await it.
        /// </summary>
        private async void SendErrorReportAsync()
        {
            string elkId = Helps.GetLoggerStr(Path.Combine(Path.GetTempPath(), ProductInfo.Current.ProductId, Helps.GetExeVersion(), "UpdateLogger.txt"));
            if (ProductInfo.Current.ProductId == "WeldalioB2C" || ProductInfo.Current.ProductId == "WeldalioFuturePro")
            {
                await Helps.TrySend(ProductInfo.Current.ProductId + "_UpdateFailed", Helps.LoggerStr.ToString() + elkId);
            }
        }

        /// <summary>
        /// Runs for one product id only. A send error is logged and never reaches StartUpdateAsync,
        /// so the result page is unaffected.
        /// </summary>
        private async Task SendToElk()
        {
            if (ProductInfo.Current.ProductId == "WeldalioB2C")
            {
                try
                {
                    await Helps.SendLoggerToElk(_currentElkId, _codeReuslt, _currentRunMode, _errorCode, Helps.CurrentUserId);
                }
                catch (Exception ex)
                {
                    Helps.OutPut(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Holds the three pages, in the order set by InitLayou.
        /// </summary>
        private TabControl _mainTab = new TabControl();
        private ProgressBar _updateProgressBar = new ProgressBar();
        private TextBlock _updateProgressLab = new TextBlock();
        private Button _closeBtn;
        private Grid _mainGrid = new Grid();
        /// <summary>
        /// Kept so the failure page can be selected directly instead of by index.
        /// </summary>
        private TabItem _failedItem;
        private UpdateInfo _info;
        private string _userBinDir;
        private string _userTransactionDir;
        /// <summary>
        /// A System.Timers.Timer with a 50 ms interval that raises Elapsed on a thread-pool thread.
        /// It runs only between the start and stop calls in UpdateAsync.
        /// </summary>
        private Timer _updateTime = new Timer(50);
        private string _currentElkId { get; set; } = ElkIds.WeldalioB2CRunUpdateId;
        /// <summary>
        /// Defaults to the failure code and is replaced only on success, so telemetry reports
        /// failure unless the success branch ran.
        /// </summary>
        private string _errorCode { get; set; } = ErrorCodes.UpdateFailed;
        private string _currentRunMode { get; set; } = CommandLineValues.RunUpdate;
        /// <summary>
        /// Stays 0 unless the update succeeds, when StartUpdateAsync sets it to 1.
        /// </summary>
        private int _codeReuslt { get; set; }
        private CommandLineArgs _cmdArgs;
        /// <summary>
        /// Progress percentage shared by the timer handler and the final loop in UpdateAsync. It
        /// starts at 0 and is only ever incremented.
        /// </summary>
        private int percentage = 0;
    }
}
