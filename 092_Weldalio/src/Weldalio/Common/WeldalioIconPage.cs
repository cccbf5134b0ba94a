/*
 * Shows three galleries side by side, built from the resources that
 * Theme.Pathes.FindDrawingResources returns for three drawing-group keys. They are filled once, on
 * the first Loaded, and the left and centre galleries are kept at a third of the page width each
 * while the right one takes the rest. Each resource is added inside its own try block, so a
 * failing key is logged without stopping its gallery. In the right gallery, a failing key also
 * gets a fallback drawing when its resource is a Geometry.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.Common
{
    public class WeldalioIconPage : UserControl
    {
        WrapPanel LeftPanel = new WrapPanel() { Orientation = Orientation.Horizontal };
        WrapPanel CenterPanel = new WrapPanel() { Orientation = Orientation.Horizontal };
        WrapPanel RightPanel = new WrapPanel() { Orientation = Orientation.Horizontal };

        ScrollViewer viewer=new ScrollViewer();

        /// <summary>
        /// The right panel is the DockPanel's last child, and a DockPanel fills with its last child
        /// by default, so it takes whatever width the other two leave.
        /// </summary>
        public WeldalioIconPage()
        {
            DockPanel dockPanel = new DockPanel();
            dockPanel.AddChild(LeftPanel, Dock.Left);
            dockPanel.AddChild(CenterPanel, Dock.Left);
            dockPanel.AddChild(RightPanel, Dock.Left);
            this.Loaded += this.WeldalioIconPage_Loaded;
            this.SizeChanged += WeldalioIconPage_SizeChanged;
            viewer.Content = dockPanel;
            this.Content = viewer;
        }

        /// <summary>
        /// For example, a page 900 wide gives the left and centre panels 300 each, and the right
        /// panel takes the remainder; a zero width is skipped so the panels are never set to
        /// nothing.
        /// </summary>
        private void WeldalioIconPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double width = e.NewSize.Width / 3.0d;
            if(width > 0)
            {
                LeftPanel.Width = width;
                CenterPanel.Width = width;
            } 
        }

        /// <summary>
        /// Loaded can be raised again when the page is shown anew, for instance when its tab is
        /// reselected; this flag keeps the galleries from being filled twice.
        /// </summary>
        private Boolean IsFirstLoaded = true;
        private void WeldalioIconPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsFirstLoaded)
            {
                InitLeftLayout();
                InitCenterLayout();
                InitRightLayout();
                IsFirstLoaded = false;
            }

            // Re-applies the split with the current width, since the size may not change between
            // loads and then SizeChanged would not fire.
            var width = this.ActualWidth / 3.0d;
            if (width > 0)
            {
                LeftPanel.Width = width; 
                CenterPanel.Width = width;
            }
        }

        private void InitLeftLayout()
        {
            // The item size for all three panels is set here, so every cell is 50 by 50 whichever
            // gallery it is in, and the tooltip carries the full key.
            double itemWidth = 50;
            LeftPanel.ItemWidth = itemWidth;
            LeftPanel.ItemHeight = itemWidth;

            CenterPanel.ItemWidth = itemWidth;
            CenterPanel.ItemHeight = itemWidth;

            RightPanel.ItemWidth = itemWidth;
            RightPanel.ItemHeight = itemWidth;

            var resources = Weldalio.UI.Theme.Pathes.FindDrawingResources("DrawingGroup.FullBattery");
            foreach (var key in resources.Keys)
            {
                try
                {
                    // A non-string key makes this cast throw, and the catch logs it.
                    String resKey = (String)key;
                    var icon = new WeldalioIcon(resKey) { Margin = new Thickness(8), BorderThickness = new Thickness(1), SizePattern = IconSizePattern.Size12 };
                    icon.SetBorderBrushKey(BrushKeys.L2);
                    var tbTip = new TextBox() { BorderThickness = new Thickness(0), Text = resKey, TextAlignment = TextAlignment.Center, Background = Brushes.Transparent };
                    icon.ToolTip = tbTip;
                    LeftPanel.Children.Add(icon);
                }
                catch (Exception ex)
                {
                    Util.LogHelper.Quote.LogError(ex.ToString());
                }
            }
        }

        private void InitCenterLayout()
        {
            var resources = Weldalio.UI.Theme.Pathes.FindDrawingResources("DrawingGroup.Marker1");
            foreach (var key in resources.Keys)
            {
                try
                {
                    var skey = (String)key;
                    // Keys containing "Brush." are skipped, so they are never looked up in
                    // Theme.Drawings.
                    if (skey.Contains("Brush."))
                    { continue; }

                    var image = new Image() { Margin = new Thickness(8), Source = Weldalio.UI.Theme.Drawings[skey], MinWidth = 20, MinHeight = 20 };

                    var tbTip = new TextBox() { BorderThickness = new Thickness(0), Text = skey, TextAlignment = TextAlignment.Center, Background = Brushes.Transparent };
                    image.ToolTip = tbTip;
                    CenterPanel.Children.Add(image);
                }
                catch (Exception ex)
                {
                    Util.LogHelper.Quote.LogError(ex.ToString());
                }
            }
        }

        private void InitRightLayout()
        {
            var colorResources = Weldalio.UI.Theme.Pathes.FindDrawingResources("DrawingGroup.RMBColor");
            foreach (var key in colorResources.Keys)
            {
                try
                {
                    String resKey = (String)key;
                    // Built from the key alone; when construction throws, the catch below tries to
                    // draw the resource directly.
                    var icon = new WeldalioIconConst(resKey) { Margin = new Thickness(8), SizePattern = IconSizePattern.Size12};
                    var tbTip = new TextBox() { BorderThickness = new Thickness(0), Text = resKey, TextAlignment = TextAlignment.Center, Background = Brushes.Transparent};
                    icon.ToolTip = tbTip;
                    RightPanel.Children.Add(icon);
                }
                catch (Exception ex)
                {
                    Util.LogHelper.Quote.LogError(ex.ToString());

                    // Fallback: if the resource under the key is a Geometry, it is shown as a Path
                    // with its key below it; any other resource is only logged.
                    String resKey = key as String;
                    var geometry = resKey != null ? colorResources[resKey] as Geometry : null;

                    if (geometry != null)
                    {
                        var image = new Path() { Margin = new Thickness(0), Data = geometry, HorizontalAlignment = HorizontalAlignment.Center };
                        // A resource reference rather than a fixed brush, so the fill follows
                        // theme changes.
                        image.SetResourceReference(Shape.FillProperty, BrushKeys.C2);

                        var tb = new TextBox() { BorderThickness = new Thickness(0), Text = resKey ?? "", TextAlignment = TextAlignment.Center, FontSize = 12, Background = Brushes.Transparent};

                        var dockPanel = new DockPanel()
                        {
                             Margin = new Thickness(0),
                        };
                        dockPanel.AddChild(image, Dock.Top);
                        dockPanel.AddChild(tb, Dock.Top);
                        
                        RightPanel.Children.Add(dockPanel);
                    }


                }
            }
        }
    }
}
