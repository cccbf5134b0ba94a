/*
 * Hosts a vertical stack of charts in a single Grid, where each added chart gets its own row. The
 * constructor starts the stack with one QuoteChart. Saving writes a ChartGroup element with the
 * TitleName attribute only.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Battlefield.Engine;
using Weldalio.Core;
using Weldalio.UI.Controls;

namespace Battlefield.Standard.Widgets
{
    public class ChartGroup : NewWidget
    {
        private Grid ChartGrid
        {
            get;
        } = new Grid();

        public ChartGroup()
        {
            Content = ChartGrid;

            var qchart = new QuoteChart();

            AddChildChart(qchart);
        }

        public void AddChildChart(Chart chart)
        {
            ChartGrid.Children.Add(chart);
            // Each row uses the same star weight of 100, so all rows share the height equally:
            // with three charts, each row gets a third.
            ChartGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Star) });
            // Count - 1 is the index of the row just added, so the third chart goes to row 2.
            Grid.SetRow(chart, ChartGrid.RowDefinitions.Count - 1);            
        }

        public override void Activate()
        {
        }

        public override void Deactive()
        {
        }

        public override XElement ExportConfig()
        {
            return new XElement("ChartGroup",
                new XAttribute("TitleName", TagName));
        }

        public override XElement ExportDefaultConfig()
        {
            return ExportConfig();
        }

        public override void ImportConfig(XElement element)
        {
            base.ImportConfig(element);
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }
}
