/*
 * Shows an on-screen keyboard window that types into its owner window by sending simulated key
 * presses, while the keyboard itself never takes focus or becomes active. The constructor sets the
 * window flags and ties the position to the owner through SoftKeyboardPositionConverter. It then
 * builds 36 character buttons and four function buttons in InitUi and calls ReOrder, which
 * shuffles the digit and letter buttons, reapplies the current case and switches the input
 * language to en-US. Character clicks look up a byte in keyDics and send a press and a release;
 * Back sends backspace, Clear edits the focused TextBox or PasswordBox directly, and Close only
 * hides the window. The isUpper flag is shared by ReOrder, the case button and the letter clicks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using Weldalio.Core.Protocols;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using Product.B2B.BaseControl;

namespace Product.B2B.BaseControl
{
    /// <summary>
    /// 软键盘
    /// </summary>
    internal class SoftKeyboard : Window
    {
        #region Property
        /// <summary>
        /// Property names on the owner window that the position bindings follow; they are also
        /// passed as the converter parameter, which picks which offset to add.
        /// </summary>
        public const string OwnerLeft = "Left";
        public const string OwnerTop = "Top";
        /// <summary>
        /// Culture name passed to SwitchToLanguageMode on each ReOrder, so typed letters come from
        /// an English layout when one is installed.
        /// </summary>
        private const string engLishLanguage = "en-US";
        /// <summary>
        /// Used by WndProc: answering the mouse-activate message with the no-activate value lets a
        /// click reach the buttons without activating this window. The owner therefore keeps
        /// keyboard focus and receives the simulated keys.
        /// </summary>
        private const int WM_MOUSEACTIVATE = 33;
        private const int MA_NOACTIVATE = 3;
        #endregion

        #region Field
        /// <summary>
        /// Button templates, merged into this window's resources in the constructor before any
        /// button is created.
        /// </summary>
        private readonly ResourceDictionary TemplateResource = new ResourceDictionary()
        {
            Source = new Uri("pack://Application:,,,/Product.B2B;component/B2BComm/Resources/LoginTemplate.xaml"),
        };

        /// <summary>
        /// Kept as a field because EngToLowwer and EndToUpper change its label to show the case
        /// that the next click switches to.
        /// </summary>
        private LoginButton funcButtonUpper;

        /// <summary>
        /// Holds the 36 character buttons; ReOrder empties and refills it, so its child order is
        /// the shuffled layout seen on screen.
        /// </summary>
        private readonly System.Windows.Controls.WrapPanel _dataWrapPanel = new System.Windows.Controls.WrapPanel()
        {
            Focusable = false,
        };
        /// <summary>
        /// Each char of these two strings becomes one button in InitUi: 10 digits and 26 letters.
        /// </summary>
        private readonly string numList = "0123456789";
        private readonly string engList = "abcdefghijklmnopqrstuvwxyz";
        /// <summary>
        /// Kept apart from the panel so ReOrder can shuffle each group on its own and the case
        /// methods touch only letters.
        /// </summary>
        private readonly List<LoginButton> engListBtnList = new List<LoginButton>();
        private readonly List<LoginButton> numListBtnList = new List<LoginButton>();
        /// <summary>
        /// Lookup from lower-case button text to the byte passed to keybd_event; a click whose text
        /// is not a key here sends nothing.
        /// </summary>
        private readonly Dictionary<string, byte> keyDics = new Dictionary<string, byte>()
        {
            { "1", 0x31 }, { "2", 0x32 }, { "3", 0x33 }, { "4", 0x34 }, { "5", 0x35 },
            { "6", 0x36 }, { "7", 0x37 }, { "8", 0x38 }, { "9", 0x39 }, { "0", 0x30 },

            { "a", 0x41 }, { "b", 0x42 }, { "c", 0x43 }, { "d", 0x44 }, { "e", 0x45 },
            { "f", 0x46 }, { "g", 0x47 }, { "h", 0x48 }, { "i", 0x49 }, { "j", 0x4A },
            { "k", 0x4B }, { "l", 0x4C }, { "m", 0x4D }, { "n", 0x4E }, { "o", 0x4F },
            { "p", 0x50 }, { "q", 0x51 }, { "r", 0x52 }, { "s", 0x53 }, { "t", 0x54 },
            { "u", 0x55 }, { "v", 0x56 }, { "w", 0x57 }, { "x", 0x58 }, { "y", 0x59 },
            { "z", 0x5A },

            { "shift", 16 }, { "back", 0x08 }, //退格
            { "ctrl", 17 },
        };
        /// <summary>
        /// True while the letter buttons show capitals; decides whether a letter click adds or
        /// cancels a Shift press.
        /// </summary>
        private bool isUpper;
        #endregion

        #region Constructor
        /// <summary>
        /// offsetX and offsetY are added to the owner's Left and Top, so the keyboard keeps a fixed
        /// distance from the owner and follows it when the owner moves.
        /// </summary>
        public SoftKeyboard(Window owner, double offsetX, double offsetY)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            // The window must not take focus or activation when shown, or the simulated key events
            // would go to it instead of the owner's input box.
            ShowActivated = false;
            Focusable = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            Owner = owner;
            BorderThickness = new Thickness(1d);
            Resources.MergedDictionaries.Add(TemplateResource);
            // Merging the owner's resources lets the brush and text keys set below resolve the
            // same way they do in the owner.
            Resources.MergedDictionaries.Add(owner.Resources);
            Loaded += this.SoftKeyboard_Loaded;
            this.SetBorderBrushKey(LoginBrushKeys.Line2);
            // Example: with the owner's Left at 300 and offsetX at 50, the converter gives a Left
            // of 350, and any later change to the owner's Left recomputes it.
            SetBinding(LeftProperty, new Binding
            {
                Source = Owner,
                Path = new PropertyPath(OwnerLeft),
                Mode = BindingMode.TwoWay,
                Converter = new SoftKeyboardPositionConverter(offsetX, offsetY),
                ConverterParameter = OwnerLeft,
            });
            SetBinding(TopProperty, new Binding
            {
                Source = Owner,
                Path = new PropertyPath(OwnerTop),
                Mode = BindingMode.TwoWay,
                Converter = new SoftKeyboardPositionConverter(offsetX, offsetY),
                ConverterParameter = OwnerTop,
            });

            // InitUi must run before ReOrder, which shuffles the button lists that InitUi fills.
            this.InitUi();

            this.ReOrder();
        }

        private void SoftKeyboard_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the affinity call run once even if Loaded is raised again.
            Loaded -= this.SoftKeyboard_Loaded;
            // The window handle exists by the time Loaded fires; the flag asks Windows to leave
            // this window out of screen captures and recordings.
            IntradeWinApi.SetWindowDisplayAffinity(new WindowInteropHelper(this).Handle, IntradeWinApi.WindowDisplayAffinityFlags.WDA_EXCLUDEFROMCAPTURE);
        }

        /// <summary>
        /// 刷新36个按钮,数字与字母按钮洗牌后加载
        /// </summary>
        public void ReOrder()
        {
            // Sorting by a fresh Guid per item gives a random order on each call. Digits are
            // always added before letters, so only the order within each group changes.
            var newestNum = numListBtnList.OrderBy(i => Guid.NewGuid());
            var newestEng = engListBtnList.OrderBy(i => Guid.NewGuid());

            (this._dataWrapPanel).Children.Clear();

            foreach (var item in newestNum)
            {
                (this._dataWrapPanel).Children.Add(item);
            }

            foreach (var item in newestEng)
            {
                (this._dataWrapPanel).Children.Add(item);
            }


            // Reapplying the current case also resets the case button's label to match isUpper. On
            // the first call from the constructor isUpper is false, so letters show in lower case.
            if (this.isUpper)
            {
                this.EndToUpper();
            }
            else
            {
                this.EngToLowwer();
            }
            this.SwitchToLanguageMode(engLishLanguage);
        }

        /// <summary>
        /// Hooks WndProc once the native window exists, which is the first point at which an
        /// HwndSource can be obtained.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            if (PresentationSource.FromVisual(this) is HwndSource hwndSource)
            {
                hwndSource.AddHook(WndProc);
            }
        }
        #endregion

        /// <summary>
        /// 系统软键盘初始化
        /// </summary>
        private void InitUi()
        {
            // Applies the shared font, colour and border keys. An empty contentKey leaves Content
            // as the caller set it, which the character buttons rely on.
            void SetResources(ContentControl control, string contentKey, string foregroundKey)
            {
                if (!string.IsNullOrEmpty(contentKey))
                {
                    control.SetContentKey(contentKey);
                }
                control.SetFontSizeKey("FontSize.Normal");
                control.SetForegroundKey(foregroundKey);
                control.SetBackgroundKey(LoginBrushKeys.Background3);
                control.SetBorderBrushKey(LoginBrushKeys.Line1);
            }

            // Buttons are not focusable, so clicking one does not move keyboard focus.
            LoginButton MakeButton(double width, double height)
            {
                return new LoginButton
                {
                    Focusable = false,
                    Width = width,
                    Height = height,
                    Margin = new Thickness(1d, 1d, 1d, 1d),
                    FontWeight = FontWeights.Bold,
                };
            }

            //设置转盘上按钮的大小
            int wPadColumnWidth = 35;
            // A 35 pixel key plus a 1 pixel margin on each side takes 37 pixels, so the 225 pixel
            // first column fits six keys per row (6 × 37 = 222) and the 36 keys form six rows.
            int wPadRowHeight = 35;

            //编辑FunctionButton的大小
            int functionButtonWidth = 70;
            // Function buttons are twice as wide as a key and slightly taller.
            int functionButtonHeight = 40;

            LoginButton funcButtonBack = MakeButton(functionButtonWidth, functionButtonHeight);
            SetResources(funcButtonBack, "LoginBoxWidget.BackSoftKeyboard", LoginBrushKeys.Foreground5);

            LoginButton funcButtonClear = MakeButton(functionButtonWidth, functionButtonHeight);
            SetResources(funcButtonClear, "LoginBoxWidget.ClearSoftKeyboard", LoginBrushKeys.Foreground5);

            funcButtonUpper = MakeButton(functionButtonWidth, functionButtonHeight);
            SetResources(funcButtonUpper, "LoginBoxWidget.UpperSoftKeyboard", LoginBrushKeys.Foreground5);

            LoginButton funcButtonClose = MakeButton(functionButtonWidth, functionButtonHeight);
            SetResources(funcButtonClose, "LoginBoxWidget.CloseSoftKeyboard", LoginBrushKeys.Foreground5);

            funcButtonBack.Click += this.FuncButtonBack_Click;
            funcButtonClear.Click += this.FuncButtonClear_Click;
            funcButtonUpper.Click += this.FuncButtonUpper_Click;
            funcButtonClose.Click += this.FuncButtonClose_Click;

            Grid dataGrid = new Grid
            {
                Focusable = false,
                Margin = new Thickness(1d, 1d, 1d, 1d)
            };
            // Column 0 holds the key panel at a fixed width that sets where it wraps; column 1
            // sizes itself to the function buttons.
            dataGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(225d, GridUnitType.Pixel) });
            dataGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Auto) });

            Grid right = new Grid { Focusable = false };
            // Four equal rows, one each for Back, Clear, the case toggle and Close.
            right.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
            right.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
            right.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
            right.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });

            Grid.SetRow(funcButtonBack, 0);
            Grid.SetRow(funcButtonClear, 1);
            Grid.SetRow(funcButtonUpper, 2);
            Grid.SetRow(funcButtonClose, 3);

            right.Children.Add(funcButtonBack);
            right.Children.Add(funcButtonClear);
            right.Children.Add(funcButtonUpper);
            right.Children.Add(funcButtonClose);

            this._dataWrapPanel.Orientation = Orientation.Horizontal;

            // Clearing first keeps the lists at exactly one entry per character.
            numListBtnList.Clear();
            foreach (var item in numList)
            {
                var numBtn = MakeButton(wPadColumnWidth, wPadRowHeight);
                // Content is a char here; the click handlers turn it into a string with ToString
                // before the lookup.
                numBtn.Content = item;
                SetResources(numBtn, string.Empty, LoginBrushKeys.Foreground1);
                numBtn.Click += this.Insert_NumClick;
                // The buttons are added in source order for now; the constructor's ReOrder call
                // replaces this order with a shuffled one.
                this._dataWrapPanel.Children.Add(numBtn);
                numListBtnList.Add(numBtn);
            }

            engListBtnList.Clear();
            foreach (var item in engList)
            {
                var engBtn = MakeButton(wPadColumnWidth, wPadRowHeight);
                engBtn.Content = item;
                SetResources(engBtn, string.Empty, LoginBrushKeys.Foreground5);
                engBtn.Click += this.Insert_EngClick;
                this._dataWrapPanel.Children.Add(engBtn);
                engListBtnList.Add(engBtn);
            }

            Grid.SetColumn(this._dataWrapPanel, 0);
            Grid.SetColumn(right, 1);

            dataGrid.Children.Add(this._dataWrapPanel);
            dataGrid.Children.Add(right);

            Content = dataGrid;
        }

        /// <summary>
        /// Only the mouse-activate message is answered; every other message stays unhandled and
        /// passes on to normal processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEACTIVATE)
            {
                handled = true;
                return new IntPtr(MA_NOACTIVATE);
            }
            return IntPtr.Zero;
        }

        #region 软键盘按钮点击事件
        /// <summary>
        /// 软键盘模拟数字键点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Insert_NumClick(object sender, RoutedEventArgs e)
        {
            // Lower-casing matches the keyDics keys. A press followed by a release with flag 2
            // makes one keystroke in whichever element holds focus.
            var key = ((sender as LoginButton).Content).ToString().ToLower();
            if (keyDics.ContainsKey(key))
            {
                var value = keyDics[key];
                try
                {
                    WinApi.keybd_event(value, 0, 0, 0);
                    WinApi.keybd_event(value, 0, 2, 0);
                }
                catch (Exception ex)
                {
                    // Failures are logged rather than thrown, so a failed key event ends only this
                    // click.
                    Logger.Error("软键盘数字点击异常：" + ex.Message, true);
                }
            }
        }

        /// <summary>
        /// 软键盘模拟字母键点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Insert_EngClick(object sender, RoutedEventArgs e)
        {
            // Letter content may be upper case after EndToUpper, so lower-casing is needed to
            // match the keyDics keys.
            var key = ((sender as LoginButton).Content).ToString().ToLower();
            try
            {
                if (keyDics.ContainsKey(key))
                {
                    var value = keyDics[key];

                    // 先放开Shift键
                    WinApi.keybd_event(0x10, 0, 0x2, 0);
                    // The case typed depends on both isUpper and the Caps Lock state: Shift is
                    // held only when they differ. Example: with isUpper true and Caps Lock off,
                    // the order is Shift down, key down, Shift up, then the key-up below; with
                    // Caps Lock on, the key is sent alone.
                    if (isUpper)
                    {
                        // 确定键盘的大小写状态
                        if (Console.CapsLock)
                        {
                            //CapsLock已开启,直接输入即为大写字母
                            WinApi.keybd_event(value, 0, 0, 0);
                        }
                        else
                        {
                            //按下shift后输入大写字母，放开shift
                            WinApi.keybd_event(0x10, 0, 0x0, 0);
                            WinApi.keybd_event(value, 0, 0, 0);
                            WinApi.keybd_event(0x10, 0, 0x2, 0);
                        }
                    }
                    else
                    {
                        if (Console.CapsLock)
                        {
                            //CapsLock已開啓,所以這邊需要按shift是要顯示小寫字母
                            WinApi.keybd_event(0x10, 0, 0x0, 0);
                            WinApi.keybd_event(value, 0, 0, 0);
                            WinApi.keybd_event(0x10, 0, 0x2, 0);
                        }
                        else
                        {
                            // 大写锁定灯关闭，直接输入小写字母
                            WinApi.keybd_event(value, 0, 0, 0);
                        }
                    }
                    // The key release is sent once here, for all four branches.
                    WinApi.keybd_event(value, 0, 2, 0);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("软键盘字母点击异常：" + ex.Message, true);
            }

        }

        /// <summary>
        /// 关闭软键盘
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FuncButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Hiding keeps the window and its shuffled layout, so it can be shown again without
            // rebuilding.
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 大小写控件事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FuncButtonUpper_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is LoginButton))
            {
                return;
            }

            // Toggles through the same methods ReOrder uses, which update both the letter labels
            // and isUpper.
            if (isUpper)
            {
                this.EngToLowwer();
            }
            else
            {
                this.EndToUpper();
            }
        }

        /// <summary>
        /// 清空控件事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FuncButtonClear_Click(object sender, RoutedEventArgs e)
        {
            // This window never activates, so keyboard focus stays in the owner and the focused
            // element is the owner's input box. The text is cleared by setting it directly rather
            // than by sending keys, and any other element type is left untouched.
            if (Keyboard.FocusedElement is TextBox act)
            {
                act.Text = string.Empty;
            }
            else if (Keyboard.FocusedElement is PasswordBox psw)
            {
                psw.Password = string.Empty;
            }
        }

        /// <summary>
        /// 回退控件事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FuncButtonBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is LoginButton)
                {
                    // Backspace uses the same byte as the back entry in keyDics, sent as a press
                    // and a release.
                    WinApi.keybd_event(0x08, 0, 0, 0);
                    WinApi.keybd_event(0x08, 0, 2, 0);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("软键盘退格点击异常：" + ex.Message, true);
            }
        }
        #endregion

        /// <summary>
        /// 自动切换输入法
        /// </summary>
        private void SwitchToLanguageMode(string cultureType)
        {
            try
            {
                // Switches only when the culture is installed, so without it the current input
                // language stays; any failure is logged.
                if (System.Windows.Forms.InputLanguage.InstalledInputLanguages.Cast<System.Windows.Forms.InputLanguage>().Any(item => item.Culture.Name == cultureType))
                {
                    System.Windows.Forms.InputLanguage.CurrentInputLanguage = System.Windows.Forms.InputLanguage.FromCulture(CultureInfo.GetCultureInfo(cultureType));
                }
            }
            catch(Exception ex)
            {
                Logger.Error("切换输入法发生异常ex=" + ex.ToString(), true);
            }
        }

        /// <summary>
        /// 按钮状态变为小写
        /// </summary>
        private void EngToLowwer()
        {
            // Content may be a char or a string here; ToString followed by ToLower gives a
            // lower-case string either way.
            foreach (var item in engListBtnList)
            {
                ContentControl content = item;
                content.Content = ((content.Content).ToString()).ToLower();
            }

            // While the letters are lower case, the case button offers the switch to upper case.
            funcButtonUpper.SetContentKey("LoginBoxWidget.UpperSoftKeyboard");
            isUpper = false;
        }

        /// <summary>
        /// 按钮状态变为大写
        /// </summary>
        private void EndToUpper()
        {
            foreach (var item in engListBtnList)
            {
                ContentControl content = item;
                content.Content = (content.Content).ToString().ToUpper();
            }

            funcButtonUpper.SetContentKey("LoginBoxWidget.LowerSoftKeyboard");
            isUpper = true;
        }

        /// <summary>
        /// Turns the owner's Left or Top into this window's Left or Top by adding the matching
        /// offset.
        /// </summary>
        internal class SoftKeyboardPositionConverter : IValueConverter
        {
            private readonly double offsetLeft;
            private readonly double offsetTop;

            public SoftKeyboardPositionConverter(double offsetL, double offsetT)
            {
                this.offsetLeft = offsetL;
                this.offsetTop = offsetT;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The result stays 0 when the parameter is neither name. A value that fails to
                // parse counts as 0, so the result is just the offset.
                double position = 0d;
                if (parameter is string para)
                {
                    switch (para)
                    {
                        case OwnerLeft:
                            {
                                double.TryParse(value.ToString(), out var left);
                                position = left + offsetLeft;
                            }
                            break;
                        case OwnerTop:
                            {
                                double.TryParse(value.ToString(), out var top);
                                position = top + offsetTop;
                            }
                            break;

                    }
                }

                return position;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return null;
            }
        }
    }
}
