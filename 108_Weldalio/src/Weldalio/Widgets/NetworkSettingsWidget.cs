using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk.Abstractions;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The network settings form that the login box opens by WidgetKeys.NetworkSettings: the proxy
    /// kind, address, port, user name and password. OK writes them into the program's proxy
    /// settings (ProxyManager.Current, which NetworkManager.CreateProxyProvider reads) and raises
    /// Ok; Cancel leaves them as they were and raises Cancel.
    /// </summary>
    public class NetworkSettingsWidget : Widget, INetworkConfiguarable
    {
        private readonly ComboBox _category = new ComboBox { Margin = new Thickness(0, 0, 0, 8) };
        private readonly TextBox _host = new TextBox { Margin = new Thickness(0, 0, 0, 8) };
        private readonly TextBox _port = new TextBox { Margin = new Thickness(0, 0, 0, 8) };
        private readonly TextBox _user_name = new TextBox { Margin = new Thickness(0, 0, 0, 8) };
        private readonly PasswordBox _password = new PasswordBox { Margin = new Thickness(0, 0, 0, 8) };
        private readonly TextBlock _error = new TextBlock { Margin = new Thickness(0, 0, 0, 8), Visibility = Visibility.Collapsed };
        private readonly Button _ok = new Button { MinWidth = 68, Margin = new Thickness(0, 0, 10, 0), IsDefault = true };
        private readonly Button _cancel = new Button { MinWidth = 68, IsCancel = true };
        private ITipConfigurarable _tip_config;

        public event RoutedEventHandler Ok;
        public event RoutedEventHandler Cancel;

        /// <summary>
        /// The element that opened the form (the login box).
        /// </summary>
        public FrameworkElement Owner { get; set; }

        /// <summary>
        /// Which of the OK and Cancel buttons show; both show while none is set.
        /// </summary>
        public ITipConfigurarable TipConfigurarable
        {
            get => _tip_config;
            set
            {
                _tip_config = value;
                _ok.Visibility = value == null || value.ShowOk ? Visibility.Visible : Visibility.Collapsed;
                _cancel.Visibility = value == null || value.ShowCancel ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public NetworkSettingsWidget(ViewableModule module) : base(module)
        {
            foreach (var category in NetworkSettingsForm.Categories)
                _category.Items.Add(new ComboBoxItem { Content = GetCurrentLanguageText(category.Value), Tag = category.Key });
            _ok.Content = GetCurrentLanguageText("确定");
            _cancel.Content = GetCurrentLanguageText("取消");
            _error.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Red6);
            _category.SelectionChanged += (o, e) => UpdateEnabled();
            _ok.Click += OnOk;
            _cancel.Click += (o, e) => Cancel?.Invoke(this, e);

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            AddRow(grid, "代理类型", _category);
            AddRow(grid, "地址", _host);
            AddRow(grid, "端口", _port);
            AddRow(grid, "用户名", _user_name);
            AddRow(grid, "密码", _password);
            AddRow(grid, null, _error);
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(_ok);
            buttons.Children.Add(_cancel);
            AddRow(grid, null, buttons);
            Content = grid;

            Show(NetworkSettingsForm.From(ProxyManager.Current));
        }

        private static void AddRow(Grid grid, string label, UIElement element)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            int row = grid.RowDefinitions.Count - 1;
            if (label != null)
            {
                var text = new TextBlock { Text = GetCurrentLanguageText(label), Margin = new Thickness(0, 0, 10, 8), VerticalAlignment = VerticalAlignment.Center };
                Grid.SetRow(text, row);
                grid.Children.Add(text);
            }
            Grid.SetRow(element, row);
            Grid.SetColumn(element, 1);
            grid.Children.Add(element);
        }

        private void Show(NetworkSettingsForm form)
        {
            foreach (ComboBoxItem item in _category.Items)
            {
                if ((ProxyCategory)item.Tag == form.Category)
                    _category.SelectedItem = item;
            }
            _host.Text = form.Host;
            _port.Text = form.Port;
            _user_name.Text = form.UserName;
            _password.Password = form.Password;
            UpdateEnabled();
        }

        private NetworkSettingsForm Read()
        {
            return new NetworkSettingsForm
            {
                Category = (_category.SelectedItem as ComboBoxItem)?.Tag is ProxyCategory category ? category : ProxyCategory.None,
                Host = _host.Text,
                Port = _port.Text,
                UserName = _user_name.Text,
                Password = _password.Password,
            };
        }

        /// <summary>
        /// With no proxy chosen, its address and credentials are not edited.
        /// </summary>
        private void UpdateEnabled()
        {
            bool proxy = Read().Category != ProxyCategory.None;
            _host.IsEnabled = _port.IsEnabled = _user_name.IsEnabled = _password.IsEnabled = proxy;
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            var error = Read().ApplyTo(ProxyManager.Current);
            if (error != null)
            {
                _error.Text = GetCurrentLanguageText(error);
                _error.Visibility = Visibility.Visible;
                return;
            }
            _error.Visibility = Visibility.Collapsed;
            Ok?.Invoke(this, e);
        }
    }
}
