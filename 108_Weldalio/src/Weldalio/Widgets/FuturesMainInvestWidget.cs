/*
 * Hosts a data-analysis widget created through ModuleHost and limited to the main contracts
 * position rise/fall analysis, with 4-pixel cell margins and no cell borders.
 */
using IDataAnalysisConfigurable = Weldalio.Sdk.IDataAnalysisConfigurable;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class FuturesMainInvestWidget : Widget
    {
        public FuturesMainInvestWidget()
        {
            // The returned widget is cast to both IDataAnalysisConfigurable and
            // DataAnalysisWidget, so its key must resolve to that type.
            var dataAnalysisWidget = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
            dataAnalysisWidget.MinHeight = 155;
            (dataAnalysisWidget as IDataAnalysisConfigurable).DataAnalysisTypes = new DataAnalysis[] {
                DataAnalysis.MainContractsPositionRiseFall };
            (dataAnalysisWidget as DataAnalysisWidget).CellMargin = new GridLength(4);
            (dataAnalysisWidget as DataAnalysisWidget).CellBorderThickness = new Thickness(0);

            Child = dataAnalysisWidget;
        }

        public override bool isLogicSealMember { get; set; }
        /// <summary>
        /// These overrides do nothing. Only the hosted child widget is involved.
        /// </summary>
        public override void MarketChanged(string market) { }
        public override void StartDataFeed() { }
        public override void StopDataFeed() { }
    }
}
