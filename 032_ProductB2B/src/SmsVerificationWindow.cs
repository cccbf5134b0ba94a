/*
 * A frameless, draggable SMS-code dialog. It builds its layout in code and hands the work to two
 * delegates set by the caller: one to verify the entered code and one to request a new code. The
 * confirm button is enabled only while the input holds text. When resending is enabled in the
 * config, a 60-second countdown on the "get again" label starts on load and after each request. It
 * runs on a System.Timers.Timer and updates the UI through the Dispatcher.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    internal class SmsVerificationWindow : Window
    {
        private Label _getVerticalLabel;
        private TextBox _insertTextBox;
        private TextBlock _promptMessageTextBlock;
        private Button _retButton;
        private Button _verticalButton;
        /// <summary>
        /// Receives the typed code. The window closes after the returned task completes.
        /// </summary>
        public Func<string, System.Threading.Tasks.Task> HandleBeginVerify { get; set; }

        public Func<System.Threading.Tasks.Task> HandleGetVerifyCode { get; set; }

        public bool Resendable { get; set; } = true;

        public SmsVerificationWindow()
        {
            // The config value defaults to true. When it is false, the resend label is never added
            // and the countdown never starts.
            this.Resendable = Weldalio.Sdk.Helpers.GetSpecialConfig(Weldalio.Sdk.Functions.SmsVerificationReSendEnabled, true);

            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("pack://Application:,,,/Product.B2B;component/B2BComm/Resources/LoginTemplate.xaml") });
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("pack://Application:,,,/Product.B2B;component/B2BComm/Resources/LoginTheme.xaml") });
            this.Width = 287;
            this.Height = 273;
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.MouseDown += SmsVerificationWindow_MouseDown;
            this.Loaded += SmsVerificationWindow_Loaded;
            this.SetBorderBrushKey(LoginBrushKeys.Background7);
            this.BorderThickness = new Thickness(1, 1, 1, 1);
            this.Content = CreateChild();
        }

        /// <summary>
        /// 设置上方提示信息的内容
        /// </summary>
        /// <param name="message"></param>
        public void SetMessage(string message)
        {
            if (this._promptMessageTextBlock == null)
                return;
            this._promptMessageTextBlock.Text = message;
        }

        private UIElement CreateChild()
        {
            // Every section docks Top with LastChildFill false, so the sections stack from the top
            // and none stretches to fill the remaining space.
            DockPanel mainPanel = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness(20, 20, 20, 5),
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };

            DockPanel titlePanel = new DockPanel
            {
                Margin = new Thickness(0, 0, 0, 10),
                LastChildFill = false
            };

            DockPanel titlePromptPanel = new DockPanel
            {
                Margin = new Thickness(0, 10, 0, 5),
                LastChildFill = false
            };

            DockPanel inputPanel = new DockPanel
            {
                Margin = new Thickness(0, 0, 0, 10),
                LastChildFill = false
            };

            DockPanel reqPanel = new DockPanel
            {
                Margin = new Thickness(0, 0, 0, 40),
                LastChildFill = false
            };

            DockPanel buttonPanel = new DockPanel();

            DockPanel.SetDock(titlePanel, Dock.Top);
            DockPanel.SetDock(titlePromptPanel, Dock.Top);
            DockPanel.SetDock(inputPanel, Dock.Top);
            DockPanel.SetDock(reqPanel, Dock.Top);
            DockPanel.SetDock(buttonPanel, Dock.Top);

            mainPanel.Children.Add(titlePanel);
            mainPanel.Children.Add(titlePromptPanel);
            mainPanel.Children.Add(inputPanel);
            mainPanel.Children.Add(reqPanel);
            mainPanel.Children.Add(buttonPanel);

            TextBlock textBlock = new TextBlock { Text = ModuleHost.Product.DisplayName };
            textBlock.SetFontSizeKey("FontSize.Big");
            DockPanel.SetDock(textBlock, Dock.Left);
            titlePanel.Children.Add(textBlock);

            TextBlock tipTextBlock = new TextBlock();
            tipTextBlock.SetTextKey("Sms.Verification");
            tipTextBlock.SetFontSizeKey("FontSize.Normal");
            DockPanel.SetDock(tipTextBlock, Dock.Left);
            titlePromptPanel.Children.Add(tipTextBlock);

            this._insertTextBox = new TextBox
            {
                Width = 181,
                Height = 33,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            this._getVerticalLabel = new Label
            {
                Width = 60,
                Height = 20
            };
            this._getVerticalLabel.SetContentKey("Sms.GetAgain");
            this._getVerticalLabel.SetForegroundKey(LoginBrushKeys.Foreground1);
            this._getVerticalLabel.SetFontSizeKey("FontSize.Normal");

            DockPanel.SetDock(this._insertTextBox, Dock.Left);
            DockPanel.SetDock(this._getVerticalLabel, Dock.Left);
            inputPanel.Children.Add(this._insertTextBox);
            // The label is always created and wired to events, but it appears only when resending
            // is allowed.
            if (this.Resendable)
            {
                inputPanel.Children.Add(this._getVerticalLabel);
            }

            this._promptMessageTextBlock = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap
            };
            this._promptMessageTextBlock.SetFontSizeKey("FontSize.Normal");
            DockPanel.SetDock(this._promptMessageTextBlock, Dock.Left);
            reqPanel.Children.Add(this._promptMessageTextBlock);

            this._retButton = new Button
            {
                Width = 106,
                Height = 40,
            };
            this._retButton.SetContentKey("Sms.RetLogin");
            // The confirm button starts disabled; InsertTextBox_TextChanged enables it once the
            // input has at least one character.
            this._verticalButton = new WeldalioPrimaryButton
            {
                Width = 130,
                Height = 40,
                IsEnabled = false
            };
            this._verticalButton.SetContentKey("Sms.ConfirmRightNow");

            DockPanel.SetDock(this._retButton, Dock.Left);
            DockPanel.SetDock(this._verticalButton, Dock.Right);
            buttonPanel.Children.Add(this._retButton);
            buttonPanel.Children.Add(this._verticalButton);

            SetHover(this._getVerticalLabel);

            this._insertTextBox.TextChanged += InsertTextBox_TextChanged;
            this._getVerticalLabel.IsEnabledChanged += GetVerticalLabel_IsEnabledChanged;
            this._getVerticalLabel.PreviewMouseDown += GetVerticalLabel_PreviewMouseDown;
            this._retButton.Click += RetButton_Click;
            this._verticalButton.Click += VerticalButton_Click;

            return mainPanel;
        }

        private void SmsVerificationWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be held, so the window moves only on a left
            // press.
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void SmsVerificationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Resendable)
            {
                StartTimer();
            }
        }

        private void InsertTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                if (textBox.Text.Length > 0)
                {
                    if (!this._verticalButton.IsEnabled)
                        this._verticalButton.IsEnabled = true;
                }
                else
                {
                    if (this._verticalButton.IsEnabled)
                        this._verticalButton.IsEnabled = false;
                }
            }
        }

        private async void VerticalButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window whether or not verification succeeded; any result has to be
            // handled inside HandleBeginVerify.
            await this.HandleBeginVerify?.Invoke(this._insertTextBox.Text);
            this.Close();
        }

        private void RetButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private async void GetVerticalLabel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The countdown starts only after the code request completes.
            await this.HandleGetVerifyCode?.Invoke();
            StartTimer();
        }

        private void GetVerticalLabel_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this._getVerticalLabel.IsEnabled)
                this._getVerticalLabel.SetForegroundKey(LoginBrushKeys.Foreground1);
            else
                this._getVerticalLabel.SetForegroundKey(LoginBrushKeys.Foreground3);
        }

        /// <summary>
        /// The timer is created once and reused. Each call resets the count to 0, but only starts
        /// the timer and disables the label when the timer is not already running.
        /// </summary>
        private void StartTimer()
        {
            if (this._timer == null)
            {
                this._timer = new Timer();
                this._timer.Interval = 1000;
                this._timer.Elapsed += Timer_Elapsed;
            }
            _timerCount = 0;
            if (!this._timer.Enabled)
            {
                this._getVerticalLabel.IsEnabled = false;
                this._timer.Start();
            }
        }

        private Timer _timer;
        private int _timerCount;
        /// <summary>
        /// Runs on a thread-pool thread, which is why label changes go through Dispatcher.Invoke.
        /// On the first tick (count 0) the label shows "(60)" plus the Sms.ReSend text, and on the
        /// sixtieth it shows "(1)". On the next tick the count is 60, so the label text is
        /// restored, the label is enabled and the timer stops.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (this._timerCount >= 60)
            {
                this.Dispatcher.Invoke(() =>
                {
                    this._getVerticalLabel.SetContentKey("Sms.GetAgain");
                    this._getVerticalLabel.IsEnabled = true;
                });
                this._timer.Stop();
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    // If the resource is missing, TryFindResource returns null and only the number
                    // appears.
                    object text = this.TryFindResource("Sms.ReSend");
                    this._getVerticalLabel.Content = $"({60 - this._timerCount}){text}";
                });
                this._timerCount++;
            }
        }

        private void SetHover(UIElement uiElement)
        {
            // The label dims to 0.7 opacity under the mouse and returns to full opacity when the
            // mouse leaves.
            uiElement.MouseEnter += (sender, e) =>
            {
                (sender as UIElement).Opacity = 0.7;
            };
            uiElement.MouseLeave += (sender, e) =>
            {
                (sender as UIElement).Opacity = 1;
            };
        }
    }
}
