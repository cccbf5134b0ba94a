/*
 * Builds the panel shown when the refreshed permission is level2. It is a 158-wide vertical stack:
 * a down-arrow icon, an update caption, a completion notice, a prompt to log in again, a re-login
 * button and three customer-service lines. Clicking the button restarts the application so the new
 * permission takes effect. Layout and styling match the level1 panel, apart from the prompt text
 * and the button margins.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;


namespace Weldalio.CompositeControl
{
    class Level2Setting : UserControl
    {
        public Label PermissionUpdate = new Label()
        {
            Content = "L2权限更新",
            HorizontalContentAlignment = HorizontalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        public Label DownLab = new Label()
        {
            Width = 16,
            Padding = ThickNessHelper.zero,
            Margin = new Thickness(0, 6, 0, 0)
        };
        /// <summary>
        /// A 100 bottom margin under the button takes the place of the level1 panel's taller
        /// prompt, keeping the service lines low in the box.
        /// </summary>
        public OkButton button = new OkButton()
        {
            Content = "重新登录",
            Height = 28,
            Width = 85,
            Margin = new Thickness(6, 5, 6, 100),
            Padding = new Thickness(3, 0, 3, 0)
        };

        public Level2Setting()
        {
            // Width 158 matches the first column of Level2SettingBox's grid, where this panel
            // overlaps the home and level1 panels.
            StackPanel pnl = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Width = 158
            };
            // Same 16-wide named drawing icon as the level1 panel, centred above the caption.
            DownLab.Content = new WeldalioIconConst("DrawingGroup.NotifiDown") { Width = 16 };
            DownLab.HorizontalAlignment = HorizontalAlignment.Center;
            pnl.Children.Add(DownLab);
            pnl.Children.Add(PermissionUpdate);
            Label suc_label = new Label()
            {
                Content = "更新完成!",
                Margin = new Thickness(0, 20, 0, 10),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // ExtraBlack weight makes the completion notice the boldest line in the stack.
            suc_label.FontWeight = FontWeights.ExtraBlack;
            pnl.Children.Add(suc_label);
            Label lab = new Label()
            {
                Content = "  您的用户权限为level2\n点击重新登录查看新功能",
                Margin = new Thickness(0, 0, 0, 20),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            lab.SetForegroundKey(BrushKeys.C1);
            lab.SetFontSizeKey(FontKeys.Smaller);
            pnl.Children.Add(lab);
            // Unlike the level1 buy button, this one keeps its own foreground, because no colour
            // key is set on it.
            pnl.Children.Add(button);
            #region 联系方式
            // The phone label is created first but added last, after the other two service lines,
            // so its 21 bottom margin ends the stack.
            var phoneNo = CreateButtomLabel("000-00000000");
            pnl.Children.Add(CreateButtomLabel("如果遇到问题请联系客服"));
            pnl.Children.Add(CreateButtomLabel("00000000(免长途)"));
            phoneNo.Margin = new Thickness(0, 0, 0, 21);
            pnl.Children.Add(phoneNo);
            #endregion
            Content = pnl;
            button.Click += (sender, e) =>
            {
                // WinForms Application.Restart is asked to start a fresh process, then the WPF
                // application is shut down, and finally LoginManager is given SetAutoValue(false).
                System.Windows.Forms.Application.Restart();
                Application.Current.Shutdown();
                LoginManager.instance.SetAutoValue(false);
            };
        }

        /// <summary>
        /// Same builder as in the level1 panel: zero padding, the smaller font key and C1
        /// foreground for the tightly stacked service lines.
        /// </summary>
        private Label CreateButtomLabel(string value)
        {
            Label tempLab = new Label
            {
                Content = value,
                HorizontalAlignment = HorizontalAlignment.Center,
                Padding = ThickNessHelper.zero
            };
            tempLab.SetFontSizeKey(FontKeys.Smaller);
            tempLab.SetForegroundKey(BrushKeys.C1);
            return tempLab;
        }

    }
}
