/*
 * Extends the default chart template with a success-rate label in the module header, which shows
 * dashes until its Content is replaced. CreateLayout puts the optional header and the chart into a
 * dock panel inside grid_drawing. When a description exists, it overlays a hidden description in
 * the same grid and adds an icon button that swaps the two. The grid goes into a ModuleBlock whose
 * header gets the rate label docked on the right. The label and grid_drawing are created once in
 * the constructor and shared by every CreateLayout call.
 */
using System.Collections.Generic;
using System.Linq;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using System.Windows.Controls;
using System.Windows;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Templates;

namespace Weldalio.Widgets.Charting
{
    public class TodayUpperSuccessTemplate : DefaultChartTemplate
    {
        ModuleBlock moduleBlock;
        Grid grid_drawing;
        public Label todayuppersuccesslabel;  //今日封板成功率

        public TodayUpperSuccessTemplate(ChartPack chart) : base(chart)
        {
            grid_drawing = new Grid();
            todayuppersuccesslabel = new Label()
            {
                Content = "封板成功率：--",
                Padding = new Thickness(0, 2, 8, 2),
            };
        }

        public override string TemplateName => "今日封板成功率";

        public override FrameworkElement CreateLayout()
        {
            Grid grid_root = new Grid();
            DockPanel dockPanel_chart = new DockPanel();

            var labels = new List<Label>();
            // Series labels and the header are added only when a header template is set. The
            // header is docked above the chart.
            if (HeaderTemplate is not null)
            {
                foreach (SeriesVisual series in Chart.Components.SeriesCollection)
                {
                    AddSeriesLabel(series);
                }

                dockPanel_chart.AddChild(HeaderTemplate, Dock.Top);
            }

            dockPanel_chart.AddChild(Chart, Dock.Top);
            grid_drawing.Children.Add(dockPanel_chart);

            // 添加指标简介
            UIElement desc = null;
            // With no description, labels stays empty and the module header gets no info button.
            if (!string.IsNullOrEmpty(Description))
            {
                Label btn_openDesc = new Label()
                {
                    Focusable = false,
                    Width = 17,
                    Height = 17,
                    Content = new WeldalioIcon("DrawingGroup.About")
                };

                labels.Add(btn_openDesc);

                desc = UIExtension.CreateIndexDesc(Description);

                // desc.IsVisible is read by both lines before it changes. If the description is
                // showing, the chart becomes visible and the description hidden, and the reverse
                // when it isn't. Swapping the two lines would break this.
                btn_openDesc.MouseLeftButtonDown += (sender, e) =>
                {
                    Chart.Visibility = desc.IsVisible ? Visibility.Visible : Visibility.Hidden;
                    desc.Visibility = desc.IsVisible ? Visibility.Hidden : Visibility.Visible;
                };

                // It starts hidden so the chart shows first. Being in the same grid cell, it
                // covers the chart area when shown.
                desc.Visibility = Visibility.Hidden;
                grid_drawing.Children.Add(desc);
            }

            moduleBlock = new ModuleBlock(Chart.Name, grid_drawing, labels.ToArray());
            // The rate label is docked right, beside whatever ModuleBlock already puts in its
            // header.
            moduleBlock.dock_header.AddChild(todayuppersuccesslabel, Dock.Right);
            grid_root.Children.Add(moduleBlock);

            UIExtension.CreateBorder();

            return grid_root;
        }
    }
}
