/*
 * Builds the chart's layout as an outer Grid holding a ModuleBlock around _gridDrawing, which
 * holds a DockPanel with the optional header above the chart. When a header template exists, each
 * series flagged IsDrawHead gets two legend entries added to it. The ModuleBlock's own header row
 * is collapsed.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Templates;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 期权敏感字段走势图样式
    /// </summary>
    public class OptionSenstiveTemplate : DefaultChartTemplate
    {
        /// <summary>
        /// Null until CreateLayout runs.
        /// </summary>
        private ModuleBlock _moduleBlock;

        /// <summary>
        /// 拖拽对应的画布
        /// </summary>
        private Grid _gridDrawing = new Grid();

        public OptionSenstiveTemplate(ChartWidget chart)
            : base(chart, false)
        { }

        public override string TemplateName
        {
            get
            {
                return "期权敏感字段走势图";
            }
        }

        public override FrameworkElement CreateLayout()
        {
            var container = new Grid();
            var dockDrawing = new DockPanel();
            List<Label> dataLabels = new List<Label>();
            // Labels are only added inside this check, so AddSeriesLabel can use HeaderTemplate
            // without a null test.
            if (HeaderTemplate != null)
            {
                foreach (var item in Chart._chartAssembly.SeriesCollection)
                {
                    if (item.IsDrawHead)
                    {
                        AddSeriesLabel(item);
                    }
                }
                // The header is added before the chart, so it sits above it.
                dockDrawing.AddChild(HeaderTemplate, Dock.Top);
            }
            dockDrawing.AddChild(Chart, Dock.Top);
            // _gridDrawing is created once per template, so every CreateLayout call adds one more
            // DockPanel to it.
            _gridDrawing.Children.Add(dockDrawing);
            _moduleBlock = new ModuleBlock(Chart.Name, _gridDrawing, dataLabels.ToArray(), Dock.Bottom);
            // Hides the block's header row; the series legend lives in HeaderTemplate instead.
            _moduleBlock.dock_header.Visibility = Visibility.Collapsed;
            container.Children.Add(_moduleBlock);
            return container;
        }

        /// <summary>
        /// 增加标示
        /// </summary>
        /// <param name="item"></param>
        private void AddSeriesLabel(SeriesVisual item)
        {
            // Each flagged series gets the same two entries under its name: "expected value" with
            // a blue 7×2 bar and "current price" with a yellow 7×7 dot. Two flagged series
            // therefore give four entries.
            var dataLabelBlock = new SeriesDataLabel("预期值", BrushKeys.Blue6, new Rectangle() { Width = 7, Height = 2, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }, false, null);
            HeaderTemplate.AddTopHeader(item.Name, dataLabelBlock);
            var dataLabelBlock2 = new SeriesDataLabel("现价", BrushKeys.Yellow6, new Ellipse() { Width = 7, Height = 7, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }, false, null);
            HeaderTemplate.AddTopHeader(item.Name, dataLabelBlock2);
        }
    }
}
