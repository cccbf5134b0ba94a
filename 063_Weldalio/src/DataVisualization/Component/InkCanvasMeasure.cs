/*
 * Draws a distance-measurement line together with a text label. Each Draw rebuilds the label from
 * MeasureDistanceDrawTexts, paints a translucent background sized to the text at DrawTextPoint,
 * draws the text on top, and then lets GraphicsLine draw the line itself. The label width and
 * height are exposed so callers can position it, but they read 0 until the first Draw has built
 * the text.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.UI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

using Theme = Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component
{   
    public class GraphicsDistanceLine : GraphicsLine
    {
        /// <summary>
        /// Entries appear in the label in list order, each rendered as the name, a spaced colon,
        /// the value and three trailing spaces.
        /// </summary>
        public List<MeasureDistanceDrawText> MeasureDistanceDrawTexts { get; set; } = new List<MeasureDistanceDrawText>();
        private readonly double _textFontSize = 14.0;
        private FontStyle _textFontStyle;
        private FontWeight _textFontWeight;
        private FontStretch _textFontStretch;
        private FormattedText _formattedText;
        private string _textFontFamilyName = Theme.Fonts.DefaultFontFamily.ToString();
        /// <summary>
        /// The given colour becomes graphicsObjectColor, which is also used for the label text
        /// brush.
        /// </summary>
        public GraphicsDistanceLine(FontStyle textFontStyle, FontWeight textFontWeight, FontStretch textFontStretch, Color objectColor)
        {
            _textFontWeight = textFontWeight;
            _textFontStretch = textFontStretch;
            _textFontStyle = textFontStyle;
            graphicsObjectColor = objectColor;
        }

        public Point DrawTextPoint { get; set; }
        /// <summary>
        /// 获取绘制的测量结果高度
        /// </summary>
        public double GetDrawTextHeight
        {
            // This reads 0 until CreateFormattedText has succeeded at least once, so it must be
            // read after a Draw call.
            get
            {
                if (_formattedText != null)
                {
                    return _formattedText.Height;
                }
                return 0;
            }
        }
        /// <summary>
        /// 获取绘制的测量结果宽度
        /// </summary>
        public double GetDrawTextWidth
        {
            get
            {
                if (_formattedText != null)
                {
                    return _formattedText.Width;
                }
                return 0;
            }
        }
        /// <summary>
        /// This sets selected to true on every draw, before the base class draws.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            selected = true;
            // The text is rebuilt before the rectangle is drawn, so the background uses the size
            // of the current entries rather than stale ones.
            CreateFormattedText();
            Brush baseTextBrush = Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, 0.8);
            drawingContext.DrawRectangle(
                baseTextBrush, new Pen(baseTextBrush, 1.0),
                new Rect(DrawTextPoint.X, DrawTextPoint.Y, GetDrawTextWidth, GetDrawTextHeight));
            drawingContext.DrawText(_formattedText, DrawTextPoint);

            // The base line is drawn last, so it paints over the label where the two overlap.
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Any exception is swallowed, which leaves _formattedText holding whatever text was built
        /// before.
        /// </summary>
        private void CreateFormattedText()
        {
            try
            {
                // If the font family name is null or empty, it falls back to the theme default
                // before the Typeface is built.
                if (String.IsNullOrEmpty(_textFontFamilyName) == true)
                {
                    _textFontFamilyName = Theme.Fonts.DefaultFontFamily.ToString();
                }
                var typeface = new Typeface(
                    new FontFamily(_textFontFamilyName),
                    _textFontStyle, _textFontWeight,
                    _textFontStretch);
                // For example, entries (dx, 12) and (dy, 5) give "dx : 12   dy : 5   ". The
                // trailing spaces count toward the measured width.
                StringBuilder sbName = new StringBuilder();
                foreach (var item in MeasureDistanceDrawTexts)
                {
                    sbName.Append(item.Name);
                    sbName.Append(' ');
                    sbName.Append(':');
                    sbName.Append(' ');
                    sbName.Append(item.Value);
                    sbName.Append(' ');
                    sbName.Append(' ');
                    sbName.Append(' ');
                }
                // The text uses invariant culture, a fixed size of 14 and a frozen brush in the
                // object colour.
                _formattedText = new FormattedText(
                  sbName.ToString(),
                  System.Globalization.CultureInfo.InvariantCulture,
                  FlowDirection.LeftToRight,
                  typeface,
                  _textFontSize,
                  Factory.CreateFrozenSolidColorBrush(graphicsObjectColor));
            }
            catch
            {
            }
        }
    }

    public struct MeasureDistanceDrawText
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

}
