/*
 * Draws a horizontal bar whose filled share follows a fraction. A rectangle sits in the first of
 * two grid columns, and SetPercentage reweights the columns as percent and 1 - percent stars.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Weldalio.UI.Controls;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component
{
    class PercentageRect : UserControl
    {
        Grid grid = new Grid ();
        Rectangle rectangle = new Rectangle() {
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
            VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
        };

        public PercentageRect ()
        {
            // Both columns start at zero width, so the bar is empty until SetPercentage runs.
            grid.AddColumn (new GridLength (0.0));
            grid.AddColumn (new GridLength (0.0));
            grid.AddElement (rectangle, 0, 0, 1, 1);
            Content = grid;
        }

        public void SetPercentage(double percent)
        {
            var restPercent = 1.0 - percent;
            // Snaps a vanishing remainder to exactly zero.
            if (Math.Abs (restPercent) < double.Epsilon)
                restPercent = 0.0;
            // For 0.25, the columns become 0.25* and 0.75*, filling a quarter. Percent must stay
            // within 0..1, since GridLength rejects negative weights.
            grid.ColumnDefinitions.Clear ();
            grid.AddColumn (new GridLength (percent, GridUnitType.Star));
            grid.AddColumn (new GridLength (restPercent, GridUnitType.Star));
        }

        public void SetBrushKey(string brushKey)
        {
            rectangle.SetStrokeKey (brushKey);
            rectangle.SetFillKey (brushKey);
        }
    }
}
