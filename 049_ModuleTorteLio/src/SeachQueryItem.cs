/*
 * Shows one query value as a tag: a grid with the Brush.Bar2 background holds the value text,
 * followed by a semicolon, and a small close icon at the top-right that starts hidden. The icon is
 * public, and nothing here makes it visible.
 */
using Weldalio.UI.Controls;
namespace Module.TorteLio
{
    using System;
    using Weldalio.Sdk.Controls;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    internal class SeachQueryItem : UserControl
    {
        /// <summary>
        /// Null until Value is first set.
        /// </summary>
        private String _value;

        private Grid MainGrid = new Grid();

        private TextBlock block = new TextBlock();

        public WeldalioIcon close = new WeldalioIcon("DrawingGroup.statistic.close.geometry");

        public SeachQueryItem()
        {
            MainGrid.Children.Add(block);
            block.Margin = new System.Windows.Thickness(9, 2, 9, 2);
            block.VerticalAlignment = VerticalAlignment.Center;
            MainGrid.SetBackgroundKey("Brush.Bar2");

            // Both children share the grid's single cell, so the 10-wide icon overlays the text's
            // top-right corner.
            MainGrid.Children.Add(close);
            close.Width = 10;

            this.Margin = new System.Windows.Thickness(0, 1, 3, 1);
            // Hidden, unlike Collapsed, keeps the icon's space in layout, so showing it later does
            // not resize the tag.
            close.Visibility = Visibility.Hidden;
            close.HorizontalAlignment = HorizontalAlignment.Right;
            close.VerticalAlignment = VerticalAlignment.Top;

            this.Content = MainGrid;
        }

        public String Value
        {
            get { return _value; }
            set
            {
                // The getter returns the raw value. The display adds a trailing semicolon, e.g.
                // "MACD" shows as "MACD;".
                _value = value;
                block.Text = _value + ";";
            }
        }
    }
}
