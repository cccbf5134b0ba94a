/*
 * Plain container of five price figures for a box drawing; nothing here derives one value from
 * another.
 */
namespace Weldalio.DataVisualization.Component.DrawLineTool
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
