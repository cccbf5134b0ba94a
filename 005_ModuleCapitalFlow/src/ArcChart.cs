/*
 * Builds a small capital-flow summary panel. A unit caption sits at the top, then three rows for
 * in, out and only-in, each with a localized caption on the left and a value label on the right
 * that starts as "--". Callers show figures by setting the public value labels, and resize the
 * rows by changing header_fontsize or row_height and calling SetLableFontSize again. A six-entry
 * colour legend can also be built, and it expects theme brushes that are solid colours.
 */
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Microsoft.Expression.Shapes;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;

namespace Module.CapitalFlow
{
    public class ArcChart : WeakEventUserControl
    {
         Dictionary<QuoteField, Microsoft.Expression.Shapes.Arc> arc_dictionary = new Dictionary<QuoteField, Microsoft.Expression.Shapes.Arc>();
         public DockPanel main_panel = new DockPanel();
         public DockPanel in_dock = new DockPanel() { LastChildFill = false };
         DockPanel out_dock = new DockPanel() { LastChildFill = false };
         DockPanel only_in_dock = new DockPanel() { LastChildFill = false };
         public Label in_lb = new Label() { Content = "--" };
         public Label out_lb = new Label() { Content = "--" };
         public Label only_in_lb = new Label() { Content = "--" };
         public string header_fontsize = "FontSize.Normal";
         public int row_height = 22;
         Label lb_in = new Label();
         Label lb_out = new Label();
         Label lb_only_in = new Label();
         Label unit_label = new Label();
        /// <summary>
        /// The brush must be a SolidColorBrush, or the cast yields null and reading Color fails.
        /// The stops at 0 and 0.2 share one colour, then jump to transparent, so a hard colour bar
        /// covers the top fifth of the label (about 4.8 of its 24 px) while the text sits at the
        /// bottom.
        /// </summary>
        private Label make_legend(string text, Brush brush) { 
            return new Label()
            {
                Content = text,
                Height = 24,
                VerticalContentAlignment = VerticalAlignment.Bottom,
                Background = new LinearGradientBrush(new GradientStopCollection() { new GradientStop((brush as SolidColorBrush).Color, 0), new GradientStop((brush as SolidColorBrush).Color, 0.2), new GradientStop(Colors.Transparent, 0.2), new GradientStop(Colors.Transparent, 1) }, new Point(0.5, 0), new Point(0.5, 1))
            };
        }
        /// <summary>
        /// The first three entries dock Left and the last three dock Right. Each Right-docked child
        /// is placed inward from the right edge, so the buy entries read 3, 2, 1 from the left and
        /// the sell entries read 3, 2, 1 toward the right edge, mirroring each other around the
        /// free middle.
        /// </summary>
        private DockPanel make_legend_panel()
        {
            var dock_panel = new DockPanel()
            {
                LastChildFill = false,
                Children = { 
                    make_legend ("小单",Theme.ResourceBrush("big_buy_3_brush")),
                    make_legend ("中单",Theme.ResourceBrush("big_buy_2_brush")),
                    make_legend ("大单",Theme.ResourceBrush("big_buy_1_brush")),
                    make_legend ("大单",Theme.ResourceBrush("big_sell_1_brush")),
                    make_legend ("中单",Theme.ResourceBrush("big_sell_2_brush")),
                    make_legend ("小单",Theme.ResourceBrush("big_sell_3_brush"))
                }
            };
            DockPanel.SetDock(dock_panel.Children[0], Dock.Left);
            DockPanel.SetDock(dock_panel.Children[1], Dock.Left);
            DockPanel.SetDock(dock_panel.Children[2], Dock.Left);
            DockPanel.SetDock(dock_panel.Children[3], Dock.Right);
            DockPanel.SetDock(dock_panel.Children[4], Dock.Right);
            DockPanel.SetDock(dock_panel.Children[5], Dock.Right);
            return dock_panel;
        }
        /// <summary>
        /// Reapplies the current header_fontsize key to every caption and value label and sets
        /// row_height on the unit label and the three rows. It can be called again after those
        /// public fields change.
        /// </summary>
        public void SetLableFontSize()
        {
            lb_in.SetFontSizeKey(header_fontsize);
            lb_out.SetFontSizeKey(header_fontsize);
            lb_only_in.SetFontSizeKey(header_fontsize);
            in_lb.SetFontSizeKey(header_fontsize);
            out_lb.SetFontSizeKey(header_fontsize);
            unit_label.SetFontSizeKey(header_fontsize);
            only_in_lb.SetFontSizeKey(header_fontsize);
            unit_label.Height = row_height;
            in_dock.Height = row_height;
            out_dock.Height = row_height;
            only_in_dock.Height = row_height;

        }
        public ArcChart()
        {
            // Captions are bound by resource key, so they follow the localized text rather than
            // fixed strings.
            lb_in.SetContentKey("CapitalFlow.In");
            lb_out.SetContentKey("CapitalFlow.Out");
            lb_only_in.SetContentKey("CapitalFlow.OnlyIn");
            unit_label.SetContentKey("CapitalFlow.Unit");
            // With LastChildFill off, the last row does not stretch to take the leftover height,
            // so every row keeps row_height.
            main_panel.LastChildFill = false;
            unit_label.Padding = new Thickness(4, 2, 0, 0);
            DockPanel.SetDock(unit_label, Dock.Top);
            main_panel.Children.Add(unit_label);
            in_dock.AddChild(lb_in, Dock.Left);
            in_dock.AddChild(in_lb, Dock.Right);
            out_dock.AddChild(lb_out, Dock.Left);
            out_dock.AddChild(out_lb, Dock.Right);
            only_in_dock.AddChild(lb_only_in, Dock.Left);
            only_in_dock.AddChild(only_in_lb, Dock.Right);
            // Captions get 4 px of left padding and values get 4 px of right padding, so text
            // stays clear of both edges.
            lb_in.Padding = new Thickness(4, 2, 0, 0);
            lb_out.Padding = new Thickness(4, 2, 0, 0);
            lb_only_in.Padding = new Thickness(4, 2, 0, 0);
            in_lb.Padding = new Thickness(0, 2, 4, 0);
            out_lb.Padding = new Thickness(0, 2, 4, 0);
            only_in_lb.Padding = new Thickness(0, 2, 4, 0);
            SetLableFontSize();
            // Rows added with Dock.Top stack in call order under the unit label: in, then out,
            // then only-in.
            main_panel.AddChild(in_dock, Dock.Top);
            main_panel.AddChild(out_dock, Dock.Top);
            main_panel.AddChild(only_in_dock, Dock.Top);
            Content = main_panel;
            SetBackgroundKey("Brush.Module");
        }
    }
}
