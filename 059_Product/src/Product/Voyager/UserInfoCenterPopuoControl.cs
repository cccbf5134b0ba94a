/*
 * Builds a popup panel for the signed-in account with an avatar, the account name, remaining-days
 * rows for Level2 and three other permissions, a forum link, a redemption-code link and account
 * buttons. The constructor creates the four day labels once and wires each permission label
 * through two dictionaries, one mapping it to a days query and one to a click handler. Each time
 * the control becomes visible, RefreshMainBoard clears and rebuilds the whole panel from
 * NewProtocol.CurrentToken, adding a permission row only when the passport grants it, and reusing
 * the same label instances. A label that becomes visible runs its query asynchronously and
 * rewrites its own text and highlight. Purchase handlers open a window and then close the nearest
 * Popup ancestor.
 */
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Common;
using Weldalio.CompositeControl;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Weldalio.Sdk.AiTopBottom;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Product.Voyager
{
    /// <summary>
    /// Holds one persistent StackPanel and four persistent day labels, while the rows around them
    /// are recreated on every show.
    /// </summary>
    public class UserInfoCenterPopuoControl : UserControl
    {
        public UserInfoCenterPopuoControl()
        {
            // Must run before the dictionaries below are built, because the labels are their keys
            // and a Dictionary throws on a null key.
            InitLables();
            var border = new Border();
            // _mainPanel is created by its field initializer, so it already exists before this
            // constructor body runs.
            _mainPanel.SetResourceReference(BackgroundProperty, BrushKeys.F2);
            border.Child = _mainPanel;
            border.BorderThickness = new Thickness(1);
            border.SetResourceReference(BorderBrushProperty, BrushKeys.L3);
            Content = border;
            // Clicks on the Level2 label go straight to ActiveLevel2, which compares the sender to
            // this label to pick the renewal branch.
            _level2LeftDaysLabel.MouseDown += ActiveLevel2;
            //绑定所有需要查询剩余天数权限
            _labelQueryLeftDaysDic = new Dictionary<HighLightTextBlock, Action>()
            {
                {_aiTopBottomLabel, QueryAiTopBottomLeftDays},
                {_mainCapitalLabel, QueryMainCapitalLeftDays},
                {_magicWavelLabel, QueryMagicWaveLeftDays}
            };
            // Both dictionaries are keyed by label instance, and InitBinding looks handlers up by
            // that same instance when an event fires.
            _labelToMouseDownHandlerDic = new Dictionary<HighLightTextBlock, Action<object, MouseButtonEventArgs>>()
            {
                {_aiTopBottomLabel, ActiveAiTopBottom},
                {_mainCapitalLabel, ActiveMainCapital},
                {_magicWavelLabel, ActiveMagicWave},
            };
            // Handlers are attached once per control; rebuilds reuse these labels, so no rebuild
            // adds a second MouseDown or IsVisibleChanged handler.
            InitBinding(_aiTopBottomLabel);
            InitBinding(_mainCapitalLabel);
            InitBinding(_magicWavelLabel);

            // Rebuilding on every show makes the account name and permission rows follow the
            // current token; hiding the control does nothing.
            IsVisibleChanged += (_, e) =>
            {
                // NewValue is a boxed bool, so Equals(true) compares by value.
                if (e.NewValue.Equals(true))
                {
                    RefreshMainBoard();
                }
            };
        }

        /// <summary>
        ///     绑定查询剩余天数和单击链接打开事件
        /// </summary>
        /// <param name="label"></param>
        private void InitBinding(HighLightTextBlock label)
        {
            // The handler is resolved at click time, so a label passed here must be a key in
            // _labelToMouseDownHandlerDic or the lookup throws KeyNotFoundException.
            label.MouseDown += (sender, e) =>
            {
                _labelToMouseDownHandlerDic[label].Invoke(sender, e);
            };
            label.IsVisibleChanged += (sender, e) =>
            {
                // Only the transition to visible queries. A label sitting in a row that
                // RefreshMainBoard did not add never becomes visible, so its permission is never
                // queried.
                if ((bool) e.NewValue == false)
                {
                    //窗体关闭
                    return;
                }

                //窗体打开:查询访问状态
                _labelQueryLeftDaysDic[label].Invoke();
            };
        }

        private void InitLables()
        {
            _level2LeftDaysLabel = CreateTipLabel();
            _aiTopBottomLabel = CreateTipLabel();
            _mainCapitalLabel = CreateTipLabel();
            _magicWavelLabel = CreateTipLabel();
            _level2LeftDaysLabel.SetFontSizeKey(FontKeys.Smaller);
            _aiTopBottomLabel.SetFontSizeKey(FontKeys.Smaller);
            _mainCapitalLabel.SetFontSizeKey(FontKeys.Smaller);
            _magicWavelLabel.SetFontSizeKey(FontKeys.Smaller);
        }

        /// <summary>
        /// Every label starts as "remaining -- days", the same text the query methods fall back to
        /// when no day count is available.
        /// </summary>
        private static HighLightTextBlock CreateTipLabel()
        {
            // FindResource throws when a key is absent; the as-casts give null when the resource
            // is not a Brush.
            return new HighLightTextBlock
            {
                Text = "剩余--天",
                Cursor = Cursors.Hand,
                UseSingleHighLightColor = true,
                SingleHighLightColor = Application.Current.FindResource(BrushKeys.DataRise) as Brush,
                Foreground = Application.Current.FindResource(BrushKeys.C3) as Brush,
                VerticalAlignment = VerticalAlignment.Top
            };
        }

        private void RefreshMainBoard()
        {
            // Clearing removes the old rows from _mainPanel, but the reused day labels stay inside
            // those detached rows until SafeAddPanelChild moves them.
            _mainPanel.Children.Clear();
            // A new avatar border is built on every rebuild, so the avatar image is fetched again
            // each time the popup is shown.
            var imagePanel = new Border
            {
                Height = 50,
                Width = 50,
                Clip = new EllipseGeometry(new Point(25, 25), 25, 25), //圆形头像
                Margin = new Thickness(0, 16, 0, 5),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // The image is requested only once the border is loaded, and it is set as the child
            // when the await completes.
            imagePanel.Loaded += async (sender, args) =>
            {
                var image = await Level2SettinHome.MakeCurrentUserAvatarImage(50);
                image.Height = 50;
                image.Width = 50;
                imagePanel.Child = image;
            };
            _mainPanel.Children.Add(imagePanel);

            //账号
            var name = new Label
            {
                Content = new TextBlock
                {
                    Text = NewProtocol.CurrentToken.Info.Account
                },
                Padding = new Thickness(0, 0, 0, 2), //相对与顶边
                HorizontalAlignment = HorizontalAlignment.Center
            };
            name.SetFontSizeKey(FontKeys.Normal);
            name.SetForegroundKey(BrushKeys.C2);
            _mainPanel.Children.Add(name);
            var seperator = CreateSeperator();
            _mainPanel.Children.Add(seperator);
            //Level2信息
            var isGuest = NewProtocol.CurrentToken.IsGuest;
            // Guests skip the whole permission block, including its closing separator, and get the
            // registration bar at the bottom instead.
            if (!isGuest) // 访客不显示
            {
                //GMS-Authv2-sidebitmask 权限;If passport.IsLevel2
                if (NewProtocol.CurrentToken.AuthPassport.IsLevel2())
                    _mainPanel.Children.Add(GetLevel2LeftDaysInfo());
                else
                    _mainPanel.Children.Add(GetLevel1InfoBar());
                //其他数据的权限（AI分时顶底 ， 主力密码， 神奇电波）
                if (NewProtocol.CurrentToken.AuthPassport.IsAITopBottom())
                    _mainPanel.Children.Add(GetPermissionRemainTimeInfo("AI分时顶底", _aiTopBottomLabel));
                // Each permission check is independent, so zero to three permission rows can
                // appear under the Level2 row.
                if (NewProtocol.CurrentToken.AuthPassport.IsMainCapital())
                    _mainPanel.Children.Add(GetPermissionRemainTimeInfo("主力密码", _mainCapitalLabel));
                if (NewProtocol.CurrentToken.AuthPassport.IsMagicWave())
                    _mainPanel.Children.Add(GetPermissionRemainTimeInfo("神奇电波", _magicWavelLabel));
                _mainPanel.Children.Add(CreateSeperator()); // 现在第2段有间隔线
            }

            _mainPanel.Children.Add(MakeUserQuanziItem("圈子论坛"));
            _mainPanel.Children.Add(CreateSeperator());
            _mainPanel.Children.Add(MakeCDKeyItem());
            _mainPanel.Children.Add(CreateSeperator());

            // The bottom bar depends on the same isGuest flag as the permission block.
            _mainPanel.Children.Add(isGuest ? MakeNewCustomerBar() : MakeNormalCustomerbar());
        }

        /// <summary>
        /// Same 142-wide row as the other rows, so labels and buttons line up in one column.
        /// </summary>
        private DockPanel GetLevel1InfoBar()
        {
            var dockPanel = new DockPanel
            {
                Width = 142,
                LastChildFill = false,
                Height = 24
            };
            var tipLabel = new Label
            {
                Content = "level2权限",
                VerticalAlignment = VerticalAlignment.Top,
                Padding = new Thickness(0, 2, 0, 0)
            };
            tipLabel.SetFontSizeKey(FontKeys.Smaller);
            // The Level2 label's alignment and dock are changed here although this row only adds
            // tipLabel and the button.
            _level2LeftDaysLabel.VerticalAlignment = VerticalAlignment.Bottom;
            DockPanel.SetDock(_level2LeftDaysLabel, Dock.Right);
            dockPanel.Children.Add(tipLabel);
            var purchaseBtn = new WeldalioPrimaryButton
            {
                Content = "立即购买"
            };
            purchaseBtn.SetForegroundKey(BrushKeys.C1);
            // A click arrives with the button as sender, so ActiveLevel2 takes its branch for
            // users without the permission.
            purchaseBtn.Click += ActiveLevel2;
            dockPanel.AddChild(purchaseBtn, Dock.Right);
            return dockPanel;
        }

        /// <summary>
        /// Runs as fire-and-forget from Level2LeftDaysLabel_IsVisibleChanged, so the label updates
        /// whenever the request and parse finish.
        /// </summary>
        private async void DoLevel2LeftDaysInfo()
        {
            //搜罗cookie
            var cookie = CookieManager.GetOfficialSiteCookie();
            // An empty cached cookie is replaced by a forced fetch before the request.
            if (string.IsNullOrEmpty(cookie))
            {
                cookie = await CookieManager.ForceGetCookie();
            }

            var resultString = await Globals.HttpGetStringAsync("https://sp.vendor.example/ca/userpro/getleftdays/sid/36/", cookie);
            // Parse failures or a missing result, leftDays or leftDate property throw before the
            // label is touched and are swallowed here, so the label keeps its previous text.
            try
            {
                using var jsonDocument = System.Text.Json.JsonDocument.Parse(resultString);
                var root = jsonDocument.RootElement;
                var result = root.GetProperty("result");
                var leftDaysJsonObj = result.GetProperty("leftDays");
                var leftDateJsonObj = result.GetProperty("leftDate");
                var leftDays = leftDaysJsonObj.ToString();
                // For example, leftDays 30 gives "remaining 30 days" with "30" highlighted.
                var leftDaysStr = "剩余" + leftDays + "天";
                _level2LeftDaysLabel.FullText = leftDaysStr;
                _level2LeftDaysLabel.HighLightTexts = new List<string> { leftDays };

                var endTime = leftDateJsonObj.ToString();
                // double.TryParse writes 0 into UserInfoCenter.leftDays when the text is not
                // numeric, and that value is then copied to Level2SettinHome.LeftDays.
                double.TryParse(leftDays, out UserInfoCenter.leftDays);
                Level2SettinHome.LeftDays = UserInfoCenter.leftDays;
                #region Level2ExpireTipsService 获取服务更新购买后剩余时间
                // ParseExact needs the exact pattern with its spaces. A mismatch throws
                // FormatException into the catch below, after the label and the day counts have
                // already been updated.
                UserInfoCenter.EndTime = DateTime.ParseExact(endTime, "yyyy - MM - dd", System.Globalization.CultureInfo.CurrentCulture);
                #endregion

            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Builds the row for Level2 holders and places the shared Level2 label inside it on its
        /// right.
        /// </summary>
        private DockPanel GetLevel2LeftDaysInfo()
        {
            var dockPanel = new DockPanel
            {
                Width = 142,
                LastChildFill = false,
                Height = 22
            };

            var tipLabel = new Label
            {
                Content = "level2权限",
                VerticalAlignment = VerticalAlignment.Top,
                Padding = ThickNessHelper.zero
            };
            tipLabel.SetFontSizeKey(FontKeys.Smaller);
            _level2LeftDaysLabel.VerticalAlignment = VerticalAlignment.Top;
            DockPanel.SetDock(_level2LeftDaysLabel, Dock.Right);
            dockPanel.Children.Add(tipLabel);
            // On later rebuilds the label still sits in the previous row's DockPanel, so it has to
            // be detached before it is added here.
            SafeAddPanelChild(dockPanel, _level2LeftDaysLabel);
            //单独查询
            _level2LeftDaysLabel.IsVisibleChanged -= Level2LeftDaysLabel_IsVisibleChanged;
            _level2LeftDaysLabel.IsVisibleChanged += Level2LeftDaysLabel_IsVisibleChanged;

            return dockPanel;
        }

        /// <summary>
        /// Queries the Level2 days each time the label becomes visible, which happens whenever the
        /// popup opens for a Level2 holder.
        /// </summary>
        private void Level2LeftDaysLabel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool) e.NewValue == false)
            {
                //窗体关闭
                return;
            }
            //窗体打开:查询访问状态
            DoLevel2LeftDaysInfo();
        }
        /// <summary>
        ///     跳转Level2购买界面
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void ActiveLevel2(object obj, RoutedEventArgs e)
        {
            // A click on the day label takes the renewal link and the "has permission" action
            // tags. Any other sender, such as the buy button, takes the purchase link and the "no
            // permission" tags.
            if (_level2LeftDaysLabel != null && obj == _level2LeftDaysLabel)
            {
                WindowsService.OpenWebWindow(
                    "http://activity.vendor.example/acmake/cache/2018.html?enter_sign=pc_weldalio_level2_grzxxufei",
                    Languages.GetCurrentLanguageText("Level2云端版", false, false));
                WeldalioBratenor.Current.SendActionNew(25028, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] {"全局", "账户设置", "L2购买", "有权限" });
            }
            else
            {
                WindowsService.OpenWebWindow(
                    "http://activity.vendor.example/acmake/cache/2018.html?enter_sign=pc_weldalio_level2_grzxgoumai",
                    Languages.GetCurrentLanguageText("Level2云端版", false, false));
                WeldalioBratenor.Current.SendActionNew(25028, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] {"全局", "账户设置", "L2购买", "无权限" });
            }

            // Closes the popup hosting this control after the web window opens; if no Popup
            // ancestor is found, nothing is closed.
            var popup = this.GetNearestLogicalParentWithType<Popup>();
            if (popup != null) popup.IsOpen = false;
        }

        /// <summary>
        /// Shared by the three permission rows; the passed label is one of the persistent labels,
        /// so it is moved out of any earlier row first.
        /// </summary>
        private DockPanel GetPermissionRemainTimeInfo(string permissionName, HighLightTextBlock remainTimeLabel)
        {
            var dockPanel = new DockPanel
            {
                Width = 142,
                LastChildFill = false,
                Height = 22
            };
            var tipLabel = new Label
            {
                Content = permissionName,
                VerticalAlignment = VerticalAlignment.Top,
                Padding = ThickNessHelper.zero
            };
            tipLabel.SetFontSizeKey(FontKeys.Smaller);
            DockPanel.SetDock(remainTimeLabel, Dock.Right);
            dockPanel.Children.Add(tipLabel);
            SafeAddPanelChild(dockPanel, remainTimeLabel);
            return dockPanel;
        }

        /// <summary>
        /// 查询剩余天数
        /// </summary>
        private async void QueryAiTopBottomLeftDays()
        {
            // A null or non-positive count shows the "--" placeholder. For example, 12 gives
            // "remaining 12 days" with "12" highlighted.
            int? aiTopBottomLeftDays = await UserInfoCenter.AiTopBottomLeftDays();
            if (!aiTopBottomLeftDays.HasValue || (aiTopBottomLeftDays <= 0))
            {
                _aiTopBottomLabel.FullText = "剩余--天";
                _aiTopBottomLabel.HighLightTexts = new List<string> { "--" };
            }
            else
            {
                string aiTopBottomStr = $"剩余{aiTopBottomLeftDays}天";
                _aiTopBottomLabel.FullText = aiTopBottomStr;
                _aiTopBottomLabel.HighLightTexts = new List<string> { aiTopBottomLeftDays.ToString() };
            }
        }
        private async void QueryMainCapitalLeftDays()
        {
            int? mainCapitalLeftDays = await UserInfoCenter.MainCapitalLeftDays();
            // Same rule as the AI query: null or zero and below show "--", any positive count is
            // shown and highlighted.
            if (!mainCapitalLeftDays.HasValue || (mainCapitalLeftDays <= 0))
            {
                _mainCapitalLabel.FullText = "剩余--天";
                _mainCapitalLabel.HighLightTexts = new List<string> { "--" };
            }
            else
            {
                string mainCapitalStr = $"剩余{mainCapitalLeftDays}天";
                _mainCapitalLabel.FullText = mainCapitalStr;
                _mainCapitalLabel.HighLightTexts = new List<string> { mainCapitalLeftDays.ToString() };
            }
        }
        private async void QueryMagicWaveLeftDays()
        {
            int? magicWaveLeftDays = await UserInfoCenter.MagicWaveLeftDays();
            // Same rule again for the third permission, writing only to _magicWavelLabel.
            if (!magicWaveLeftDays.HasValue || (magicWaveLeftDays <= 0))
            {
                _magicWavelLabel.FullText = "剩余--天";
                _magicWavelLabel.HighLightTexts = new List<string> { "--" };
            }
            else
            {
                string magicWaveStr = $"剩余{magicWaveLeftDays}天";
                _magicWavelLabel.FullText = magicWaveStr;
                _magicWavelLabel.HighLightTexts = new List<string> { magicWaveLeftDays.ToString() };
            }
        }
        /// <summary>
        ///     点击跳转购买AI分时顶底
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActiveAiTopBottom(object sender, MouseButtonEventArgs e)
        {
            // Records the click through SendActionNew with its action tags before opening the
            // purchase view.
            WeldalioBratenor.Current.SendActionNew(24871, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] {"全局", "账户设置", "AI分时顶底购买" });
            //打开购买窗口
            AiTopBottom.ShowDetailsWindow(false);
            //关闭主窗口
            var popup = this.GetNearestLogicalParentWithType<Popup>();
            if (popup != null) popup.IsOpen = false;
        }
        /// <summary>
        ///     点击跳转购买主力密码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActiveMainCapital(object sender, MouseButtonEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(24996, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] {"全局", "账户设置", "主力密码购买" });
            // Opens the purchase window and then closes the popup the same way as the other
            // purchase handlers.
            MainCapital.ShowPurchaseWindow(true);
            //关闭主窗口
            var popup = this.GetNearestLogicalParentWithType<Popup>();
            if (popup != null) popup.IsOpen = false;
        }
        /// <summary>
        ///     点击跳转购买神奇电波
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActiveMagicWave(object sender, MouseButtonEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25331, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] {"全局", "账户设置", "神奇电波", "购买页" });
            // Its action tags add a page level under the permission name, unlike the other two
            // purchase handlers.
            MagicWave.ShowPurchaseWindow(true);
            //关闭主窗口
            var popup = this.GetNearestLogicalParentWithType<Popup>();
            if (popup != null) popup.IsOpen = false;
        }

        /// <summary>
        /// Guest bar: the left button, labelled for quick registration, calls Helpers.wechart_reg;
        /// the right button, labelled switch account, calls ChangeLogginCustomer.
        /// </summary>
        private DockPanel MakeNewCustomerBar()
        {
            var dockPanel = new DockPanel
            {
                Width = 142,
                LastChildFill = false
            };
            var switchAccount = new WeldalioPrimaryButton
            {
                Size = WidgetSize.Full,
                Content = "快速注册",
                Padding = new Thickness(0, 0, 0, 0)
            };
            switchAccount.Click += (sender, e)=>
            {
                Helpers.wechart_reg();
            };
            dockPanel.Children.Add(switchAccount);

            var registerUser = new WeldalioPrimaryButton
            {
                Size = WidgetSize.Full,
                Content = "切换账号",
                Padding = new Thickness(0, 0, 0, 0)
            };
            registerUser.Click += ChangeLogginCustomer;
            // Added after the first button and docked right; with LastChildFill false neither
            // button stretches to fill the gap.
            dockPanel.AddChild(registerUser, Dock.Right);
            dockPanel.Margin = new Thickness(0, 4, 0, 12);
            return dockPanel;
        }

        /// <summary>
        /// Bar for signed-in non-guests, with permission refresh on the left and account switching
        /// on the right.
        /// </summary>
        private DockPanel MakeNormalCustomerbar()
        {
            var dockPanel = new DockPanel
            {
                Width = 142,
                LastChildFill = false
            };
            var updatePermission = new WeldalioSecondaryButton
            {
                Content = "权限更新",
                Size = WidgetSize.Full,
                Padding = new Thickness(0, 0, 0, 0)
            };
            updatePermission.Click += (_, _) =>
            {
                // Records the click before opening the Level2 service dialog.
                WeldalioBratenor.Current.SendActionAnywhere(25031, PageNames.GlobalPage, BratenorInputDevice.ClickButton, BratenorUserInput.NoneInput, BratenorBurying.None, "L2权限更新", "账户设置");
                UserInfoCenter.ShowLevel2ServiceDialog();
            };

            var exitUser = new WeldalioSecondaryButton
            {
                Content = "切换账号",
                Size = WidgetSize.Full,
                Padding = new Thickness(0, 0, 0, 0)
            };
            exitUser.Click += ChangeLogginCustomer;
            // The switch button is docked right before the update button is added with the default
            // left dock.
            dockPanel.AddChild(exitUser, Dock.Right);
            dockPanel.Margin = new Thickness(0, 4, 0, 12);
            dockPanel.Children.Add(updatePermission);
            return dockPanel;
        }

        /// <summary>
        ///     退出账号
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        public static void ChangeLogginCustomer(object obj, RoutedEventArgs e)
        {
            // Two-button confirmation; the message asks whether to log out and sign in with
            // another account.
            var notifyBox = new NotifyBox
            {
                Mode = Weldalio.Sdk.NotifyType.TwoButton,
                MessageContent = {Text = "您确定要退出，更换其他账号登录吗?"}
            };
            notifyBox.MessageTitle.Visibility = Visibility.Collapsed;
            notifyBox.RightButton.SetContentKey("Common.DialogCancel");
            // Loaded from the application base directory, so the file must ship beside the
            // executable.
            var image = GetResImage("res/warning_normal.png");
            notifyBox.ImageLabel.Content = image;
            // Modal 310 by 140 window centred on the main window; ShowInTaskbar is then turned off
            // so it gets no taskbar entry.
            var notifyWindow = notifyBox.MakeNotifyWindow(notifyBox, 310, 140, WindowStartupLocation.CenterOwner,
                Application.Current.MainWindow, "提示");
            notifyWindow.ShowInTaskbar = false;
            // A null dialog result counts as cancel, so only an explicit true goes on to the
            // restart.
            if (!(notifyWindow.ShowDialog() ?? false))
            {
                return;
            }

            WeldalioBratenor.Current.SendActionAnywhere(25071, PageNames.GlobalPage, BratenorInputDevice.ClickButton, BratenorUserInput.NoneInput, BratenorBurying.None, "切换账号");
            // Account switching is carried out through a restart request rather than in place.
            AppHelpers.NotifyRestart(false);
        }

        /// <summary>
        /// 创建兑换码item
        /// </summary>
        /// <returns></returns>
        private static DockPanel MakeCDKeyItem()
        {
            // Static because it touches no instance state; it builds a fresh row each time it is
            // called.
            WeldalioIcon icon = new WeldalioIcon("DrawingGroup.CDkey")
            {
                IsEnableHoverChange = false,
                Width = 12,
                Height = 10,
                Margin = new Thickness(2, 3, 0, 0),
            };

            DockPanel dockpanle = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Center,
                LastChildFill = true,
                Width = 142,
                Height = 23,
            };

            StackPanel stackPanel = new StackPanel() 
            { 
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
            };

            Border iconBorder = new Border()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Height = 16,
                Width = 16,
                Margin = new Thickness(5, 0, 15, 0),
                CornerRadius = new CornerRadius(5),
                Child = icon,
            };

            Label label = new Label()
            {
                Padding = ThickNessHelper.zero,
                VerticalContentAlignment = VerticalAlignment.Center,
                Content = new TextBlock().set_ui_text("Redemption.RedeemCode")
            };

            stackPanel.Children.Add(iconBorder);
            stackPanel.Children.Add(label);

            dockpanle.Children.Add(stackPanel);

            // A click opens the redemption handler first and then records the action.
            dockpanle.MouseDown += (sender, e) => 
            {
                RedemptionWinodw.RedeemBtnClickHandle();

                WeldalioBratenor.Current.SendActionNew(25136, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "全局", "账户设置", "兑换码" });
            };
            // MouseEnter and MouseLeave swap the background between resource keys so the row
            // highlights on hover.
            dockpanle.MouseEnter += (sender, e) =>
            {
                dockpanle.SetResourceReference(BackgroundProperty, BrushKeys.T3);
            };
            dockpanle.MouseLeave += (sender, e) =>
            {
                dockpanle.SetResourceReference(BackgroundProperty, BrushKeys.Transparent);
            };
            return dockpanle;
        }

        /// <summary>
        /// 创建圈子论坛item
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        private DockPanel MakeUserQuanziItem(string header)
        {
            // Unlike the redemption icon, this icon keeps its default size.
            WeldalioIcon icon = new WeldalioIcon("DrawingGroup.Quanzi")
            {
                IsEnableHoverChange = false,
            };

            DockPanel dockpanle = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Center,
                LastChildFill = true,
                Width = 142,
                Height = 23,
            };

            StackPanel stackPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
            };

            Border iconBorder = new Border()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Height = 16,
                Width= 16,
                Margin = new Thickness(5, 0, 15, 0),
                CornerRadius = new CornerRadius(5),
                Child = icon,
            };

            Label itemHeader = new Label()
            {
                Content = new TextBlock() 
                {
                    Text = header
                },
                Padding = ThickNessHelper.zero,
                VerticalContentAlignment = VerticalAlignment.Center,
            };

            stackPanel.Children.Add(iconBorder);
            stackPanel.Children.Add(itemHeader);

            WeldalioIcon rightArrow = new WeldalioIcon("DrawingGroup.RightArrow") 
            { 
                IsEnableHoverChange = false, 
                SizePattern = IconSizePattern.Normal,
                VerticalAlignment = VerticalAlignment.Center,
            };

            // The arrow is added first and docked right, so the stack panel, as last child with
            // LastChildFill true, fills the rest of the row.
            dockpanle.AddChild(rightArrow, Dock.Right);
            dockpanle.Children.Add(stackPanel);

            dockpanle.MouseDown += (sender, e) =>
            {
                // Opens the forum link outside the app, then records the click.
                ExplorerHelper.OpenHttp($"http://t.vendor.example/circle/11889/");
                WeldalioBratenor.Current.SendActionAnywhere(25077, PageNames.GlobalPage, BratenorInputDevice.ClickButton, BratenorUserInput.NoneInput, BratenorBurying.None, "圈子", "账户设置");
            };
            dockpanle.MouseEnter += (sender, e) =>
            {
                dockpanle.SetResourceReference(BackgroundProperty, BrushKeys.T3);
            };
            dockpanle.MouseLeave += (sender, e) =>
            {
                dockpanle.SetResourceReference(BackgroundProperty, BrushKeys.Transparent);
            };
            return dockpanle;
        }

        /// <summary>
        ///     取得资源图片
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Image GetResImage(string path)
        {
            // Joins BaseDirectory and the relative path as plain strings, so path should not start
            // with a separator.
            var img = new Image
            {
                Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + path))
            };
            return img;
        }

        /// <summary>
        ///     使用系统提供的分割
        /// </summary>
        /// <returns></returns>
        private Separator CreateSeperator()
        {
            // Every separator is a new instance because one element can sit in only one panel; its
            // 142 width matches the rows.
            var sep = new Separator
            {
                Height = 1,
                Width = 142,
                Margin = new Thickness(0, 5, 0, 5),
            };
            sep.SetResourceReference(BackgroundProperty, BrushKeys.F3);
            sep.HorizontalAlignment = HorizontalAlignment.Center;
            return sep;
        }

        /// <summary>
        /// 安全添加子控件到某一个面板中：保证1个控件只在一个面板里面
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="child"></param>
        private static void SafeAddPanelChild(Panel panel, UIElement child)
        {
            // A WPF element can have only one logical parent, and adding it to a second panel
            // throws InvalidOperationException, so it is first removed from its old panel.
            if (child is FrameworkElement fe && fe.Parent != null)
            {
                //把它从老的地方撕下来
                if (fe.Parent is Panel oldParentPanel)
                {
                    // Only Panel parents are handled; a child under any other kind of parent is
                    // left attached and the Add below would throw.
                    oldParentPanel.Children.Remove(child);
                }
            }

            panel.Children.Add(child);
        }

        #region private val defines
        /// <summary>
        /// Created once and kept for the control's lifetime; RefreshMainBoard only replaces its
        /// children.
        /// </summary>
        private StackPanel _mainPanel = new StackPanel() { Orientation = Orientation.Vertical };
        /// <summary>
        /// The four labels are created once in InitLables and are moved between rebuilt rows rather
        /// than recreated.
        /// </summary>
        private HighLightTextBlock _level2LeftDaysLabel;
        private HighLightTextBlock _aiTopBottomLabel;
        private HighLightTextBlock _mainCapitalLabel;
        private HighLightTextBlock _magicWavelLabel;
        /// <summary>
        /// Maps each permission label to its days query, run when that label becomes visible.
        /// </summary>
        private Dictionary<HighLightTextBlock, Action> _labelQueryLeftDaysDic;
        /// <summary>
        /// Maps each permission label to its purchase handler, run from the MouseDown wired in
        /// InitBinding.
        /// </summary>
        private Dictionary<HighLightTextBlock, Action<object, MouseButtonEventArgs>> _labelToMouseDownHandlerDic;
        #endregion
    }
}
