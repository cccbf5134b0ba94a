/*
 * Builds a clickable promotion strip captioned as a Level-2 feature: an icon, a caption and a
 * yellow label acting as a button, all inside one outer label whose left click drives the flow.
 * Guests get a registration message box. Otherwise the button's Tag picks the action. It either
 * opens the app-access window around a SuperTransBuilder, which receives the accepted security and
 * reads IsFuture, or it opens an advertised Level-2 URL. Either path then sends a usage-tracking
 * action.
 */
using Weldalio.Sdk.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using System.Windows.Media;
using Weldalio.UI.Controls;
using Weldalio.Common;


namespace Weldalio.Sdk
{
    public class OperationDisplay : UserControl
    {
        private bool is_future = false;
        /// <summary>
        /// The outer label's Content is the DockPanel built in the constructor. Its left-click
        /// handler serves the whole strip, because clicks on btn_click bubble up to it.
        /// </summary>
        private Label lb_super = new Label()
        {
            Foreground = Brushes.White,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Center,
        };
        /// <summary>
        /// This label is styled as a button. The access callback in httpclick rewrites its text,
        /// and its Tag selects the branch taken on click.
        /// </summary>
        private Label btn_click = new Label()
        {
            Margin = new Thickness(12, 0, 0, 0),
            Content = "免费试用",
            Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF000")),
            BorderThickness = ThickNessHelper.zero,
            Padding = new Thickness(7,0,7,0)
        };
        private SuperTransBuilder superTrans = new SuperTransBuilder();

        public Security security
        {
            get
            {
                return this._security;
            }
            set
            {
                // Null or bad securities are ignored, so the last accepted one stays, starting
                // from Security.BadSecurity; only accepted values reach superTrans.
                if (Security.IsNullOrBad(value))
                    return;

                this._security = value;
                this.superTrans.security = value;
            }
        }
        private Security _security = Security.BadSecurity;
        public bool IsFuture
        {
            get
            {
                return this.is_future;
            }
            set
            {
                this.is_future = value;
            }
        }

        /// <summary>
        /// Both parameters are ignored, and the click handler passes nulls.
        /// </summary>
        private void httpclick(object s, MouseButtonEventArgs _)
        {
            // The access window calls this with the user's access state. Null shows the activate
            // text and IsAccessable shows the free-trial text. The other listed states show the
            // activate text, and any unlisted state leaves the label as it was.
            Action<UserAppAccess> show_button = (UserAppAccess app) => {
                #region show_button
                if (app == null)
                {
                    this.btn_click.Content = "开通使用";
                    return;
                }

                switch (app.AppAccessType)
                {
                    // 匹配获取权限状态
                    case Weldalio.Common.AppAccessType.IsAccessable:
                        this.btn_click.Content = "免费试用";
                        break;
                    case Weldalio.Common.AppAccessType.UsedOutTimes:
                    case Weldalio.Common.AppAccessType.IsExpired:
                    case Weldalio.Common.AppAccessType.NoPermission:
                    case Weldalio.Common.AppAccessType.Default:
                        this.btn_click.Content = "开通使用";
                        break;
                    default:
                        break;
                }
                #endregion
            };
            var operation_window = new OperationAccessWindowContent(superTrans, "supertrans", show_button);
            
            // IsFuture chooses the access-window key, so it must be set before the strip is
            // clicked.
            if(!this.IsFuture)
                operation_window.CreateAppAccessWindow("Common.SuperTrans").Show();
            else
                operation_window.CreateAppAccessWindow("Common.SuperTransFuture").Show();

            // Build runs after the window is shown and uses whichever security was last accepted.
            this.superTrans.Build();
        }

        public OperationDisplay()
        {
            this.Padding = ThickNessHelper.zero;

            Border operation_display_border = new Border() { CornerRadius = new CornerRadius(2) };
            DockPanel lb_super_content = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                LastChildFill = false
            };
            this.lb_super.Content = lb_super_content;
            // Children docked left line up in the order added: icon, caption, then the bordered
            // button added after the click handler.
            lb_super_content.AddChild(new WeldalioIconConst("DrawingGroup.\u0087OperationL2") { Width = 16, Height = 12 }, Dock.Left);
            lb_super_content.AddChild(new TextBlock()
            {
                Margin = new Thickness(7, 0, 0, 0),
                Text = "Level-2超级资金",
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            }, Dock.Left);
            btn_click.SetForegroundKey("PalleteBrush.0");
            
            operation_display_border.Child = btn_click;
            btn_click.Tag = "use";
            lb_super.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                // Guests only see the message box; no window opens and no tracking action is sent.
                if (NewProtocol.CurrentToken.IsGuest)
                {
                    Helpers.ShowGuestUserMessageBox(new List<string> { "尊敬的用户：", "    您好，同花顺小秘提醒您正式注册登录之后可获得更多看盘特权，提升看盘体验\r\n", "用户特权：",
                        "1.毫秒级的行情数据传输速度","2.同花顺深一度特色指标牛熊线、神奇九转等", "3.新增核心功能抢先体验。","......"}, 518, 516);
                    return;
                }
                // The constructor sets Tag to "use"; the value "l2" takes the advertised-URL
                // branch instead.
                if (btn_click.Tag.Equals("use"))
                {
                    
                    this.httpclick(null, null);

                    WeldalioBratenor.Current.SendActionInPage(24838, BratenorInputDevice.mouse,
                                      BratenorUserInput.click,
                                      BratenorBurying.action,
                                      "超级资金运营");
                }
                else if (btn_click.Tag.Equals("l2"))
                {
                    string iwen_wencaijiangshe_url = AdRequester.GetInstance().get_l2_url();
                    AdRequester.show_operation_window("Operation.Supertrans", iwen_wencaijiangshe_url);

                    WeldalioBratenor.Current.SendActionInPage(24868, BratenorInputDevice.mouse,
                                        BratenorUserInput.click,
                                        BratenorBurying.action,
                                        "level2介绍",
                                        "超级资金运营");
                }
            };
            lb_super_content.AddChild(operation_display_border, Dock.Left);

            // WPF applies Cursor only while the pointer is over the element, so no reset on
            // MouseLeave is needed.
            this.lb_super.MouseEnter += (object se, MouseEventArgs _) =>
            {
                this.lb_super.Cursor = Cursors.Hand;
            };

            this.lb_super.SetBackgroundKey("PalleteBrush.0");
            this.Content = this.lb_super;
        }

    }
}
