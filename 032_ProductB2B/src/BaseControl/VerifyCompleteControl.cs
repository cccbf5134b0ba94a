/*
 * Shows a row with a verification-type combo box, an SSL default check box and a VerifyControl
 * input, all bound by property name to a VerifyViewModel taken from DataContext.
 * RefreshComboxItemsSource computes the list of verification types from AllVerifyTypeItems and
 * AccountText through SecureSocketsLayer.Instanse.ResetVerifyItems and writes it back to the view
 * model, which also holds the selection. A change to the account text triggers that refresh only
 * while the account box is not focused, and losing focus triggers it too, so the list follows the
 * finished account rather than each keystroke. Changes to the selection and the check box clear or
 * refresh the verification text through the view model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;

namespace Product.B2B.BaseControl
{
    internal class VerifyCompleteControl : Border
    {
        #region Property

        #region DependencyProperty
        /// <summary>
        /// 验证码 所有验证方式 前台数据绑定  
        /// </summary>
        public static readonly DependencyProperty AllVerifyItemsProperty =
            DependencyProperty.Register("AllVerifyTypeItems", typeof(List<VerifyListItem>), typeof(VerifyCompleteControl),
                new FrameworkPropertyMetadata
                {
                    DefaultValue = null,
                    PropertyChangedCallback = AllVerifyItemsChanged,
                });

        /// <summary>
        /// 验证码 登录账号 前台数据绑定
        /// </summary>
        public static readonly DependencyProperty AccountTextProperty =
            DependencyProperty.Register("AccountText", typeof(string), typeof(VerifyCompleteControl),
                new FrameworkPropertyMetadata
                {
                    DefaultValue = string.Empty,
                    PropertyChangedCallback = AccountTextChanged,
                });

        /// <summary>
        /// 验证码 登录账号是否获取焦点 前台数据绑定
        /// </summary>
        public static readonly DependencyProperty AccountTextBoxFocusProperty =
            DependencyProperty.Register("AccountTextBoxFocus", typeof(bool), typeof(VerifyCompleteControl),
                new FrameworkPropertyMetadata
                {
                    DefaultValue = false,
                    PropertyChangedCallback = AccountTextBoxFocusChanged,
                });

        /// <summary>
        /// Refreshes when focus leaves the account box; gaining focus does nothing. Example: typing
        /// three characters while focused causes no refresh, and leaving the box then causes one.
        /// </summary>
        private static void AccountTextBoxFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is VerifyCompleteControl control && e.NewValue is bool isFocus && !isFocus)
            {
                control.RefreshComboxItemsSource();
            }
        }

        private static void AccountTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Skips the refresh while the account box is focused; the focus-lost callback above
            // covers that case.
            if (d is VerifyCompleteControl control && e.NewValue is string _ && !control.AccountTextBoxFocus)
            {
                control.RefreshComboxItemsSource();
            }
        }

        private static void AllVerifyItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null list causes no refresh, so the current items stay.
            if (d is VerifyCompleteControl control && e.NewValue is List<VerifyListItem>)
            {
                control.RefreshComboxItemsSource();
            }
        }

        #endregion

        /// <summary>
        /// True until the first refresh that finds items; only on that refresh can the SSL default
        /// selection apply.
        /// </summary>
        private bool IsFirstStartup;

        /// <summary>
        /// Resolved from DataContext on each use. RefreshComboxItemsSource and the handlers use it
        /// directly, so they expect DataContext to be a VerifyViewModel when they run;
        /// OnSSLDefaultCheckBoxChecked returns early when it is not.
        /// </summary>
        private VerifyViewModel Model
        {
            get => DataContext as VerifyViewModel;
        }

        /// <summary>
        /// 验证码 解释 Dock
        /// </summary>
        private DockPanel MainPanel { get; }

        /// <summary>
        /// 验证码 类型Combox
        /// </summary>
        private ComboBox VerifyCombox { get; }
        /// <summary>
        /// SSL 选项
        /// </summary>
        private CheckBox SSLChecked { get; }

        /// <summary>
        /// 验证码 文本
        /// </summary>
        private VerifyControl VerifyControl { get; }
        #endregion
        /// <summary>
        /// 验证码 所有验证方式 前台数据绑定
        /// </summary>
        public List<VerifyListItem> AllVerifyTypeItems
        {
            get => (List<VerifyListItem>)GetValue(AllVerifyItemsProperty);
            set => SetValue(AllVerifyItemsProperty, value);
        }
        /// <summary>
        /// 验证码 登录账号 前台数据绑定
        /// </summary>
        public string AccountText
        {
            get => (string)GetValue(AccountTextProperty);
            set => SetValue(AccountTextProperty, value);
        }
        /// <summary>
        /// 验证码 登录账号是否获取焦点 前台数据绑定
        /// </summary>
        public bool AccountTextBoxFocus
        {
            get => (bool)GetValue(AccountTextBoxFocusProperty);
            set => SetValue(AccountTextBoxFocusProperty, value);
        }

        #region Method

        /// <summary>
        /// Replaces the view model's list only when that list is missing or differs item by item,
        /// so an unchanged list keeps the combo box's items and selection. When the list is empty
        /// it returns before the first-run step, leaving IsFirstStartup set. Otherwise a selection
        /// outside the list falls back to the first item, which also covers a missing SSL item on
        /// the first run.
        /// </summary>
        private void RefreshComboxItemsSource()
        {
            var current = SecureSocketsLayer.Instanse.ResetVerifyItems(AllVerifyTypeItems, AccountText);
            if (Model.VerifyComboxItemsSource == null || !Model.VerifyComboxItemsSource.SequenceEqual(current))
            {
                Model.VerifyComboxItemsSource = SecureSocketsLayer.Instanse.ResetVerifyItems(AllVerifyTypeItems, AccountText);
            }
            if (Model.VerifyComboxItemsSource == null || !Model.VerifyComboxItemsSource.Any())
            {
                return;
            }
            // On the first refresh with items, and when SecureSocketsLayer asks for it, the SSL
            // encryption entry is preselected.
            if (IsFirstStartup && SecureSocketsLayer.Instanse.DefaultChangeToSsl)
            {
                Model.VerifyComboxSelectedItem = Model.VerifyComboxItemsSource.FirstOrDefault(it => it.type == VerifyType.SSLEncryption);
            }
            IsFirstStartup = false;
            if (!Model.VerifyComboxItemsSource.Contains(Model.VerifyComboxSelectedItem))
            {
                Model.VerifyComboxSelectedItem = Model.VerifyComboxItemsSource.FirstOrDefault();
            }
        }

        public VerifyCompleteControl()
        {
            // LastChildFill lets the VerifyControl, added last, take the width left over after the
            // combo box and the check box.
            MainPanel = new DockPanel { LastChildFill = true };
            this.VerifyCombox = new ComboBox { Focusable = false, Width = 100, MinHeight = 28 };
            this.SSLChecked = new CheckBox { Focusable = false, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(5d, 0d, 0d, 0d) };
            this.VerifyControl = new VerifyControl
            {
                TabIndex = 2,
                MinHeight = 28,
                Margin = new Thickness(10d, 0d, 0d, 0d),
            };
            IsFirstStartup = true;
            InitControls();
        }

        private void InitControls()
        {
            MainPanel.AddChild(this.VerifyCombox, Dock.Left);
            MainPanel.AddChild(SSLChecked, Dock.Right);
            MainPanel.AddChild(this.VerifyControl, Dock.Left);

            //加载验证方式，切换点击事件
            this.VerifyCombox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("VerifyComboxItemsSource"));
            // Items and selection come from the view model, so RefreshComboxItemsSource changes
            // what the combo box shows by setting those two properties.
            this.VerifyCombox.SetBinding(Selector.SelectedItemProperty, new Binding("VerifyComboxSelectedItem"));
            this.VerifyCombox.SelectionChanged += this.VerifyCombox_SelectionChanged;
            //验证码加載，SSL选按钮订阅
            this.SSLChecked.SetContentKey("LoginBoxWidget.SSLDefault");
            this.SSLChecked.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty,
                new Binding("SSLDefaultChecked"));
            // The check box's visibility depends on both the selected type and the view model's
            // flag, combined by the multi-value converter.
            MultiBinding multiBinding1 = new MultiBinding();
            multiBinding1.Bindings.Add(new Binding("VerifyComboxSelectedItem"));
            multiBinding1.Bindings.Add(new Binding("SSLDefaultVisable"));
            multiBinding1.Converter = new SslDefaultMultiVisibilityConverter();
            this.SSLChecked.SetBinding(VisibilityProperty, multiBinding1);
            this.SSLChecked.Checked += this.SSLChecked_CheckedChanged;
            this.SSLChecked.Unchecked += this.SSLChecked_CheckedChanged;
            MultiBinding multiBinding2 = new MultiBinding();
            multiBinding2.Bindings.Add(new Binding("VerifyComboxSelectedItem"));
            multiBinding2.Bindings.Add(new Binding("VerifyControlVisable"));
            multiBinding2.Converter = new VerifyMultiVisibilityConverter();
            this.VerifyControl.SetBinding(VisibilityProperty, multiBinding2);
            this.VerifyControl.SetBinding(VerifyControl.InputBoxFocusProperty,
                new Binding("VerifyInputBoxFocus"));
            this.VerifyControl.SetBinding(IsEnabledProperty, new Binding("VerifyControlEnable"));
            // OneWayToSource: the control pushes its target text into the view model and never
            // reads it back, while the typed text below is two-way so the view model can clear it.
            this.VerifyControl.SetBinding(VerifyControl.TargetVerifyTextProperty,
                new Binding("TargetVerifyTextValue") { Mode = BindingMode.OneWayToSource });
            this.VerifyControl.SetBinding(VerifyControl.VerifyControlTextProperty,
                new Binding("VerifyControlTextValue") { Mode = BindingMode.TwoWay });
            // The converter decides the number block's visibility by comparing the selected type
            // with LocalAuthCode.
            this.VerifyControl.SetBinding(VerifyControl.NumbBlockVisilibityProperty, new Binding("VerifyComboxSelectedItem")
            {
                Converter = new VerifyTypeVisibilityConverter(),
                ConverterParameter = VerifyType.LocalAuthCode
            });
            // The mark text and password mode also follow the selected type, each through its own
            // converter.
            this.VerifyControl.SetBinding(VerifyControl.MarkContentProperty, new Binding("VerifyComboxSelectedItem")
            { Converter = new VerifyMarkContentConverter() });

            this.VerifyControl.SetBinding(VerifyControl.PasswordModeProperty, new Binding("VerifyComboxSelectedItem"){Converter = new VerifyPasswordModeConverter()});

            Child = MainPanel;
        }

        private void VerifyCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Switching type clears any typed code before the view model refreshes its
            // verification text.
            Model.VerifyControlTextValue = "";
            OnSSLDefaultCheckBoxChecked();
        }
        #endregion

        private void SSLChecked_CheckedChanged(object sender, RoutedEventArgs e)
        {
            OnSSLDefaultCheckBoxChecked();
            // After the box is unchecked while SSL encryption is selected, focus moves to the
            // verification input.
            if (Model.VerifyComboxSelectedItem.type == VerifyType.SSLEncryption && !Model.SSLDefaultChecked)
            {
                Model.SetVerifyInputBoxFocus();
            }
        }

        private void OnSSLDefaultCheckBoxChecked()
        {
            // Returns when DataContext is not a VerifyViewModel.
            if(this.Model == null)
                return;
            Model.RefreshVerifyText();
        }
    }
}
