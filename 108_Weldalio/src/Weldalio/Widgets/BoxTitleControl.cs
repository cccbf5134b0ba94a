/*
 * Builds a titled section: a top row that centers a text block between two short gradient lines,
 * with any further controls stacked beneath it through AddControl. The constructor builds the
 * whole layout once, and the Title setter writes into the text block created there. LastChildFill
 * is turned off, so every child docked at the top keeps its own height instead of the last one
 * stretching into the space left over.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class BoxTitleControl : DockPanel
    {
        /// <summary>
        /// The getter returns the field, which the setter updates along with the displayed text.
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                // tb is created by the constructor through CreateDefaultLayout, so Title can be
                // set at any time after construction and the shown text follows each assignment.
                tb.set_ui_text(value);
            }
        }
        public BoxTitleControl()
        {
            CreateDefaultLayout();
        }
        System.Windows.Controls.TextBlock tb;

        private Line leftLine;
        private Line RightLine;
        string title = string.Empty;

        /// <summary>
        /// Both lines are 36 units wide and horizontal, and they mirror each other. The gradient
        /// runs from L1 to C3 on the left line and from C3 to L1 on the right one, so the C3 end,
        /// the same key as the title's foreground, sits next to the text. The 8-unit margin is on
        /// the side that faces the text.
        /// </summary>
        private Line MakeLine(bool isleft)
        {
            if (isleft)
            {
                Line result = new Line()
                {
                    X1 = 0,
                    Y1 = 0,
                    X2 = 36,
                    Y2 = 0,
                    StrokeThickness = 1,
                    Margin = new Thickness(0, 0, 8, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    Stroke = new LinearGradientBrush(new GradientStopCollection {
                        new GradientStop( Theme.SolidColorBrushes[BrushKeys.L1].Color,0),
                        new GradientStop( Theme.SolidColorBrushes[BrushKeys.C3].Color,1)})
                };
                return result;
            }
            else
            {
                Line result = new Line()
                {
                    X1 = 0,
                    Y1 = 0,
                    X2 = 36,
                    Y2 = 0,
                    StrokeThickness = 1,
                    Margin = new Thickness(8, 0, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    Stroke = new LinearGradientBrush(new GradientStopCollection {
                        new GradientStop( Theme.SolidColorBrushes[BrushKeys.C3].Color,0),
                        new GradientStop( Theme.SolidColorBrushes[BrushKeys.L1].Color,1)})
                };
                return result;
            }
        }

        private void CreateDefaultLayout()
        {
            LastChildFill = false;
            leftLine = MakeLine(true);
            RightLine = MakeLine(false);
            this.tb = new System.Windows.Controls.TextBlock
            {
                Text = this.Title,
                VerticalAlignment = VerticalAlignment.Center,
                FontFamily = new System.Windows.Media.FontFamily("Microsoft Yahei"),
            };
            tb.SetForegroundKey(BrushKeys.C3);
            tb.SetFontSizeKey(FontKeys.Small);
            // The inner panel is centered horizontally, so the line, text, line group stays
            // centered at any width; MinHeight keeps the title row 24 units tall even while the
            // title is empty.
            DockPanel dock = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                MinHeight = 24
            };
            dock.AddChild(leftLine, Dock.Left);
            dock.AddChild(tb, Dock.Left);
            dock.AddChild(RightLine, Dock.Left);
            // The title row is added first, so it stays above every control that AddControl docks
            // later.
            this.AddChild(dock, Dock.Top);
        }

        public void AddControl(UIElement element)
        {
            // Each call docks at Top after the existing children, so added elements stack in call
            // order below the title row.
            this.AddChild(element, Dock.Top);
        }
    }
}
