/*
 * Builds a title bar in code as a vertical stack of three parts: a 90-high row with the logo and
 * title docked left and custom content docked right, a one-pixel separator, and a 22-high second
 * row. The separator and second row start collapsed and become visible only once AddSecondBar adds
 * an element. SetContent replaces the title content and SetCustom replaces the right-hand content;
 * the two labels are also public, so callers can set them directly. Colors come from brush keys
 * applied through the extension helpers, not from fixed brushes.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 标题栏控制器
    /// </summary>
    public class PresentationBar : UserControl
    {
        /// <summary>
        /// This icon is the title's default content until SetContent replaces it.
        /// </summary>
        WeldalioIconConst TitleIcon = new("DrawingGroup.FullScreenTitle") { SizePattern = IconSizePattern.LargeTitle, HorizontalAlignment = HorizontalAlignment.Left };
        Separator SecondSeperator = new Separator() { Visibility = Visibility.Collapsed };
        WeldalioIconConst logo_image = new("DrawingGroup.WeldalioIconTitle") { Height = 40, Width = 40, Margin = new Thickness(18, 0, 18, 0) };

        public readonly Label Title = new()
        {
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontSize = 36
        };

        public readonly Label Custom = new()//客制化内容显示
        {
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontSize = 36
        };

        /// <summary>
        /// LastChildFill is false so each added element keeps its docked size instead of the last
        /// one stretching.
        /// </summary>
        DockPanel second_panel = new() { Height = 22, Visibility = Visibility.Collapsed, LastChildFill = false };
        DockPanel dock_panel = new() { Height = 90 };

        public PresentationBar()
        {
            BorderThickness = new Thickness(0, 0, 0, 1);
            ContentControlExtension.SetForegroundKey(this, BrushKeys.C1);
            ContentControlExtension.SetBorderBrushKey(this, BrushKeys.L2);
            UserControlExtension.SetBackgroundKey(this, BrushKeys.F3);

            ControlExtension.SetBorderBrushKey(SecondSeperator, BrushKeys.L2);
            SeparatorExtension.SetBackgroundKey(SecondSeperator, BrushKeys.L2);
            SecondSeperator.Height = 1;
            SecondSeperator.Margin = new Thickness(0);

            var all_panel = new StackPanel { Orientation = Orientation.Vertical };
            // With LastChildFill true, the last child added fills the space left between the logo
            // and Custom.
            dock_panel.LastChildFill = true;

            all_panel.Children.Add(dock_panel);
            all_panel.Children.Add(SecondSeperator);
            all_panel.Children.Add(second_panel);
            Content = all_panel;

            TitleIcon.Width = 368;
            Title.Content = TitleIcon;
            ContentControlExtension.SetForegroundKey(Title, BrushKeys.C1);
            Title.FontWeight = FontWeights.Bold;
            DockPanel.SetDock(logo_image, Dock.Left);
            dock_panel.Children.Add(logo_image);
            // Custom is added before Title so that Title, as the last child, takes the fill;
            // swapping the order would make Custom fill instead.
            DockPanel.SetDock(Custom, Dock.Right);
            dock_panel.Children.Add(Custom);
            DockPanel.SetDock(Title, Dock.Left);
            dock_panel.Children.Add(Title);
        }

        public void SetContent(object obj)
        {
            // This replaces the default icon with whatever object is passed.
            Title.Content = obj;
        }

        public void AddSecondBar(FrameworkElement obj)
        {
            second_panel.Children.Add(obj);
            SecondSeperator.Visibility = Visibility.Visible;
            // Every element docks right, so each later element sits to the left of those added
            // before it.
            DockPanel.SetDock(obj, Dock.Right);
            second_panel.Visibility = Visibility.Visible;
        }

        public void SetCustom(object obj)
        {
            Custom.Content = obj;
        }
    }
}
