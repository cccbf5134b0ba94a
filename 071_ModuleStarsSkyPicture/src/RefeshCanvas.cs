/*
 * Hosts a small toolbar at (2,2): a dock panel with the refresh button docked right and an icon
 * label docked left. The label starts collapsed and carries a tooltip about expanding the control
 * panel. Both controls are public fields with no handlers attached here.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.UI.Controls;

namespace Module.StarsSkyPicture
{
    /// <summary>
    /// 刷新按钮画布
    /// </summary>
    public class RefeshCanvas : Canvas
    {
        /// <summary>
        /// 横向折叠按钮
        /// </summary>
        public Label RightCollasplabel = new System.Windows.Controls.Label()
        {
            Height = 19,
            Width = 19,
            Visibility = Visibility.Collapsed,
        };
        /// <summary>
        /// 刷新按钮
        /// </summary>
        public Button RefreshButton = new Weldalio.Sdk.Controls.NomalBtn("")
        {
            Content = "刷新",
            VerticalContentAlignment = VerticalAlignment.Center
        };
        /// <summary>
        /// 右边的面板
        /// </summary>
        DockPanel RightLeftPaenl = new DockPanel();
        public RefeshCanvas() 
        {
            //按钮
            RightCollasplabel.Content = new WeldalioIcon("DrawingGroup.RightPanel");
            RightCollasplabel.ToolTip = "展开控制面板";
            // The dock sides are set before the controls are added, so the panel lays them out on
            // first measure.
            DockPanel.SetDock(RefreshButton, Dock.Right);
            DockPanel.SetDock(RightCollasplabel, Dock.Left);
            RightLeftPaenl.Children.Add(RefreshButton);
            RightLeftPaenl.Children.Add(RightCollasplabel);
            RefreshButton.SetFontSizeKey("FontSize.Smaller");

            Children.Add(RightLeftPaenl);
            Canvas.SetLeft(RightLeftPaenl, 2);
            Canvas.SetTop(RightLeftPaenl,2);
        }
    }
}
