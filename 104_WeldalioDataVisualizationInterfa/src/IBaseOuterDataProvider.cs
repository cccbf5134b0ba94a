/*
 * The base contract that both candle data providers extend. It gives components the axes,
 * cross-line placement, slider label text, the cache-mode flag and extra quote fields.
 */
using System.Windows;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    public interface IBaseOuterDataProvider
    {
        IXAxisHandler XAxisDataHandler { get; }

        NumericAxis GetYAxis();

        double AddCrossLineToCenter(double MouseX);

        string ConvertXSliderFormmat(System.DateTime date);

        System.Tuple<string, string> ConvertYSliderFormmat(Point point);

        bool IsUseCacheMode{ get;}

        System.Collections.Generic.Dictionary<QuoteField, object> GetComponentExtFieldData();
    }
}
