using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The saved form of a GraphicsText (DrawingCanvas makes it for id 67 and keeps Text in the
    /// line's TextContent attribute): its box's two corners, saved and rebuilt as a rectangle's,
    /// with the text and its font size and family.
    /// </summary>
    public class PropertiesGraphicsText : PropertiesGraphicsRectangle
    {
        public string Text;
        public double TextFontSize;
        public string TextFontFamilyName;

        public PropertiesGraphicsText()
        {
        }

        public PropertiesGraphicsText(GraphicsText text)
        {
            Text = text.Text;
            TextFontSize = text.TextFontSize;
            TextFontFamilyName = text.TextFontFamilyName;
            init_param(text, new List<Point> { new Point(text.Left, text.Top), new Point(text.Right, text.Bottom) });
        }

        /// <summary>The box is placed as a saved rectangle's; the note takes its corners.</summary>
        public override GraphicsBase CreateGraphics()
        {
            var box = (GraphicsRectangleBase)base.CreateGraphics();
            return new GraphicsText(Text, box.Left, box.Top, box.Right, box.Bottom, objectColor, TextFontSize, TextFontFamilyName,
                FontStyles.Normal, FontWeights.Normal, FontStretches.Normal, fuquan_state, version)
            {
                Id = box.Id
            };
        }
    }
}
