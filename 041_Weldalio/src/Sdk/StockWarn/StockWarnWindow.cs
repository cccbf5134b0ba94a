/*
 * Hosts the alert feature in a fixed-size window whose left-side tab control holds create, list
 * and message widgets, plus a subscribe widget when a config switch allows it. The window works
 * with the WarnController singleton through events. Most of these are attached on Loaded and
 * removed on Unloaded, while CurSecurityChanged is attached only while the window is visible. Show
 * sets the controller's IsWarnWindowOpend flag and Closing clears it, so Show opens the window
 * only once until it closes. Each time the window is hidden, the controller's alert data and
 * results are serialized.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Sdk.Config;

namespace Weldalio.Sdk.StockWarn
{
    public class StockWarnWindow : WeldalioWindow
    {
        /// <summary>
        /// Forwards to the tab control; the indices follow the order in which the tabs are added in
        /// the constructor.
        /// </summary>
        public int SelectedIndex
        {
            get => _mainTabControl.SelectedIndex;
            set => _mainTabControl.SelectedIndex = value;
        }

        /// <summary>
        /// Kept on the create widget; while the window is visible, the controller's
        /// CurSecurityChanged event sets it.
        /// </summary>
        public Security Security
        {
            get => _createWidget.Security;
            set => _createWidget.Security = value;
        }

        readonly WarnCreateWidget _createWidget = new WarnCreateWidget();

        readonly WeldalioTabControl _mainTabControl = new WeldalioTabControl()
        {
            TabStripPlacement = Dock.Left
        };

        public StockWarnWindow()
            : base(false, false)
        {
            SetResourceReference(StyleProperty, typeof(WeldalioWindow));

            Height = 500;
            Width = 700;
            Title = Languages.GetCurrentLanguageText("StockWarn.Warn");
            // With the main window as owner, CenterOwner centres this window on it.
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            BorderThickness = new Thickness(1);
            FontSize = Fonts.Normal;

            this.EnableEscapeQuit();
            HideMaxAndMinBtn();

            Content = _mainTabControl;

            Loaded += (sender, e) =>
            {
                SetTitleContentByKey("StockWarn.Warn");

                // Closes directly and marks the press handled, so the button's own click handling
                // does not run after it.
                CloseButton.PreviewMouseLeftButtonDown += (a, b) =>
                {
                    Close();
                    b.Handled = true;
                };

                // Resets controller state so that a later Show passes its IsWarnWindowOpend check
                // and the next opening refreshes.
                Closing += (h, i) =>
                {
                    WarnController.Instance.Id = string.Empty;
                    WarnController.Instance.IsNeedRefresh = true;
                    WarnController.Instance.IsWarnWindowOpend = false;
                };
                WarnController.Instance.AddWarnShow += WarnController_AddWarnShow;
                WarnController.Instance.ChangeOuterLayerTab += WarnController_ChangeOuterLayerTab;
                WarnController.Instance.IdChanged += WarnController_IdChanged;
                WarnController.Instance.ChangeIntoModifyMode += ChangeIntoModifyMode;
            };

            Unloaded += (sender, e) =>
            {
                WarnController.Instance.AddWarnShow -= WarnController_AddWarnShow;
                WarnController.Instance.ChangeOuterLayerTab -= WarnController_ChangeOuterLayerTab;
                // Removing a handler that is not attached has no effect, so this is fine even
                // after the hide handler has already removed it.
                WarnController.Instance.CurSecurityChanged -= WarnController_CurSecurityChanged;
                WarnController.Instance.IdChanged -= WarnController_IdChanged;
                WarnController.Instance.ChangeIntoModifyMode -= ChangeIntoModifyMode;
            };

            IsVisibleChanged += StockWarnWindow_IsVisibleChanged;

            _mainTabControl.Items.Add(GenerateTabItem("StockWarn.Create", _createWidget));
            _mainTabControl.Items.Add(GenerateTabItem("StockWarn.List", new WarnListWidget()));
            _mainTabControl.Items.Add(GenerateTabItem("StockWarn.Message", new WarnMessageWidget()));
            // Tab indices 0 to 2 are fixed; index 3 exists only when this switch is on, and the
            // switch defaults to true.
            if (Helpers.GetSpecialConfig(Functions.Enable_Stock_Warn_WeChat_Bind, true))
            {
                _mainTabControl.Items.Add(GenerateTabItem("StockWarn.WeiRentetia", new WeChatSubscribeWidget()));
            }
            _mainTabControl.SelectionChanged += (sender, e) =>
            {
                if (e.OriginalSource == _mainTabControl && _mainTabControl.SelectedItem is TabItem tab && tab.Header != null)
                {
                    // Reports the tab switch together with the selected tab's header text; only
                    // selections raised by this tab control itself reach this call.
                    WeldalioBratenor.Current.SendActionNew(25184, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警",tab.Header.ToString());
                }
                // Handled stops SelectionChanged events from child selectors inside tabs bubbling
                // further. Those bubbled events also reach this handler but do not send the action.
                e.Handled = true;
            };
        }

        private void StockWarnWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // Removing first keeps repeated visibility changes from attaching the handler
                // twice.
                WarnController.Instance.CurSecurityChanged -= WarnController_CurSecurityChanged;
                WarnController.Instance.CurSecurityChanged += WarnController_CurSecurityChanged;
            }
            else
            {
                // Persists the controller's data every time the window becomes hidden.
                WarnController.Instance.SerializeWarnDataJson();
                WarnController.Instance.SerializeWarnResultJson();
                WarnController.Instance.CurSecurityChanged -= WarnController_CurSecurityChanged;
            }
        }

        /// <summary>
        /// This hides Window.Show rather than overriding it, so the open-once check applies only
        /// when Show is called through a StockWarnWindow reference.
        /// </summary>
        public void Show()
        {
            if (!WarnController.Instance.IsWarnWindowOpend)
            {
                WarnController.Instance.IsWarnWindowOpend = true;
                base.Show();
            }
        }

        void WarnController_IdChanged(string id)
        {
            _createWidget.WarnController_IdChanged(id);
        }

        async void ChangeIntoModifyMode(StockWarnListData stockWarnListData)
        {
            // Nothing follows the await, so ConfigureAwait(false) moves none of this window's code
            // off the UI thread.
            await _createWidget.ChangeIntoModifyMode(stockWarnListData).ConfigureAwait(false);
        }

        public delegate Task FirstPushSettingSetHandler();
        public event FirstPushSettingSetHandler FirstPushSettingSet;

        void WarnController_AddWarnShow(Security security)
        {
            // Runs the first-show hook, marks the list for refresh, shows the window and then
            // selects tab 0, the create widget.
            DoFirstPushSettingTest();
            WarnController.Instance.IsNeedRefresh = true;
            this.Show();
            ChangeTab(0);
        }

        void WarnController_ChangeOuterLayerTab(int index)
        {
            ChangeTab(index);
        }

        void ChangeTab(int v)
        {
            _mainTabControl.SelectedIndex = v;
        }

        bool isFirstShow = true;
        /// <summary>
        /// Raises FirstPushSettingSet only on the first add-warn request for this window instance.
        /// The returned Task is not awaited, so an async handler runs only until its first await
        /// before the window is shown.
        /// </summary>
        void DoFirstPushSettingTest()
        {
            if (isFirstShow)
            {
                isFirstShow = false;
                FirstPushSettingSet?.Invoke();
            }
        }

        LeftTabItem GenerateTabItem(string title, FrameworkElement content)
        {
            // Each hosted widget gets this window as its Tag.
            content.Tag = this;

            LeftTabItem tabItem = new LeftTabItem();
            tabItem.set_header_text(title);
            tabItem.Content = content;

            return tabItem;
        }

        void WarnController_CurSecurityChanged(Security security)
        {
            Security = security;
        }
    }
}
