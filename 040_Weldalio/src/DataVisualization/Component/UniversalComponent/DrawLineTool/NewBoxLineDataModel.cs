/*
 * Plain container of five price figures (high, low, amplitude, average and start) with no
 * behaviour or validation of its own.
 */
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class NewBoxLineDataModel
    {
        public double HighPrice { get; set; }

        public double LowPrice { get; set; }

        public double Amplitude { get; set; }

        public double AveragePrice { get; set; }

        public double StartPrice { get; set; }
    }
}
