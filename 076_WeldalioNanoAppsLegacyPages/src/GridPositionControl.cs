/*
 * Shows a page counter between two arrow icons for a widget that must implement
 * ISecurityGridVScrollPositionChanged. The widget's VScrollChanged event writes the row position
 * and total into the shared fields. The arrows move that position by six rows and write it back to
 * the widget's position property, so each page is six rows.
 */
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;




namespace Weldalio.NanoApps.LegacyPages
{
    public class GridPositionControl : UserControl
    {
        WeldalioIcon left = new WeldalioIcon("ArrowToLeft") { Height = 16 };
        WeldalioIcon right = new WeldalioIcon("ArrowToRight") { Height = 16 };
        Label count = new Label();
        private int _total;
        private int _position;
        private Widget ControlWidget;
        public GridPositionControl(Widget widget)
        {
            DockPanel bg = new DockPanel();

            bg.Children.Add(left);
            bg.Children.Add(count);
            bg.Children.Add(right);
            ControlWidget = widget;
            (widget as ISecurityGridVScrollPositionChanged).VScrollChanged += (position, total) =>
            {
                _position = position;
                _total = total;
                // The page is position / 6 + 1 out of (total - 1) / 6 + 1, so position 7 of 20
                // rows shows "2/4".
                count.Content = string.Format("{0}/{1}", _position / 6 + 1, (_total - 1) / 6 + 1);
            };

            left.MouseDown += (sender, e) =>
            {
                if (_position > 0)
                {
                    // Clamped at zero, so from position 4 the left arrow goes to 0, not -2.
                    _position = Math.Max(0, _position - 6);
                    count.Content = string.Format("{0}/{1}", _position / 6 + 1, (_total - 1) / 6 + 1);

                    (ControlWidget as ISecurityGridVScrollPositionChanged).position = _position;

                }
            };

            right.MouseDown += (sender, e) =>
            {
                if (_position < _total && _total > 6)
                {

                    var pp = _position + 6;
                    // A step that would reach or pass the total is refused: with 20 rows, position
                    // 18 stays put because 24 >= 20.
                    if (pp >= _total) return;
                    _position = pp;
                    (ControlWidget as ISecurityGridVScrollPositionChanged).position = _position;

                    count.Content = string.Format("{0}/{1}", pp / 6 + 1, (_total - 1) / 6 + 1);
                }
            };

            Content = bg;

        }

    }
}
