/*
 * Builds the layout for the finance chart. The chart sits under its series header, when there is
 * one, inside a ModuleBlock whose header row holds two combo boxes. Both boxes are public and
 * start empty. FinanceData's Loaded handler fills them and reacts to what is selected, and calls
 * ModifyLabelName to rename a header label when the chosen field changes.
 */
using Weldalio.UI.Controls;
using Weldalio.Widgets.Templates;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// 继承DefaultChartTemplate 设置技术指标下拉框
    /// </summary>
    public class FinaceDateTemplate : DefaultChartTemplate
    {
        ModuleBlock moduleBlock;

        Grid grid_drawing;

        public WeldalioBorderComboBox fieldtype;

        public WeldalioBorderComboBox intervaltype;

        public FinaceDateTemplate(ChartPack chart) : base(chart)
        {
            //防止表格抖动
            grid_drawing = new Grid();

            fieldtype = new WeldalioBorderComboBox
            {
                Margin = new Thickness(0, 1, 4, 1),
            };

            intervaltype = new WeldalioBorderComboBox
            {
                Margin = new Thickness(0, 1, 4, 1),
            };

            //20 10 50 20 的原因 防止滚动条出现后指标离上下边界太近 
            chart.ChartVisual.MinOffsets = new PaddingOffset(20, 10, 50, 20);
        }

        /// <summary>
        /// Does nothing when the base template has no header, so callers can rename without
        /// checking for one first.
        /// </summary>
        public void ModifyLabelName(string old_name, string new_name)
        {
            if (HeaderTemplate != null)
            {
                HeaderTemplate.ChangeHeader(old_name, new_name);
            }
        }


        /// <summary>
        /// 替换基本框架布局
        /// </summary>
        public override FrameworkElement CreateLayout()
        {
            Grid grid = new Grid();

            DockPanel dockPanel = new DockPanel();

            List<Label> labels = new List<Label>();

            // A label is added for each series only when a header exists; otherwise the chart
            // fills the dock panel on its own.
            if (HeaderTemplate != null)
            {
                foreach (var item in Chart.Components.SeriesCollection)
                {
                    base.AddSeriesLabel(item);
                }

                dockPanel.AddChild(base.HeaderTemplate, Dock.Top);
            }

            dockPanel.AddChild(this.Chart, Dock.Top);

            grid_drawing.Children.Add(dockPanel);

            // The module block is titled with the chart's Name and wraps grid_drawing, the grid
            // built once in the constructor.
            this.moduleBlock = new ModuleBlock(this.Chart.Name, grid_drawing, labels.ToArray())
            {
            };

            //加载指标和时间组合框
            moduleBlock.dock_header.AddChild(intervaltype, Dock.Right);

            moduleBlock.dock_header.AddChild(fieldtype, Dock.Right);

            grid.Children.Add(moduleBlock);
            return grid;
        }
    }
}
