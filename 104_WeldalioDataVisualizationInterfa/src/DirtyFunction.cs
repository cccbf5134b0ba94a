/*
 * Adds one unit in the given decimal place: a value of 2.5 with 2 digits gives 2.51.
 */
using System;
using System.Windows;

namespace Weldalio.DataVisualization.Interface
{
    public static class DirtyFunction
    {
        public static double DirtyMissingAccuracy(double value, int digits)
        {
            return value + 1.0 / Math.Pow(10, digits);
        }
    }
}
