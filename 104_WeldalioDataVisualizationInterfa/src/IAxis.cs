/*
 * A generic axis contract that maps values of scale_type to a ratio along the axis and back.
 */
using System.Windows;

namespace Weldalio.DataVisualization.Interface
{
    public interface IAxis<scale_type> 
    {

        double ConvertValueToRatio(scale_type value, double baseValue = double.NaN,bool IsCanOverSpan=false);

        scale_type ConvertRatioToValue(double ratio);

    }
}
