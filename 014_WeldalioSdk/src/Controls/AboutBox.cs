using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 关于对话框
    /// </summary>
    public class AboutBox : UserControl
    {
        public AboutBox(string version, string productName)
        {
            // 先初始化里面的容器box
            BorderThickness = new Thickness(1);
            // Background and border come from theme brush keys, so they follow the active theme
            // rather than fixed colours.
            this.SetBackgroundKey(BrushKeys.F1);
            this.SetBorderBrushKey(BrushKeys.L2);
            DockPanel aboutDock = new DockPanel();
            Content = aboutDock;
            // This empty 20-pixel label serves as top spacing above the logo.
            aboutDock.AddChild(new Label { Height = 20 }, Dock.Top);

            // Hover change is switched off so the logo keeps the same look under the mouse.
            aboutDock.AddChild(new WeldalioIcon("big_logo", BrushKeys.DataRise, BrushKeys.DataRise)
            {
                SizePattern = IconSizePattern.LargeLogo,
                IsEnableHoverChange = false
            }, Dock.Top);

            // productNameText is a field initialised at declaration, so it already exists here even though
            // it is declared below the constructor.
            Label idTitle = new Label();
            // content中嵌套1个textblock
            idTitle.Content = productNameText;
            productNameText.Text = productName;
            productNameText.FontSize = 28;
            productNameText.FontWeight = FontWeights.Bold;
            productNameText.SetForegroundKey(BrushKeys.DataUnchanged);
            idTitle.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            idTitle.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            aboutDock.AddChild(idTitle, Dock.Top);

            Label ver = new Label();
            TextBlock textbox2 = new TextBlock();
            ver.Content = textbox2;
            textbox2.Text = version;
            textbox2.FontSize = 16;
            textbox2.SetForegroundKey(BrushKeys.DataUnchanged);
            ver.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            ver.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            aboutDock.AddChild(ver, Dock.Top);

            // As the last child of a DockPanel whose LastChildFill keeps its default of true, this
            // label takes all remaining space, and centring keeps its text in the middle of that
            // space.
            Label cpy = new Label();
            TextBlock textbox3 = new TextBlock();
            cpy.Content = textbox3;
            textbox3.Text = "Copyright © 2020年 Example Software \r\n              Co.Ltd. All rights reserved.";

            textbox3.SetFontSizeKey("FontSize.Normal");
            var myBrush = Factory.CreateFrozenSolidColorBrush(System.Windows.Media.Color.FromRgb(69, 74, 80));
            textbox3.Foreground = myBrush;
            cpy.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            cpy.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            aboutDock.AddChild(cpy, Dock.Top);

        }

        private TextBlock productNameText = new TextBlock();
    }

}
