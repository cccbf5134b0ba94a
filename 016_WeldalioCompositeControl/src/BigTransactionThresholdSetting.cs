/*
 * Keeps, for each user account, the threshold above which a trade counts as large. The threshold
 * is either a global multiple of the previous day's average trade size or a fixed value for one
 * security. GetThresholdValue looks for a threshold in this order: an in-memory per-security
 * override, then the XML config, then the cached daily average times the global ratio, which it
 * fetches under the async lock when missing. The settings dialog is built lazily in code; its
 * radio buttons and number boxes write changes back to the XML file and raise
 * ThresholdValueChanged. Most dialog handlers read _security, so SetSecurity or
 * SetSettingWindowVis must run before the dialog is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using Weldalio.Core;
using Weldalio.Core.Extension;
using GalvoLin.Abstractions;
using GalvoLin.Interface;
using Weldalio.UI;
using Weldalio.Util;
using System.Threading.Tasks;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Used as a process-wide instance through SingletonThresholdSetting; the public constructor
    /// also allows separate instances, and each one loads the config file itself.
    /// </summary>
    public class BigTransactionThresholdSetting
    {

        /// <summary>
        /// Security that the dialog, its handlers and the config saves act on; it is assigned only
        /// in SetSecurity.
        /// </summary>
        private Security _security;
        /// <summary>
        /// Null until GetThresholdSetWindow builds the dialog, and set back to null when the dialog
        /// closes, so a closed window is never shown again.
        /// </summary>
        private WeldalioWindow _bigTransactionSettingWindow;

        /// <summary>
        /// Average trade size per security from the last daily candle; a security is absent when
        /// the request came back without the expected two candles.
        /// </summary>
        private Dictionary<Security, int> _previousTransactionVolumeCache = new Dictionary<Security, int>();

        /// <summary>
        /// Absolute thresholds keyed by security code string. An entry here wins over every other
        /// source in GetThresholdValue, and the entry for the current security is removed whenever
        /// the global ratio is applied.
        /// </summary>
        private readonly Dictionary<string,double> _dicSecurityBigThresholdValue = new Dictionary<string, double>();

        /// <summary>
        /// Global multiplier applied to the cached average trade size; 5 matches the default
        /// written to a new config file and restored by the reset button.
        /// </summary>
        private double _bigTransactionRadio = 5;

        /// <summary>
        /// Serialises SetSecurity and the fetch in GetThresholdValue, so callers waiting on the
        /// same security find the cache already filled instead of requesting the daily candle
        /// again.
        /// </summary>
        private readonly AsyncLock _threadAsyncLock = new AsyncLock();

        private const string BigTransactionSettingTitle = "大单阈值设置";

        private RadioButton _radioButtonGlobalSetting;
        private RadioButton _radioButtonCurrentSetting;
        
        private NumberTextBoxSpin _radioButtonGlobalSettingNumberInputControl;
        private NumberTextBoxSpin _radioButtonCurrentSettingNumberInputControl;

        /// <summary>
        /// Loaded config, shaped Config &gt; GlobalSetting &gt; UserSelectedValue[Value] and Config
        /// &gt; CurrentSetting &gt; Security[Code, Value, Index]; Index "1" means the security uses
        /// its own value, and "0" means it uses the global ratio.
        /// </summary>
        private XmlDocument _xmlDoc;
        private string _filePath;
        private static readonly string RootNode = "Config";
        private static readonly string GlobalSettingNode = "GlobalSetting";
        private static readonly string GlobalSettingChildNode = "UserSelectedValue";
        private static readonly string CurrentSelectedIndex = "Index";
        private static readonly string CurrentSettingNode = "CurrentSetting";
        private static readonly string CurrentSettingChildNode = "Security";
        private static readonly string NodeSecurity = "Code";
        private static readonly string SettingChildNodeValue = "Value";

        private static BigTransactionThresholdSetting _bigTransactionThresholdSetting = null;

        private static readonly object SyncLock = new Object();

        /// <summary>
        /// mono single
        /// </summary>
        public static BigTransactionThresholdSetting SingletonThresholdSetting
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock once the instance
                // exists, and the second test inside the lock stops two threads from both
                // constructing it.
                if (_bigTransactionThresholdSetting == null)
                {
                    lock (SyncLock)
                    {
                        if (_bigTransactionThresholdSetting == null)
                        {
                            _bigTransactionThresholdSetting = new BigTransactionThresholdSetting();
                        }
                    }
                }

                return _bigTransactionThresholdSetting;
            }
        }

        /// <summary>
        /// Raised when a threshold source changes so that listeners call GetThresholdValue again;
        /// paths that load saved values pass invokeUpdate false to stay silent.
        /// </summary>
        public event Action ThresholdValueChanged;

        public BigTransactionThresholdSetting()
        {
            // Runs during construction so that _xmlDoc and _filePath are ready before any read or
            // save.
            CreateConfigFileIfNotExist();
        }

        public async Task SetSecurity(Security security)
        {
            // Returns early without waiting on the lock; the same check is repeated inside the
            // lock because another caller may have switched to this security while this one
            // waited.
            if (_security == security)
                return;
            using (await _threadAsyncLock.LockAsync())
            {
                if (_security == security)
                    return;
                _security = security;
                // Loads the average trade size for the new security and then applies its saved
                // choice to the fields and, if the dialog exists, to the dialog controls.
                await GetYestertodayAverageTransactionCount(_security);
            }
        }

        /// <summary>
        /// Drops the dialog reference without closing the window, so the next GetThresholdSetWindow
        /// call builds a fresh window.
        /// </summary>
        public void SetCurrentWindowNull()
        {
            _bigTransactionSettingWindow = null;
        }

        /// <summary>
        /// Builds the dialog only when none exists; an existing window is neither rebuilt nor
        /// reloaded here.
        /// </summary>
        public void GetThresholdSetWindow()
        {
            if (_bigTransactionSettingWindow == null)
            {
                // Created collapsed, so the values LoadUserSelectedConfig puts into the controls
                // below fail the IsVisible checks in the handlers and are not written back to the
                // file.
                _bigTransactionSettingWindow = new WeldalioWindow(false, false)
                {
                    Height = 220,
                    Width = 300,
                    Title = BigTransactionSettingTitle,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    ResizeMode = ResizeMode.NoResize,
                    Visibility = Visibility.Collapsed
                };


                // The owner is the layout window under the cursor, and it is set only while the
                // main window is showing; otherwise the dialog has no owner and is centred on
                // screen.
                if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                    _bigTransactionSettingWindow.Owner = (Window)LayoutWindowManager.GetWindowWithInCursor();

                _bigTransactionSettingWindow.HideMaxAndMinBtn();

                // Loaded reapplies the title and the saved config each time the window loads, and
                // it hooks Closed, which clears the window reference.
                _bigTransactionSettingWindow.Loaded += BigTransactionSettingWindow_Loaded;
                // Five single-column rows, top to bottom: global radio, global ratio box,
                // per-security radio, per-security value box, reset button.
                Grid mainGrid = new Grid() { Margin = new Thickness(20) };
                RowDefinition row0 = new RowDefinition();
                RowDefinition row1 = new RowDefinition();
                RowDefinition row2 = new RowDefinition();
                RowDefinition row3 = new RowDefinition();
                RowDefinition row4 = new RowDefinition();
                ColumnDefinition column0 = new ColumnDefinition();
                mainGrid.RowDefinitions.Add(row0);
                mainGrid.RowDefinitions.Add(row1);
                mainGrid.RowDefinitions.Add(row2);
                mainGrid.RowDefinitions.Add(row3);
                mainGrid.RowDefinitions.Add(row4);
                mainGrid.ColumnDefinitions.Add(column0);

                _radioButtonGlobalSetting = new RadioButton { Height = 20, Name="RadioGlobalSetting"};
                // Both radio buttons share one group name, so checking one unchecks the other;
                // only the newly checked button's Checked handler runs.
                _radioButtonGlobalSetting.GroupName = "1";
                TextBlock globalSettingTextBlock = new TextBlock { Text = "使用全局设置" };
                TextBlockExtension.SetFontSizeKey(globalSettingTextBlock, FontKeys.Big);
                TextBlock globalSettingNoteText = new TextBlock { Text = "(对所有合约生效)" };
                TextBlockExtension.SetFontSizeKey(globalSettingNoteText, FontKeys.Small);
                globalSettingNoteText.Opacity = 0.5;
                StackPanel radioButtonGlobalSettingContentPanel = new StackPanel { Orientation = Orientation.Horizontal };
                radioButtonGlobalSettingContentPanel.Children.Add(globalSettingTextBlock);
                radioButtonGlobalSettingContentPanel.Children.Add(globalSettingNoteText);
                _radioButtonGlobalSetting.Content = radioButtonGlobalSettingContentPanel;
                _radioButtonGlobalSetting.Checked += RadioButtonGlobalSetting_Checked;

                StackPanel stackPanelSetGlobal = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(25, 0, 0, 10), VerticalAlignment = VerticalAlignment.Center };
                _radioButtonGlobalSettingNumberInputControl = new NumberTextBoxSpin(System.Int32.MaxValue, 1) { Height = 20};

                _radioButtonGlobalSettingNumberInputControl.TextBox.Width = 50;
                // Starts at the default global ratio of 5 until LoadUserSelectedConfig fills in
                // the saved value.
                _radioButtonGlobalSettingNumberInputControl.TextBox.Text = "5";
                _radioButtonGlobalSettingNumberInputControl.TextBox.Nullable = false;
                _radioButtonGlobalSettingNumberInputControl.TextBox.TextChanged += OnGlobalTextChanged;

                TextBlock textBlockSetGlobal = new TextBlock
                {
                    Text = "倍于前一日平均成交量",
                    Margin = new Thickness(5, 0, 0, 0)
                };

                stackPanelSetGlobal.Children.Add(_radioButtonGlobalSettingNumberInputControl);
                stackPanelSetGlobal.Children.Add(textBlockSetGlobal);

                _radioButtonCurrentSetting = new RadioButton { Height = 20 };
                _radioButtonCurrentSetting.GroupName = "1";
                TextBlock radioButtonCurrentSettingTextBlock = new TextBlock { Text = "使用本合约设置" };
                TextBlockExtension.SetFontSizeKey(radioButtonCurrentSettingTextBlock, FontKeys.Big);
                TextBlock radioButtonCurrentSettingNoteText = new TextBlock { Text = "(仅对本合约生效)", Opacity = 0.5 };
                TextBlockExtension.SetFontSizeKey(radioButtonCurrentSettingNoteText, FontKeys.Small);

                StackPanel radioCurrentSettingContent = new StackPanel { Orientation = Orientation.Horizontal };
                radioCurrentSettingContent.Children.Add(radioButtonCurrentSettingTextBlock);
                radioCurrentSettingContent.Children.Add(radioButtonCurrentSettingNoteText);
                _radioButtonCurrentSetting.Content = radioCurrentSettingContent;
                _radioButtonCurrentSetting.Checked += RadioButtonCurrentSetting_Checked;

                StackPanel stackPanel1 = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(25, 0, 0, 10), VerticalAlignment = VerticalAlignment.Center };
                _radioButtonCurrentSettingNumberInputControl = new NumberTextBoxSpin(System.Int32.MaxValue, 1) { Height = 20 };
                _radioButtonCurrentSettingNumberInputControl.TextBox.Width = 100;
                // Starts at 1, the same value shown for a security that has no saved entry.
                _radioButtonCurrentSettingNumberInputControl.TextBox.Text = "1";
                _radioButtonCurrentSettingNumberInputControl.TextBox.Nullable = false;
                _radioButtonCurrentSettingNumberInputControl.TextBox.TextChanged += OnCurrentSecurityTextChanged;

                TextBlock textBlockSet = new TextBlock
                {
                    Text = "手",
                    Margin = new Thickness(5, 0, 0, 0)
                };
                stackPanel1.Children.Add(_radioButtonCurrentSettingNumberInputControl);
                stackPanel1.Children.Add(textBlockSet);

                Button resetBtn = new Button()
                {
                    Content = "恢复默认",
                    Width = 90,
                    Height = 25,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(10,0,0,0)
                };
                resetBtn.PreviewMouseLeftButtonDown += ResetToDefaultButton_PreviewMouseLeftButtonDown;

                mainGrid.Children.Add(_radioButtonGlobalSetting);
                mainGrid.Children.Add(stackPanelSetGlobal);
                mainGrid.Children.Add(_radioButtonCurrentSetting);
                mainGrid.Children.Add(stackPanel1);
                mainGrid.Children.Add(resetBtn);

                Grid.SetRow(_radioButtonGlobalSetting, 0);
                Grid.SetColumn(_radioButtonGlobalSetting, 0);
                Grid.SetRow(stackPanelSetGlobal, 1);
                Grid.SetColumn(stackPanelSetGlobal, 0);
                Grid.SetRow(_radioButtonCurrentSetting, 2);
                Grid.SetColumn(_radioButtonCurrentSetting, 0);
                Grid.SetRow(stackPanel1, 3);
                Grid.SetColumn(stackPanel1, 0);
                Grid.SetRow(resetBtn, 4);
                Grid.SetColumn(resetBtn, 0);

                _bigTransactionSettingWindow.Content = mainGrid;
                // Applies the saved config to both radios and both boxes while the window is still
                // collapsed.
                LoadUserSelectedConfig();
            }
        }

        /// <summary>
        /// Restores both boxes to their defaults and selects the global option. While the window is
        /// visible, any text or check state that actually changes runs the handlers below, which
        /// save to the config, and the event is raised once more at the end.
        /// </summary>
        private void ResetToDefaultButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _radioButtonCurrentSettingNumberInputControl.TextBox.Text = "1";
            _radioButtonCurrentSetting.IsChecked = false;
            _radioButtonGlobalSettingNumberInputControl.TextBox.Text = "5";
            _radioButtonGlobalSetting.IsChecked = true;
            ThresholdValueChanged?.Invoke();
        }

        /// <summary>
        /// First hit wins: the per-security override, then a saved per-security value marked as
        /// selected in the config, then the cached daily average times the global ratio. For
        /// example, an average of 12 with ratio 5 gives 60.
        /// </summary>
        public async Task<double> GetThresholdValue( Security security)
        {
            if (_dicSecurityBigThresholdValue.TryGetValue(security.Code.ToString(),out var value))
            {
                return value;
            }

            // The config string is "flag:value"; flag "1" means this security uses its own saved
            // value, which is returned unchanged when it parses as a number.
            var savedConfig = GetUserSelectedConfig(security.Code.ToString()).Split(':');
            if (savedConfig[0] == "1" && double.TryParse(savedConfig[1], out var savedValue))
            {
                return savedValue;
            }

            // Fast path without the lock; the same lookup is repeated under the lock because
            // another caller may have filled the cache while this one waited.
            if (_previousTransactionVolumeCache.TryGetValue(security,out int result))
            {
                return result * _bigTransactionRadio;
            }
            using (await _threadAsyncLock.LockAsync())
            {
                if (_previousTransactionVolumeCache.TryGetValue(security,out result))
                {
                    return result * _bigTransactionRadio;
                }
                // Fetches and caches the average; a failed or incomplete reply leaves no cache
                // entry for this security, which the check after the lock handles.
                await GetYestertodayAverageTransactionCount(security);
            }
            if (_previousTransactionVolumeCache.TryGetValue(security, out result))
            {
                return result * _bigTransactionRadio;
            }

            // With no average available, the bare ratio (5 by default) is returned as the
            // threshold and the miss is logged.
            LogHelper.Quote.LogInfo($"GetThresholdValue error,security:{security.Code.ToString()}，_bigTransactionRadio value：{_bigTransactionRadio} ");
            return _bigTransactionRadio;
        }

        /// <summary>
        /// Sets the global ratio and removes the current security's override so that
        /// GetThresholdValue falls through to the average-times-ratio path; needs _security to be
        /// set.
        /// </summary>
        private void SetGlobalThresholdRatio(double value, bool invokeUpdate = true)
        {
            _bigTransactionRadio = value;
            _dicSecurityBigThresholdValue.Remove(_security.Code.ToString());
            if(invokeUpdate)
                ThresholdValueChanged?.Invoke();
        }

        /// <summary>
        /// Stores an absolute threshold for one security code; text that does not parse, or an
        /// empty code, leaves the dictionary unchanged and raises nothing.
        /// </summary>
        private void SetSecurityThresholdValue(string securityCode, string valueStr, bool invokeUpdate = true)
        {
            if (!double.TryParse(valueStr, out var result))
                return;
            if (string.IsNullOrEmpty(securityCode))
                return;
            _dicSecurityBigThresholdValue[securityCode] = result; 
            if (invokeUpdate)
                ThresholdValueChanged?.Invoke(); 
        }

        /// <summary>
        /// Requests daily candles with transaction count and volume fields, divides volume by count
        /// to get the average trade size, caches it, and then reapplies the saved config. Any
        /// exception is logged and swallowed, so callers learn of failure only by finding no cache
        /// entry.
        /// </summary>
        private async Task GetYestertodayAverageTransactionCount(Security requestSecurity)
        {
            try
            {
                int yestertodayAverageTransactionCount = 0;

                // Already cached: skips the request but still reapplies the saved config, so the
                // dialog reflects the current _security.
                if (_previousTransactionVolumeCache.ContainsKey(requestSecurity))
                {
                    LoadUserSelectedConfig();
                    return;
                }

                CandleReplyDataV2 replyDataV2 = new CandleReplyDataV2(await Weldalio.Sdk.NewProtocol.DataCenter.RequestCandleV2(requestSecurity, Periods.day, 1, "0",
                    new List<QuoteField>() {QuoteFields.transaction_count, QuoteFields.transaction_volume}, new RightArgs() {Status = RightStatus.UnModified}), Periods.day, null);

                // Averages only when exactly two daily bars come back and uses the first; any
                // other count caches nothing.
                if (replyDataV2.data.Count == 2)
                {
                    int tc = replyDataV2.data[0][QuoteFields.transaction_count].ValueAsInt32();
                    long tv = replyDataV2.data[0][QuoteFields.transaction_volume].ValueAsInt64();
                    // A zero or negative count with a larger volume, or a zero count, falls back
                    // to 5 instead of dividing; every other case uses integer division, for
                    // example volume 1234 over count 100 gives 12.
                    if (tc <= 0 && tv > tc)
                    {
                        yestertodayAverageTransactionCount = 5;
                    }
                    else if (tc == 0)
                    {
                        yestertodayAverageTransactionCount = 5;
                    }
                    else
                    {
                        yestertodayAverageTransactionCount = (int)(tv / tc);
                    }
                    // Cached only after a full reply, so a failed lookup is tried again later.
                    _previousTransactionVolumeCache[requestSecurity] = yestertodayAverageTransactionCount;
                }

                // Applies the saved choice for _security, which can differ from requestSecurity
                // when GetThresholdValue fetches for another security.
                LoadUserSelectedConfig();
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "BigTransactionThresholdSetting.GetYestertodayAverageTransactionCount", e.ToString() ?? "");
            }

        }

        /// <summary>
        /// Edits to the per-security box are ignored while the window is hidden, so values set
        /// during loading are not saved. Text that fails to parse becomes an override of 0, while
        /// the raw text is what gets saved.
        /// </summary>
        private void OnCurrentSecurityTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_bigTransactionSettingWindow.IsVisible)
                return;
            var target = sender as TextBox;
            double.TryParse(target.Text, out var ratio);
            SetSecurityThresholdValue(_security.Code.ToString(), ratio.ToString());
            // Saving under CurrentSetting also sets this security's Index to 1, so it now uses its
            // own value.
            SaveUserSelectedConfig(CurrentSettingNode,CurrentSettingChildNode, target.Text, _security.Code.ToString());
        }

        private void OnGlobalTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_bigTransactionSettingWindow.IsVisible)
                return;
            var target = sender as TextBox;
            // Text that does not parse sets the global ratio to 0; the event is raised once at the
            // end instead of inside SetGlobalThresholdRatio.
            double.TryParse(target.Text, out var ratio);
            _bigTransactionRadio = ratio;
            SetGlobalThresholdRatio(_bigTransactionRadio,false);
            // Saving under GlobalSetting updates the single global value and sets this security's
            // Index to 0, switching it back to the global ratio.
            SaveUserSelectedConfig(GlobalSettingNode, GlobalSettingChildNode, target.Text, _security.Code.ToString());
            ThresholdValueChanged?.Invoke();
        }

        private void RadioButtonGlobalSetting_Checked(object sender, RoutedEventArgs e)
        {
            // Enabling and disabling happen before the visibility check so the boxes match the
            // selected radio even when it is set during loading; the value is stored and saved
            // only while the window is visible.
            _radioButtonGlobalSettingNumberInputControl.IsEnabled = true;
            _radioButtonCurrentSettingNumberInputControl.IsEnabled = false;
            if (!_bigTransactionSettingWindow.IsVisible)
                return;
            double.TryParse(_radioButtonGlobalSettingNumberInputControl.TextBox.Text, out var ratio);
            _bigTransactionRadio = ratio;
            SetGlobalThresholdRatio(_bigTransactionRadio);
            SaveUserSelectedConfig(GlobalSettingNode, GlobalSettingChildNode, _radioButtonGlobalSettingNumberInputControl.TextBox.Text, _security.Code.ToString());
        }

        private void RadioButtonCurrentSetting_Checked(object sender, RoutedEventArgs e)
        {
            // Same order as the global handler: the boxes are toggled first, and the per-security
            // value is stored and saved with Index 1 only while the window is visible.
            _radioButtonCurrentSettingNumberInputControl.IsEnabled = true;
            _radioButtonGlobalSettingNumberInputControl.IsEnabled = false;
            if (!_bigTransactionSettingWindow.IsVisible)
                return;
            double.TryParse(_radioButtonCurrentSettingNumberInputControl.TextBox.Text, out var ratio);
            SetSecurityThresholdValue(_security.Code.ToString(), ratio.ToString());
            SaveUserSelectedConfig(CurrentSettingNode, CurrentSettingChildNode, _radioButtonCurrentSettingNumberInputControl.TextBox.Text, _security.Code.ToString());

        }

        /// <summary>
        /// Reloads the config on every load so the controls show the current _security's values;
        /// Closed is hooked here, on the window this handler belongs to.
        /// </summary>
        private void BigTransactionSettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _bigTransactionSettingWindow.SetTitleContent(BigTransactionSettingTitle);
            LoadUserSelectedConfig();
            _bigTransactionSettingWindow.Closed += BigTransactionSettingWindow_Closed;
        }

        private void BigTransactionSettingWindow_Closed(object sender, EventArgs e)
        {
            // Clears Owner and the field so the closed window is never reused; the next request
            // builds a new one.
            _bigTransactionSettingWindow.Owner = null;
            _bigTransactionSettingWindow = null;
        }

        /// <summary>
        /// Toggles the dialog: closes it if it is visible, otherwise switches to securityArg and
        /// shows it modally, so the returned task completes only after the dialog closes.
        /// </summary>
        public async Task SetSettingWindowVis(Security securityArg)
        {
            if (_bigTransactionSettingWindow == null)
                GetThresholdSetWindow();
            if (_bigTransactionSettingWindow.Visibility == Visibility.Visible)
                _bigTransactionSettingWindow.Close();
            else
            {
                await SetSecurity(securityArg);
                _bigTransactionSettingWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Applies the selected config (which option is active and its value) to the fields and
        /// radios, then fills the other option's box from the unselected config, so both boxes show
        /// saved values.
        /// </summary>
        public void LoadUserSelectedConfig()
        {
            var configString = GetUserSelectedConfig(_security?.Code.ToString());
            UpdateThresholdConfigValue(configString);
            configString = GetUserUnSelectedConfig(_security?.Code.ToString());
            UpdateNumberInputValue(configString);
        }

        /// <summary>
        /// Fills a box only, never a radio or the ratio. Flag "0" targets the global box and any
        /// other flag the per-security box, with the no-entry marker "-1" shown as 1; both
        /// producers always return "flag:value".
        /// </summary>
        private void UpdateNumberInputValue(string configString)
        {
            try
            {
                string[] configInfo = configString.Split(':');
                string isCurrentSelected = configInfo[0];
                string selectedValue = configInfo[1];
                if (isCurrentSelected == "0")
                {
                    if (_bigTransactionSettingWindow != null)
                        _radioButtonGlobalSettingNumberInputControl.TextBox.Text = selectedValue;
                }
                else
                {
                    if (selectedValue == "-1")
                    {
                        selectedValue = "1";
                    }

                    if (_bigTransactionSettingWindow != null)
                        _radioButtonCurrentSettingNumberInputControl.TextBox.Text = selectedValue;
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "BigTransactionThresholdSetting.FuturesTradeHistoryWidget-UpdateNumberInputValue", e.ToString() ?? "");
            }


        }

        /// <summary>
        /// Flag "0" checks the global radio, sets the ratio and clears the current override without
        /// raising the event. Flag "1" with "-1" means no per-security entry, so the global option
        /// and ratio 5 are used. Any other value checks the per-security option and stores that
        /// value as an override.
        /// </summary>
        private void UpdateThresholdConfigValue(string configString)
        {
            try
            {
                string[] configInfo = configString.Split(':');
                string isCurrentSelected = configInfo[0];
                string selectedValue = configInfo[1];
                double ratio = selectedValue.ValueAsDouble();
                if (isCurrentSelected == "0")
                {
                    if (_bigTransactionSettingWindow != null)
                    {
                        _radioButtonGlobalSetting.IsChecked = true;
                        _radioButtonGlobalSettingNumberInputControl.TextBox.Text = selectedValue;
                    }

                    _bigTransactionRadio = ratio;
                    SetGlobalThresholdRatio(_bigTransactionRadio, false);
                }
                else 
                {
                    if (selectedValue == "-1")
                    {
                        if (_bigTransactionSettingWindow != null)
                        {
                            _radioButtonGlobalSetting.IsChecked = true;
                            _radioButtonGlobalSettingNumberInputControl.TextBox.Text = "5";
                        }
                        _bigTransactionRadio = 5;
                    }
                    else
                    {
                        if (_bigTransactionSettingWindow != null)
                        {
                            _radioButtonCurrentSetting.IsChecked = true;
                            _radioButtonCurrentSettingNumberInputControl.TextBox.Text = selectedValue;
                        }

                        SetSecurityThresholdValue(_security.Code.ToString(), ratio.ToString(), false);
                    }
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "BigTransactionThresholdSetting.FuturesTradeHistoryWidget-UpdateThresholdConfigValue", e.ToString() ?? "");
            }

        }

        #region user config
 

        /// <summary>
        /// Writes value under Config/nodeKey. An element without a Code attribute is the global
        /// entry; its value is updated and the security is marked Index 0. An element whose Code
        /// matches gets the value and Index 1. If nothing matched and a code is given, a new
        /// Security element with Index 1 is appended; then the file is saved, and errors are
        /// logged.
        /// </summary>
        private void SaveUserSelectedConfig(string nodeKey, string childNodeKey, string value ,string securityCode)
        {
            try
            {
                var userSelectedNode = _xmlDoc.SelectSingleNode(RootNode)[nodeKey];
                XmlNodeList xmlNodeList = userSelectedNode.SelectNodes(childNodeKey);
                bool isFind = false;
                foreach (XmlElement xmlElement in xmlNodeList)
                {
                    if (string.IsNullOrEmpty(xmlElement.GetAttribute(NodeSecurity)))
                    {
                        if (xmlElement.GetAttribute(SettingChildNodeValue) != value )
                            xmlElement.SetAttribute(SettingChildNodeValue, value);
                        isFind = true;
                        SetCurrentSelectedIndex(securityCode, "0");
                    }
                    else if (securityCode == xmlElement.GetAttribute(NodeSecurity))
                    {
                        xmlElement.SetAttribute(SettingChildNodeValue, value);
                        SetCurrentSelectedIndex(securityCode, "1");
                        isFind = true;
                    }
                }

                if (!isFind && securityCode != null)
                {
                    var node1 = CreateUserChildNode(securityCode, value, "1");
                    userSelectedNode.AppendChild(node1);
                }

                    _xmlDoc.Save(_filePath);
                
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "BigTransactionThresholdSetting.SaveUserSelectedConfig", e.ToString() ?? "");
            }
        }

        /// <summary>
        /// Builds a Security element carrying Code, Value and Index attributes; it is used both for
        /// new per-security values and for entries created only to record an Index.
        /// </summary>
        private XmlElement CreateUserChildNode(string securityCode,string value, string selectedValue)
        {
            XmlElement node1 = _xmlDoc.CreateElement(CurrentSettingChildNode);
            node1.SetAttribute(NodeSecurity, securityCode);
            node1.SetAttribute(SettingChildNodeValue, value);
            node1.SetAttribute(CurrentSelectedIndex, selectedValue);
            return node1;
        }

        /// <summary>
        /// Sets Index on every Security element that matches the code, or appends one with default
        /// value "1" when none exists, and saves at once. When called from SaveUserSelectedConfig,
        /// the file is saved again afterwards, and any exception propagates to that caller's catch.
        /// </summary>
        private void SetCurrentSelectedIndex(string securityCode, string selectedValue)
        {
            var currentSettingNode = _xmlDoc.SelectSingleNode(RootNode)[CurrentSettingNode];
            XmlNodeList xmlNodeList = currentSettingNode.SelectNodes(CurrentSettingChildNode);
            bool isFind = false;
            foreach (XmlElement xmlElement in xmlNodeList)
            {
                if (securityCode == xmlElement.GetAttribute(NodeSecurity))
                {
                    isFind = true;
                    xmlElement.SetAttribute(CurrentSelectedIndex, selectedValue);

                }
            }

            if (!isFind)
            {
                var node1 = CreateUserChildNode(securityCode,"1",selectedValue);
                currentSettingNode.AppendChild(node1);
            }
            _xmlDoc.Save(_filePath);
        }

        /// <summary>
        /// Path is users\&lt;account&gt;\BigTransactionConfig\config.xml under the base directory,
        /// one file per logged-in account. A missing file is created with global value 5 and an
        /// empty CurrentSetting, and the file is then loaded in both cases. Failures are logged,
        /// and the two readers below then return their catch defaults.
        /// </summary>
        private void CreateConfigFileIfNotExist()
        {
            try
            {
                var account = NewProtocol.CurrentToken.Info.Account;
                _filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $@"users\{account}\BigTransactionConfig\config.xml");
                var directoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $@"users\{account}\BigTransactionConfig");

                _xmlDoc = new XmlDocument();
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                if (!File.Exists(_filePath))
                {
                    _xmlDoc.AppendChild(_xmlDoc.CreateXmlDeclaration("1.0", "GBK", ""));
                    //root:<Config>
                    XmlElement root = _xmlDoc.CreateElement(RootNode);

                    //childroot:<GlobalSetting>
                    XmlElement globalSettingNode = _xmlDoc.CreateElement(GlobalSettingNode);

                    XmlElement node1 = _xmlDoc.CreateElement(GlobalSettingChildNode);
                    node1.SetAttribute(SettingChildNodeValue, "5");
                    globalSettingNode.AppendChild(node1);
                    root.AppendChild(globalSettingNode);
                    //childroot:<CurrentSetting>
                    XmlElement currentSettingNode = _xmlDoc.CreateElement(CurrentSettingNode);
                    root.AppendChild(currentSettingNode);

                    _xmlDoc.AppendChild(root);
                    _xmlDoc.Save(_filePath);
                }

                _xmlDoc.Load(_filePath);
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "BigTransactionThresholdSetting.CreateConfigFileIfNotExist", e.ToString() ?? "");
            }
        }

        /// <summary>
        /// Returns "1:&lt;value&gt;" for the first entry whose Code matches this security and whose
        /// Index is 1, otherwise "0:&lt;global value&gt;"; returns "0:5" when the document cannot
        /// be read.
        /// </summary>
        private string GetUserSelectedConfig(string securityCode)
        {

            try
            {
                XmlNode node = _xmlDoc.SelectSingleNode(RootNode);
                string globalSelectedValue = node[GlobalSettingNode][GlobalSettingChildNode].Attributes[SettingChildNodeValue]?.Value;
                XmlNodeList xmlNodeList = node[CurrentSettingNode].SelectNodes(CurrentSettingChildNode);
                foreach (XmlNode configNode in xmlNodeList)
                {
                    if (configNode != null)
                        if (securityCode == configNode.Attributes[NodeSecurity]?.Value)
                        {
                            if("1" == configNode.Attributes[CurrentSelectedIndex]?.Value)
                                return ("1" + ":" + configNode.Attributes[SettingChildNodeValue]?.Value);
                        }
                }

                return "0" + ":" + globalSelectedValue;
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "BigTransactionThresholdSetting.GetUserSelectedConfig", e.ToString() ?? "");
                return "0:5";
            }
        }

        /// <summary>
        /// Returns the option not in use, for filling the inactive box. The first entry with a
        /// matching Code decides: it gives "0:&lt;global&gt;" when that entry has Index 1, and
        /// "1:&lt;its value&gt;" otherwise. With no entry the result is "1:-1", and on error it is
        /// "0:5".
        /// </summary>
        private string GetUserUnSelectedConfig(string securityCode)
        {

            try
            {
                XmlNode node = _xmlDoc.SelectSingleNode(RootNode);
                string globalSelectedValue = node[GlobalSettingNode][GlobalSettingChildNode].Attributes[SettingChildNodeValue]?.Value;
                XmlNodeList xmlNodeList = node[CurrentSettingNode].SelectNodes(CurrentSettingChildNode);
                foreach (XmlNode configNode in xmlNodeList)
                {
                    if (configNode != null)
                        if (securityCode == configNode.Attributes[NodeSecurity]?.Value)
                        {
                            if ("1" == configNode.Attributes[CurrentSelectedIndex]?.Value)
                                return ("0" + ":" + globalSelectedValue);
                            return ("1" + ":" + configNode.Attributes[SettingChildNodeValue]?.Value);
                        }
                }

                return "1:-1";
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "BigTransactionThresholdSetting.GetUserUnSelectedConfig", e.ToString() ?? "");
            }

            return "0:5";
        }

        #endregion
    }

}
