/*
 * Builds the chart layout for an option profit view: a header strip stacked above the chart inside
 * a ModuleBlock whose own header is hidden. When a header template exists, each series flagged to
 * draw a head gets a strategy-name label in the top header and four legend entries in the bottom
 * header. SetOptionStrategyName later writes strategy and exercise text into that name label, so
 * it only has an effect after CreateLayout has run with a header.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public class OptionProfitHeadTemplate : Templates.DefaultChartTemplate
    {
        
        /// <summary>
        /// Holds the name label of the last series passed to AddSeriesLabel. Each call replaces it,
        /// so with several head-drawing series only the last one's label is retitled.
        /// </summary>
        private SeriesDataLabel _optionStrategyLabel;
        private ModuleBlock _moduleBlock;
        /// <summary>
        /// Created with the template and filled in CreateLayout, where it becomes the body of
        /// _moduleBlock.
        /// </summary>
        private Grid _gridDrawing = new Grid();
        public override string TemplateName
        {
            get
            {
                return "期权预计收益模板";
            }
        }
        public OptionProfitHeadTemplate(ChartWidget chart) : base(chart, false)
        {
        }

        public override FrameworkElement CreateLayout()
        {
            var content = new Grid();
            var dockpanelDrawing = new DockPanel();
            var labs = new List<Label>();
            if (HeaderTemplate != null)
            {
                foreach (SeriesVisual item in Chart._chartAssembly.SeriesCollection)
                {
                    if (item.IsDrawHead)
                    {
                        AddSeriesLabel(item);
                    }
                }

                // Docked before the chart so the header sits above it. The chart, added last,
                // takes the remaining space because DockPanel fills its last child by default.
                dockpanelDrawing.AddChild(HeaderTemplate, Dock.Top);
            }

            dockpanelDrawing.AddChild(Chart, Dock.Top);
            _gridDrawing.Children.Add(dockpanelDrawing);
            _moduleBlock = new ModuleBlock(Chart.Name, _gridDrawing, labs.ToArray(), Dock.Right);
            // The block's own header row is collapsed, and the template's header labels take its
            // place.
            _moduleBlock.dock_header.Visibility = Visibility.Collapsed;
            content.Children.Add(_moduleBlock);

            return content;
        }

        public void SetOptionStrategyName(Weldalio.Interface.OptionStrategy optionStrategy, string exerciseStr)
        {
            // Does nothing when no strategy is given or no name label exists, for example before
            // CreateLayout or without a header template.
            if (optionStrategy != null && _optionStrategyLabel != null)
            {
                // Joins name and exercise text with a full-width colon, so strategy X with
                // exercise text Y shows X：Y.
                _optionStrategyLabel.SetTitle(optionStrategy.StrategyName+"："+exerciseStr);
            }
        }

        void AddSeriesLabel(SeriesVisual item)
        {
            if (item != null)
            {
                // Top header: the strategy name label, drawn with a transparent brush, whose title
                // SetOptionStrategyName replaces.
                this._optionStrategyLabel = new SeriesDataLabel("单腿策略", BrushKeys.Transparent, new Ellipse(), false);
                HeaderTemplate.AddTopHeader(item.Name, this._optionStrategyLabel);
                // Bottom legend: a 7×2 line swatch for the profit curve, then 7×7 dot swatches for
                // the current price, strike and breakeven markers.
                var lab1 = new SeriesDataLabel("策略盈亏", BrushKeys.Blue6, 
                    new Rectangle() { Width = 7, Height = 2, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }, false);
                HeaderTemplate.AddBottomHeader(item.Name, lab1);
                lab1.Margin = new Thickness(2, 0, 0, 0);
                var lab2 = new SeriesDataLabel("现价", BrushKeys.Yellow6, 
                    new Ellipse() { Width = 7, Height = 7, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }, false);
                HeaderTemplate.AddBottomHeader(item.Name, lab2);
                var lab3 = new SeriesDataLabel("行权价", BrushKeys.Pink6, 
                    new Ellipse() { Width = 7, Height = 7, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }, false);
                HeaderTemplate.AddBottomHeader(item.Name, lab3);
                var lab4 = new SeriesDataLabel("盈亏平衡点", BrushKeys.Gray7, 
                    new Ellipse() { Width = 7, Height = 7, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }, false);
                HeaderTemplate.AddBottomHeader(item.Name, lab4);
            }
        }
    }
}
