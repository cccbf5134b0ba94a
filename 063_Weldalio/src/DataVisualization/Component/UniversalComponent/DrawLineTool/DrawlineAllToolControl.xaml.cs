/*
 * A WPF panel of extra drawing tools, where each tool tile carries a bubble badge whose hidden
 * state is saved in the drawline profile. The constructor applies a scroll-viewer style and then
 * restores saved bubble states. Clicking a tile hides and saves that tile's bubble, raises
 * BorderMouseUp with the tile's name, and reports the click. The custom-settings tile opens a
 * modal DrawlineCustomToolWindow.
 */
using Weldalio.Sdk;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// DrawlineAllToolControl.xaml 的交互逻辑
    /// </summary>
    public partial class DrawlineAllToolControl : UserControl
    {
        /// <summary>
        /// Raised with the clicked tile's Border name, whether or not a bubble was hidden, so
        /// subscribers can tell which drawing tool was picked.
        /// </summary>
        public event Action<string> BorderMouseUp;

        public DrawlineAllToolControl()
        {
            // Looks up the application-level style by key; `as` gives null if the resource is not
            // a Style.
            var style = Application.Current.Resources["DiyScrollViewer"] as Style;
            // Keying the style by the ScrollViewer type makes it an implicit style for every
            // ScrollViewer inside this control; it is added before InitializeComponent so the
            // XAML-built viewers find it when they are created.
            Resources.Add(typeof(ScrollViewer), style);

            InitializeComponent();

            // Must run after InitializeComponent, because the bubble elements it collapses are
            // only created there.
            CheckBtnBubbleVisible();
        }

        /// <summary>
        /// Maps the tile's Border name to its bubble, hides that bubble once, and persists the
        /// hidden state so later instances start with it hidden.
        /// </summary>
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Tiles are told apart only by their Name, so each tile Border in XAML must carry
            // exactly one of the names tested below.
            string name = (sender as Border).Name;
            // At most one branch runs, and only while the bubble is still visible; a second click
            // on the same tile saves nothing again. IsVisible is also false when an ancestor is
            // hidden, so in that case no state is written.
            if (name == "折线" && PathLineBubble.IsVisible)
            {
                PathLineBubble.Visibility = Visibility.Collapsed;
                // The stored string "false" is the exact value CheckBtnBubbleVisible compares
                // against; any other value leaves the bubble shown.
                DrawlineConfigSetting.SaveInitProfile("PathLineBubbleVisible", "false");
            }
            else if (name == "栅形线" && FenceLineBubble.IsVisible)
            {
                FenceLineBubble.Visibility = Visibility.Collapsed;
                DrawlineConfigSetting.SaveInitProfile("FenceLineBubbleVisible", "false");
            }
            else if (name == "安德鲁音叉线" && AndrewPichForkLineBubble.IsVisible)
            {
                AndrewPichForkLineBubble.Visibility = Visibility.Collapsed;
                DrawlineConfigSetting.SaveInitProfile("AndrewPichForkLineBubbleVisible", "false");
            }
            else if (name == "度量目标线" && TargetMeasureLineBubble.IsVisible)
            {
                TargetMeasureLineBubble.Visibility = Visibility.Collapsed;
                DrawlineConfigSetting.SaveInitProfile("TargetMeasureLineBubbleVisible", "false");
            }
            else if (name == "圆形" && TrueCircleBubble.IsVisible)
            {
                TrueCircleBubble.Visibility = Visibility.Collapsed;
                DrawlineConfigSetting.SaveInitProfile("TrueCircleBubbleVisible", "false");
            }
            else if (name == "箱体线" && NewBoxLineBubble.IsVisible)
            {
                NewBoxLineBubble.Visibility = Visibility.Collapsed;
                DrawlineConfigSetting.SaveInitProfile("NewBoxLineBubbleVisible", "false");
            }
            else if (name == "圆弧形" && ResistanceArchLineBubble.IsVisible)
            {
                ResistanceArchLineBubble.Visibility = Visibility.Collapsed;
                DrawlineConfigSetting.SaveInitProfile("ResistanceArchLineBubbleVisible", "false");
            }
            else if (name == "注释" && CalloutBubble.IsVisible)
            {
                CalloutBubble.Visibility = Visibility.Collapsed;
                DrawlineConfigSetting.SaveInitProfile("CalloutBubbleVisible", "false");
            }
            else if (name == "向上箭头" && ArrowMarkUpBubble.IsVisible)
            {
                ArrowMarkUpBubble.Visibility = Visibility.Collapsed;
                DrawlineConfigSetting.SaveInitProfile("ArrowMarkUpBubbleVisible", "false");
            }
            else if (name == "向下箭头" && ArrowMarkDownBubble.IsVisible)
            {
                ArrowMarkDownBubble.Visibility = Visibility.Collapsed;
                DrawlineConfigSetting.SaveInitProfile("ArrowMarkDownBubbleVisible", "false");
            }
            else if (name == "趋势箭头" && ArrowMarkerBubble.IsVisible)
            {
                ArrowMarkerBubble.Visibility = Visibility.Collapsed;
                DrawlineConfigSetting.SaveInitProfile("ArrowMarkerBubbleVisible", "false");
            }

            // Runs for every click, including names that match no branch.
            BorderMouseUp?.Invoke(name);

            // The tile name is appended to the label, so clicking the 折线 tile reports "更多画线.折线".
            WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表",
                "画线工具栏", "更多画线." + name);
        }

        /// <summary>
        /// Handles the custom-settings tile on mouse-down rather than mouse-up, reports it, and
        /// then opens the dialog.
        /// </summary>
        private void CustomBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25203, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表",
                "画线工具栏", "更多画线.自定义设置");

            var win = new DrawlineCustomToolWindow();
            // ShowDialogWindow is called directly after the report, so the report is sent before
            // the dialog appears.
            win.ShowDialogWindow();
        }

        /// <summary>
        /// Only collapses bubbles and never shows them again, so a missing key or any value other
        /// than "false" keeps the visibility set in XAML. Calling it again cannot bring back a
        /// bubble.
        /// </summary>
        public void CheckBtnBubbleVisible()
        {
            // For example, after a click on 折线 stores PathLineBubbleVisible=false, the next
            // instance collapses PathLineBubble here.
            if (DrawlineConfigSetting.GetInitProfile("PathLineBubbleVisible") == "false")
            {
                PathLineBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("FenceLineBubbleVisible") == "false")
            {
                FenceLineBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("AndrewPichForkLineBubbleVisible") == "false")
            {
                AndrewPichForkLineBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("TargetMeasureLineBubbleVisible") == "false")
            {
                TargetMeasureLineBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("TrueCircleBubbleVisible") == "false")
            {
                TrueCircleBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("NewBoxLineBubbleVisible") == "false")
            {
                NewBoxLineBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("ResistanceArchLineBubbleVisible") == "false")
            {
                ResistanceArchLineBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("CalloutBubbleVisible") == "false")
            {
                CalloutBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("ArrowMarkUpBubbleVisible") == "false")
            {
                ArrowMarkUpBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("ArrowMarkDownBubbleVisible") == "false")
            {
                ArrowMarkDownBubble.Visibility = Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("ArrowMarkerBubbleVisible") == "false")
            {
                ArrowMarkerBubble.Visibility = Visibility.Collapsed;
            }
        }
    }
}
