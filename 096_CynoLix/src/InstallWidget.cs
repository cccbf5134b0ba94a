using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Path = System.IO.Path;

namespace CynoLix
{
    /// <summary>
    /// 安装页面（--RunMode 不是升级时）：选择安装目录、开机自启动和附加插件，同意协议后把安装包旁的
    /// install.7z 解压到安装目录、底层包解压到 bin，创建桌面快捷方式，再安装选中的插件。
    /// --SilentInstall 按默认选项直接安装后退出；--AddonOnly 只把默认安装的插件装到 --UserBinDir 所在的安装目录。
    /// </summary>
    public class InstallWidget : UserControl
    {
        private readonly CommandLineArgs _cmdArgs;
        private readonly bool _addonOnly;
        private readonly TabControl _mainTab = new TabControl();
        private readonly TextBox _pathBox = new TextBox { MinWidth = 320, VerticalContentAlignment = VerticalAlignment.Center };
        private readonly CheckBox _autoStartBox = new CheckBox { Content = "开机自动启动" };
        private readonly CheckBox _protocolBox = new CheckBox { Content = "我已阅读并同意" };
        private readonly WrapPanel _addonPanel = new WrapPanel();
        private readonly ProgressBar _progressBar = new ProgressBar { Maximum = 100 };
        private readonly TextBlock _progressText = new TextBlock { Margin = new Thickness(24, 16, 24, 0), TextWrapping = TextWrapping.Wrap };
        private readonly InstallButton _installBtn = new InstallButton { Content = "立即安装", IsEnabled = false };
        private readonly Dictionary<CheckBox, AddonResource> _addonBoxes = new Dictionary<CheckBox, AddonResource>();
        private List<AddonResource> _addons = new List<AddonResource>();
        private string _binDir = string.Empty;

        public InstallWidget(string[] args)
        {
            Helps.InitLoger(Path.Combine(Path.GetTempPath(), ProductInfo.Current.ProductId, Helps.GetExeVersion()), "InstallLoggerC#.txt");
            Helps.OutPut("********C# InstallWidget 部分********");
            _cmdArgs = new CommandLineArgs(args);
            foreach (var key in _cmdArgs.Keys)
            {
                Helps.OutPut("args:" + key + "=" + _cmdArgs[key]);
            }
            if (_cmdArgs.ContainsKey(CommandLineKeys.UserId))
            {
                Helps.CurrentUserId = _cmdArgs[CommandLineKeys.UserId];
            }
            _addonOnly = _cmdArgs.ContainsKey(CommandLineKeys.AddonOnly);

            CynoLix.UpdateLayout.InitTheme();
            InitLayout();
            if (_addonOnly || _cmdArgs.ContainsKey(CommandLineKeys.SilentInstall))
            {
                // 静默安装：窗口隐藏，装完关闭程序
                Dispatcher.BeginInvoke(new Action(async () =>
                {
                    await RunSilentAsync();
                    Application.Current.Shutdown();
                }));
            }
            else
            {
                Loaded += async (sender, e) => await LoadAddonsAsync();
            }
        }

        #region 界面
        private void InitLayout()
        {
            Width = 560;
            Height = 340;
            FontSize = 14;
            this.SetBackgroundKey(BrushKeys.Window);

            InstallConfig.Current.TryGetValue(InstallConfigKeys.InstallTitle, out var title);
            var titlePanel = new DockPanel { LastChildFill = false };
            titlePanel.SetBackgroundKey("WeldalioWindow.TitleBackground");
            titlePanel.AddChild(new Label { Content = string.IsNullOrEmpty(title) ? ProductInfo.Current.ProductName + " 安装" : title, Margin = new Thickness(8, 2, 0, 2) }, Dock.Left);
            var closeBtn = new CloseButton { Content = "r", MinWidth = 30, BorderThickness = new Thickness(0) };
            closeBtn.SetResourceReference(FontFamilyProperty, FontKeys.SystemButton);
            closeBtn.SetForegroundKey(BrushKeys.Text);
            closeBtn.Click += (sender, e) => Application.Current.Shutdown();
            titlePanel.AddChild(closeBtn, Dock.Right);

            _mainTab.Items.Add(MakeOptionsLayout());
            _mainTab.Items.Add(MakeProgressLayout());
            _mainTab.Items.Add(MakeResultLayout("安装成功", "立即运行，即可体验", new OkButton { Content = "立即运行" }, RunBtn_Click));
            _mainTab.Items.Add(MakeResultLayout("安装失败", "请去官网手动下载最新版本", new DialogButton { Content = "官网下载" }, WebBtn_Click));
            _mainTab.HideHeader();

            var dockPanel = new DockPanel();
            dockPanel.AddChild(titlePanel, Dock.Top);
            dockPanel.AddChild(_mainTab, Dock.Top);
            Content = dockPanel;
        }

        private TabItem MakeOptionsLayout()
        {
            var panel = new StackPanel { Margin = new Thickness(24, 16, 24, 0) };
            panel.Children.Add(new Label { Content = "安装目录", Padding = new Thickness(0, 4, 0, 4) });
            _pathBox.Text = ProductInfo.Current.DefaultInstallPath;
            panel.Children.Add(_pathBox);

            _autoStartBox.IsChecked = InstallConfig.Current.TryGetValue(InstallConfigKeys.AutoStartCheck, out var autoStart)
                && autoStart.Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
            panel.Children.Add(_autoStartBox);
            panel.Children.Add(new Label { Content = "附加组件", Padding = new Thickness(0, 8, 0, 4) });
            panel.Children.Add(_addonPanel);

            var protocolPanel = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 12, 0, 0) };
            var protocolUrl = ProductInfo.Current.InstallProtocolsUrl;
            if (string.IsNullOrEmpty(protocolUrl))
            {
                // 没有协议地址时无需同意协议
                _protocolBox.IsChecked = true;
                _installBtn.IsEnabled = true;
            }
            else
            {
                var protocolBtn = new TransparentButton { Content = "《用户协议》", Padding = new Thickness(0) };
                protocolBtn.Click += (sender, e) => Helps.ExecuteCommand("start " + protocolUrl);
                _protocolBox.Checked += (sender, e) => _installBtn.IsEnabled = true;
                _protocolBox.Unchecked += (sender, e) => _installBtn.IsEnabled = false;
                protocolPanel.AddChild(_protocolBox, Dock.Left);
                protocolPanel.AddChild(protocolBtn, Dock.Left);
            }
            _installBtn.Click += InstallBtn_Click;
            protocolPanel.AddChild(_installBtn, Dock.Right);
            panel.Children.Add(protocolPanel);
            return new TabItem { Content = panel };
        }

        private TabItem MakeProgressLayout()
        {
            var grid = new Grid();
            grid.Children.Add(_progressText);
            grid.Children.Add(_progressBar);
            _progressText.SetForegroundKey(BrushKeys.Text);
            return new TabItem { Content = grid };
        }

        private TabItem MakeResultLayout(string title, string text, Button button, RoutedEventHandler click)
        {
            var grid = new Grid();
            var label = new Label { FontWeight = FontWeights.Bold, Content = title, Margin = new Thickness(24, 16, 0, 0), VerticalAlignment = VerticalAlignment.Top };
            label.SetFontSizeKey(FontKeys.Bigger);
            grid.Children.Add(label);
            var bottomPanel = new DockPanel { VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 30, 15) };
            var tip = new TextBlock { Text = text, Margin = new Thickness(0, 0, 10, 0), FontSize = 12, VerticalAlignment = VerticalAlignment.Center };
            tip.SetForegroundKey(BrushKeys.Text);
            bottomPanel.AddChild(tip, Dock.Left);
            bottomPanel.AddChild(button, Dock.Left);
            button.Click += click;
            grid.Children.Add(bottomPanel);
            return new TabItem { Content = grid };
        }

        /// <summary>
        /// 取后台插件配置，可见的插件列为勾选框，默认安装的预先勾上
        /// </summary>
        private async Task LoadAddonsAsync()
        {
            if (AddonConfigService.GetInstallMode() == AddonConfigModes.Skip)
                return;
            _addons = await new AddonConfigService().GetAddonResourcesAsync();
            foreach (var addon in _addons.Where(a => a.Visible))
            {
                var box = new CheckBox { Content = addon.Size > 0 ? $"{addon.Name} ({addon.Size}MB)" : addon.Name, IsChecked = addon.DefaultInstall };
                _addonBoxes[box] = addon;
                _addonPanel.Children.Add(box);
            }
        }

        private void ShowProgress(string text, double value)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _progressText.Text = text;
                _progressBar.IsIndeterminate = value < 0;
                if (value >= 0)
                    _progressBar.Value = value;
            }));
        }

        private async void InstallBtn_Click(object sender, RoutedEventArgs e)
        {
            var installDir = _pathBox.Text.Trim();
            if (installDir.Length == 0 || !Path.IsPathRooted(installDir))
            {
                new WeldalioMessageBox("安装", "请填写完整的安装目录！").ShowDialog();
                return;
            }
            var chosen = _addons.Where(a => !a.Visible && a.DefaultInstall)
                .Concat(_addonBoxes.Where(pair => pair.Key.IsChecked == true).Select(pair => pair.Value));
            _mainTab.SelectedIndex = 1;
            var ok = await InstallAsync(installDir, _autoStartBox.IsChecked == true, chosen);
            _mainTab.SelectedIndex = ok ? 2 : 3;
        }

        private void RunBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var happ = Path.Combine(_binDir, "happ.exe");
                Helps.OutPut("启动路径=" + happ);
                if (File.Exists(happ))
                    Process.Start(new ProcessStartInfo(happ) { WorkingDirectory = _binDir });
            }
            catch (Exception ex)
            {
                Helps.OutPut("启动失败=" + ex);
            }
            finally
            {
                Environment.Exit(0);
            }
        }

        private void WebBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ProductInfo.Current.OfficialDownloadUrl))
                Helps.ExecuteCommand("start " + ProductInfo.Current.OfficialDownloadUrl);
            Application.Current.Shutdown();
        }
        #endregion

        #region 安装
        private async Task RunSilentAsync()
        {
            string installDir = ProductInfo.Current.DefaultInstallPath;
            if (_addonOnly)
            {
                if (!_cmdArgs.ContainsKey(CommandLineKeys.UserBinDir) || !Directory.Exists(_cmdArgs[CommandLineKeys.UserBinDir]))
                {
                    Helps.OutPut("AddonOnly 缺少UserBinDir参数或目录不存在");
                    return;
                }
                installDir = Directory.GetParent(_cmdArgs[CommandLineKeys.UserBinDir].TrimEnd('\\', '/', '"')).FullName;
            }
            if (AddonConfigService.GetInstallMode() != AddonConfigModes.Skip)
            {
                _addons = await new AddonConfigService().GetAddonResourcesAsync();
            }
            InstallConfig.Current.TryGetValue(InstallConfigKeys.AutoStartCheck, out var autoStart);
            await InstallAsync(installDir, autoStart.Trim().Equals("true", StringComparison.OrdinalIgnoreCase), _addons.Where(a => a.DefaultInstall));
        }

        /// <summary>
        /// 安装主程序（AddonOnly 时跳过）和选中的插件；插件失败不影响安装结果
        /// </summary>
        private async Task<bool> InstallAsync(string installDir, bool autoStart, IEnumerable<AddonResource> chosenAddons)
        {
            _binDir = Path.Combine(installDir, "bin");
            var ok = false;
            try
            {
                ShowProgress("正在安装，请耐心等待", -1);
                ok = _addonOnly || await Task.Run(() => InstallPackage(installDir, autoStart));
                if (ok)
                {
                    await InstallAddonsAsync(WithDependencies(chosenAddons.ToList()), installDir);
                }
            }
            catch (Exception ex)
            {
                Helps.OutPut(ex.ToString());
                ok = false;
            }
            finally
            {
                // 安装包内置的 Lumi ZIP 随 install.7z 解压到安装目录，用完即删
                if (!_addonOnly)
                    AddonInstallService.CleanupBundledLumiPackages(installDir);
            }
            Helps.OutPut(ok ? "本次安装成功" : "本次安装失败");
            if (ProductInfo.Current.ProductId == "WeldalioB2C")
            {
                await Helps.SendLoggerToElk(ElkIds.WeldalioB2CRunInstallId, ok ? 1 : 0, CommandLineValues.RunInstall,
                    ok ? ErrorCodes.InstallSuccess : ErrorCodes.InstallFailed, Helps.CurrentUserId);
            }
            return ok;
        }

        /// <summary>
        /// 解压 install.7z 到安装目录、底层包到 bin，复制 red 目录，创建桌面快捷方式，按选择设置开机自启动
        /// </summary>
        private bool InstallPackage(string installDir, bool autoStart)
        {
            // 7z.exe 和安装包在本程序目录的上一级
            var packageDir = Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).FullName).FullName;
            var sevenZ = Path.Combine(packageDir, "7z.exe");
            Helps.CreateDirectory(installDir);
            var installUn7zResult = Helps.ExecuteCommand(sevenZ, packageDir, new List<string> { "x", "-y", Path.Combine(packageDir, "install.7z"), "-o" + installDir });
            var coreUn7zResult = Helps.ExecuteCommand(sevenZ, packageDir, new List<string> { "x", "-y", Path.Combine(packageDir, ProductInfo.Current.SystemCoreFolderName + ".7z"), "-o" + _binDir });
            var redCopyResult = Helps.CopyDirectory(Path.Combine(packageDir, "red"), Path.Combine(_binDir, "red"));
            Helps.OutPut($"installUn7zResult={installUn7zResult}***coreUn7zResult={coreUn7zResult}***redCopyResult={redCopyResult}");
            if (!installUn7zResult || !coreUn7zResult)
                return false;

            var happ = Path.Combine(_binDir, "happ.exe");
            CreateDesktopLink(happ);
            if (autoStart)
            {
                var param = $"cmd /c start \"\" /d \"{_binDir}\\\" \"{happ}\"";
                Helps.SetAutostart(ProductInfo.Current.ProductName, param);
                Helps.OutPut("设置开机自启动param=" + param);
            }
            return true;
        }

        private void CreateDesktopLink(string target)
        {
            try
            {
                InstallConfig.Current.TryGetValue(InstallConfigKeys.LinkName, out var linkName);
                if (string.IsNullOrEmpty(linkName))
                    linkName = ProductInfo.Current.ProductName;
                var linkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), linkName + ".lnk");
                dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                dynamic link = shell.CreateShortcut(linkPath);
                link.TargetPath = target;
                link.WorkingDirectory = _binDir;
                link.Save();
                Helps.OutPut("已创建桌面快捷方式:" + linkPath);
            }
            catch (Exception ex)
            {
                Helps.OutPut("创建桌面快捷方式失败:" + ex.Message);
            }
        }

        /// <summary>
        /// 选中的插件加上它们依赖的插件，按 Priority 排序
        /// </summary>
        private List<AddonResource> WithDependencies(List<AddonResource> chosen)
        {
            for (int i = 0; i < chosen.Count; i++)
            {
                var depended = chosen[i].Depended;
                if (string.IsNullOrEmpty(depended) || chosen.Any(a => a.Key.Equals(depended, StringComparison.OrdinalIgnoreCase)))
                    continue;
                var dependency = _addons.FirstOrDefault(a => a.Key.Equals(depended, StringComparison.OrdinalIgnoreCase));
                if (dependency != null)
                    chosen.Add(dependency);
            }
            return chosen.Distinct().OrderBy(a => a.Priority).ToList();
        }

        private async Task InstallAddonsAsync(List<AddonResource> addons, string installDir)
        {
            if (addons.Count == 0)
                return;
            var result = await new AddonInstallService().InstallAddonsAsync(addons, installDir,
                (index, total, name, phase, percent) => ShowProgress(
                    $"正在{(phase == AddonInstallPhase.Download ? "下载" : "安装")} {name} ({index}/{total})",
                    (index - 1 + percent / 100) * 100 / total),
                null, CancellationToken.None, _addonOnly ? null : installDir);
            Helps.OutPut($"插件安装完成: 成功 {result.SuccessResources.Count}, 失败 {result.FailedResources.Count}");
            if (result.SuccessResources.Count > 0)
                SaveInstalledAddons(result.SuccessResources);
        }

        /// <summary>
        /// 把装好的插件记入 bin\addon_installed.json（同 key 的旧记录被替换）
        /// </summary>
        private void SaveInstalledAddons(List<AddonResource> installed)
        {
            try
            {
                var configPath = Path.Combine(_binDir, "addon_installed.json");
                var config = File.Exists(configPath)
                    ? JsonSerializer.Deserialize<InstalledAddonsConfig>(File.ReadAllText(configPath)) ?? new InstalledAddonsConfig()
                    : new InstalledAddonsConfig();
                var installDir = Directory.GetParent(_binDir).FullName;
                config.InstalledAddons.RemoveAll(local => installed.Any(a => a.Key.Equals(local.Key, StringComparison.OrdinalIgnoreCase)));
                config.InstalledAddons.AddRange(installed.Select(a => new InstalledAddon
                {
                    Key = a.Key,
                    Name = a.Name,
                    Version = a.Version,
                    TargetFolder = a.TargetFolder,
                    InstallPath = Path.Combine(installDir, a.TargetFolder),
                    DownloadUrl = a.DownloadUrl,
                    MD5 = a.MD5,
                    InstalledTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")
                }));
                File.WriteAllText(configPath, JsonSerializer.Serialize(config, new JsonSerializerOptions { WriteIndented = true }));
                Helps.OutPut("已保存插件配置到: " + configPath);
            }
            catch (Exception ex)
            {
                Helps.OutPut("保存插件配置异常: " + ex.Message);
            }
        }
        #endregion
    }
}
