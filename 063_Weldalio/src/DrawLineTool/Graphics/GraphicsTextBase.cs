/*
 * Base for drawings that carry text: it stores text content and styling, lays the text out as a
 * FormattedText inside a padded box, and draws and hit-tests an arrow marker with a label.
 * CreateFormattedText fills FormattedText, TextTargetRectangle and TextLocation, optionally
 * wrapping lines by character count or pixel width. DrawingArrowMark calls it, draws the arrow
 * while caching its outline in _pathGeometry, then moves the box above or below the arrow and
 * draws the text. TextIsContain reuses that cached outline and falls back to the text box.
 * Shareable is only ever set to true, when the arrow or text overlaps the plot area horizontally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Weldalio.DrawLineTool.Util;
using Weldalio.UI;

namespace Weldalio.DrawLineTool.Graphics
{
    public abstract class GraphicsTextBase : GraphicsCommon
    {
        public bool IsEdittingText { get; set; }//是否正在编辑文本
        public Rect TextTargetRectangle { get; set; }//文字背景区域
        public string TextContent { get; set; }//文字内容
        public string TextFontFamilyName { get; set; }    
        /// <summary>
        /// -1 disables wrapping and the text is laid out as given. CreateFormattedText can raise
        /// this value to the longest wrapped line's character count, so it changes between calls.
        /// </summary>
        public int TextMaxLength { get; set; } = -1;   //文字区最大长度
        /// <summary>
        /// A positive value wraps by measured pixel width; otherwise wrapping is by character
        /// count. CreateFormattedText may widen or replace this value.
        /// </summary>
        public double TextRectPixLength { get; set; } = -1; //文字区最大长度像素值
        /// <summary>
        /// The setter keeps _textFontWeight in step, because the typeface is built from the weight
        /// and not from this flag.
        /// </summary>
        public bool TextBold 
        {
            get
            {
                return _textBold;
            }
            set
            {
                _textBold = value;
                if(value)
                {
                    _textFontWeight = FontWeights.Bold;
                }
                else
                {
                    _textFontWeight = FontWeights.Normal;
                }
            }
        }//是否加粗
        /// <summary>
        /// Assigning a key clears UsingObjectColor, so the themed brush for this key is used
        /// instead of ObjectColor.
        /// </summary>
        public string TextFontBrushKey 
        {
            get
            {
                return _textFontBrushKey;
            }
            set
            {
                _textFontBrushKey = value;
                UsingObjectColor = false;
            }
        }//文字前景色
        public double TextFontSize { get; set; }//文字大小
        public bool TextUnderline { get; set; }//是否有下划线
        public string BackgroundText { get; set; } = "请输入文字";
        protected Point _rectangleLocation;//文字区域背景位置
        /// <summary>
        /// Cached arrow outline, rebuilt on every DrawArrow and built on demand by TextIsContain if
        /// nothing has been drawn yet.
        /// </summary>
        protected PathGeometry _pathGeometry;
        public FormattedText FormattedText;
        public Point TextLocation;//文字区域文字位置
        public bool BorderVisible { get; set; } = false;//文本框边框是否显示
        /// <summary>
        /// The weight and the flag both start from the same configured default, so they agree
        /// before any setter runs.
        /// </summary>
        FontWeight _textFontWeight = DrawlineConfigSetting.DefaultTextBold ? FontWeights.Bold : FontWeights.Normal;
        bool _textBold = DrawlineConfigSetting.DefaultTextBold;
        string _textFontBrushKey = DrawlineConfigSetting.DefaultTextFontBrushKey;
        public GraphicsTextBase(Point first) : base(first)
        {
            
        }
        public GraphicsTextBase(Point first, Point second) : base(first, second)
        {
            
        }
        

        /// <summary>
        /// Lays text out at RectangleLocation. Box width is the text or wrap width plus 16 (8 px
        /// each side), box height is text height plus 11, and the text sits 8 px right of and 5 px
        /// below the box corner. A missing font name becomes the theme default, empty text becomes
        /// a placeholder, and a non-positive size becomes 14.
        /// </summary>
        [Obsolete("Use the PixelsPerDip override")]
        public void CreateFormattedText(string text, Point RectangleLocation)
        {
            if (string.IsNullOrEmpty(TextFontFamilyName))
            {
                TextFontFamilyName = Theme.DefaultFontFamily.ToString()!;
            }
            if(string.IsNullOrEmpty(text))
            {
                text = "请输入文字";
            }
            if(TextFontSize <= 0)
            {
                TextFontSize = 14.0;
            }
            Typeface typeface = new Typeface(new FontFamily(TextFontFamilyName), FontStyles.Normal, _textFontWeight, FontStretches.Normal);
            Brush brush;
            // UsingObjectColor selects a frozen brush built from ObjectColor; otherwise the brush
            // is looked up in the theme by TextFontBrushKey.
            if (UsingObjectColor)
            {
                brush = Weldalio.UI.Theme.SolidColorBrushes.CreateFrozenSolidColorBrush(ObjectColor);
            }
            else
            {
                brush = Theme.Brushes[TextFontBrushKey];
            }
            double TargetWidth;
            if(TextMaxLength != -1)
            {
                StringBuilder sb = new StringBuilder();
                // Lines split on CRLF go into a list that grows while looping. Overflow remainders
                // are inserted just after the current index, so they are wrapped again on the next
                // pass. Every emitted line is followed by CRLF, and the last one is trimmed after
                // the loop.
                List<string> VirtualTestList = text.Split(new[] { "\r\n" }, StringSplitOptions.None).ToList();
                double maxWidth = 0;
                for (int i = 0; i < VirtualTestList.Count; i++)
                {
                    string s = VirtualTestList[i];
                    string TempContent = string.Empty;
                    if(TextRectPixLength > 0)
                    {
                        var formattedText = new FormattedText(s, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
                        if (formattedText.Width > TextRectPixLength)
                        {
                            // The split point is estimated from the average character width.
                            // Example: a 20-character line measuring 200 px against a 150 px limit
                            // gives 10 px per character and 15 characters.
                            var singleWidth = formattedText.Width / VirtualTestList[i].Length;
                            int length = (int)(TextRectPixLength / singleWidth);
                            // Zero happens when even one average character exceeds the limit; at
                            // least one character is taken so the remainder keeps shrinking.
                            if(length == 0)
                            {
                                length = 1;//保证每行至少有1个字符
                            }
                            var substring = s.Substring(0, length);
                            var t = new FormattedText(substring, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
                            if (t.Width <= TextRectPixLength)
                            {
                                sb.Append(substring);
                                sb.Append("\r\n");
                                string SubString = s.Substring(length, s.Length - length);
                                VirtualTestList.Insert(i + 1, SubString);
                            }
                            else
                            {
                                // If the estimated prefix is still too wide, it is shortened by
                                // one. If it is already a single character, the limit is widened
                                // to that character's width so one character always fits.
                                if(length > 1)
                                {
                                    length--;//截取后宽度还是大于文字框宽度则截取长度-1
                                }
                                else
                                {
                                    TextRectPixLength = t.Width;//最小分隔长度无法达到长文本分隔长度 则扩展长文本分隔长度
                                }
                                substring = s.Substring(0, length);
                                t = new FormattedText(substring, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
                                // Keeps trimming until the prefix fits. If the length would reach
                                // zero, one character is kept and the limit grows to its measured
                                // width, so the loop cannot stall.
                                if(t.Width > TextRectPixLength)//重构分隔长度后需再次判定再确定最终长度
                                {
                                    while(t.Width > TextRectPixLength)
                                    {
                                        length--;
                                        if(length > 0)
                                        {
                                            substring = s.Substring(0, length);
                                            t = new FormattedText(substring, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
                                        }
                                        else
                                        {
                                            length = 1;
                                            TextRectPixLength = t.Width;
                                            break;
                                        }
                                    }
                                }
                                sb.Append(substring);
                                sb.Append("\r\n");
                                string SubString = s.Substring(length, s.Length - length);
                                VirtualTestList.Insert(i + 1, SubString);
                            }
                            // Records the longest split length in TextMaxLength, so later calls
                            // stay in wrapping mode with this count.
                            if (length > TextMaxLength)
                            {
                                TextMaxLength = length;
                            }
                        }
                        else
                        {
                            sb.Append(s);
                            sb.Append("\r\n");
                            if (s.Length > TextMaxLength)
                            {
                                TextMaxLength = s.Length;
                            }
                        }
                    }
                    else
                    {
                        // Count mode cuts a line at exactly TextMaxLength characters; for example,
                        // a limit of 5 turns "abcdefgh" into "abcde" and then "fgh". Only lines
                        // that reach the limit are measured, to find the widest full line.
                        bool f1 = false;
                        if (s.Length > TextMaxLength)
                        {
                            f1 = true;
                            TempContent = s.Substring(0, TextMaxLength);
                            sb.Append(TempContent);
                            sb.Append("\r\n");
                            string SubString = s.Substring(TextMaxLength, s.Length - TextMaxLength);
                            VirtualTestList.Insert(i + 1, SubString);
                        }
                        else if (s.Length == TextMaxLength)
                        {
                            f1 = true;
                            TempContent = s;
                            sb.Append(s);
                            sb.Append("\r\n");
                        }
                        else
                        {
                            sb.Append(s);
                            sb.Append("\r\n");
                        }
                        if (f1)
                        {
                            // The public FormattedText field is used here as scratch storage; the
                            // final layout overwrites it after the loop.
                            FormattedText = new FormattedText(TempContent, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
                            if (FormattedText.Width > maxWidth)
                            {
                                maxWidth = FormattedText.Width;
                            }
                        }
                    }
                }
                // maxWidth stays 0 in pixel mode and whenever no line reaches the count limit, so
                // the existing width is kept in those cases.
                if(maxWidth > 0)
                {
                    TextRectPixLength = maxWidth;
                }
                // Still negative only in count mode with every line short. The width is then
                // estimated as one fixed character's measured width times TextMaxLength; for
                // example, 14 px times 10 gives 140 px.
                if(TextRectPixLength < 0)
                {
                    var formattedText = new FormattedText("涨", System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
                    var singleWidth = formattedText.Width;
                    TextRectPixLength = singleWidth * TextMaxLength;
                }
                TargetWidth = TextRectPixLength + 16;
                // Removes the final CRLF. Split always yields at least one element, so the builder
                // holds at least those two characters.
                sb.Remove(sb.Length - 2, 2);
                FormattedText = new FormattedText(sb.ToString(), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
            }
            else
            {
                FormattedText = new FormattedText(text, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, TextFontSize, brush);
                TargetWidth = FormattedText.Width + 16;
            }
            if (TextUnderline)
            {
                FormattedText.SetTextDecorations(TextDecorations.Underline);
            }
            TextTargetRectangle = new Rect(RectangleLocation, new Size(TargetWidth, FormattedText.Height + 11));//文本框高度接近，较LG1.0主图高一点，画图区紧贴其底部的线会被遮住
            TextLocation = new Point(RectangleLocation.X + 8, RectangleLocation.Y + 5);
        }

        /// <summary>
        /// 当第一点或者第二点都存在于绘图区时才能设置为可被分享
        /// </summary>
        public void IsPointInPlotArea()
        {
            // Only X positions strictly inside the plot area are tested. Vertical position is
            // ignored, and Shareable is never set back to false.
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (_firstPoint.X > plotArea.Left && _firstPoint.X < plotArea.Right)
            {
                Shareable = true;
            }
            else if((_secondPoint.X > plotArea.Left && _secondPoint.X < plotArea.Right))
            {
                Shareable = true;
            }
        }

        public void DrawingArrowMark(DrawingContext drawingContext, bool isUp)
        {
            if (ChartFunction == null)
            {
                return;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            // Draws only when the tip is below the plot area's top and no more than 100 px below
            // its bottom.
            if (_firstPoint.Y > plotArea.Top && _firstPoint.Y - 100 < plotArea.Bottom)
            {
                // With no text, a selected marker shows a prompt laid out at the last box
                // position. An unselected marker draws only the arrow, if its 9 px half width
                // reaches the plot area, and stops there.
                if (string.IsNullOrEmpty(TextContent))
                {
                    if (IsSelected)
                    {
                        this.CreateFormattedText("双击输入文字", _rectangleLocation);
                    }
                    else
                    {
                        if (_firstPoint.X + 9 > plotArea.Left && _firstPoint.X - 9 < plotArea.Right)
                        {
                            Shareable = true;
                            DrawArrow(drawingContext, isUp);
                        }
                        return;
                    }
                }
                else
                {
                    // The layout is made at the tip only to measure the text; the box is
                    // repositioned below, after the arrow is drawn.
                    this.CreateFormattedText(TextContent, _firstPoint);
                }
                this.DrawArrow(drawingContext, isUp);
                if (FormattedText == null)
                    return;
                // Both branches center the box horizontally on the tip. An up arrow extends
                // downward from the tip, so the box starts 25 px below it; a down arrow extends
                // upward, so the box ends 25 px above it. Example: tip (100,200), text 40x14,
                // pointing up gives a box at (72,225) of size 56x25.
                if (isUp)
                {
                    _rectangleLocation = new Point(_firstPoint.X - FormattedText.Width / 2 - 8.0, _firstPoint.Y + 25);
                }
                else
                {
                    _rectangleLocation = new Point(_firstPoint.X - FormattedText.Width / 2 - 8.0, _firstPoint.Y - 25 - FormattedText.Height - 11);
                }
                // This box replaces the one from CreateFormattedText and uses the laid-out text
                // width, not the wrap limit.
                TextTargetRectangle = new Rect(_rectangleLocation, new Size(FormattedText.Width + 16, FormattedText.Height + 11));

                // Text lying wholly left or right of the plot area is not drawn, but the arrow
                // already drawn above remains.
                if (TextTargetRectangle.Right < plotArea.Left || TextTargetRectangle.Left > plotArea.Right)
                {
                    return;
                }
                else
                {
                    Shareable = true;
                    TextLocation = new Point(_rectangleLocation.X + 8, _rectangleLocation.Y + 5);
                    drawingContext.DrawText(FormattedText, TextLocation);
                    if (this.SettingKeyPoints)
                    {
                        if (isUp)
                        {
                            // The index label goes above the tip for an up arrow and just below it
                            // for a down arrow.
                            DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y - 20), _lineBrush);
                        }
                        else
                        {
                            DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 3), _lineBrush);
                        }
                    }
                    if (TextTargetRectangle.Right > plotArea.Left && TextTargetRectangle.Left < plotArea.Right)    //添加分享处理
                    {
                        Shareable = true;
                    }

                    // The base drawing runs last, on top of the arrow and text.
                    base.Draw(drawingContext);
                }
            }
        }
        /// <summary>
        /// 鼠标点是否在线范围之内
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool TextIsContain(Point point, bool isUp)
        {
            // A tip at (0,0) is treated as unplaced.
            if (_firstPoint.X == 0.0 && _firstPoint.Y == 0.0)
                return false;
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Rejects tips more than 100 px beyond the top or bottom, or 400 px beyond the left or
            // right, of the plot area. This leaves room for a text box that extends past the tip.
            if (_firstPoint.Y + 100 <= plotArea.Top || _firstPoint.Y - 100 >= plotArea.Bottom || _firstPoint.X + 400 <= plotArea.Left || _firstPoint.X - 400 >= plotArea.Right)
            {
                return false;
            }
            if (this._pathGeometry == null)
            {
                // isUp only matters when no outline has been cached yet; otherwise the outline
                // from the last draw is used as it is.
                this._pathGeometry = GetPathGeometry(isUp);
            }
            // The arrow fill test uses LineHitTestWidth as an absolute tolerance; a miss then
            // falls back to the text box.
            bool result = this._pathGeometry.FillContains(point, LineHitTestWidth, ToleranceType.Absolute);
            return result
            ? result
            : TextTargetRectangle.Contains(point);
        }

        private void DrawArrow(DrawingContext drawingContext, bool isUp)
        {
            _pathGeometry = GetPathGeometry(isUp);
            // The arrow is filled with the background brush and has no outline pen.
            drawingContext.DrawGeometry(_backgroundBrush, null, _pathGeometry);
        }
        

        /// <summary>
        /// Builds a closed seven-segment arrow with its tip at the first point: a head 18 px wide
        /// and 11 px deep, then an 8 px wide shaft reaching 25 px from the tip. k = -1 mirrors it
        /// so an up arrow extends toward larger Y. Example: tip (100,100) pointing up gives head
        /// corners (109,111) and (91,111) and shaft ends (104,125) and (96,125).
        /// </summary>
        private PathGeometry GetPathGeometry(bool upArrow)
        {
            int k = 1;
            if (upArrow)
            {
                k = -1;
            }
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = _firstPoint;
            pathFigure.Segments.Add(new LineSegment(new Point(_firstPoint.X - 9 * k, _firstPoint.Y - 11 * k), isStroked: true));
            pathFigure.Segments.Add(new LineSegment(new Point(_firstPoint.X - 4 * k, _firstPoint.Y - 11 * k), isStroked: true));
            pathFigure.Segments.Add(new LineSegment(new Point(_firstPoint.X - 4 * k, _firstPoint.Y - 25 * k), isStroked: true));
            pathFigure.Segments.Add(new LineSegment(new Point(_firstPoint.X + 4 * k, _firstPoint.Y - 25 * k), isStroked: true));
            pathFigure.Segments.Add(new LineSegment(new Point(_firstPoint.X + 4 * k, _firstPoint.Y - 11 * k), isStroked: true));
            pathFigure.Segments.Add(new LineSegment(new Point(_firstPoint.X + 9 * k, _firstPoint.Y - 11 * k), isStroked: true));
            pathFigure.Segments.Add(new LineSegment(_firstPoint, isStroked: true));
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);
            return pathGeometry;
        }
    }
}
