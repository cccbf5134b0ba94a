/*
 * Draws a measuring line with a text label. Each Draw rebuilds the label from
 * MeasureDistanceDrawTexts, fills a box at DrawTextPoint sized to the text, writes the text, and
 * then lets the base class draw the line. StartPoint and EndPoint read and write the base class's
 * _lineStart and _lineEnd. MoveHandleTo moves one end, keeping it no further right than the last
 * data point where required, and then reloads the key points and refreshes the chart.
 */
using Weldalio.DrawLineLib.Graphics;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib
{
    public class GraphicsDistanceLine: GraphicsLine
    {


        public Point StartPoint
        {
            get => _lineStart;
            set => _lineStart = value;

        }

        public Point EndPoint
        {
            get => _lineEnd;
            set => _lineEnd = value;

        }
        /// <summary>
        /// Each entry becomes "Name : Value" followed by three spaces, and all entries join on one
        /// line. An empty list gives empty text.
        /// </summary>
        public List<MeasureDistanceDrawText> MeasureDistanceDrawTexts { get; set; } = new List<MeasureDistanceDrawText>();


        private readonly double _textFontSize = 14;
        private System.Windows.FontStyle _textFontStyle ;
        /// <summary>
        /// If this name is emptied, CreateFormattedText falls back to the theme's default family
        /// again.
        /// </summary>
        private string _textFontFamilyName = Weldalio.UI.Theme.Fonts.DefaultFontFamily.ToString();
        private System.Windows.FontWeight _textFontWeight;
        private System.Windows.FontStretch _textFontStretch;


        /// <summary>
        /// DoWithoutCixi set to true makes MoveHandleTo skip FixMousePoint. The line starts with no
        /// extension and no arrow at either end.
        /// </summary>
        public GraphicsDistanceLine(System.Windows.FontStyle textFontStyle, System.Windows.FontWeight textFontWeight, System.Windows.FontStretch textFontStretch, System.Windows.Media.Color objectColor)
        {
            _textFontWeight = textFontWeight;
            _textFontStretch = textFontStretch;
            _textFontStyle = textFontStyle;
            ObjectColor = objectColor;
            DoWithoutCixi = true;
            IsExtendStart = false;
            IsExtendEnd = false;
            IsArrowStart = false;
            IsArrowEnd = false;
        }


        /// <summary>
        /// Top-left corner of both the label box and the text. It is set by the caller.
        /// </summary>
        public Point DrawTextPoint { get; set; }

        /// <summary>
        /// Height of the last text that was built. It is 0 before the first Draw, or when the first
        /// build failed. The width below follows the same rule.
        /// </summary>
        public double GetDrawTextHeight
        {
            get
            {
                if (_formattedText != null)
                {
                    return _formattedText.Height;
                }
                return 0;
            }

        }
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


        FormattedText _formattedText;
        /// <summary>
        /// The line is marked selected on every draw, before base.Draw. The label is rebuilt each
        /// time, so a change to MeasureDistanceDrawTexts shows on the next draw. The line is drawn
        /// last, over the box.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            IsSelected = true;
            CreateFormattedText();
            // The theme brush F3 at 0.8 opacity serves as both the fill and the 1-pixel border.
            Brush moveHandelColor =Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(Weldalio.UI.BrushKeys.F3, 0.8);
            // The box takes its size from the freshly measured text, so CreateFormattedText must
            // run before this line.
            DrawingCanvasHelper.DrawRectangleAndFixPoints(new Rect(DrawTextPoint.X, DrawTextPoint.Y, GetDrawTextWidth, GetDrawTextHeight), drawingContext, moveHandelColor, new Pen(moveHandelColor, 1));
            drawingContext.DrawText(_formattedText, DrawTextPoint);

            base.Draw(drawingContext);
        }
        private void CreateFormattedText()
        {
            try
            {
                if (string.IsNullOrEmpty(_textFontFamilyName))
                {
                    _textFontFamilyName = Weldalio.UI.Theme.Fonts.DefaultFontFamily.ToString();
                }
                var typeface = new Typeface(new FontFamily(_textFontFamilyName), _textFontStyle, _textFontWeight, _textFontStretch);
                var str = new StringBuilder();
                // For example, {Dist, 12} and {Bars, 5} give "Dist : 12   Bars : 5   ".
                foreach (var item in MeasureDistanceDrawTexts)
                {

                    str.Append(item.Name);
                    str.Append(' ');
                    str.Append(':');
                    str.Append(' ');
                    str.Append(item.Value);
                    str.Append(' ');
                    str.Append(' ');
                    str.Append(' ');
                }
                // Invariant culture and left-to-right flow. The text brush is a frozen brush made
                // from ObjectColor.
                _formattedText = new FormattedText(str.ToString(), CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, _textFontSize, Weldalio.UI.Factory.CreateFrozenSolidColorBrush(ObjectColor));
            }
            catch { }

        }


        /// <summary>
        /// The x of the last data index is the right limit. Handle 1 is always clamped to it, and
        /// the other handle is clamped only on a cross-period line. With a limit of 800, handle 1
        /// dragged to 850 lands at 800, while handle 2 keeps 850. Any handle number other than 1
        /// moves the end point.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            var lastXPoint = ChartFunction.GetMouseXByIndex(ChartFunction.GetXAxisCount() - 1);
            if (!DoWithoutCixi)
            {
                point = FixMousePoint(point, false);
            }
            if (IsCrossPeriodLine || (handleNumber == 1))
            {
                if (point.X > lastXPoint)
                {
                    point.X = lastXPoint;
                }
            }

            if (handleNumber == 1)
            {
                _lineStart = point;
            }
            else
            {
                _lineEnd = point;
            }
            // The key points are recomputed before the refresh so that the redraw uses the new
            // ends.
            ReloadKeyPointsList();
            ChartFunction.RefreshDrawing();
        }

        public override bool XmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            return true;
        }
    }
    /// <summary>
    /// One name/value pair of the label.
    /// </summary>
    public struct MeasureDistanceDrawText
    {
        public string Name { get; set; }
        public string Value { get; set; }

    }

}
