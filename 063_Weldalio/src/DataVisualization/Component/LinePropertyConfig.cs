/*
 * Plain data holder for one drawn line's settings: an index, two endpoints, a scale, a brush key,
 * opacity, a checked flag and a price difference, with no behavior.
 */
using System;
using System.Windows;

namespace Weldalio.DataVisualization.Component
{
    public class LinePropertyConfig
    {
        public int Index { get; set; }
        public Point FirstPoint { get; set; }
        public Point SecondPoint { get; set; }
        public double Scale { get; set; }
        public string Brushkey { get; set; }
        public double Opacity { get; set; }
        public bool IsChecked { get; set; }
        public double PriceDifference { get; set; }

        public LinePropertyConfig()
        {
        }

    }

}
