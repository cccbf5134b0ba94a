/*
 * Keeps one shared big-trade threshold, in lots, and a small dialog for choosing it either as a
 * multiple of the security's previous-day average volume (global, for all securities) or as a
 * fixed lot count for the current security. Construction reads or creates a per-account XML file.
 * SetSecurity and SetYestertodayAverageTransactionCount should be called before the window loads,
 * because loading looks up that security's entry and multiplies by the average. Edits and radio
 * choices made while the dialog is visible recompute the threshold, notify listeners and write the
 * choice back to the file, while loads restore it silently. Closing only hides the window, so its
 * controls and state are reused between openings.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Util;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Core.Extension;

namespace Weldalio.Sdk
{
    public class BigTransactionThresholdSetting
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static BigTransactionThresholdSetting _bigTransactionThresholdSetting = null;
        private static readonly object SyncLock = new object();
        /// <summary>
        /// Every caller gets this one instance, so the security, average volume and threshold it
        /// holds are whatever the last caller set.
        /// </summary>
        public static BigTransactionThresholdSetting SingletonThresholdSetting
        {
            get
            {
                if (_bigTransactionThresholdSetting == null)
                {
                    lock (SyncLock)
                    {
                        // The null check is repeated inside the lock so that two threads passing
                        // the outer check together still create only one instance.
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
        /// 设置窗口
        /// </summary>
        private WeldalioWindow _bigTransactionSettingWindow = null;

        /// <summary>
        /// 设置窗口title
        /// </summary>
        private const string BigTransactionSettingTitle = "大单阈值设置";
        /// <summary>
        /// File layout: Config holds GlobalSetting/UserSelectedValue with a Value (the shared
        /// multiple) and CurrentSetting with Security entries carrying Code, Value and Index, where
        /// Index "1" means that security uses its own lot count and "0" means it uses the global
        /// multiple.
        /// </summary>
        private static readonly string RootNode = "Config";
        private static readonly string GlobalSettingNode = "GlobalSetting";
        private static readonly string GlobalSettingChildNode = "UserSelectedValue";
        private static readonly string CurrentSelectedIndex = "Index";

        private static readonly string CurrentSettingNode = "CurrentSetting";
        private static readonly string CurrentSettingChildNode = "Security";

        private static readonly string NodeSecurity = "Code";
        private static readonly string SettingChildNodeValue = "Value";

        // 大单阈值单选按钮-全局设置
        private RadioButton _radioButtonGlobalSetting;

        // 大单阈值单选按钮-本合约设置
        private RadioButton _radioButtonCurrentSetting;

        // 大单阈值输入框-全局设置倍数
        private NumberTextBoxSpin _radioButtonGlobalSettingNumberInputControl;

        // 大单阈值输入框-本合约设置手数
        private NumberTextBoxSpin _radioButtonCurrentSettingNumberInputControl;
        /// <summary>
        /// Its Code selects the per-security entry; the edit and check handlers read _security.Code
        /// directly, so it has to be set before the user interacts with the dialog.
        /// </summary>
        private Core.Security _security;

        /// <summary>
        /// Holds either the per-security lot count itself or the global multiple times yesterday's
        /// average; it stays 0 until something sets it.
        /// </summary>
        private double _bigTransactionThresholdValue;
        /// <summary>
        /// Raised by SetThresholdValue unless a load suppresses it, and also directly by the reset
        /// button and the global text handler.
        /// </summary>
        public event Action ThresholdValueChanged;
        /// <summary>
        /// 成交量阈值计算百分比
        /// </summary>
        private double _bigTransactionRadio = 5;
        /// <summary>
        /// 昨日平均成交量
        /// </summary>
        private double _yestertodayAverageTransactionCount;

        /// <summary>
        /// The whole config file is held here; every save writes all of it back to _filePath.
        /// </summary>
        private XmlDocument _xmlDoc;
        private string _filePath;

        /// <summary>
        /// Through the singleton this runs once, so the file path stays tied to the account that
        /// was logged in at first access.
        /// </summary>
        public BigTransactionThresholdSetting()
        {
            CreateConfigFileIfNotExist();
        }

        public void SetSecurity(Core.Security security)
        {
            _security = security;
        }
        /// <summary>
        /// 获取设置窗口
        /// </summary>
        public void GetThresholdSetWindow()
        {
            // The window is built only once; later calls do nothing until SetCurrentWindowNull
            // clears the field. The method returns nothing and does not show the window.
            if (_bigTransactionSettingWindow == null)
            {
                // Created hidden; SetSettingWindowVis is what shows it, modally.
                _bigTransactionSettingWindow = new WeldalioWindow(false, false)
                {
                    Height = 220,
                    Width = 300,
                    Title = BigTransactionSettingTitle,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    ResizeMode = ResizeMode.NoResize,
                    Visibility = Visibility.Hidden
                };


                // Owner is set only when a visible main window exists, since CenterOwner centres
                // on the owner.
                if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                {
                    _bigTransactionSettingWindow.Owner = Application.Current.MainWindow;
                }
                _bigTransactionSettingWindow.HideMaxAndMinBtn();
                // Restoring the saved choice waits for Loaded, when all the controls built below
                // exist.
                _bigTransactionSettingWindow.Loaded += BigTransactionSettingWindow_Loaded;

                Grid grid = new Grid()
                {
                    Margin = new Thickness(20d)
                };

                // Five rows, one for each element added at the end: global radio, its input,
                // per-security radio, its input, reset button.
                RowDefinition rowDefinition1 = new RowDefinition();
                RowDefinition rowDefinition2 = new RowDefinition();
                RowDefinition rowDefinition3 = new RowDefinition();
                RowDefinition rowDefinition4 = new RowDefinition();
                RowDefinition rowDefinition5 = new RowDefinition();

                ColumnDefinition columnDefinition1 = new ColumnDefinition();

                grid.RowDefinitions.Add(rowDefinition1);
                grid.RowDefinitions.Add(rowDefinition2);
                grid.RowDefinitions.Add(rowDefinition3);
                grid.RowDefinitions.Add(rowDefinition4);
                grid.RowDefinitions.Add(rowDefinition5);


                grid.ColumnDefinitions.Add(columnDefinition1);


                _radioButtonGlobalSetting = new RadioButton()
                {
                    Height = 20,
                    Name = "RadioGlobalSetting"
                };
                // The shared GroupName makes the two radio buttons exclusive, so checking one
                // unchecks the other.
                _radioButtonGlobalSetting.GroupName = "1";
                var radioButtonGlobalSettingText = new TextBlock() { Text = "使用全局设置" };
                radioButtonGlobalSettingText.SetFontSizeKey(FontKeys.Big);
                var radioButtonGlobalSettingTextSecond = new TextBlock() { Text = "(对所有合约生效)", Opacity = 0.5 };
                radioButtonGlobalSettingTextSecond.SetFontSizeKey(FontKeys.Small);
                _radioButtonGlobalSetting.Content = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Children =
                    {
                        radioButtonGlobalSettingText,
                        radioButtonGlobalSettingTextSecond
                    }
                };
                _radioButtonGlobalSetting.Checked += RadioButtonGlobalSetting_Checked;

                var _radioButtonGlobalSettingContent = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(25, 0, 0, 10),
                    VerticalAlignment = VerticalAlignment.Center
                };
                // Global input holds the multiple of yesterday's average volume; it starts at 5,
                // the same default the new file and the reset use.
                _radioButtonGlobalSettingNumberInputControl = new NumberTextBoxSpin(int.MaxValue, 1) { Height = 20 };
                _radioButtonGlobalSettingNumberInputControl.text_box.Width = 50;
                _radioButtonGlobalSettingNumberInputControl.text_box.Text = "5";
                // The handler is attached after the initial text is set, so setting "5" here does
                // not run it.
                _radioButtonGlobalSettingNumberInputControl.text_box.TextChanged += Text_box_TextChanged;

                var _radioButtonGlobalSettingContent2 = new TextBlock() { Text = "倍于前一日平均成交量", Margin = new Thickness(5, 0, 0, 0) };
                _radioButtonGlobalSettingContent.Children.Add(_radioButtonGlobalSettingNumberInputControl);
                _radioButtonGlobalSettingContent.Children.Add(_radioButtonGlobalSettingContent2);

                _radioButtonCurrentSetting = new RadioButton()
                {
                    Height = 20
                };
                _radioButtonCurrentSetting.GroupName = "1";
                var radioButtonCurrentSettingText = new TextBlock() { Text = "使用本合约设置" };
                radioButtonCurrentSettingText.SetFontSizeKey(FontKeys.Big);
                var radioButtonCurrentSettingTextSecond = new TextBlock() { Text = "(仅对本合约生效)", Opacity = 0.5 };
                radioButtonCurrentSettingTextSecond.SetFontSizeKey(FontKeys.Small);
                _radioButtonCurrentSetting.Content = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Children =
                    {
                        radioButtonCurrentSettingText,
                        radioButtonCurrentSettingTextSecond
                    }
                };
                _radioButtonCurrentSetting.Checked += RadioButtonCurrentSetting_Checked;

                var _radioButtonCurrentSettingContent = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(25, 0, 0, 10),
                    VerticalAlignment = VerticalAlignment.Center
                };
                // Per-security input holds a lot count, default 1; its handler is likewise
                // attached only after the initial text.
                _radioButtonCurrentSettingNumberInputControl = new NumberTextBoxSpin(int.MaxValue, 1) { Height = 20 };
                _radioButtonCurrentSettingNumberInputControl.text_box.Width = 100;
                _radioButtonCurrentSettingNumberInputControl.text_box.Text = "1";
                _radioButtonCurrentSettingNumberInputControl.text_box.TextChanged += Text_box_TextChanged1;

                var _radioButtonCurrentSettingContent2 = new TextBlock() { Text = "手", Margin = new Thickness(5, 0, 0, 0) };
                _radioButtonCurrentSettingContent.Children.Add(_radioButtonCurrentSettingNumberInputControl);
                _radioButtonCurrentSettingContent.Children.Add(_radioButtonCurrentSettingContent2);

                var resetToDefaultButton = new Button
                {
                    Content = "恢复默认",
                    Width = 90,
                    Height = 25,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                resetToDefaultButton.PreviewMouseLeftButtonDown += ResetToDefaultButton_PreviewMouseLeftButtonDown;

                // The third argument runs from 0 to 4, matching the five rows defined above.
                grid.AddElement(_radioButtonGlobalSetting, 0, 0, 1, 1);
                grid.AddElement(_radioButtonGlobalSettingContent, 0, 1, 1, 1);
                grid.AddElement(_radioButtonCurrentSetting, 0, 2, 1, 1);
                grid.AddElement(_radioButtonCurrentSettingContent, 0, 3, 1, 1);
                grid.AddElement(resetToDefaultButton, 0, 4, 1, 1);

                _bigTransactionSettingWindow.Content = grid;
            }
        }

        /// <summary>
        /// Returns both inputs to their defaults and selects the global option. While the window is
        /// visible, each text that actually changes runs its handler: the per-security "1" is
        /// applied and saved first, then the global "5", so the global steps run last and leave the
        /// file and threshold on the global choice. For example, with an average of 200 the
        /// threshold ends at 5 × 200 = 1000.
        /// </summary>
        private void ResetToDefaultButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _radioButtonCurrentSettingNumberInputControl.text_box.Text = "1";
            _radioButtonCurrentSetting.IsChecked = false;

            _radioButtonGlobalSettingNumberInputControl.text_box.Text = "5";
            _radioButtonGlobalSetting.IsChecked = true;
            // Listeners are notified even if none of the assignments above changed anything.
            ThresholdValueChanged?.Invoke();
        }

        /// <summary>
        /// Yesterday's average lots a trade of the security: the global multiple is taken of it.
        /// </summary>
        public void SetYestertodayAverageTransactionCount(double value)
        {
            // Only stores the value; the threshold is not recomputed until the next load, global
            // edit or global check.
            _yestertodayAverageTransactionCount = value;
        }

        /// <summary>
        /// The next GetThresholdSetWindow builds the window again.
        /// </summary>
        public void SetCurrentWindowNull()
        {
            // The control fields keep pointing at the old window's controls until
            // GetThresholdSetWindow rebuilds them.
            _bigTransactionSettingWindow = null;
        }

        /// <summary>
        /// Returns the cached value; nothing is recomputed here.
        /// </summary>
        public double GetThresholdValue()
        {
            return _bigTransactionThresholdValue;
        }
        /// <summary>
        /// Loads pass false so that restoring saved settings doesn't notify listeners; user actions
        /// use the default true.
        /// </summary>
        private void SetThresholdValue(double value, Boolean invokeUpdate = true)
        {
            _bigTransactionThresholdValue = value;

            if (invokeUpdate)
            {
                ThresholdValueChanged?.Invoke();
            }
        }

        /// <summary>
        /// The typed lot count becomes the threshold itself. Text that doesn't parse, including
        /// empty text, gives 0 and so a threshold of 0, yet the raw text is still saved.
        /// </summary>
        private void Text_box_TextChanged1(object sender, TextChangedEventArgs e)
        {
            // While the window is hidden, text set by code neither changes the threshold nor
            // touches the file.
            if (!_bigTransactionSettingWindow.IsVisible)
            {
                return;
            }

            TextBox source = sender as TextBox;
            double.TryParse(source.Text, out double value);

            SetThresholdValue(value);
            // Saving under CurrentSetting also sets this security's Index to "1", making its own
            // lot count the selected choice.
            SaveUserSelectedConfig(CurrentSettingNode, CurrentSettingChildNode, source.Text, _security.Code.ToString());
        }
        /// <summary>
        /// The typed multiple times yesterday's average becomes the threshold, e.g. 5 × 200 = 1000;
        /// unparsable text gives a multiple of 0 and a threshold of 0.
        /// </summary>
        private void Text_box_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_bigTransactionSettingWindow.IsVisible)
            {
                return;
            }

            TextBox source = sender as TextBox;
            double.TryParse(source.Text, out double value);
            _bigTransactionRadio = value;

            SetThresholdValue(value * _yestertodayAverageTransactionCount);
            // Saving under GlobalSetting rewrites the shared multiple for every security and sets
            // this security's Index to "0".
            SaveUserSelectedConfig(GlobalSettingNode, GlobalSettingChildNode, source.Text, _security.Code.ToString());

            ThresholdValueChanged?.Invoke();
        }

        /// <summary>
        /// Switching which input is enabled happens even during loads; the threshold and the file
        /// change only while the window is visible.
        /// </summary>
        private void RadioButtonGlobalSetting_Checked(object sender, RoutedEventArgs e)
        {
            _radioButtonGlobalSettingNumberInputControl.IsEnabled = true;
            _radioButtonCurrentSettingNumberInputControl.IsEnabled = false;

            if (!_bigTransactionSettingWindow.IsVisible)
            {
                // 加载用户设置大单阈值配置，设置页面未创建前不产生效果
                return;
            }

            // Applies the multiple already in the global box as if it had just been typed.
            double.TryParse(_radioButtonGlobalSettingNumberInputControl.text_box.Text, out double value);
            _bigTransactionRadio = value;
            SetThresholdValue(value * _yestertodayAverageTransactionCount);
            SaveUserSelectedConfig(GlobalSettingNode, GlobalSettingChildNode, _radioButtonGlobalSettingNumberInputControl.text_box.Text, _security.Code.ToString());
        }

        /// <summary>
        /// Works like the global handler, except that the per-security box's number is used as the
        /// threshold directly.
        /// </summary>
        private void RadioButtonCurrentSetting_Checked(object sender, RoutedEventArgs e)
        {
            _radioButtonCurrentSettingNumberInputControl.IsEnabled = true;
            _radioButtonGlobalSettingNumberInputControl.IsEnabled = false;

            if (!_bigTransactionSettingWindow.IsVisible)
            {
                // 加载用户设置大单阈值配置，设置页面未创建前不产生效果
                return;
            }
            double.TryParse(_radioButtonCurrentSettingNumberInputControl.text_box.Text, out double value);
            SetThresholdValue(value);
            SaveUserSelectedConfig(CurrentSettingNode, CurrentSettingChildNode, _radioButtonCurrentSettingNumberInputControl.text_box.Text, _security.Code.ToString());
        }


        /// <summary>
        /// Restores the saved choice into the controls and threshold, then hooks the close button
        /// and Closing so that both hide the window instead of closing it.
        /// </summary>
        private void BigTransactionSettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _bigTransactionSettingWindow.SetTitleContent(BigTransactionSettingTitle);
            LoadUserSelectedConfig();

            _bigTransactionSettingWindow.CloseButton.PreviewMouseLeftButtonDown += SetButton_PreviewMouseLeftButtonDown;
            _bigTransactionSettingWindow.Closing += BigTransactionSettingWindow_Closing;
        }

        /// <summary>
        /// While the window is visible, closing is cancelled and turned into a hide, so the window
        /// and its controls survive for the next SetSettingWindowVis. If it is not visible, the
        /// close goes ahead.
        /// </summary>
        private void BigTransactionSettingWindow_Closing(object sender, CancelEventArgs e)
        {
            if (_bigTransactionSettingWindow.Visibility != Visibility.Visible)
            {
                return;
            }
            SetButton_PreviewMouseLeftButtonDown(sender, null);
            e.Cancel = true;
        }

        private void SetButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetSettingWindowVis();
        }

        /// <summary>
        /// Toggles the dialog: builds it if needed, hides it when it is visible, and otherwise
        /// shows it modally, so the call blocks until the dialog ends.
        /// </summary>
        public void SetSettingWindowVis()
        {
            if (_bigTransactionSettingWindow == null)
            {
                GetThresholdSetWindow();
            }
            if (_bigTransactionSettingWindow.Visibility == Visibility.Visible)
            {
                _bigTransactionSettingWindow.Visibility = Visibility.Hidden;
            }
            else
            {
                _bigTransactionSettingWindow.ShowDialog();
            }
        }

        #region 用户选择配置文件

        /// <summary>
        /// 根据当前账号加载用户选中的配置数据
        /// </summary>
        public void LoadUserSelectedConfig()
        {
            // The first lookup gives the selected option and its value, which set the radio
            // buttons and threshold; the second gives the value for the other, unselected box.
            // Example: global 5 and this security with Index 1 and Value 20 give "1:20", which
            // checks the per-security option with threshold 20, and then "0:5", which puts 5 in
            // the global box.
            string configString = GetUserSelectedConfig(_security?.Code.ToString());
            UpdateThresholdConfigValue(configString);
            configString = GetUserSelectedConfig(_security?.Code.ToString(), false);
            UpdateNumberInputValue(configString);
        }

        /// <summary>
        /// Fills only the box of the option not selected, from a "selector:value" string: "0"
        /// targets the global box and anything else the per-security box. A value of "-1" (no saved
        /// per-security value) shows the default 1. A string without ":" fails on the index and is
        /// only logged.
        /// </summary>
        private void UpdateNumberInputValue(string configString)
        {
            try
            {
                var configStringArr = configString.Split(':');
                string selectedValue = configStringArr[0];
                string value = configStringArr[1];
                if (selectedValue == "0")
                {
                    _radioButtonGlobalSettingNumberInputControl.text_box.Text = value;
                }
                else
                {
                    // 本合约没有自定义大单阈值时，使用默认值
                    if (value == "-1")
                    {
                        value = "1";
                    }
                    _radioButtonCurrentSettingNumberInputControl.text_box.Text = value;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("FuturesTradeHistoryWidget - UpdateNumberInputValue" + ex, true);
            }
            
        }

        /// <summary>
        /// Applies the selected option, with the threshold set without notifying. "0" checks global
        /// with threshold multiple × average; another selector with "-1" falls back to global
        /// multiple 5; otherwise per-security is checked with the value as lots. If the window
        /// hasn't been built, the radio fields are null, so the failure is logged before the
        /// threshold changes.
        /// </summary>
        private void UpdateThresholdConfigValue(string configString)
        {
            try
            {
                var configStringArr = configString.Split(':');
                string selectedValue = configStringArr[0];
                string value = configStringArr[1];
                var num = value.ValueAsDouble();
                if (selectedValue == "0")
                {
                    // Checking here raises the Checked handler, and the text assignments raise
                    // TextChanged; both act on the file only while the window is visible.
                    _radioButtonGlobalSetting.IsChecked = true;
                    _radioButtonGlobalSettingNumberInputControl.text_box.Text = value;

                    _bigTransactionRadio = num;
                    SetThresholdValue(_bigTransactionRadio * _yestertodayAverageTransactionCount, false);
                }
                else
                {
                    // 本合约没有自定义大单阈值时，使用全局默认值
                    if (value == "-1")
                    {
                        _radioButtonGlobalSetting.IsChecked = true;
                        _radioButtonGlobalSettingNumberInputControl.text_box.Text = "5";
                        _bigTransactionRadio = 5.0;
                        SetThresholdValue(_bigTransactionRadio * _yestertodayAverageTransactionCount, false);
                    }
                    else
                    {
                        _radioButtonCurrentSetting.IsChecked = true;
                        _radioButtonCurrentSettingNumberInputControl.text_box.Text = value;
                        SetThresholdValue(num, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("FuturesTradeHistoryWidget - UpdateThresholdConfigValue" + ex, true);
            }

        }

        /// <summary>
        /// Under GlobalSetting, the entry without a Code attribute is the shared one: its Value is
        /// replaced and this security's Index becomes "0". Under CurrentSetting, the entry whose
        /// Code matches gets the new Value and Index "1", and if none matches a new entry with
        /// Index "1" is appended. Failures are logged, not thrown.
        /// </summary>
        private void SaveUserSelectedConfig(string nodeKey, string childNodeKey, string value, string securityCode)
        {
            //直接保存数据
            try
            {
                XmlElement element = _xmlDoc.SelectSingleNode(RootNode)[nodeKey];
                XmlNodeList childNodes = element.SelectNodes(childNodeKey);
                Boolean isExists = false;
                foreach (XmlElement xe in childNodes)
                {
                    if (String.IsNullOrEmpty(xe.GetAttribute(NodeSecurity)))
                    {
                        if (xe.GetAttribute(SettingChildNodeValue) != value)
                        {
                            xe.SetAttribute(SettingChildNodeValue, value);
                        }
                        isExists = true;
                        SetCurrentSelectedIndex(securityCode, "0");
                    }
                    else if (securityCode == xe.GetAttribute(NodeSecurity))
                    {
                        xe.SetAttribute(SettingChildNodeValue, value);
                        SetCurrentSelectedIndex(securityCode, "1");
                        isExists = true;
                    }
                }
                // A null security code adds no new entry.
                if (!isExists && securityCode != null)
                {
                    XmlElement xe = CreateUserChildNode(securityCode, value, "1");
                    element.AppendChild(xe);
                }
                // The file is written even when nothing changed.
                _xmlDoc.Save(_filePath);
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString(), true);
            }
        }

        /// <summary>
        /// The new entry is named Security whichever parent it is added under.
        /// </summary>
        private XmlElement CreateUserChildNode(string securityCode, string value, string selectedValue)
        {
            XmlElement xe = _xmlDoc.CreateElement(CurrentSettingChildNode);
            xe.SetAttribute(NodeSecurity, securityCode);
            xe.SetAttribute(SettingChildNodeValue, value);
            xe.SetAttribute(CurrentSelectedIndex, selectedValue);
            return xe;
        }

        /// <summary>
        /// Sets the Index of each CurrentSetting entry whose Code matches. If none matches, it adds
        /// one with Value "1", the default lot count, so that the per-security box has a value
        /// later. Because it saves on its own, one SaveUserSelectedConfig call can write the file
        /// more than once.
        /// </summary>
        private void SetCurrentSelectedIndex(string securityCode, string selectedValue)
        {
            //遍历子节点 已存在节点 修改值
            XmlElement element = _xmlDoc.SelectSingleNode(RootNode)[CurrentSettingNode];

            XmlNodeList childNodes = element.SelectNodes(CurrentSettingChildNode);
            Boolean isExists = false;
            foreach (XmlElement xe in childNodes)
            {
                if (securityCode == xe.GetAttribute(NodeSecurity))
                {
                    isExists = true;
                    xe.SetAttribute(CurrentSelectedIndex, selectedValue);
                }
            }
            if (!isExists)
            {
                XmlElement xe = CreateUserChildNode(securityCode, "1", selectedValue);
                element.AppendChild(xe);
            }
            WeldalioFileHelper.XmlSave(_xmlDoc, _filePath);
        }

        /// <summary>
        /// A new file gets the global multiple 5 and an empty CurrentSetting, is saved, and is then
        /// read back like an existing one. If anything here throws, for example when there is no
        /// logged-in token, the error is only logged; later reads then fail into their catch
        /// blocks, and GetUserSelectedConfig returns "0:5".
        /// </summary>
        private void CreateConfigFileIfNotExist()
        {
            //获取xml文件 不存在则创建
            try
            {
                var account = NewProtocol.CurrentToken.Info.Account;
                // The file lives at users\{account}\BigTransactionConfig\config.xml under the
                // application base directory, so each account has its own settings.
                _filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @$"users\{account}\BigTransactionConfig\config.xml");
                var directoryName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @$"users\{account}\BigTransactionConfig");
                // Created before the existence checks, so that the Load below fills this same
                // document.
                _xmlDoc = new XmlDocument();
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                if (!File.Exists(_filePath))
                {
                    _xmlDoc.AppendChild(_xmlDoc.CreateXmlDeclaration("1.0", "GBK", ""));
                    XmlElement root = _xmlDoc.CreateElement(RootNode);

                    XmlElement globalSettingElement = _xmlDoc.CreateElement(GlobalSettingNode);
                    XmlElement childElement = _xmlDoc.CreateElement(GlobalSettingChildNode);
                    childElement.SetAttribute(SettingChildNodeValue, "5");
                    globalSettingElement.AppendChild(childElement);
                    root.AppendChild(globalSettingElement);
                    XmlElement currentSettingElement = _xmlDoc.CreateElement(CurrentSettingNode);
                    root.AppendChild(currentSettingElement);
                    _xmlDoc.AppendChild(root);
                    WeldalioFileHelper.XmlSave(_xmlDoc, _filePath);
                }
                _xmlDoc.Load(_filePath);
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString(), true);
            }
        }

        /// <summary>
        /// isSelected为true时,取具体合约的设置,若具体合约无设置,则取全局设置
        /// isSelected为false时,取具体合约的设置,若具体合约无设置,返回"1:-1"
        /// 都未取到,返回默认"0:5"
        /// </summary>
        private string GetUserSelectedConfig(string securityCode, Boolean isSelected = true)
        {
            // Returns "selector:value". With isSelected true it gives the option this security
            // uses: Index "1" gives "1:" plus its own value, and anything else gives "0:" plus the
            // global multiple. With isSelected false it gives the other option: Index "1" gives
            // "0:" plus the global value, another Index gives "1:" plus its own value, and no
            // entry gives "1:-1". For example, with global 5 and an entry with Value 20 and Index
            // 0, true gives "0:5" and false gives "1:20".
            try
            {
                //遍历子节点进行对应操作
                XmlNode element = _xmlDoc.SelectSingleNode(RootNode);
                // A missing GlobalSetting or UserSelectedValue element throws here, which yields
                // "0:5"; a missing Value attribute leaves this null, giving "0:".
                string globalValue = element[GlobalSettingNode][GlobalSettingChildNode].Attributes[SettingChildNodeValue]?.Value;

                foreach (XmlNode childNode in element[CurrentSettingNode].SelectNodes(CurrentSettingChildNode))
                {
                    if (childNode != null)
                    {
                        if (securityCode == childNode.Attributes[NodeSecurity]?.Value)
                        {
                            if ("1" == childNode.Attributes[CurrentSelectedIndex]?.Value)
                            {
                                string retValue = isSelected ? "1:" + childNode.Attributes[SettingChildNodeValue]?.Value : "0:" + globalValue;
                                return retValue;
                            }
                            else
                            {
                                if (!isSelected)
                                {
                                    return "1:" + childNode.Attributes[SettingChildNodeValue]?.Value;
                                }
                            }
                        }
                    }
                }
                return isSelected ? "0:" + globalValue : "1:-1";

            }
            catch (Exception e)
            {
                Logger.Error(e.ToString(), true);
                // The same default that a new file and the reset button use.
                return "0:5";
            }
        }

        #endregion


    }
}
