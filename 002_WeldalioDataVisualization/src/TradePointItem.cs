/*
 * A series point with one value plus high and low values that the constructor leaves at zero.
 */
namespace Weldalio.DataVisualization
{
    using System;

    public class TradePointItem : SeriesPointItem
    {

        public double HighVal { get; set; }
        public double LowVal { get; set; }

        public TradePointItem(DateTime time, double val)
            : base(time, new System.Collections.Generic.List<double> { val })
        {
        }

    }
}
