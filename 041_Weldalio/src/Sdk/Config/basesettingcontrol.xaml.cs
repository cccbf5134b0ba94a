/*
 * Backs the basic-settings panel: it loads values from SystemConfig, LocalSystemConfig and
 * UpdaterManager into check boxes and radio buttons, and writes each user click straight back.
 * Choosing a rise/fall colour mode also re-applies the theme at runtime. The panel also shows the
 * install state of the agent under the host directory and runs a repair with a progress bar. The
 * constructor order matters: InitNewUpdate creates the auto-upgrade radios and InitAgentConfig
 * computes _showAgentSwitch before Init reads both. The flags _initializingAgentSwitch,
 * _agentRepairing and _agentRepairCancellation coordinate the toggle handlers, repeated repair
 * requests and late progress callbacks.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Weldalio.UI.Controls;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Animation;


namespace Weldalio.Sdk.Config
{
	public partial class BaseSettingControl : UserControl
	{

		/// <summary>
		/// These three fields are created only by InitNewUpdate when the new-update feature is on,
		/// and stay null otherwise, so every use checks them for null first.
		/// </summary>
		TextBlock? _autoUpgradeTextBlock;
		RadioButton? _autoCheckAndDownloadRadioBtn;
		RadioButton? _notifyOnlyRadioBtn;
		/// <summary>
		/// Starts true and is cleared once Init has loaded the toggle; OnToggleButtonChecked and
		/// OnToggleButtonUnchecked return early while it is set, so changing IsChecked in code does
		/// not save config or report a change.
		/// </summary>
		private bool _initializingAgentSwitch = true;
		/// <summary>
		/// True while RepairAgentAsync runs; a second call returns at once, and queued progress
		/// callbacks are dropped once it is cleared.
		/// </summary>
		private bool _agentRepairing;
		/// <summary>
		/// Token source of the repair in progress; Unloaded cancels it, and progress callbacks
		/// compare against it by reference to ignore a finished or replaced run.
		/// </summary>
		private CancellationTokenSource? _agentRepairCancellation;
		/// <summary>
		/// Set in InitAgentConfig; it gates the toggle handlers and decides whether the repair
		/// panel also waits for IsLumiRequested.
		/// </summary>
		private bool _showAgentSwitch;

		public BaseSettingControl()
		{
			InitializeComponent();

			// InitNewUpdate must come before Init so the auto-upgrade radio fields exist when
			// InitRadioButton sets and wires them; InitAgentConfig must come before Init because
			// RefreshAgentRepairVisibility reads _showAgentSwitch.
			InitNewUpdate();
			InitLanguage();
			InitAgentConfig();
			Init();
			Unloaded += SystemSettingControl_Unloaded;
		}

		void InitAgentConfig()
		{
			// For a guest, only the guest tip shows. A non-guest on an unsupported system sees
			// _notSystemSupportStk. A non-guest on a supported system sees the supported panel,
			// plus _notMemoryStk when IsMemorySupported returns false.
			var systemSupported = LumiSystemSupport.IsSystemSupported;
			_guestLumiTip.Visibility = NewProtocol.CurrentToken.IsGuest
				? Visibility.Visible
				: Visibility.Collapsed;
			_showAgentSwitch = !NewProtocol.CurrentToken.IsGuest
				&& systemSupported
				&& !LumiSystemSupport.IsMemorySupported();
			_notSystemSupportStk.Visibility = NewProtocol.CurrentToken.IsGuest || systemSupported
				? Visibility.Collapsed
				: Visibility.Visible;
			_agentSupportedPanel.Visibility = (!NewProtocol.CurrentToken.IsGuest && systemSupported)
				? Visibility.Visible
				: Visibility.Collapsed;
			_notMemoryStk.Visibility = _showAgentSwitch
				? Visibility.Visible
				: Visibility.Collapsed;
			RefreshAgentRepairVisibility();
			RefreshAgentInstallStatus();
		}

		void RefreshAgentRepairVisibility()
		{
			// Example: a non-guest on a supported system with _showAgentSwitch false always sees
			// the repair panel; with the switch shown, the panel appears only once Lumi is
			// requested.
			_agentRepairPanel.Visibility = !NewProtocol.CurrentToken.IsGuest
				 && LumiSystemSupport.IsSystemSupported
				 && (!_showAgentSwitch || LumiSystemSupport.IsLumiRequested())
				? Visibility.Visible
				: Visibility.Collapsed;
		}

		void RefreshAgentInstallStatus()
		{
			// Installed state is read from disk on each call, so this also reflects the outcome of
			// a repair.
			var installed = IsAgentInstalled();
			_agentInstallStatus.set_ui_text(installed ? "Claw.HasInstalled" : "Claw.NotInstalled");
			_agentInstallStatus.SetForegroundKey(installed ? Weldalio.UI.BrushKeys.T3 : Weldalio.UI.BrushKeys.Red4);
		}

		private void SystemSettingControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// Cancelling first stops an in-flight repair before the panel goes away; Save then
			// persists the boss-key text.
			_agentRepairCancellation?.Cancel();
			Save();
		}

		private void Init()
		{
			// The flag is reset in finally so the toggle handlers are not left disabled if
			// IsLumiRequested throws.
			_initializingAgentSwitch = true;
			try
			{
				_notMemoryButton.IsChecked = LumiSystemSupport.IsLumiRequested();
			}
			finally
			{
				_initializingAgentSwitch = false;
			}
			RefreshAgentRepairVisibility();
			InitCheckBox();
			InitRadioButton();
			DownShiftSwitchVisibleConfig();
			// Runs after DownShiftSwitchVisibleConfig, so for a Lumi child this overrides the
			// level2 visibility it set, and hides the login-exit and fast-hiding rows through
			// their parent elements.
			if (PrimaryModeRuntime.IsLumiChild)
			{
				_lumiSettingsMigrationNotice.Visibility = Visibility.Visible;
				((UIElement)_loginExitTextBlock.Parent).Visibility = Visibility.Collapsed;
				((UIElement)_hideTextBlock.Parent).Visibility = Visibility.Collapsed;
				_level2Config.Visibility = Visibility.Collapsed;
			}
		}

		private void InitLanguage()
		{
			_loginExitTextBlock.set_ui_text("Setting.TipLoginExit");
			_hideTextBlock.set_ui_text("Setting.TipFastHiding");
			_globalDisplayTextBlock.set_ui_text("Setting.TipDisplaySetting");
			_autoStartRunCheckBox.set_ui_text("Setting.TipValue.AutoStart");
			_loginMinCheckBox.set_ui_text("Setting.TipValue.LoginExit");
			_bossKeyCheckBox.set_ui_text("Setting.TipValue.FastHiding");
			_bossKeyNoDialogCheckBox.set_ui_text("Setting.TipValue.FastHiding.NoDialog");
			_redRiseGreenFallRadioBtn.set_ui_text("Setting.TipValue.InfoDisplay.RedGreen");
			_greenRiseRedFallRadioBtn.set_ui_text("Setting.TipValue.InfoDisplay.GreenRed");
			_yellowRiseBlueFallRadioBtn.set_ui_text("Setting.TipValue.InfoDisplay.YellowBlue");
			_defalutBtn.set_ui_text("SettingDialog.Restore");


			_level2PermissionCheckBox.set_ui_text("SettingDialog.UseOnThisDevice");
			_permissionLevel2.set_ui_text("SettingDialog.PermissionLevel2");
			_tipPermissionLevel2.set_ui_text("SettingDialog.TipPermissionLevel2");
		}
		/// <summary>
		/// 处理根据基本配置中level2开放权限 判断设置界面level2权限设置是否展示
		/// </summary>
		private void DownShiftSwitchVisibleConfig()
		{
			// The level2 section is shown only when the general preferences make level2 available.
			bool level2AllowUse = GeneralPreferencesSettings.Level2Available;
			_level2Config.Visibility = level2AllowUse ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// 初始化CheckBox
		/// </summary>
		private void InitCheckBox()
		{
			// Boxes are matched by Name against the known fields; any other box under
			// _baseSetPanle keeps its state and still gets CheckBox_Click, which ignores it.
			var checkBoxlist = new List<CheckBox>();
			VirtualTreeHelpers
				.FindChildControl<CheckBox>(_baseSetPanle, ref checkBoxlist);
			foreach (var item in checkBoxlist)
			{
				// Removing the handler before adding it keeps one subscription per box even though
				// Init runs again from DefalutBtnClick; setting IsChecked here does not raise
				// Click, so loading writes nothing back.
				item.Click -= CheckBox_Click;
				if (item.Name.Equals(_loginMinCheckBox.Name))
					item.IsChecked = SystemConfig.Instance.BaseSet.MinHide;
				else if (item.Name.Equals(_bossKeyCheckBox.Name))
				{
					item.IsChecked = SystemConfig.Instance.BaseSet.BossKeyConfig.BossKeyEnable;
					// At load, the no-dialog box is Collapsed when boss key is off, while
					// CheckBox_Click uses Hidden, which keeps its layout space.
					_bossKeyNoDialogCheckBox.Visibility = ((bool)item.IsChecked) == true ? Visibility.Visible : Visibility.Collapsed;
					_bossKeyTextBox.IsEnabled = (bool)item.IsChecked;
					_bossKeyTextBox.Text = SystemConfig.Instance.BaseSet.BossKeyConfig.BossKeyValue;
					_bossKeyTextBox.TempText = _bossKeyTextBox.Text;
				}

				else if (item.Name.Equals(_bossKeyNoDialogCheckBox.Name))
					item.IsChecked = SystemConfig.Instance.BaseSet.BossKeyConfig.BossKeyHideDialog;
				else if (item.Name.Equals(_level2PermissionCheckBox.Name))
					item.IsChecked = LocalSystemConfig.Current.LocalBaseSet.UseHSL2PermissionOnThisDevice;
				item.Click += CheckBox_Click;
			}
		}

		private void CheckBox_Click(object sender, RoutedEventArgs e)
		{
			// Each branch relies on IsChecked having a value, as it does for a two-state check
			// box.
			var checkBox = sender as CheckBox;
			if (checkBox == null)
				return;
			if (checkBox.Name.Equals(_loginMinCheckBox.Name))
				SystemConfig.Instance.BaseSet.MinHide = checkBox.IsChecked!.Value;
			else if (checkBox.Name.Equals(_bossKeyCheckBox.Name))
			{
				SystemConfig.Instance.BaseSet.BossKeyConfig.BossKeyEnable = checkBox.IsChecked!.Value;
				_bossKeyNoDialogCheckBox.Visibility = ((bool)checkBox.IsChecked) == true ? Visibility.Visible : Visibility.Hidden;
				_bossKeyTextBox.IsEnabled = checkBox.IsChecked!.Value;
			}

			else if (checkBox.Name.Equals(_bossKeyNoDialogCheckBox.Name))
				SystemConfig.Instance.BaseSet.BossKeyConfig.BossKeyHideDialog = checkBox.IsChecked!.Value;
			else if (checkBox.Name.Equals(_level2PermissionCheckBox.Name))
			{
				// The per-device level2 choice goes to LocalSystemConfig, not the shared
				// SystemConfig.
				LocalSystemConfig.Current.LocalBaseSet.UseHSL2PermissionOnThisDevice = checkBox.IsChecked!.Value;
				if (checkBox.IsChecked!.Value)
				{
					// The action is reported only when the permission is turned on, not when it is
					// turned off.
					WeldalioBratenor.Current.SendActionNew(25281, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "全局", "账户设置", "level2行情开关" });
				}

			}
		}

		/// <summary>
		/// 初始化RadioButton
		/// </summary>
		private void InitRadioButton()
		{
			// Colour radios are checked by comparing RaiseFallMode with three fixed strings, so an
			// unrecognised mode leaves all three unchecked.
			var radioBtnlist = new List<RadioButton>();
			VirtualTreeHelpers
				.FindChildControl<RadioButton>(_baseSetPanle, ref radioBtnlist);
			foreach (var item in radioBtnlist)
			{
				item.Click -= RadioButton_Click;
				if (item.Name.Equals(_redRiseGreenFallRadioBtn.Name))
					item.IsChecked = SystemConfig.Instance.BaseSet.RaiseFallMode == "ColorRedRiseGreenFallMode";
				else if (item.Name.Equals(_greenRiseRedFallRadioBtn.Name))
					item.IsChecked = SystemConfig.Instance.BaseSet.RaiseFallMode == "ColorGreenRiseRedFallMode";
				else if (item.Name.Equals(_yellowRiseBlueFallRadioBtn.Name))
					item.IsChecked = SystemConfig.Instance.BaseSet.RaiseFallMode == "ColorHelpMode";
				item.Click += RadioButton_Click;
			}
			// The auto-upgrade radios are wired through their fields; the -= before += keeps a
			// single subscription even if the tree search above already reached them.
			if (_autoCheckAndDownloadRadioBtn != null)
			{
				// Only AutoDownload and Normal map to a radio, so any other upgrade type leaves
				// both unchecked.
				_autoCheckAndDownloadRadioBtn.IsChecked = UpdaterManager.GetAutoUpgradeType() == AutoUpgradeType.AutoDownload;
				_autoCheckAndDownloadRadioBtn.Click -= RadioButton_Click;
				_autoCheckAndDownloadRadioBtn.Click += RadioButton_Click;
			}
			if (_notifyOnlyRadioBtn != null)
			{
				_notifyOnlyRadioBtn.IsChecked = UpdaterManager.GetAutoUpgradeType() == AutoUpgradeType.Normal;
				_notifyOnlyRadioBtn.Click -= RadioButton_Click;
				_notifyOnlyRadioBtn.Click += RadioButton_Click;
			}
		}

		private void RadioButton_Click(object sender, RoutedEventArgs e)
		{
			var radioBtn = sender as RadioButton;
			if (radioBtn == null)
				return;
			// A colour radio applies its mode immediately; the two upgrade radios store the
			// upgrade type right away rather than on Save.
			if (radioBtn.Name.Equals(_redRiseGreenFallRadioBtn.Name))
			{
				ApplyThemeColorMode("ColorRedRiseGreenFallMode");
			}
			else if (radioBtn.Name.Equals(_greenRiseRedFallRadioBtn.Name))
			{
				ApplyThemeColorMode("ColorGreenRiseRedFallMode");
			}
			else if (radioBtn.Name.Equals(_yellowRiseBlueFallRadioBtn.Name))
			{
				ApplyThemeColorMode("ColorHelpMode");
			}
			// 处理新增的自动更新单选按钮点击事件
			else if (_autoCheckAndDownloadRadioBtn != null && radioBtn.Name.Equals(_autoCheckAndDownloadRadioBtn.Name))
			{
				UpdaterManager.SetAutoUpgradeType(AutoUpgradeType.AutoDownload);
			}
			else if (_notifyOnlyRadioBtn != null && radioBtn.Name.Equals(_notifyOnlyRadioBtn.Name))
			{
				UpdaterManager.SetAutoUpgradeType(AutoUpgradeType.Normal);
			}
		}

		/// <summary>
		/// BossKeyCheckBox点击
		/// </summary>
		private void BossKeyCheckBox_Click(object sender, RoutedEventArgs e)
		{
			// Mirrors the boss-key branch of CheckBox_Click for the UI state but does not write
			// config.
			if (((bool)_bossKeyCheckBox.IsChecked) == true)
			{
				_bossKeyNoDialogCheckBox.Visibility = Visibility.Visible;
				_bossKeyTextBox.IsEnabled = true;
			}
			else
			{
				_bossKeyNoDialogCheckBox.Visibility = Visibility.Hidden;
				_bossKeyTextBox.IsEnabled = false;
			}
		}
		/// <summary>
		/// 应用主题颜色模式（实时生效，无需重启）
		/// </summary>
		/// <param name="mode">
		/// ColorRedRiseGreenFallMode: 红涨绿跌
		/// ColorGreenRiseRedFallMode: 绿涨红跌
		/// ColorHelpMode: 黄涨蓝跌
		/// </param>
		private void ApplyThemeColorMode(string mode)
		{
			// 基于当前主题的配色克隆，仅覆盖 ColorMode 字段
			ThemeColorScheme cloneSc = Weldalio.UI.Theme.CloneColorScheme(Weldalio.UI.Theme.LastThemeName);
			cloneSc.SetColorMode(mode);
			// Any mode other than the two named strings is reported with the yellow/blue label.
			if (mode == "ColorRedRiseGreenFallMode")
				WeldalioBratenor.Current.SendActionNew(25172, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "主导航", "系统设置", "红涨绿跌" });
			else if (mode == "ColorGreenRiseRedFallMode")
				WeldalioBratenor.Current.SendActionNew(25172, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "主导航", "系统设置", "绿涨红跌" });
			else
				WeldalioBratenor.Current.SendActionNew(25172, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "主导航", "系统设置", "黄涨蓝跌" });

			// 异步应用主题切换
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				// Queued at Background priority, so the resources are swapped after the click
				// handling finishes; RaiseFallMode in config is already updated by then.
				Weldalio.UI.Theme.ApplyColorScheme(Application.Current.Resources, cloneSc);
				Weldalio.UI.Theme.RaiseThemeColorChanged(true);
			}), System.Windows.Threading.DispatcherPriority.Background);

			// 同时更新配置
			SystemConfig.Instance.BaseSet.RaiseFallMode = mode;
		}

		private async void OnRepairClick(object sender, RoutedEventArgs e)
		{
			await RepairAgentAsync();
		}

		private static bool IsAgentInstalled()
		{
			// Example: a base directory of C:\App\bin\ is trimmed to C:\App\bin, so the host
			// directory is C:\App and the file checked is C:\App\lumi\Lumi.exe.
			var appDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			var hostDirectory = Path.GetFullPath(Path.Combine(appDirectory, ".."));
			return File.Exists(Path.Combine(hostDirectory, "lumi", "Lumi.exe"));
		}

		/// <summary>
		/// 根据安装回调刷新进度。
		/// </summary>
		/// <param name="percent">null 表示该阶段没有比例，只显示安装中。</param>
		private void UpdateRepairProgress(double? percent, string? message)
		{
			// Clearing the opacity animation ends any pulsing from an earlier indeterminate update
			// once a real percentage arrives.
			_agentInstallStatus.SetForegroundKey(Weldalio.UI.BrushKeys.T3);
			_agentRepairFill.BeginAnimation(OpacityProperty, null);
			if (percent is double value)
			{
				// Example: 137.4 clamps to 100, showing "100%" and a 246-pixel bar; 42.7 shows
				// "42%" and animates the width to about 105.
				var clampedPercent = System.Math.Max(0, System.Math.Min(100, value));
				_agentInstallStatus.Text = $"安装中 {System.Math.Floor(clampedPercent):0}%";
				_agentRepairPercent.Text = $"{System.Math.Floor(clampedPercent):0}%";
				_agentRepairFill.BeginAnimation(WidthProperty, new DoubleAnimation(246 * clampedPercent / 100, TimeSpan.FromMilliseconds(100)));
			}
			else
			{
				_agentInstallStatus.Text = "安装中…";
				_agentRepairPercent.Text = "…";
				// Removing the width animation would drop Width back to its base value, so the
				// current animated width is saved and set again to keep the bar where it was while
				// the opacity pulses between 0.35 and 1.
				var currentWidth = _agentRepairFill.Width;
				_agentRepairFill.BeginAnimation(WidthProperty, null);
				_agentRepairFill.Width = currentWidth;
				_agentRepairFill.BeginAnimation(OpacityProperty, new DoubleAnimation(0.35, 1, TimeSpan.FromMilliseconds(600))
				{
					AutoReverse = true,
					RepeatBehavior = RepeatBehavior.Forever
				});
			}
		}

		private async Task RepairAgentAsync(bool enabledInstallation = false)
		{
			// Ignores a request while a repair is running or when the system is not supported.
			if (_agentRepairing || !LumiSystemSupport.IsSystemSupported) return;
			_agentRepairing = true;
			// The using declaration disposes the source when the method returns, after finally has
			// cleared the field and removed the exit handler that refers to it.
			using var cancellation = new CancellationTokenSource();
			_agentRepairCancellation = cancellation;

			// 应用退出时取消正在进行的修复
			ExitEventHandler cancelOnExit = (_, _) => cancellation.Cancel();
			Application.Current.Exit += cancelOnExit;
			// The repair, toggle and restore buttons stay disabled until finally re-enables them.
			_repair.IsEnabled = _notMemoryButton.IsEnabled = false;
			_defalutBtn.IsEnabled = false;
			// Animations are cleared before Width is set to 0, so an active width animation cannot
			// override the reset.
			_agentRepairFill.BeginAnimation(WidthProperty, null);
			_agentRepairFill.BeginAnimation(OpacityProperty, null);
			_agentRepairFill.Width = 0;
			_agentRepairProgress.Visibility = Visibility.Visible;
			UpdateRepairProgress(0, null);
			ClawTipManager.Show(this, Weldalio.UI.Controls.TipPlacement.Right, enabledInstallation ? "Claw.EnableInstallTip" : "Claw.RepairingTip");
			var success = false;
			try
			{
				// When RepairAsync is null, or returns false, success stays false and finally
				// still restores the UI. Callbacks may come from any thread, so each update is
				// marshalled to the dispatcher.
				if (LumiSystemSupport.RepairAsync != null && await LumiSystemSupport.RepairAsync((percent, message) =>
					{
						_ = Dispatcher.BeginInvoke(new Action(() =>
						{
							// Drops updates after completion or cancellation, and from an older
							// run whose source no longer matches the field.
							if (!_agentRepairing || cancellation.IsCancellationRequested || !ReferenceEquals(_agentRepairCancellation, cancellation))
							{
								return;
							}
							UpdateRepairProgress(percent, message);
						}));
					}, cancellation.Token))
				{
					success = true;
					// Clearing _agentRepairing before showing 100% makes any progress callbacks
					// still queued return early, so they cannot overwrite the full bar; the 150 ms
					// delay keeps it visible before finally hides it.
					if (success && !cancellation.IsCancellationRequested && IsLoaded)
					{
						_agentRepairing = false;
						UpdateRepairProgress(100, null);
						await Task.Delay(150);
					}
				}
			}
			catch (OperationCanceledException)
			{
				// 应用退出或控件卸载导致的预期取消，不写入错误日志。
			}
			catch (Exception ex)
			{
				// Cancellation from exit or unload is swallowed above; any other failure is logged
				// with its message and the UI is still restored in finally.
				global::Weldalio.Core.Protocols.Logger.Error($"[BaseSettingControl] Agent 修复失败: {ex.Message}", true);
			}
			finally
			{
				// Runs on every outcome, so buttons, progress bar and install status always return
				// to their idle state.
				_agentRepairing = false;
				Application.Current.Exit -= cancelOnExit;
				_agentRepairCancellation = null;
				_repair.IsEnabled = _notMemoryButton.IsEnabled = true;
				_defalutBtn.IsEnabled = true;
				_agentRepairProgress.Visibility = Visibility.Collapsed;
				_agentRepairFill.BeginAnimation(WidthProperty, null);
				_agentRepairFill.BeginAnimation(OpacityProperty, null);
				_agentRepairFill.Width = 0;
				RefreshAgentInstallStatus();
				// The completion tip needs a successful run that was not cancelled while the
				// control is still loaded.
				if (success && !cancellation.IsCancellationRequested && IsLoaded)
				{
					// 整个流程成功时提示修复完成
					ClawTipManager.Show(this, Weldalio.UI.Controls.TipPlacement.Right, "Claw.RepairedTip");
				}
			}
		}

		/// <summary>
		/// 恢复系统设置
		/// </summary>
		private void DefalutBtnClick(object sender, RoutedEventArgs e)
		{
			// Captured so the theme is re-applied only if the reset changes the colour mode.
			var originalRaiseFallMode = SystemConfig.Instance.BaseSet.RaiseFallMode;
			// For a Lumi child, only the colour mode returns to the BaseSet default and the
			// controls reload; the rest of the stored config is left as is.
			if (PrimaryModeRuntime.IsLumiChild)
			{
				ApplyThemeColorMode(new BaseSet().RaiseFallMode);
				Init();
				return;
			}
			// Restores defaults while keeping LoopPage, ListScrollType and AddStockDirectionType
			// from the current settings.
			SystemConfig.Instance.BaseSet = new BaseSet { LoopPage = SystemConfig.Instance.BaseSet.LoopPage,
				ListScrollType = SystemConfig.Instance.BaseSet.ListScrollType, AddStockDirectionType = SystemConfig.Instance.BaseSet.AddStockDirectionType};
			LocalSystemConfig.Current.LocalBaseSet = new LocalBaseSet();
			_autoStartRunCheckBox.IsChecked = false;
			UpdaterManager.SetAutoUpgradeType(AutoUpgradeType.Normal);
			// Init reloads every control from the fresh config before the theme is compared and
			// possibly re-applied.
			Init();
			// 只有在配色模式发生变化时才应用主题切换
			if (!originalRaiseFallMode.Equals(SystemConfig.Instance.BaseSet.RaiseFallMode))
			{
				// 按重置后的配色模式实时切换主题，无需重启
				ApplyThemeColorMode(SystemConfig.Instance.BaseSet.RaiseFallMode);
			}
		}

		void InitNewUpdate()
		{
			// A Lumi child gets no auto-upgrade section, so both radio fields stay null.
			if (PrimaryModeRuntime.IsLumiChild) return;
			// Missing special config counts as enabled.
			bool EnableNewUpdate = Helpers.GetSpecialConfig(Functions.EnableNewUpdate, true);
			if (EnableNewUpdate)
			{

				Grid gridPanel = new Grid();
				// The first column holds the label at 90 pixels; the second sizes to the radio
				// buttons.
				ColumnDefinition c1 = new ColumnDefinition
				{
					Width = new GridLength(90)
				};
				ColumnDefinition c2 = new ColumnDefinition
				{
					Width = GridLength.Auto
				};

				gridPanel.ColumnDefinitions.Add(c1);
				gridPanel.ColumnDefinitions.Add(c2);

				_autoUpgradeTextBlock = new TextBlock
				{
					Name = "_autoUpgradeTextBlock"
				};
				_autoUpgradeTextBlock.set_ui_text("Setting.TipValue.AutoUpgrade");
				Grid.SetRow(_autoUpgradeTextBlock, 0);
				Grid.SetColumn(_autoUpgradeTextBlock, 0);
				gridPanel.Children.Add(_autoUpgradeTextBlock);

				StackPanel stackPanel = new StackPanel
				{
					Orientation = Orientation.Vertical
				};
				// The shared GroupName makes the two radios exclusive of each other within this
				// panel.
				_autoCheckAndDownloadRadioBtn = new RadioButton
				{
					Name = "_autoCheckAndDownloadRadioBtn",
					GroupName = "AutoUpgrade"
				};
				_autoCheckAndDownloadRadioBtn.set_ui_text("Setting.TipValue.AutoCheckAndDownload");
				_notifyOnlyRadioBtn = new RadioButton
				{
					Name = "_notifyOnlyRadioBtn",
					GroupName = "AutoUpgrade",
					Margin = new Thickness(0, 4, 0, 4),
					VerticalContentAlignment = VerticalAlignment.Center
				};
				_notifyOnlyRadioBtn.set_ui_text("Setting.TipValue.NotifyOnlyUpgrade");

				stackPanel.Children.Add(_autoCheckAndDownloadRadioBtn);
				stackPanel.Children.Add(_notifyOnlyRadioBtn);

				Grid.SetRow(stackPanel, 0);
				Grid.SetColumn(stackPanel, 1);
				gridPanel.Children.Add(stackPanel);

				// Inserted through AddControl, so it lands in the row just before the grid's last
				// two.
				AddControl(gridPanel);
			}
		}

		/// <summary>
		/// 保存配置
		/// </summary>
		public void Save()
		{
			// A Lumi child has its boss-key rows hidden, so nothing is saved from that box.
			if (!PrimaryModeRuntime.IsLumiChild)
				_bossKeyTextBox.SaveBossKeyData();
		}

		/// <summary>
		/// 添加控件到最后两行之前（基础设置区域末尾）
		/// </summary>
		public void AddControl(UIElement control)
		{
			// Example: with 5 rows the control goes to row 3; with 0 or 1 rows the clamp puts it
			// in row 0. Several added controls share that row.
			Grid.SetRow(control, Math.Max(0, _baseSetGrid.RowDefinitions.Count - 2));
			_baseSetGrid.Children.Add(control);
		}


		private void OnToggleButtonChecked(object sender, RoutedEventArgs e)
		{
			// Ignores changes made in code during Init and any change while the agent switch is
			// not offered.
			if (_initializingAgentSwitch || !_showAgentSwitch)
				return;
			// The choice is saved at once and reported before the repair panel visibility is
			// recomputed.
			SystemConfig.Instance.BaseSet.NotMemoryOpen = true;
			SystemConfig.Instance.Save();
			LumiSystemSupport.ReportAgentSettingChanged(true);
			RefreshAgentRepairVisibility();
		}

		private void OnToggleButtonUnchecked(object sender, RoutedEventArgs e)
		{
			if (_initializingAgentSwitch || !_showAgentSwitch)
				return;
			SystemConfig.Instance.BaseSet.NotMemoryOpen = false;
			SystemConfig.Instance.Save();
			LumiSystemSupport.ReportAgentSettingChanged(false);
			RefreshAgentRepairVisibility();
		}

		private async void OnMemoryButtonClick(object sender, RoutedEventArgs e)
		{
			// When Lumi is requested but the agent is missing, a repair runs as an install with
			// its own tip; otherwise only a tip for the opened or closed state is shown.
			var isChecked = LumiSystemSupport.IsLumiRequested();
			if (isChecked)
			{
				if (!IsAgentInstalled())
				{
					await RepairAgentAsync(enabledInstallation: true);
				}
				else
				{
					ClawTipManager.Show(this, Weldalio.UI.Controls.TipPlacement.Right, "Claw.OpenedTip");
				}
			}
			else
				ClawTipManager.Show(this, Weldalio.UI.Controls.TipPlacement.Right, "Claw.CloseeTip");
		}
	}
}
