/*
 * Builds the panel shown when the refreshed permission is level1. It is a 158-wide vertical stack:
 * a down-arrow icon, an update caption, a completion notice, an upgrade prompt, a buy button and
 * three customer-service lines. The buy button opens a purchase page in the browser, and
 * Level2SettingBox exposes that same button to outside code. It is built once in the constructor
 * and never changes afterwards.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl
{
    class Level1Setting : UserControl
    {
        /// <summary>
        /// These are public fields so a host can reach them. Only button is read from outside,
        /// through BuyL2Button.
        /// </summary>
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
        public OkBuyButton button = new OkBuyButton()
        {
            Content = "购买",
            Height = 28,
            Width = 80,
            Margin = new Thickness(6, 40, 6, 51),
        };

        public Level1Setting()
        {
            // Width 158 matches the first column of Level2SettingBox's grid, where this panel
            // overlaps the home and level2 panels.
            StackPanel pnl = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Width = 158
            };
            // Centred above the caption; the icon is drawn from a named drawing resource at 16
            // wide, matching the label's own width.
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
                Content = "您的用户权限为level1\n 若要升级成为level2\n  点击下方按钮购买",
                Margin = new Thickness(0, 0, 0, 20),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            lab.SetForegroundKey(BrushKeys.C1);
            lab.SetFontSizeKey(FontKeys.Smaller);
            pnl.Children.Add(lab);
            pnl.Children.Add(button);
            // The C1 foreground key is applied after the button is added, and it overrides the
            // button's own foreground.
            button.SetForegroundKey(BrushKeys.C1);
            #region 联系方式
            // The phone label is created first but added last, after the other two service lines.
            // Its 21 bottom margin makes it the stack's final spacing.
            var phoneNo = CreateButtomLabel("000-00000000");
            pnl.Children.Add(CreateButtomLabel("如果遇到问题请联系客服"));
            pnl.Children.Add(CreateButtomLabel("00000000(免长途)"));
            phoneNo.Margin = new Thickness(0, 0, 0, 21);
            pnl.Children.Add(phoneNo);
            #endregion
            Content = pnl;
            button.Click += (sender, e) =>
            {
                // Opens a fixed purchase page through ExplorerHelper.OpenHttp. Handlers added
                // through BuyL2Button run alongside this one.
                ExplorerHelper.OpenHttp("http://product.vendor.example/l2/index.html?bfid=weldalio_per.level2");
            };
        }

        /// <summary>
        /// Shared builder for the small centred service lines: zero padding, the smaller font key
        /// and C1 foreground, so the lines stack tightly with no gaps.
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
