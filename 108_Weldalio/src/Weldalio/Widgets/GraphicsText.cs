using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A text note drawn on a chart (tool id 67, "文本"): ToolText places
    /// it with a click and opens a text box over its box, DrawingCanvas.HideTextbox writes the typed
    /// text back, sizes the box to the text box and calls UpdateRectangle, and PropertiesGraphicsText
    /// saves it. It draws its text at the box's top left in its colour and font, and is hit anywhere
    /// in its box.
    /// </summary>
    public class GraphicsText : GraphicsRectangleBase
    {
        public string Text { get; set; }
        public double TextFontSize { get; set; }
        public string TextFontFamilyName { get; set; }
        public FontStyle TextFontStyle { get; set; }
        public FontWeight TextFontWeight { get; set; }
        public FontStretch TextFontStretch { get; set; }

        public GraphicsText(string text, double left, double top, double right, double bottom, Color objectColor,
            double fontSize, string fontFamilyName, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch,
            int fuquan_state, int version, bool auto_resize = false)
        {
            Text = text;
            rectangleLeft = left;
            rectangleTop = top;
            rectangleRight = right;
            rectangleBottom = bottom;
            graphicsObjectColor = objectColor;
            graphicsLineWidth = 1;
            TextFontSize = fontSize;
            TextFontFamilyName = fontFamilyName;
            TextFontStyle = fontStyle;
            TextFontWeight = fontWeight;
            TextFontStretch = fontStretch;
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 67;
            Name = "文本";
            RefreshDrawing();
        }

        /// <summary>Draws the note again after its text or box changed.</summary>
        public void UpdateRectangle()
        {
            RefreshDrawing();
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
                throw new ArgumentNullException("drawingContext");
            if (!string.IsNullOrEmpty(Text))
            {
                var typeface = new Typeface(new FontFamily(TextFontFamilyName), TextFontStyle, TextFontWeight, TextFontStretch);
                var text = new FormattedText(Text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface,
                    TextFontSize, new SolidColorBrush(ObjectColor));
                drawingContext.DrawText(text, Rectangle.TopLeft);
            }
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point, bool show_tip = false)
        {
            return before_contains(point) && Rectangle.Contains(point);
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsText(this);
        }
    }
}
