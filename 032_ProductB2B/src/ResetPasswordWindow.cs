/*
 * Shows a borderless, draggable dialog that collects account, certificate, email and a phone
 * number with a selectable area-code prefix. The constructor loads the area-code XML before
 * building the UI, because the prefix menu is filled from that data. On confirm, the fields are
 * packed into a ResetInfoMode and awaited through HandleResetPassword, and then the window closes.
 * A busy flag ignores repeat clicks while the handler runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Serialization;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Core.Extension;
using Product.B2B.BaseControl;

namespace Product.B2B
{
    /// <summary>
    /// Plain value carrier for the four entered fields; Phone already includes the area-code
    /// prefix.
    /// </summary>
    struct ResetInfoMode
    {
        public string Account { get; set; }
        public string Certificate { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
    }

    internal class ResetPasswordWindow : Window
    {
        /// <summary>
        /// Supplied by the caller; it receives this window and the entered data. If it is left
        /// null, confirming only closes the window.
        /// </summary>
        public Func<Window, ResetInfoMode, Task> HandleResetPassword;

        public ResetPasswordWindow()
        {
            // Brush and style keys used by the Set*Key calls and TryFindResource below resolve
            // through these merged dictionaries, so they must be added before the UI is built.
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://Application:,,,/Product.B2B;component/B2BComm/Resources/LoginTemplate.xaml") });
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://Application:,,,/Product.B2B;component/B2BComm/Resources/LoginTheme.xaml") });
            Width = 410;
            Height = 400;
            Topmost = true;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            MouseDown += ResetPasswordWindow_MouseDown;
            this.SetBorderBrushKey(LoginBrushKeys.Background7);
            BorderThickness = new Thickness(1, 1, 1, 1);
            // Must run before CreateUI. MakePhoneAreaCodeMenu reads _areaCode, and a missing or
            // unreadable file leaves it as an empty AreaCode.
            ReadAreaCodeConfig();
            Content = CreateUI();
        }

        private UIElement CreateUI()
        {
            // LastChildFill is false, so every child keeps its docked size and the last one does
            // not stretch to fill the remainder.
            DockPanel wndPanel = new DockPanel() { LastChildFill = false, Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };

            DockPanel TopPanel = new DockPanel() { Height = 32, Margin = new Thickness(0, 0, 0, 10), LastChildFill = false };
            DockPanel mainPanel = new DockPanel() { Margin = new Thickness(40, 10, 40, 5), LastChildFill = false };
            SystemButton closeButton = MakeCloseButton();
            TopPanel.AddChild(closeButton, Dock.Right);

            Label titleLabel = new Label() { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 10, 0, 20) };
            titleLabel.SetContentKey("Product.PelteRa.ResetPassword");
            titleLabel.SetForegroundKey(LoginBrushKeys.Foreground4);
            titleLabel.SetFontSizeKey("FontSize.Biggest");
            _account = CreateNewUserNameTextBox("Product.PelteRa.Account", "Product.PelteRa.EnterAccount");
            _certificate = CreateNewUserNameTextBox("Product.PelteRa.Certificate", "Product.PelteRa.EnterCertificate");
            _email = CreateNewUserNameTextBox("Product.PelteRa.Email", "Product.PelteRa.EnterEmail");
            _phone = CreatePhoneRegionTextBox("Product.PelteRa.Phone", "Product.PelteRa.EnterPhone");
            // Not focusable, so clicking confirm leaves keyboard focus in the text box being
            // edited.
            LoginButton okButton = new LoginButton() { Focusable = false, MinHeight = 28, Margin = new Thickness(0, 10, 0, 10) };
            okButton.SetBackgroundKey(LoginBrushKeys.Background1);
            okButton.SetBorderBrushKey(LoginBrushKeys.Background1);
            okButton.SetForegroundKey(LoginBrushKeys.Foreground2);
            okButton.SetContentKey("Product.VeldaFen.Confirm");
            okButton.Click += OkButton_Click;

            mainPanel.AddChild(titleLabel, Dock.Top);
            mainPanel.AddChild(_account, Dock.Top);
            mainPanel.AddChild(_certificate, Dock.Top);
            mainPanel.AddChild(_email, Dock.Top);
            mainPanel.AddChild(_phone, Dock.Top);
            mainPanel.AddChild(okButton, Dock.Top);

            DockPanel.SetDock(TopPanel, Dock.Top);
            DockPanel.SetDock(mainPanel, Dock.Top);




            wndPanel.Children.Add(TopPanel);
            wndPanel.Children.Add(mainPanel);
            return wndPanel;
        }

        private SystemButton MakeCloseButton()
        {
            SystemButton closeButton = new SystemButton("DrawingGroup.CloseBtn");
            closeButton.SetResourceReference(StyleProperty, "CloseButton");
            closeButton.Click += (sender, e) =>
            {
                Close();
            };
            return closeButton;
        }

        /// <summary>
        /// Builds a labelled input row; nameKey supplies the header text and markKey the
        /// placeholder text shown by MarkContent.
        /// </summary>
        private NewUserNameTextBox CreateNewUserNameTextBox(string nameKey, string markKey)
        {
            TextBlock nameTextBlock = new TextBlock()
            {
                Text = nameKey,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(5, 0, 10, 0),
            };
            nameTextBlock.SetTextKey(nameKey);
            nameTextBlock.SetForegroundKey(LoginBrushKeys.Foreground4);
            // If markKey is not found in the resources, mark is null and the box shows no
            // placeholder.
            var mark = TryFindResource(markKey) as string;
            return new NewUserNameTextBox()
            {
                EnableUserNameHistory = false,
                MinHeight = 32,
                MarkContent = mark,
                HeaderContent = nameTextBlock,
                Margin = new Thickness(0, 10, 0, 10)
            };
        }

        /// <summary>
        /// The area-code menu is anchored to _phoneRegion, and a menu click writes the chosen item's
        /// area code back into it.
        /// </summary>
        private NewUserNameTextBox CreatePhoneRegionTextBox(string nameKey, string markKey)
        {
            DockPanel contain = new DockPanel();
            TextBlock nameTextBlock = new TextBlock()
            {
                Text = nameKey,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(5, 0, 10, 0),
            };
            nameTextBlock.SetTextKey(nameKey);
            nameTextBlock.SetForegroundKey(LoginBrushKeys.Foreground4);
            // _phoneRegion already exists here because property initializers run before the
            // constructor body calls CreateUI.
            ToggleButton openMenuButton = new ToggleButton() { Width = 16, Margin = new Thickness(2, 0, 2, 2), Height = 18 };
            var areaCodeContextMenu = MakePhoneAreaCodeMenu(_phoneRegion);

            // The menu opens only when it has at least one item, so an empty or missing area-code
            // file makes the toggle do nothing.
            openMenuButton.Checked += (sender, e) =>
            {
                if (areaCodeContextMenu != null && areaCodeContextMenu.Items.Count >= 1)
                {
                    areaCodeContextMenu.IsOpen = true;
                }
            };
            openMenuButton.Unchecked += (sender, e) =>
            {
                if (areaCodeContextMenu != null && areaCodeContextMenu.Items.Count >= 1)
                {
                    areaCodeContextMenu.IsOpen = true;
                }
            };

            // The header holds the label, the current prefix text and the menu toggle side by
            // side.
            contain.Children.Add(nameTextBlock);
            contain.Children.Add(_phoneRegion);
            contain.Children.Add(openMenuButton);

            var mark = TryFindResource(markKey) as string;
            return new NewUserNameTextBox()
            {
                EnableUserNameHistory = false,
                MinHeight = 32,
                MarkContent = mark,
                HeaderContent = contain,
                Margin = new Thickness(0, 10, 0, 10)
            };
        }

        private void ResetPasswordWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging starts only while the left button is still down, so the borderless window
            // can be moved by its background.
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Prefix shown before the phone box and prepended to the number on confirm; a menu choice
        /// replaces its text.
        /// </summary>
        TextBlock _phoneRegion { get; set; } = new TextBlock() { Text = "+86", Height = 18, FontSize = 13 };
        AreaCode _areaCode { get; set; } = new AreaCode();

        /// <summary>
        /// Set while HandleResetPassword is awaited; a click during that time returns without doing
        /// anything.
        /// </summary>
        bool _isReseting { get; set; } = false;

        NewUserNameTextBox _account { get; set; } = null;
        NewUserNameTextBox _certificate { get; set; } = null;
        NewUserNameTextBox _email { get; set; } = null;
        NewUserNameTextBox _phone { get; set; } = null;

        async void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (_isReseting)
            {
                return;
            }
            if (HandleResetPassword != null)
            {
                _isReseting = true;
                // Phone is the prefix text joined directly to the typed digits with no separator;
                // for example "+86" and "123" give "+86123".
                var info = new ResetInfoMode() { Account = _account.Text, Certificate = _certificate.Text, Email = _email.Text, Phone = _phoneRegion.Text + _phone.Text };
                await HandleResetPassword?.Invoke(this, info);
                _isReseting = false;
            }
            // Runs whether or not a handler was set, so the dialog closes after one successful
            // confirmation.
            Close();
        }

        /// <summary>
        /// The menu shows entries from the second array, and a click writes the entry at the same
        /// position in the first array into _phoneRegion.
        /// </summary>
        private ContextMenu MakePhoneAreaCodeMenu(UIElement target)
        {
            AreaCodeData separatedCodeData = new AreaCodeData();
            AreaCodeData codeAndCountryData = new AreaCodeData();
            // Anything other than exactly two arrays leaves both as empty AreaCodeData, whose
            // Items is null, so the menu ends up with no entries.
            if (_areaCode.AreaCodeDatas.Count == 2)
            {
                separatedCodeData = _areaCode.AreaCodeDatas[0];
                codeAndCountryData = _areaCode.AreaCodeDatas[1];
            }

            ContextMenu menu = new ContextMenu();
            menu.MaxHeight = 300;
            // A null item list is treated as empty.
            foreach (var code in codeAndCountryData.Items ?? new List<string>())
            {
                MenuItem item = new MenuItem() { Header = code };
                // The item's position is captured before it is added, so it equals its index in
                // the source list and pairs it with separatedCodeData.Items at that index.
                int index = menu.Items.Count;
                item.Click += (sender1, e1) =>
                {
                    // If the first array is shorter or missing, the clicked entry's own header
                    // text is used as the prefix instead.
                    _phoneRegion.Text = separatedCodeData.Items != null && index < separatedCodeData.Items.Count
                        ? separatedCodeData.Items[index]
                        : item.Header.ToString();
                };

                item.SetForegroundKey("BaseBrush.TextHighLight");
                menu.Items.Add(item);
            }
            // Positions the menu directly beneath the prefix text.
            menu.PlacementTarget = target;
            menu.Placement = PlacementMode.Bottom;
            return menu;
        }

        void ReadAreaCodeConfig()
        {
            // Path resolved by the shared Utility; a missing file simply returns, leaving the
            // default empty AreaCode.
            var phoneRegionFile = Utility.Instance.GetPath("ProductRes/area_code_and_name_sorted_formatted.xml");
            if (File.Exists(phoneRegionFile) == false)
            {
                return;
            }
            try
            {
                var xml = File.ReadAllText(phoneRegionFile);
                var formatter = WeldalioXmlHelper.CreateXmlSerializer(typeof(AreaCode));
                using (StringReader sr = new StringReader(xml))
                {
                    // On any read or parse failure, the error is logged and _areaCode keeps its
                    // earlier value.
                    _areaCode = (AreaCode)formatter.Deserialize(sr);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("手机区号配置文件读取失败：" + ex);
            }
        }
    }
}

namespace Product.B2B
{
    /// <summary>
    /// Maps XML shaped as a data root holding string-array elements, each holding item elements.
    /// </summary>
    [XmlRoot("data")]
    public class AreaCode
    {
        [XmlElement("string-array")]
        public List<AreaCodeData> AreaCodeDatas { get; set; } = new List<AreaCodeData>();
    }

    /// <summary>
    /// Items has no initializer, so it stays null when constructed directly; MakePhoneAreaCodeMenu
    /// guards for that.
    /// </summary>
    public class AreaCodeData
    {
        [XmlElement("item")]
        public List<string> Items { get; set; }
    }
}
