/*
 * Builds a fixed-height login button whose content is a grid holding two overlapping areas, a
 * login label and a cancel label, only one of which is shown at a time. SwitchToCancel and
 * SwitchToNormal swap the two areas and record the current mode in Tag as "Cancel" or "Login"; Tag
 * stays unset until one of them is first called.
 */
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;

namespace Product.Voyager.BaseControl
{
    using Weldalio.UI.Controls;
    /// <summary>
    /// 登录按钮
    /// </summary>
    public class LoginButton : Button
    {
        /// <summary>
        /// 按钮的高度
        /// </summary>
        const double height = 30;

        /// <summary>
        /// 用户登录
        /// </summary>
        readonly DockPanel LoginArea;
        /// <summary>
        /// 是否允许点击登录按钮
        /// </summary>        
        public bool LoginEnable
        {
            // Enables or disables only the inner label, not the button itself.
            get { return login.IsEnabled; }
            set { login.IsEnabled = value; }
        }

        /// <summary>
        /// 触发事件的标签
        /// </summary>
        public readonly TriggerLabel login;

        /// <summary>
        /// 切换到取消登录状态
        /// </summary>
        public void SwitchToCancel()
        {
            this.SetBackgroundKey("BaseBrush.Transparent");
            this.SetForegroundKey("BaseBrush.Main");
            this.LoginArea.Visibility = Visibility.Collapsed;
            this.CancelArea.Visibility = Visibility.Visible;
            base.Tag = "Cancel";
        }
        /// <summary>
        /// 切换到普通状态（可以登录）
        /// </summary>
        public void SwitchToNormal()
        {
            this.CancelArea.Visibility = Visibility.Collapsed;
            this.LoginArea.Visibility = Visibility.Visible;
            base.Tag = "Login";
        }

        public Label CancelArea;

        public LoginButton()
        {
            this.LoginArea = new DockPanel();
            this.login = new TriggerLabel
            {
                Padding = ThickNessHelper.zero,
                Content = new TextBlock
                {
                    Text = "登 录",
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center

                }
            };

            this.CancelArea = new Label { Visibility = Visibility.Collapsed, Content = "取消登录", HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
            // Both areas share one grid cell. The cancel label starts collapsed, so the button
            // first shows the login text.
            var content = new Grid();
            content.Children.Add(this.LoginArea);
            content.Children.Add(this.CancelArea);
            this.CancelArea.SetForegroundKey("BaseBrush.Main");
            this.LoginArea.SetBackgroundKey("login_button.Static.Background");
            this.login.SetFontSizeKey("FontSize.Normal");

            base.Height = height;
            this.LoginArea.AddChild(this.login, Dock.Left);

            base.Name = "login";
            base.Content = content;
        }
    }

    /// <summary>
    /// A Label subtype with no added members, used to hold the login text.
    /// </summary>
    public class TriggerLabel : Label
    {
        public TriggerLabel()
            : base()
        {
        }

    }
}
