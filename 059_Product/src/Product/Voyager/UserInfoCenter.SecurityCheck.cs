using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
    public partial class UserInfoCenter
    {
        /// <summary>
        /// The security check's timer (every 30 s once the server said the password is a simple
        /// one): while the window is active and not minimised, shows the change-password notice
        /// under the user centre once (until it is clicked), stops the timer and keeps today as the day checked, so
        /// the check runs again only the next day.
        /// </summary>
        private void OnCheckUserSecurity(object sender, EventArgs e)
        {
            WeldalioWindow window = WeldalioWindow.GetParentWindow(this);
            if (!needShowModifyPassWordTip || window == null || !window.IsActive || window.WindowState == WindowState.Minimized)
            {
                return;
            }
            needShowModifyPassWordTip = false;
            CheckSecurityTimer.Stop();
            CheckSecurityTimer.Tick -= OnCheckUserSecurity;
            WeldalioFunctionManager.instance.SetValue("CheckLowSecurityUserTime", DateTime.Now.ToString("yyyyMMdd"));
            var notice = new TextBlock { Text = "为了您的账号安全，请及时修改密码", Margin = new Thickness(12, 5, 12, 5) };
            // The pop-up stays open until the notice is clicked.
            notice.MouseLeftButtonDown += (s, a) => CheckSecurityPopup.IsOpen = false;
            CheckSecurityPopup.Child = notice;
            CheckSecurityPopup.PlacementTarget = this;
            CheckSecurityPopup.Placement = PlacementMode.Bottom;
            CheckSecurityPopup.IsOpen = true;
        }
    }
}
