/*
 * Builds the content of a small access dialog for one app: a builder control at the top, then a
 * query button and an introduction button, all laid over a loading panel. The public
 * three-argument constructor chains through the private one, which moves the builder into the
 * dialog. That in turn chains to the parameterless one, which builds the whole layout first.
 * Refresh takes a UserAppAccess, which may be null, fills the message and remaining-count text,
 * and lets SetMode switch between a query layout and an open-access layout. It then raises
 * OnInitComplete. The buttons' string Tags, set by SetMode, decide what their click handlers do,
 * and OperationExtension wraps the content in a single named window.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;

namespace Weldalio.Common
{
    using Jalsavan.Sdk;
    using Weldalio.Util;
    using System.Windows.Media.Animation;
    using Weldalio.Bratenor;

    public class OperationAccessWindowContent : UserControl
    {
        private delegate void OperationHandler(UserAppAccess userAppAccess);
        /// <summary>
        /// Raised at the end of Refresh with the same item, which may be null.
        /// </summary>
        private event OperationHandler OnInitComplete;
        public Task InitTask { get; private set; }

        public UserAppAccess UserAppAccess { get; set; }

        /// <summary>
        /// Captions for the introduction button: intro in the open-access layout, intro2 in the
        /// query layout.
        /// </summary>
        const string intro = "Level-2介绍";
        const string intro2 = "功能说明";


        #region UI 声明

        /// <summary>
        /// Holds tb_message and is shown only in the non-accessible layouts chosen by SetMode.
        /// </summary>
        private DockPanel dock_content_error_message = new DockPanel();
        private Grid grid_content = new Grid();
        /// <summary>
        /// dock_main and dock_slave share grid_content's single cell, and the Enable setter shows
        /// exactly one of them. dock_slave holds the loading indicator and its text.
        /// </summary>
        private DockPanel dock_main = new DockPanel();
        private DockPanel dock_slave = new DockPanel { VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Receives the builder from the private constructor and is visible only in the
        /// IsAccessable layout.
        /// </summary>
        private DockPanel dock_content_super_query = new DockPanel { HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
        /// <summary>
        /// An inline inside tb_content_search between the prefix and suffix runs, so its text
        /// appears as the remaining count.
        /// </summary>
        private TextBlock tb_times = new TextBlock();
        /// <summary>
        /// Tag holds a bool: true when the last Refresh got a non-null item, false otherwise. gm
        /// reads it to choose which tracking action to send.
        /// </summary>
        private TextBlock tb_message = new TextBlock { HorizontalAlignment = System.Windows.HorizontalAlignment.Center, TextWrapping = TextWrapping.Wrap, Tag = false };
        /// <summary>
        /// tb_content_search and tb_content_open both sit inside btn_search, and SetMode makes one
        /// of them visible and hides the other.
        /// </summary>
        private TextBlock tb_content_search = new TextBlock { Foreground = System.Windows.Media.Brushes.White, VerticalAlignment = System.Windows.VerticalAlignment.Center, Visibility = System.Windows.Visibility.Hidden };
        private TextBlock tb_content_open = new TextBlock { Foreground = System.Windows.Media.Brushes.White, Text = "开通Level-2", VerticalAlignment = System.Windows.VerticalAlignment.Center, Visibility = System.Windows.Visibility.Visible };
        private TextBlock tb_introduction = new TextBlock();
        private Button btn_search = new Button();
        /// <summary>
        /// Shares one grid cell with the search button's border and is aligned bottom-right, with
        /// negative margins so it overhangs that corner by 10 units each way.
        /// </summary>
        private Button btn_introduction = new Button { VerticalAlignment = System.Windows.VerticalAlignment.Bottom, HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 0, -10, -10) };
        #endregion

        public string AppAlias { get; set; } = string.Empty;
        /// <summary>
        /// Joins a fixed prefix and the alias; for example, AppAlias "supertrans" gives
        /// "Operation.supertrans".
        /// </summary>
        private string InternetPage
        {
            get
            {
                return "Operation." + AppAlias;
            }
        }

        /// <summary>
        /// Runs the parameterless constructor first so dock_content_super_query exists. It then
        /// removes element from a previous DockPanel parent, because a WPF element can have only
        /// one parent, and docks it at the top of the query area. Clearing removes every other
        /// child of that old parent as well.
        /// </summary>
        private OperationAccessWindowContent(BaseBuilder element) : this()
        {
            if (element.Parent!= null)
            {
                (element.Parent as DockPanel).Children.Clear();
            }
            dock_content_super_query.AddChild(element, Dock.Top);
        }

        /// <summary>The dialog over a builder for one app (its alias); on_init_complete gets the access item of each Refresh.</summary>
        public OperationAccessWindowContent(BaseBuilder element, string app_alias, Action<UserAppAccess> on_init_complete) : this(element)
        {
            AppAlias = app_alias;
            // The wrapper checks on_init_complete only when the event fires, so passing null is
            // allowed.
            OnInitComplete += access => on_init_complete?.Invoke(access);
        }

        /// <summary>
        /// Builds the whole visual tree, and no data is shown until Refresh runs. dock_main and
        /// dock_slave keep the default Visible state until Enable is first set.
        /// </summary>
        public OperationAccessWindowContent()
        {
            #region 正文
            grid_content.AddColumn(new GridLength(100, GridUnitType.Star));
            grid_content.AddRow(new GridLength(100, GridUnitType.Star));

            var dock_content_info = new DockPanel { LastChildFill = false, Margin = new Thickness(0,0,0,20), };
            DockPanel query_panel = new DockPanel();
            Grid query_button_panel = new Grid();
            query_button_panel.AddColumn(new GridLength(100, GridUnitType.Star));
            query_button_panel.AddRow(new GridLength(100, GridUnitType.Star));

            var query_prefix = new TextBlock { Text = "立即查询（剩余" };
            var query_sufix = new TextBlock { Text = "次)" };
            // The search caption reads as prefix, count, suffix, and tb_times is the only part
            // that Refresh changes.
            tb_content_search.Inlines.Add(query_prefix);
            tb_content_search.Inlines.Add(tb_times);
            tb_content_search.Inlines.Add(query_sufix);
            query_panel.AddChild(tb_content_search, Dock.Top);
            query_panel.AddChild(tb_content_open, Dock.Top);
            query_panel.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            // A fixed 146x30 rounded frame that hosts btn_search.
            var b = new Border
            {
                CornerRadius = new CornerRadius(5),
                Width = 146,
                Height = 30,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Margin = new Thickness(0, 0, 0, 0),
            };

            btn_introduction.Content = tb_introduction;
            btn_search.Content = query_panel;

            btn_search.SetBackgroundKey(BrushKeys.F1);

            dock_content_error_message.Margin = new Thickness(20,0,20,0);

            dock_content_error_message.AddChild(tb_message, Dock.Top);
            dock_content_info.AddChild(dock_content_super_query, Dock.Top);
            dock_content_info.AddChild(dock_content_error_message, Dock.Top);

            b.Child = btn_search;
            // gm acts only when SetMode has set btn_search.Tag to "open"; in the "search" state
            // this handler does nothing.
            btn_search.Click += gm;

            btn_introduction.Click += (s, e) =>
            {
                // SetMode sets this Tag. "l2" opens the Level-2 page URL from AdRequester, and the
                // "function" state has no action here. Only the supertrans alias also sends a
                // tracking action.
                if (btn_introduction.Tag.Equals("l2"))
                {
                    ExplorerHelper.OpenHttp(Singleton<AdRequester>.getInstance().get_l2_url());
                    e.Handled = true;

                    if (AppAlias == "supertrans")
                    {
                        BratenorControl.SendActionInPage(24848, BratenorBurying.Click, "level2介绍", "超级资金运营");
                    }
                }
            };

            // The loading indicator. Together with the label below it, it fills dock_slave, which
            // Enable shows while the content is disabled.
            BusyBox i = new BusyBox
            {
                Margin = new Thickness(0, 15, 0, 10),
                Width = 35,
                Height = 35,
                Content = new WeldalioIconConst("BlueWait"),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
            };

            Label ii = new Label
            {
                Content = "正在为您加载, 请稍后...",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
            };

            dock_slave.AddChild(i, Dock.Top);
            dock_slave.AddChild(ii, Dock.Top);

            i.SetForegroundKey(BrushKeys.C4);

            // The border and btn_introduction both go into cell 0,0, so the introduction button is
            // placed over the border's area by its own alignment.
            query_button_panel.AddElement(b, 0, 0);
            query_button_panel.AddElement(btn_introduction, 0, 0);
            dock_content_info.Margin = new Thickness(25);
            dock_content_info.AddChild(query_button_panel, Dock.Bottom);

            dock_main.AddChild(dock_content_info, Dock.Top);

            // Both panels use the same cell; visibility, not layout, decides which one is seen.
            grid_content.AddElement(dock_main, 0, 0);
            grid_content.AddElement(dock_slave, 0, 0);
            Content = grid_content;

            #endregion
        }

        /// <summary>
        /// Resets every field to a busy-message fallback before applying item. A null item
        /// therefore gives the busy message, an empty count, tb_message.Tag false and Default mode,
        /// which is the open-access layout. For example, an IsAccessable item with AccessTimes 5
        /// gives the query layout with "5" in the caption. This method hides dock_main but never
        /// shows it; only the Enable setter makes it visible again.
        /// </summary>
        void Refresh(UserAppAccess item)
        {
            dock_main.Visibility = System.Windows.Visibility.Hidden;
            string message = "当前数据处理繁忙，请稍后再试。";
            AppAccessType mode = AppAccessType.Default;
            tb_times.Text = string.Empty;
            tb_message.Tag = false;

            if (item != null)
            {
                tb_message.Tag = true;
                message = item.TipMessage;
                mode = item.AppAccessType;
                tb_times.Text = item.AccessTimes.ToString();
            }

            tb_message.Text = message;
            SetMode(mode);

            // Fires after the UI has been updated and passes the same item, which may be null.
            this.OnInitComplete?.Invoke(item);
        }

        private bool enable;
        /// <summary>
        /// The setter stores the value and switches the two panels.
        /// </summary>
        public bool Enable
        {
            get
            {
                return enable;
            }

            set
            {
                enable = value;
                if (value)
                {
                    dock_slave.Visibility = System.Windows.Visibility.Hidden;
                    dock_main.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    dock_slave.Visibility = System.Windows.Visibility.Visible;
                    dock_main.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Enum values not listed in the switch leave every control as it was.
        /// </summary>
        void SetMode(AppAccessType type)
        {
            // UI 设置
            switch (type)
            {
                // Query layout: the builder area and the count caption are visible, and the error
                // message is hidden.
                case AppAccessType.IsAccessable:
                    this.tb_content_search.Visibility = System.Windows.Visibility.Visible;
                    this.tb_content_open.Visibility = System.Windows.Visibility.Hidden;

                    this.dock_content_super_query.Visibility = System.Windows.Visibility.Visible;
                    this.dock_content_error_message.Visibility = System.Windows.Visibility.Hidden;
                    this.btn_search.Tag = "search";
                    this.tb_introduction.Text = intro2;

                    // 功能说明
                    this.btn_introduction.Tag = "function";

                    break;
                // All four cases get the open-access layout: the message is shown, the builder
                // area is hidden, and the buttons are tagged for the payment page and the Level-2
                // page.
                case AppAccessType.NoPermission:
                case AppAccessType.UsedOutTimes:
                case AppAccessType.IsExpired:
                case AppAccessType.Default:
                    this.btn_search.Tag = "open";
                    this.tb_content_search.Visibility = System.Windows.Visibility.Hidden;
                    this.tb_content_open.Visibility = System.Windows.Visibility.Visible;

                    this.dock_content_super_query.Visibility = System.Windows.Visibility.Hidden;
                    this.dock_content_error_message.Visibility = System.Windows.Visibility.Visible;
                    this.tb_introduction.Text = intro;
                    this.btn_introduction.Tag = "l2";
                    break;
            }
        }

        /// <summary>
        /// Shows the loading panel for the whole request, then calls Refresh and shows the main
        /// panel. In debug mode no request is made, and a bare IsAccessable item is used instead.
        /// The real request gets cts.Token, so CancelRequest can abort it.
        /// </summary>
        async Task search_permission(string appAlias)
        {
           Enable = false;
           UserAppAccess userAppAccess = null;

            
            if (Weldalio.Sdk.NewProtocol.IsDebugMode)
            {
                userAppAccess = new UserAppAccess { AppAccessType = AppAccessType.IsAccessable};
            }
            else
            {
                userAppAccess = await Singleton<OperationWeb>.getInstance().GetPermission(appAlias, this.cts.Token);
            }

                

            // UI 设置
            Refresh(userAppAccess);

            Enable = true;
        }

        /// <summary>
        /// Applies the given item without any request, and does not change Enable.
        /// </summary>
        public void set_fixed_permission(UserAppAccess userAppAccess)
        {
            Refresh(userAppAccess);
        }

        /// <summary>
        /// A CancellationTokenSource cannot be reset after Cancel. Every later request from this
        /// instance therefore receives an already-cancelled token.
        /// </summary>
        public void CancelRequest()
        {
            cts.Cancel();
        }

        System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
        /// <summary>
        /// Click handler for btn_search. When the Tag is "open", it opens the payment page for
        /// AppAlias and marks the event handled. For supertrans it also sends one of two tracking
        /// actions, depending on whether the last Refresh had an item (tb_message.Tag true).
        /// </summary>
        private void gm(object sender, RoutedEventArgs e)
        {
            if (this.btn_search.Tag.Equals("open"))
            {
                ExplorerHelper.OpenHttp(Singleton<AdRequester>.getInstance().get_url_to_pay(AppAlias));
                e.Handled = true;

                if (AppAlias == "supertrans")
                {
                    if (this.tb_message.Tag is bool && (bool)this.tb_message.Tag)
                    {
                        BratenorControl.SendActionInPage(24861, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "开通level2", "超级资金运营");
                    }
                    else
                    {
                        BratenorControl.SendActionInPage(24848, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "无数据" ,"开通level2", "超级资金运营");
                    }
                }
            }
        }
    }

    public static class OperationExtension
    {
        /// <summary>
        /// 创建访问权限窗口
        /// </summary>
        public static WeldalioWindow CreateAppAccessWindow(this OperationAccessWindowContent content, string titleKey)
        {
            // First closes every open WeldalioWindow named "AppAccess" and cancels its content's
            // pending request, so this method leaves at most the new window of that name.
            foreach (Window item in Application.Current.Windows)
            {
                WeldalioWindow window = item as WeldalioWindow;
                if (window != null)
                {
                    if (window.Name == "AppAccess")
                    {
                        OperationAccessWindowContent obj = item.Content as OperationAccessWindowContent;
                        if (obj != null)
                        {
                            obj.CancelRequest();
                        }
                        window.Close();
                    }
                }
            }

            // Owned by the main window and named "AppAccess" so that the loop above can find and
            // replace it on the next call.
            WeldalioWindow window1 = new WeldalioWindow(false, false//窗口改成无标题栏
                 )
            {
                Height = 173,
                Width = 457,
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.NoResize,
                BorderThickness = new Thickness(1),
                Name = "AppAccess"
            };

            window1.SetShowInTaskbar(false);
            window1.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            window1.EnableEscapeQuit();

            // The content is attached but not shown; the caller decides how to show the returned
            // window.
            window1.Content = content;
            window1.HideMaxAndMinBtn();

            window1.SetTitleContentByKey(titleKey);

            return window1;
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="content"></param>
        public static void CloseWindow(this OperationAccessWindowContent content)
        {
            // Does nothing unless the content sits directly inside a WeldalioWindow.
            WeldalioWindow window = content.Parent as WeldalioWindow;
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
