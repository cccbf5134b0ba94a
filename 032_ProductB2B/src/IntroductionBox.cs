/*
 * Builds a WPF introduction panel: a header line, a thin separator and four feature rows, each
 * with an optional icon, a bold title and smaller description text, stacked in a fixed-height
 * panel. The constructor adds the parts in display order. CreateIntorductionContent builds each
 * row from an image path and two resource keys. It uses CreateImg to check that the icon exists
 * and loads before placing it.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System.IO;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Product.B2B
{
    public class IntroductionBox : UserControl
    {
        public string Header
        {
            // Returns the full text including the localized prefix, so setting Header to "X" and
            // reading it back gives prefix + "X"; assigning that back would repeat the prefix.
            get { return tb.Text; }
            set { tb.Text = Helpers.TryFindAppStringResource("IntroductionBox.Title") + value; }
        }

        private StackPanel stack = new StackPanel {Height = 383D, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(15, 0, 15, 0)};
        private TextBlock tb = new TextBlock { Margin = new Thickness(0, 40, 0, 0), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, FontSize = 20 };
       
        private Border separatorLine = new Border()
        {
            BorderThickness = new Thickness(0, 1, 0, 0),
            Margin = new Thickness(50, 13, 50, 10),
            VerticalAlignment = VerticalAlignment.Bottom,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };

        public IntroductionBox()
        {
            //分割线颜色
            separatorLine.SetBorderBrushKey("Brush.F3");
            // Children stack top to bottom in the order they are added here, so reordering these
            // lines reorders the panel.
            stack.Children.Add(tb);
            stack.Children.Add(separatorLine);
            stack.Children.Add(CreateIntorductionContent("ProductRes/whole_market_quotes.png", "IntroductionBox.Quotes.Title", "IntroductionBox.Quotes.Content"));
            stack.Children.Add(CreateIntorductionContent("ProductRes/fast_transaction.png", "IntroductionBox.Fast.Title", "IntroductionBox.Fast.Content"));
            stack.Children.Add(CreateIntorductionContent("ProductRes/efficient_stock_selection.png", "IntroductionBox.Efficient.Title", "IntroductionBox.Efficient.Content"));
			stack.Children.Add(CreateIntorductionContent("ProductRes/market_analysis.png", "IntroductionBox.Analysis.Title", "IntroductionBox.Analysis.Content"));

            Grid grid = new Grid();
            grid.Children.Add(stack);

            Content = grid;
        }

        private FrameworkElement CreateIntorductionContent(string imgPath, string title, string content)
        {
            // Each row is 40 units high, split into two equal star rows (10*:10*) of about 20
            // each: title above, description below. Column 0 is a fixed 100-pixel icon slot and
            // column 1 takes the remaining width.
            var grid = new Grid() {Height=40D,  Margin = new Thickness(0, 15, 0, 0) };

            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Pixel) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(20, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Star) });

            // The resolved full path is used both for the existence check and as the image source.
            var imgPathFull = Utility.Instance.GetPath(imgPath);
            var img = CreateImg(imgPathFull);
            // A missing or unloadable icon only drops the image; the title and description are
            // still shown.
            if (img != null)
            {
                Image imgBox = new Image()
                {
                    Margin = new Thickness(40,3,0,3),
                    Source = new BitmapImage(new Uri(imgPathFull, UriKind.RelativeOrAbsolute))
                };

                Grid.SetColumn(imgBox, 0);
                Grid.SetRow(imgBox, 0);
                // Spanning both rows lets the icon sit beside the title and the description.
                Grid.SetRowSpan(imgBox, 2);
                grid.Children.Add(imgBox);
            }
           
            var tb0 = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, FontWeight = FontWeights.Bold };
            tb0.SetFontSizeKey("FontSize.Biggest");
            tb0.SetTextKey(title);

            Grid.SetColumn(tb0, 1);
            Grid.SetRow(tb0, 0);

            var tb1 = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
            tb1.SetFontSizeKey("FontSize.Smaller");
            tb1.SetTextKey(content);

            Grid.SetColumn(tb1, 1);
            Grid.SetRow(tb1, 1);

            grid.Children.Add(tb0);
            grid.Children.Add(tb1);

            return grid;
        }

        private BitmapImage CreateImg(string imgPath)
        {
            // An empty path or a file that does not exist gives null without attempting a load.
            if(string.IsNullOrEmpty(imgPath) || !File.Exists(imgPath))
            {
                return null;
            }

            try
            {
                return new BitmapImage(new Uri(imgPath, UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                // A load failure is logged with the path and the exception, then null is returned
                // so the row is shown without an icon.
                Weldalio.Core.Protocols.Logger.Info("Get icon file failed. File path is:" + imgPath + "&&error=" + ex.ToString(), true);
            }

            return null;
        }
    }
}
