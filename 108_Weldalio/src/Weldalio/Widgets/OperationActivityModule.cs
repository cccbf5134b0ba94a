/*
 * Shows a colored promotional strip: an icon, a caption, a clickable action label, and a close
 * icon that appears while the mouse is over the strip. OperationActivityModule only reports the
 * widget key and creates OperationActivityDisplayWidget, which builds its whole visual tree in the
 * constructor. Clicking the action label follows one of two branches chosen by the label's Tag:
 * one opens an access window and builds the shared SuperTransBuilder, the other opens an external
 * page. When the guest-mode config is on and the user is a guest, a message box is shown instead.
 * Visibility is decided when the data feed starts, and the Security setter forwards good
 * securities to the builder.
 */
using SuperTransBuilder = Weldalio.Common.SuperTransBuilder;
using Weldalio.Common;
using AppAccessType = Weldalio.Common.AppAccessType;
using Weldalio.Util;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Widgets.Abstractions;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Level-2超级资金运营控件
    /// </summary>
    public class OperationActivityModule : ViewableModule
    { 
        public override string WidgetKey
        {
            get { return WidgetKeys.OperationActivity; }
        }

        public override Widget CreateWidget()
        {
            return new OperationActivityDisplayWidget(this);
        }
    }
    public class OperationActivityDisplayWidget : Widget, ISecuritySettable
    {
        /// <summary>
        /// Root panel, assigned to Child at the end of the constructor. It uses the same background
        /// color as lb_super.
        /// </summary>
        DockPanel mian_panel = new DockPanel() {  Background = Factory.CreateFrozenSolidColorBrush((Color)ColorConverter.ConvertFromString("#97363B")) };


        public IOperationActivityConfigurable OperationActivityConfigure { get; set; }

   
        /// <summary>
        /// Its Content is replaced in the constructor by a DockPanel that holds the icon, the
        /// caption and the bordered action label.
        /// </summary>
        Label lb_super = new Label
        {
            Foreground = Brushes.White,
            Background = Factory.CreateFrozenSolidColorBrush((Color) ColorConverter.ConvertFromString("#97363B")),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Padding=new Thickness(22,0,0,0)

        }; //活动1

        /// <summary>
        /// Acts as the clickable action. Its Tag selects the click branch, and its text is
        /// rewritten by the fill_btn callback in httpclick.
        /// </summary>
        Label btn_click = new Label
        {
            Margin = new Thickness(12, 0, 0, 0),
            Content = "免费试用",
            Foreground = Brushes.Black,
            Background = Factory.CreateFrozenSolidColorBrush((Color)ColorConverter.ConvertFromString("#FFB430")),
            BorderThickness = ThickNessHelper.zero,
            Padding=new Thickness(7,0,7,0),
        }; //活动1

        public OperationActivityDisplayWidget(ViewableModule parent_module) : base(parent_module)
        {
            this.Padding = ThickNessHelper.zero;

            Border border = new Border()
            {
                CornerRadius = new CornerRadius(2),
            };
            DockPanel d = new DockPanel()
            {
                LastChildFill = false,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // The casts that follow always succeed because Content has just been set to the
            // DockPanel d.
            lb_super.Content = d;
            (lb_super.Content as DockPanel).AddChild(new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.OperationL2") { Width = 16, Height = 12 });
            (lb_super.Content as DockPanel).AddChild(new TextBlock { Margin = new Thickness(7, 0, 0, 0), Text = "Level-2超级资金", VerticalAlignment = VerticalAlignment.Center }); ;
            // The action label sits inside a rounded border, and the border is added to d only
            // after the click handlers are wired.
            border.Child = btn_click;
            // Tag starts as "use", so a click opens the access window. The external-page branch
            // runs only if Tag is changed to "l2".
            btn_click.Tag = "use";
            btn_click.MouseEnter += (object sender, MouseEventArgs e) =>
            {
                btn_click.Cursor = Cursors.Hand;
            };
            btn_click.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                // The guest check runs before either branch. If guest mode is enabled and the
                // current token is a guest, the user sees a message box and no action runs.
                if(Helpers.GetSpecialConfig(Functions.GuestMode, true) && NewProtocol.CurrentToken.IsGuest)
                {
                    Helpers.ShowGuestUserMessageBox(518, 516, null);
                    return;
                }

                if (btn_click.Tag.Equals("use"))
                {
                    httpclick(null, null);
                    // The click is recorded with the page-action tracker after the access window
                    // has been requested.
                    WeldalioBratenor.Current.SendActionInPage(24838, BratenorInputDevice.Mouse, BratenorUserInput.ByClick, BratenorBurying.Automatic, "超级资金运营");   // 3.开通点击   
                    
                }
                else if (btn_click.Tag.Equals("l2"))
                {
                    ExplorerHelper.OpenHttp(Singleton<AdRequester>.GetInstance().get_l2_url());
                    WeldalioBratenor.Current.SendActionInPage(24868, BratenorInputDevice.Mouse, BratenorUserInput.ByClick, BratenorBurying.Automatic, "level2介绍", "超级资金运营");   // 7.查看详细
                    return;
                }

                return;
            };
            d.AddChild(border);

            // Hidden, rather than Collapsed, keeps the 12x12 slot reserved, so the strip does not
            // shift when the icon appears on hover.
            Label RemoveLab = new Label
            {
                Width = 12,
                Height = 12,
                Content = new WeldalioIcon("DrawingGroup.NotifDelete") { SizePattern = IconSizePattern.Small },
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right,
                Visibility = Visibility.Hidden
            };

            RemoveLab.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                // Collapses the whole widget, not just this label. Only a later SetVisible call
                // can make it visible again.
                Visibility = Visibility.Collapsed;
            };

            mian_panel.MouseEnter += (object sender, MouseEventArgs e) =>
            {
                RemoveLab.Visibility = Visibility.Visible;
            };
            mian_panel.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                RemoveLab.Visibility = Visibility.Hidden;
            };
            // RemoveLab is docked right first, so it takes the rightmost slot. lb_super is the
            // last child and fills the remaining width, because LastChildFill keeps its default.
            mian_panel.AddChild(RemoveLab, Dock.Right);

            mian_panel.AddChild(lb_super, Dock.Right);
            Child = mian_panel;
        }

        /// <summary>
        /// 超级资金运营运营控件初始化
        /// </summary>
        private void SetVisible()
        {
            // In debug mode the widget always shows. Otherwise it shows only when the OperationWeb
            // status is true and the ad requester allows "supertrans". For example, a true status
            // with that operation not visible gives Collapsed.
            if (NewProtocol.IsDebugMode)
            {
                Visibility = Visibility.Visible;
                return;
            }

            Visibility = (Singleton<OperationWeb>.GetInstance().Status && Singleton<AdRequester>.GetInstance().get_visiblity_by_opertion("supertrans")) ? Visibility.Visible : Visibility.Collapsed;         
        }


        /// <summary>
        /// One builder per widget. The Security setter keeps its security current, and httpclick
        /// hands it to the access window before calling Build.
        /// </summary>
        SuperTransBuilder superTrans = new SuperTransBuilder();

        #region ISecuritySettable 成员

        /// <summary>
        /// Starts as BadSecurity, so the getter never returns null before a good security arrives.
        /// </summary>
        private Security _security = Security.BadSecurity;

        public Security Security
        {
            get { return _security; }
            set
            {
                // Null or bad securities are ignored, so the last good security stays on the
                // builder and in _security.
                if (Security.IsNullOrBad(value))
                    return;
                _security = value;
                superTrans.security = value;
            }
        }

        #endregion
        /// <summary>
        /// Always reads false, and any assignment is discarded.
        /// </summary>
        public override bool isLogicSealMember { get => false; set { } }

        /// <summary>
        /// 超级资金运营窗口
        /// </summary>
        /// <param name="s"></param>
        /// <param name="__"></param>
        private void httpclick(Object s, MouseButtonEventArgs __)
        {
            // This callback is passed to the access window content and sets the label text from
            // the user's access type. A null access or None, Forever, Expired or Limited shows
            // "开通使用", Trail shows the initial "免费试用" text, and any other value leaves the text
            // unchanged.
            Action< UserAppAccess > fill_btn = (UserAppAccess app)=>
            {
                if (app == null)
                {
                    btn_click.Content = "开通使用";
                    return;
                }

                switch (app.AppAccessType)
                {                   
                    case AppAccessType.Trail:
                        btn_click.Content = "免费试用";
                        break;
                    case AppAccessType.None: //包括意外为null
                    case AppAccessType.Forever:
                    case AppAccessType.Expired:
                    case AppAccessType.Limited:
                        btn_click.Content = "开通使用";
                        break;
                    default:
                        break;
                }
            };

            // The window is created with the builder, the "supertrans" key and the callback. w may
            // be null, hence the null-conditional Show, and Build runs whether or not a window was
            // shown.
            var w = OperationExtension.CreateAppAccessWindow(new OperationAccessWindowContent(superTrans, "supertrans", fill_btn), Helpers.GetSpecialResourceKey("Common.SuperTrans"));
            w?.Show();

            superTrans.Build();
        }
       
        public override void StartDataFeed()
        {
            // This is the only place visibility is computed, so the widget keeps its default
            // visibility until the feed starts.
            SetVisible();
        }

        public override void StopDataFeed()
        {
           
        }

        public override void MarketChanged(string market)
        {
           
        }
    }
}
