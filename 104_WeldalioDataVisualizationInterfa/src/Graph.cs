/*
 * Holds a list of ArrowHeadParameter points as a SeriesDataSet; Clear empties that list.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Context;
using System.Windows.Media;
using System.Windows;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Interface {

    public class ArrowHeadDataSet : SeriesDataSet
    {
        public List<ArrowHeadParameter> points = new List<ArrowHeadParameter>();

        public override void Clear()
        {
            this.points.Clear();
        }
    }
}
