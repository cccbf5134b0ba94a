/*
 * Code-behind for the panel of drawing-tool buttons. Clicking a tool border raises BorderMouseUp
 * with that border's Name. On five specific tools, the first click also hides the tool's bubble
 * indicator and saves that choice through DrawlineConfigSetting. The constructor reads those saved
 * flags back, so bubbles that were dismissed stay hidden on later loads. The custom-tool border
 * opens a separate dialog instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// DrawlineAllToolControl.xaml 的交互逻辑
    /// </summary>
    public partial class DrawlineAllToolControl : UserControl
    {
        /// <summary>
        /// Raised on every tool-border click with the border's Name, whether or not a bubble was
        /// hidden.
        /// </summary>
        public event Action<string> BorderMouseUp;

        public DrawlineAllToolControl()
        {
            // The style is added under the ScrollViewer type key before InitializeComponent, so it
            // acts as an implicit style for every ScrollViewer created from the XAML.
            Style ss = Application.Current.Resources["DiyScrollViewer"] as Style;
            this.Resources.Add(typeof(ScrollViewer), ss);
            this.InitializeComponent();
            // Runs after InitializeComponent because the bubble elements exist only once the XAML
            // has loaded.
            this.CheckBtnBubbleVisible();
        }
        /// <summary>
        /// The border names are compared as literal strings. A bubble is hidden and its flag saved
        /// only while it is visible, so each flag is written at most once per visible bubble.
        /// </summary>
        void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string borderName=(sender as Border).Name;

                if (borderName == "自由画线" && this.GraffitiBubble.IsVisible)
            {
                this.GraffitiBubble.Visibility = Visibility.Collapsed;
                DrawlineConfigSetting.SaveInitProfile("GraffitiBubbleVisible", "false");
            }
                else if (borderName == "线性回归带" && this.RegressionLineBubble.IsVisible)
                {
                    this.RegressionLineBubble.Visibility = Visibility.Collapsed;
                    DrawlineConfigSetting.SaveInitProfile("RegressionLineBubbleVisible", "false");
                }
                else if (borderName == "三角形" && this.TriangleLineBubble.IsVisible)
                {
                    this.TriangleLineBubble.Visibility = Visibility.Collapsed;
                    DrawlineConfigSetting.SaveInitProfile("TriangleLineBubbleVisible", "false");
                }
                else if (borderName == "百分比回撤线" && this.PercentageLineBubble.IsVisible)
                {
                    this.PercentageLineBubble.Visibility = Visibility.Collapsed;
                    DrawlineConfigSetting.SaveInitProfile("PercentageLineBubbleVisible", "false");
                }
                else if (borderName == "旗形通道线" && this.FlagChannelLineBubble.IsVisible)
                {
                    this.FlagChannelLineBubble.Visibility = Visibility.Collapsed;
                    DrawlineConfigSetting.SaveInitProfile("FlagChannelLineBubbleVisible", "false");
                }
                if (BorderMouseUp != null)
                {
                    BorderMouseUp(borderName);
                }
        }

        private void CustomBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DrawlineCustomToolWindow dlg = new DrawlineCustomToolWindow();
            dlg.ShowDialogWindow();

        }

        //检查记录图钉图标是否为隐藏状态
        public void CheckBtnBubbleVisible()
        {
            // Only the exact string "false" hides a bubble; any other returned value keeps the
            // visibility set in the XAML.
            if (DrawlineConfigSetting.GetInitProfile("GraffitiBubbleVisible") == "false")
            {
                this.GraffitiBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("RegressionLineBubbleVisible") == "false")
            {
                this.RegressionLineBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("TriangleLineBubbleVisible") == "false")
            {
                this.TriangleLineBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("PercentageLineBubbleVisible") == "false")
            {
                this.PercentageLineBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("FlagChannelLineBubbleVisible") == "false")
            {
                this.FlagChannelLineBubble.Visibility = Visibility.Collapsed;
            }
        }
    }
}
