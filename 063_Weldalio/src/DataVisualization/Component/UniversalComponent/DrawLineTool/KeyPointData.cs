/*
 * KeyPointData holds one key point of a drawing in chart terms: its time, price, open price,
 * Distance and index, plus free-form string extras.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class KeyPointData
    {
        public bool IsBasePoint { get; set; }
        public int Distance { get; set; }
        public int KeyPointIndex { get; set; } = -1;
        public string FuquanState { get; set; } = String.Empty;
        public DateTime RealTime { get; set; }
        public double Price { get; set; }
        public double OpenPrice { get; set; }
        public DateTime CurrentDisplayTime { get; set; }

        /// <summary>
        /// Starts as an empty dictionary, so it is non-null unless a caller assigns null.
        /// </summary>
        public Dictionary<string, string> ExtraProperty { get; set; } = new Dictionary<string, string>();


        /// <summary>
        /// Distance, Price and OpenPrice start at -1, and KeyPointIndex starts at -1 through its
        /// initializer.
        /// </summary>
        public KeyPointData()
        {
            Distance = -1;
            Price = -1;
            OpenPrice = -1;
        }

        public KeyPointData(int distance, DateTime rtime, double pr, double op)
        {
            Distance = distance;
            RealTime = rtime;
            Price = pr;
            OpenPrice = op;
            // The display time starts equal to rtime, while KeyPointIndex keeps its -1 default.
            CurrentDisplayTime = rtime;
        }

    }
}
