/*
 * Draws a horizontal legend as a row of 70-pixel columns with one colored rectangle per
 * ColorBarItem. Each item's Max is printed under the edge where its color ends, and Min is printed
 * under the edge where the first color starts. Only the Colors setter rebuilds the grid, so Min
 * and Unit must be set before Colors, or their new values are not shown. A label is either the
 * number with two decimals plus Unit or, when Unit is empty, the text from
 * Helpers.ConverVolumeToString with the last item's Max passed in.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Widgets.StarSkyChart.Dto;

namespace Weldalio.Widgets.StarSkyChart
{
    public class ColorBar : UserControl
    {
        private Grid colorBarGrid = new Grid();
        private List<ColorBarItem> _colors;
        public double Min { get; set; } = Double.NaN;
        public List<ColorBarItem> Colors
        {
            get { return _colors; }
            set
            {
                _colors = value;
                Reload();
            }
        }


        public string Unit { get; set; } = string.Empty;
        public ColorBar()
        {
            colorBarGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(15) });
            colorBarGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(15) });
            this.Content = colorBarGrid;
        }

        private void Reload()
        {
            colorBarGrid.Children.Clear();
            colorBarGrid.ColumnDefinitions.Clear();
            // The loop runs Colors.Count + 3 times. For example, 5 items give 8 columns: colored
            // rectangles in columns 1 to 5 and blank ones in columns 0, 6 and 7.
            for (int i = -1; i <= _colors.Count + 1; i++)
            {
                // Columns are rebuilt on every reload after the old ones are cleared.
                this.colorBarGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(70) });
                Rectangle item = new Rectangle() { Opacity = 0.7 };
                if (i>=0 && i<_colors.Count)
                    item.SetResourceReference(Rectangle.FillProperty, _colors[i].ColorKey);
                Grid.SetColumn(item, i+1);
                Grid.SetRow(item, 0);
                this.colorBarGrid.Children.Add(item);

                // The label for item i + 1 starts in that item's column and spans the next one, so
                // it is centered on the item's right edge; i = -1 places item 0's label.
                if (i < _colors.Count - 1)
                {
                    var newUnit = string.IsNullOrEmpty(Unit) ? 
                        Helpers.ConverVolumeToString(_colors[i + 1].Max, 1, _colors.LastOrDefault().Max, "F2",true) : 
                        _colors[i + 1].Max.ToString("F2") + Unit;
                    TextBlock numItem = new TextBlock() { Text = newUnit, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, FontSize = Weldalio.UI.Theme.Fonts.Smaller };
                    Grid.SetColumn(numItem, i + 2);
                    Grid.SetRow(numItem, 1);
                    Grid.SetColumnSpan(numItem, 2);
                    this.colorBarGrid.Children.Add(numItem);
                }
            }
            // The Min label spans columns 0 and 1, which centers it on the left edge of the first
            // colored rectangle. If Unit is empty and the list has no items, LastOrDefault()
            // returns null and reading Max throws.
            var min = string.IsNullOrEmpty(Unit) ? 
                Helpers.ConverVolumeToString(Min, 1, _colors.LastOrDefault().Max, "F2",true) : 
                Min.ToString("F2") + Unit;
            TextBlock minItem = new TextBlock() { Text = min, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, FontSize = Weldalio.UI.Theme.Fonts.Smaller };
            Grid.SetColumn(minItem, 0);
            Grid.SetRow(minItem, 1);
            Grid.SetColumnSpan(minItem, 2);
            this.colorBarGrid.Children.Add(minItem);
        }
    }
}
