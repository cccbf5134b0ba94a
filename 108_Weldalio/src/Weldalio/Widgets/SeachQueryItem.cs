/*
 * Shows one query value as a chip: a text block displaying the value plus a semicolon, over a
 * tinted grid that also holds a close icon. The icon starts collapsed and sits at the top-right.
 * Setting Value is the only way the displayed text changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    internal class SeachQueryItem : UserControl
    {
        private String _value;
        private TextBlock block = new TextBlock{Margin = new Thickness(9, 2, 9, 2)};

        /// <summary>
        /// Public and collapsed at construction; nothing in this class makes it visible.
        /// </summary>
        public WeldalioIcon close = new WeldalioIcon("DrawingGroup.statistic.close.geometry") {SizePattern = IconSizePattern.Small };

        private Grid MainGrid = new Grid();

        public SeachQueryItem()
        {
            MainGrid.Children.Add(block);
            block.VerticalAlignment = VerticalAlignment.Center;
            // The background is the T2 brush at an opacity level.
            MainGrid.SetBackgroundKey(SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.T2,OpacityKeys.Opacity3));
            MainGrid.Children.Add(close);
            block.SetForegroundKey(BrushKeys.Gray8);
            Margin = new Thickness(0,1,3,1);
            close.Visibility = Visibility.Collapsed;
            close.HorizontalAlignment = HorizontalAlignment.Right;
            close.VerticalAlignment = VerticalAlignment.Top;
            Content = MainGrid;

        }

        public String Value
        {
            get { return _value; }
            // Example: setting "abc" shows "abc;", and a null value shows ";". The getter returns
            // the raw value without the semicolon.
            set { _value = value;
                block.Text = _value + ";";
            }
        }

    }
}
