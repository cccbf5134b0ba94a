/*
 * Builds the display row for one ExpressNew: a narrow timeline column with a dot, and a content
 * column holding time, title, optional digest and a divider. The constructor first applies the
 * emergency-only setting to IsVisible, then builds the row. The row's Visibility is bound to
 * IsVisible, so later changes collapse or show it. The item's URL is carried in the content
 * panel's Tag; a click passes it to the caller's callback and dims the text, and hovering swaps
 * the background between the F2 and F1 theme brushes.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.Widgets
{
    public class SingleExpressNews : UserControl
    {
        /// <summary>
        /// Both panels are fields so the handlers attached in BindEvent act on the same instances
        /// that ExpressNewToPanel fills.
        /// </summary>
        private DockPanel dpExpressNew = new DockPanel();
        private DockPanel dpNewContent = new DockPanel() { Margin = new Thickness(0, 3, 0, 8) };
        public SingleExpressNews(ExpressNew express, Action<string> action)
        {
            // Only the text TRUE, in any case, turns on emergency-only mode; a null or any other
            // value leaves every item visible.
            bool bEmergency = string.Equals(personal_center.instance.GetValue("function_set/ExpressNews/onlyEmergency"), "TRUE", StringComparison.OrdinalIgnoreCase);
            express.IsVisible = bEmergency ? express.IsEmergency : true;

            UIElement panel = ExpressNewToPanel(express);

            BindEvent(action);

            this.Content = panel;
        }
        private UIElement ExpressNewToPanel(ExpressNew express)
        {
            Grid newsGrid = new Grid() { Margin = new Thickness(0, 4, 8, 4) };
            // Column 0 is fixed at 13 pixels for the timeline marks, and column 1 takes the
            // remaining width.
            newsGrid.AddColumns(new GridLength(13, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star));
            // One-way because the converter cannot convert back; the binding tracks later
            // IsVisible changes that ExpressNew raises.
            Binding binding = new Binding() { Source = express, Path = new PropertyPath(nameof(express.IsVisible)), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            binding.Converter = new ExpressNewsVisibleConverter();
            newsGrid.SetBinding(VisibilityProperty, binding);
            TextBlock timeblock = new TextBlock { Text = express.CreateTime, HorizontalAlignment = HorizontalAlignment.Left };
            timeblock.SetFontSizeKey(FontKeys.Small);
            timeblock.SetForegroundKey(BrushKeys.C2);
            // The URL is kept in Tag so the click handler can read it back from the sender.
            dpExpressNew.Tag = express.Url;

            TextBlock title = new TextBlock { Text = express.Title, TextWrapping = TextWrapping.Wrap, TextTrimming = TextTrimming.CharacterEllipsis, FontWeight = FontWeights.Bold, Opacity = 0.87, HorizontalAlignment = HorizontalAlignment.Left };
            title.SetFontSizeKey(FontKeys.Normal);
            TextBlock digest = new TextBlock { Text = express.Digest, TextWrapping = TextWrapping.Wrap, TextTrimming = TextTrimming.CharacterEllipsis, Opacity = 0.9, Margin = new Thickness(0, 10, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
            digest.SetFontSizeKey(FontKeys.Smaller);
            // A null or empty digest is collapsed so it leaves no 10-pixel top gap under the
            // title.
            digest.Visibility = string.IsNullOrEmpty(express.Digest) ? Visibility.Collapsed : Visibility.Visible;
            // Emergency items draw title and digest in the C4 brush; the others use C1 for the
            // title and C2 for the digest.
            if (express.IsEmergency)
            {
                title.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C4);
                digest.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C4);
            }
            else
            {
                title.SetForegroundKey(BrushKeys.C1);
                digest.SetForegroundKey(BrushKeys.C2);
            }

            dpNewContent.AddChild(title, Dock.Top);
            dpNewContent.AddChild(digest, Dock.Top);

            Border border = new Border { Height = 1, BorderThickness = new Thickness(0, 0, 0, 1) };
            border.SetBorderBrushKey(BrushKeys.L1);
            LineGeometry geometry = new LineGeometry(new Point(0, 0), new Point(1, 0));
            Path timepath = new Path { Data = geometry, StrokeThickness = 1, VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Center };

            dpExpressNew.AddChild(timeblock, Dock.Top);
            dpExpressNew.AddChild(dpNewContent, Dock.Top);
            // Docked at the bottom, this gives a 1-pixel divider under the content.
            dpExpressNew.AddChild(border, Dock.Bottom);

            Ellipse ellipse = new Ellipse { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Height = 5, Width = 5, Margin = new Thickness(0, 7, 0, 0) };
            ellipse.Fill = Theme.Brushes[BrushKeys.C2];
            ellipse.Stroke = Theme.Brushes[BrushKeys.C2];


            Line line = new Line() { StrokeThickness = 1, StrokeDashArray = new DoubleCollection { 3 }, Y2 = 50, HorizontalAlignment = HorizontalAlignment.Center };
            line.SetResourceReference(Line.StrokeProperty, BrushKeys.L4);

            newsGrid.AddChild(timepath, 0, 0);
            newsGrid.AddChild(ellipse, 0, 0);
            newsGrid.AddChild(dpExpressNew, 1, 0);

            return newsGrid;
        }
        private void BindEvent(Action<string> action)
        {
            dpExpressNew.MouseEnter += (sender, e) =>
            {
                dpExpressNew.SetResourceReference(Panel.BackgroundProperty, BrushKeys.F2);
            };
            dpExpressNew.MouseLeave += (sender, e) =>
            {
                dpExpressNew.SetResourceReference(Panel.BackgroundProperty, BrushKeys.F1);
            };
            dpExpressNew.MouseLeftButtonDown += (sender, e) =>
            {
                // Clicks whose sender is not a DockPanel are ignored.
                if (!(sender is DockPanel panel))
                {
                    return;
                }
                string url = panel.Tag.ToString();
                action?.Invoke(url!);
                // Dims the title and digest to mark the item as opened, and nothing in this class
                // restores the opacity.
                dpNewContent.Opacity = 0.6;
            };
        }
    }
}
