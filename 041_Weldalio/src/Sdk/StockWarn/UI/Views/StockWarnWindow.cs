/*
 * Keeps at most one warning window open, with create, list and message tabs on the left. Open
 * creates the window on first use, applies the request's security and tab, shows and activates it,
 * and can start editing a rule on the create tab; Closing clears the stored instance so the next
 * Open builds a new window.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Sdk.StockWarn.UI.Views
{
    /// <summary>预警窗口(单例,三页)。</summary>
    public class StockWarnWindow : WeldalioWindow
    {
        /// <summary>
        /// The single shared instance; null when no window exists or after closing has begun.
        /// </summary>
        private static StockWarnWindow? _open;
        private readonly WeldalioTabControl _tabs;
        private readonly WarnCreateWidget _create;

        public StockWarnWindow()
        {
            _tabs = new WeldalioTabControl { TabStripPlacement = System.Windows.Controls.Dock.Left };
            _create = new WarnCreateWidget();

            SetResourceReference(StyleProperty, typeof(WeldalioWindow));
            Height = 500; Width = 700; BorderThickness = new Thickness(1); FontSize = Fonts.Normal;
            Title = Languages.GetCurrentLanguageText("StockWarn.Warn", true);
            ResizeMode = ResizeMode.NoResize; ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = Application.Current?.MainWindow;
            EnableEscapeQuit();
            HideMaxAndMinBtn();

            _tabs.Items.Add(Tab("StockWarn.Create", _create));
            _tabs.Items.Add(Tab("StockWarn.List", new WarnListWidget()));
            _tabs.Items.Add(Tab("StockWarn.Message", new WarnMessageWidget()));
            Content = _tabs;

            Loaded += (_, __) => SetTitleContentByKey("StockWarn.Warn");
            // The instance is cleared as soon as closing starts, then pending changes are flushed.
            // A failed flush is swallowed.
            Closing += async (_, __) => { _open = null; try { await StockWarnModule.FlushAsync(); } catch { } };
        }

        /// <summary>
        /// Forwards to the create tab's widget, so setting it changes the security that tab works
        /// on.
        /// </summary>
        public Security? Security { get => _create.Security; set => _create.Security = value; }

        /// <summary>选中的页签：0=创建/编辑、1=预警列表、2=预警消息。</summary>
        public int SelectedIndex { get => _tabs.SelectedIndex; set => _tabs.SelectedIndex = value; }

        /// <summary>统一窗口入口：新建/编辑/查看都从这里开。</summary>
        public static void Open(WarnWindowRequest request)
        {
            // A null request is treated as an empty one; the tab mapping sends List to 1, Message
            // to 2 and every other value, Auto included, to the create tab.
            request ??= new WarnWindowRequest();
            _open ??= new StockWarnWindow();
            if (request.Security != null) _open.Security = request.Security;
            _open.SelectedIndex = request.Tab == WarnWindowTab.List ? 1
                : request.Tab == WarnWindowTab.Message ? 2 : 0;
            _open.Show();
            _open.Activate();
            // The edit task is not awaited, so Open returns before the create tab has switched
            // into modify mode.
            if (request.EditRule != null) _ = _open.BeginEditAsync(request.EditRule);
        }

        public static void OpenForAlert(Security? security)
        {
            // A visible window is left as it is, so an alert does not move the user off the tab
            // they are on.
            if (_open != null && _open.IsVisible) return;
            StockWarnModule.ShowWindow(new WarnWindowRequest { Security = security, Tab = WarnWindowTab.Auto });
        }

        internal async Task BeginEditAsync(WarnRule rule)
        {
            SelectedIndex = 0;
            await _create.ChangeIntoModifyMode(rule);
        }

        private LeftTabItem Tab(string titleKey, System.Windows.FrameworkElement content)
        {
            var t = new LeftTabItem { Content = content };
            // Each page gets the window as its Tag, which lets the page reach the window that
            // holds it.
            content.Tag = this;
            t.set_header_text(titleKey);
            return t;
        }
    }
}
