/*
 * Shared chart drawing state and helpers. The static pens stay null until ReloadPenAndBrush builds
 * them from theme brush keys, and the limit-state pen helper falls back to RisePen. Fixed sizes,
 * margins and the zoom tables of stick widths and intervals set chart geometry. The snapping
 * helpers move line and rectangle coordinates onto whole or half pixels before drawing. The value
 * helpers pick a numeric format string from the size of a value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Interface
{
    ///<summary>
    ///坐标轴和绘图区域的各种几何数据都是基于这些数据
    ///</summary>
    public static class ChartHelpers
    {
        // 单色笔
        public static Pen NormalPen { get; set; } // 普通线笔
        /// <summary>
        /// Not part of the check in ReloadPenAndBrush; it is rebuilt, at thickness 3, whenever the
        /// checked pens are.
        /// </summary>
        public static Pen BoldPen { get; set; } // 粗线笔
        public static Pen TextHighLight { get; set; } // 文字高亮笔
        public static Pen RisePen { get; set; } // 涨的笔
        public static Pen FallPen { get; set; } // 跌的笔
        public static Pen CandleRisePen { get; set; } // 线型蜡烛图涨的笔
        public static Pen CandleFallPen { get; set; } // 线型蜡烛图跌的笔
        public static Pen DataWhitePen { get; set; } // 平的笔
        public static Pen BollMidPen { get; set; } // 布林的笔
        public static Pen ExclaimationPen { get; set; }

        /// <summary>The text a quote shows for a value it has not got (the "--" the field texts give).</summary>
        public const string BadValue = "--";

        public static readonly double LeftAxisWidth = 58;
        public static readonly double MiniLeftAxisWidth = 8;
        public static readonly double MiniWidthJudge = 380;
        public static readonly double RightAxisWidth = 58;
        public static readonly double MiniRightAxisWidth = 8;
        public static readonly double TitleBarHeight = 20;
        public static readonly double NoneTitleBarHeight = 0;  //没有指标名字的标题条
        public static readonly double XAxisHeight = 20;
        public static readonly double XAxisHideBottomMargin = 8;                    // XAxis相较于内部容器的Bottom Margin
        public static readonly double IndexTopInterval = 2;                      // 指数曲线和上方X轴间隔
        public static readonly double MasterTopInterval = 10;                     // k线300~1200点
        public static readonly double KSpaceHeight = 10;
        public static readonly double SliderHeight = 20;
        public static readonly double TitlebarLeftMargin = 7;
        public static readonly int KDefaultAdditionCount = 130; //使用浏览区域的最左侧日期减去这个增补天数，启应日期变远，实际这是一个周期而非天数
        public static readonly double KlineDefaultMargin = 3; //Kline 左右紧贴不存在，左右有间距
        public static readonly double default_k_plot_margin_x = 99;

        public static readonly int OverlapBlockWidth = 60;
        public static readonly Thickness DefaultThickness = new Thickness(8, 0, 0, 0);
        public static readonly Thickness DefaultZeroThickness = new Thickness(0);
        public static readonly Thickness DefaultSpecialThickness = new Thickness(8, 0, 0, 0);
        public static readonly Thickness DefaultParamThickness = new Thickness(12, 0, 0, 0);
        public static readonly double TitleBarArrowHeight = 15;//指标参数的箭头

        /// <summary>
        /// The single typeface GetFormattedText uses, read from the theme once at type
        /// initialization, so a later change to the font family does not reach it.
        /// </summary>
        public static readonly Typeface tf = new Typeface(Theme.Fonts.DefaultFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

        public static readonly double LabelFontSize = Theme.Fonts.Smaller;    // X轴字体大小
        public static readonly double GridLineNormalLineThickness = 1.0;            // 网格线普通线型线条粗细
        public static readonly double GridLineBoldLineThickness = 2.0;              // 网格线薄荷绿线型线条粗细
        /// <summary>
        /// Half a pixel, added after truncation so odd-width lines sit on pixel centres.
        /// </summary>
        public static readonly double corrector = 0.5;  //补偿像素的尺寸
        /// <summary>
        /// Unlike LabelFontSize, which is fixed at type initialization, this reads the theme's
        /// FontKeys.Smaller size on every get.
        /// </summary>
        public static double DynamicLabelFontSize
        {
            get
            {
                return Theme.Fonts[FontKeys.Smaller];
            }
        }

        /// <summary>
        /// Equals stickWidths[13], as defualtInterval equals stickIntervals[13], where 13 is
        /// defaultZoomIndex.
        /// </summary>
        public static readonly double defualtStickWidth = 5;
        public static readonly double defualtInterval = 2;
        public static readonly int defaultZoomIndex = 13;
        public static readonly int defualtTrendZoomIndex = 1;

        /// <summary>
        /// Nineteen entries, non-increasing from 61 to 1, paired by index with the nineteen entries
        /// of stickIntervals.
        /// </summary>
        public static readonly double[] stickWidths = new double[] { 61, 51, 43, 37, 33, 27, 23, 19, 17, 13, 11, 9, 7, 5, 3, 3, 1, 1, 1 };

        public static readonly double[] stickIntervals = new double[] { 12, 10, 8, 7, 7, 6, 6, 5, 4, 4, 4, 3, 3, 2, 2, 1, 2, 1, 0 };

        public static readonly double CompareOffset = 1E-5;//降低浮点数比较精度
        public const double Trillion = 1E+12;
        public readonly static double TenThousand = 10000;
        public readonly static double Thousand = 1000;
        public readonly static double Hundred = 100;
        public readonly static double Ten = 10;
        public readonly static double Billion = 1E+8;
        public static readonly double AuctionAreaOfPlotAreaMin = 4;
        public static readonly double AuctionAreaOfPlotAreaMax = 16;
        public static readonly double CloseAuctionAreaOfPlotAreaMin = 8;
        public static readonly double CloseAuctionAreaOfPlotAreaMax = 32;

        ///<summary> 硬调颜色并反映到笔和刷，一旦调色，这个函数包含三个笔全部改变，整个图会重绘</summary>
        public static void ReloadPenAndBrush()
        {
            // The pens built here are kept while every one still has the same RGB as its theme
            // brush.
            bool pensCurrent = NormalPen != null && NormalPen.Brush.EqualsRGB(Theme.Brushes[BrushKeys.L1])
                && TextHighLight.Brush.EqualsRGB(Theme.Brushes[BrushKeys.C1])
                && RisePen.Brush.EqualsRGB(Theme.Brushes[BrushKeys.DataRise])
                && FallPen.Brush.EqualsRGB(Theme.Brushes[BrushKeys.DataFall])
                && CandleRisePen.Brush.EqualsRGB(Theme.Brushes[BrushKeys.CandleRise])
                && CandleFallPen.Brush.EqualsRGB(Theme.Brushes[BrushKeys.CandleFall])
                && DataWhitePen.Brush.EqualsRGB(Theme.Brushes[BrushKeys.DataUnchanged])
                && BollMidPen.Brush.EqualsRGB(Theme.Brushes[BrushKeys.Yellow6])
                && ExclaimationPen.Brush.EqualsRGB(Theme.Brushes[BrushKeys.Gold6]);
            // The && chain short-circuits, so a null NormalPen, as before the first call, forces a
            // rebuild. Once NormalPen is set, the other checked pens are read directly and must be
            // non-null; the rebuild below sets them all together.
            if (!pensCurrent)
            {
                // Every pen is rebuilt, not only the one whose colour changed.
                NormalPen = Theme.Pens.MakePen(BrushKeys.L1);
                BoldPen = Theme.Pens.MakePen(BrushKeys.L1, 3, null);
                TextHighLight = Theme.Pens.MakePen(BrushKeys.C1);
                RisePen = Theme.Pens.MakePen(BrushKeys.DataRise);
                FallPen = Theme.Pens.MakePen(BrushKeys.DataFall);
                CandleRisePen = Theme.Pens.MakePen(BrushKeys.CandleRise);
                CandleFallPen = Theme.Pens.MakePen(BrushKeys.CandleFall);
                DataWhitePen = Theme.Pens.MakePen(BrushKeys.DataUnchanged);
                BollMidPen = Theme.Pens.MakePen(BrushKeys.Yellow6);
                ExclaimationPen = Theme.Pens.MakePen(BrushKeys.Gold6);
            }
            // The trend and trade configs rebuild their own pens on every call.
            TrendConfig.ReloadPen();
            TradeConfing.ReloadPen();
        }

        /// <summary>
        /// "3" gives "PalleteBrush.3", the same text the int overload gives for 3.
        /// </summary>
        public static string IndexToBrushKey(string index)
        {
            return @"PalleteBrush." + index;
        }
        public static string IndexToBrushKey(int index)
        {
            return string.Format(@"PalleteBrush.{0}", index);
        }
        public static Pen MakeFreezePen(Brush brush, double thickness = 1)
        {
            Pen pen = new Pen(brush, thickness);
            // A frozen pen can't be changed afterwards, and WPF can share it across threads
            // without tracking changes.
            pen.Freeze();
            return pen;
        }

        public static Pen MakeFreezePen(Brush brush, DashStyle dashStyle, double thickness = 1)
        {
            Pen pen = new Pen(brush, thickness) { DashStyle = dashStyle };
            pen.Freeze();
            return pen;
        }

        public static GuidelineSet MakeRectGuidLineSet(Rect rect)
        {
            // Guidelines on all four edges let WPF snap the rectangle's edges to device pixels
            // when the set is pushed before drawing.
            GuidelineSet set = new GuidelineSet();
            set.GuidelinesX.Add(rect.Left);
            set.GuidelinesX.Add(rect.Right);

            set.GuidelinesY.Add(rect.Top);
            set.GuidelinesY.Add(rect.Bottom);

            return set;
        }

        public static GuidelineSet MakePointGuidLineSet(Point point)
        {
            GuidelineSet set = new GuidelineSet();
            set.GuidelinesX.Add(point.X);
            set.GuidelinesY.Add(point.Y);
            return set;
        }

        public static FormattedText GetFormattedText(string text, Brush brush, double size)
        {
            // Current culture, left-to-right flow and the shared tf typeface; only the text, brush
            // and size change per call.
            return new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, tf, size, brush);
        }

        // 均等容器（宽度相等）
        public static List<double> average_layout(int segment_count)
        {
            // The result has segment_count + 1 entries, a leading 0 and then the share of each
            // segment: 4 gives [0, 0.25, 0.25, 0.25, 0.25]. A count of 0 or less gives [0].
            List<double> layout = new List<double>();

            layout.Add(0);
            for (double i = 0; i < segment_count; i++)
                layout.Add(1.0 / segment_count);

            return layout;
        }

        // 等差容器（宽度等差数列）
        public static List<double> convert_to_actual_layout_ex(List<double> user_layout)
        {
            // Weights are divided by their sum, so [1, 2, 3] (sum 6) gives [0, 1/6, 1/3, 1/2]. An
            // empty list gives [0], a zero sum gives NaN or infinite entries, and the input list
            // is left as it was.
            double sum = 0;
            foreach (double i in user_layout)
                sum += i;                // 求和，进行归一化

            List<double> actual_layout = new List<double>();

            actual_layout.Insert(0, 0);      // 归一化后的序列
            foreach (double i in user_layout)
                actual_layout.Add(i / sum);

            user_layout = actual_layout;

            return actual_layout;
        }

        public static string RecoverValue(string value)
        {
            // Matching is ordinal and case-sensitive, and any other string, "wr" included, is
            // returned unchanged. A null value passes the == tests but then reaches value.Equals,
            // which throws NullReferenceException.
            if (value == @"WR")
                value = "W&R";
            else if (value == @"volume")
                value = "成交量";
            else if (value == @"amount")
                value = "成交额";
            else if (value == @"MA")
                value = "均线";
            else if (value == @"zhuli")
                value = "主力";
            else if (value == @"position")
                value = "持仓量";
            else if (value == @"9zhuan")
                value = "神奇九转";
            else if (value == @"DKX")
                value = "多空线";
            else if (value.Equals("basis")) // 基差
                value = "基差";
            else if (value.Equals("资金抄底"))
                value = "L2-资金抄底";
            else if (value.Equals("资金仓位"))
                value = "L2-资金仓位";
            return value;
        }

        public static Point FixLinePointsByBorderThickness(double x, double y, double width)
        {
            // An even width only truncates. Any other width, odd or fractional, goes through
            // fix_delta_value onto a pixel centre: x = 10.7 gives 10.5 at width 1 and 10 at width
            // 2.
            if (width % 2 == 0)
            {
                x = fix_position_value(x);
                y = fix_position_value(y);
            }
            else
            {
                x = fix_delta_value(x);
                y = fix_delta_value(y);
            }
            return new Point(x, y);
        }
        public static Point[] FixStraightLinePoints(Point p1, Point p2, double width = 1)
        {
            bool isvertical = p1.X == p2.X;
            bool isHorizontal = p1.Y == p2.Y;
            bool isOdd = width % 2 != 0;
            // The exact == tests mean only exactly vertical or horizontal lines are snapped;
            // anything else comes back as given.
            if (!isvertical && !isHorizontal)
            {
                return new Point[] { p1, p2 };
            }
            else
            {
                // All four coordinates are truncated, then for odd widths only the coordinate
                // across the line moves half a pixel: (10.7, 3.2)-(10.7, 40.9) at width 1 becomes
                // (10.5, 3)-(10.5, 40). Coinciding points take the vertical branch, and the
                // caller's points are copies, so they are unchanged.
                p1.X = fix_position_value(p1.X);
                p1.Y = fix_position_value(p1.Y);
                p2.X = fix_position_value(p2.X);
                p2.Y = fix_position_value(p2.Y);
                if (isvertical && isOdd)
                {
                    p1.X = fix_delta_value(p1.X);
                    p2.X = fix_delta_value(p2.X);
                }
                else if (isHorizontal && isOdd)
                {
                    p1.Y = fix_delta_value(p1.Y);
                    p2.Y = fix_delta_value(p2.Y);
                }
                return new Point[] { p1, p2 };
            }

        }
        public static void DrawLineAndFixPoints(Point pointLeft, Point pointRight, DrawingContext drawingContext, Pen pen, double width = 1)
        {
            var newPoints = FixStraightLinePoints(pointLeft, pointRight, width);
            drawingContext.DrawLine(pen, newPoints[0], newPoints[1]);
        }
        public static void DrawRectangleAndFixPoints(Rect rect, DrawingContext drawingContext, Brush brush, Pen pen)
        {
            //pen thickness's Maybe at all times 1?因为这个原因，这段代码不能整理，暂时做成共用方法，调用处看起来比较乱
            var point1 = new Point((int)rect.Left + corrector, (int)rect.Top + corrector);
            // Both corners are truncated and moved half a pixel whatever the pen's thickness:
            // Rect(2.3, 4.8, 10, 5) is drawn from (2.5, 4.5) to (12.5, 9.5).
            var point2 = new Point((int)rect.Right + corrector, (int)rect.Bottom + corrector);
            drawingContext.DrawRectangle(brush, pen, new Rect(point1, point2));
        }

        public static double fix_position_value(double native)
        {
            // The int cast truncates toward zero, so -3.9 gives -3.
            return (int)native;
        }

        public static double fix_delta_value(this double native)
        {
            // 7.9 gives 7.5, and -0.4 gives 0.5 because (int)-0.4 is 0.
            return (int)native + corrector;
        }
        public static double fix_delta_x_value(double native)
        {
            return ChartHelpers.fix_delta_value(native) - 1;
        }
        public static bool IsPlotAreaValid(this IPlotArea plotArea)
        {
            // A null area gives false instead of throwing.
            if (plotArea == null || !plotArea.IsValid())
            {
                return false;
            }
            return true;
        }

        ///<summary>状态为特殊情况并使用默认颜色的蜡烛状态</summary>
        public static bool DrawWithKLineDefaultBrush(LimitState state)
        {
            // True only for the three upward states when the normal candle's rise body key is
            // Transparent, or the three downward states when its fall body key is. && binds before
            // ||, so each state pairs with its own key test.
            if (state == LimitState.UpLimit && CandleConfig.CandleLineParameter.NormalCandleLine.BodyRiseBrushKey == BrushKeys.Transparent ||
                   state == LimitState.BombBoard && CandleConfig.CandleLineParameter.NormalCandleLine.BodyRiseBrushKey == BrushKeys.Transparent ||
                   state == LimitState.UpWarp && CandleConfig.CandleLineParameter.NormalCandleLine.BodyRiseBrushKey == BrushKeys.Transparent ||
                   state == LimitState.DownLimit && CandleConfig.CandleLineParameter.NormalCandleLine.BodyFallBrushKey == BrushKeys.Transparent ||
                   state == LimitState.BombHole && CandleConfig.CandleLineParameter.NormalCandleLine.BodyFallBrushKey == BrushKeys.Transparent ||
                   state == LimitState.DownWarp && CandleConfig.CandleLineParameter.NormalCandleLine.BodyFallBrushKey == BrushKeys.Transparent)
            {
                return true;
            }
            return false;
        }

        public static Pen GetCurrentLimitStatePen(LimitState state, PriceLimitsEventArgs args)
        {
            Pen currentPen;
            // BombHole shares BombBoardPen and DownWarp shares UpWarpPen. args is read only for
            // the six listed states, and the default RisePen is null until ReloadPenAndBrush has
            // run.
            switch (state)
            {
                case LimitState.UpLimit:
                    currentPen = args.LimitUpPen;
                    break;
                case LimitState.DownLimit:
                    currentPen = args.LimitDownPen;
                    break;
                case LimitState.BombBoard:
                    currentPen = args.BombBoardPen;
                    break;
                case LimitState.BombHole:
                    currentPen = args.BombBoardPen;
                    break;
                case LimitState.UpWarp:
                    currentPen = args.UpWarpPen;
                    break;
                case LimitState.DownWarp:
                    currentPen = args.UpWarpPen;
                    break;
                default:
                    currentPen = RisePen;
                    break;
            }
            return currentPen;
        }

        ///<summary>判断当前蜡烛是否由红转绿</summary>
        public static bool IsRise(int i, double close, double open, CandleLineDataSet candleSeriesData, IDictionary<DateTime, Dictionary<Field, FieldValue>> candleCache)
        {
            // A doji (exact close == open) is judged against the previous close. For i > 0 that
            // close comes from candleCache at the previous point's date, so open = close = 10
            // after a close of 9.8 counts as rising, and a missing date throws
            // KeyNotFoundException. At i == 0, pre_close is used.
            bool isRising = close > open;
            if (close == open && i > 0)
            {
                DateTime preDate = candleSeriesData.points[i - 1].date_time;
                double preClose = candleCache[preDate][(Field)QuoteFields.close].ValueAsDouble();
                isRising = preClose < open;
            }
            else if (close == open && i == 0)//解决线上红蜡烛变为线型蜡烛，标题颜色不对的问题；第i-1个点没数据，无法判断其开盘价，红转绿
            {
                isRising = close > candleSeriesData.pre_close;
            }
            return isRising;
        }
        #region Value Auto Format
        public static string SolveChineseString(double value, double unit, double avgvalue)
        {
            //中文价量格式,计算所得单位即为最大单位
            if (unit >= ChartHelpers.TenThousand)     //大单位为万时
            {
                // A unit of at least TenThousand always gives two decimals of value / unit in the
                // current culture: 123456 with unit 10000 gives "12.35".
                return (value / unit).ToString("F2");     //最大的单位为万时，保留2位小数
            }
            else if (avgvalue / ChartHelpers.Trillion >= 1)//亿千万百位不为0时，保留三位有效数字
            {
                return (value / unit).ToString("F2");
            }
            else if (avgvalue / ChartHelpers.Billion >= 1)//亿千万百位不为0时，保留三位有效数字
            {
                return (value / unit).ToString("F2");
            }
            else if (avgvalue / ChartHelpers.TenThousand >= 1)//千万百位不为零时，保留三位有效数字
            {
                return (value / unit).ToString("F2");
            }
            else if (avgvalue / 1000 >= 1)//千位不为零时，保留三位有效数字
            {
                // Otherwise avgvalue picks the band: from 1000 to below TenThousand gives no
                // decimals, so 1234.56 with unit 1 prints "1235". The bands from TenThousand up
                // also give two decimals.
                return (value / unit).ToString("F0");
            }
            else if (avgvalue / 100 >= 1)//到这里如果大于百说明值大于1万小于1000万的话处理为保留一位小数,百位为零,保留一位小数
            {
                return (value / unit).ToString("F1");
            }
            else if (avgvalue / 10 >= 1)//百位不为零时，十位个位和保留四位有效数字
            {
                return (value / unit).ToString("F2");
            }
            else if (avgvalue > 1)
            {
                //十位和个位为零时，个位保留四位有效数字，中间补零直到填到四位为止
                return (value).ToString("F3");
            }
            else
            {
                // Reached when avgvalue is 1 or less, or NaN, which fails every comparison. The
                // raw value is then formatted without dividing by unit.
                return value.ToString(foo3(value));
            }
        }
        public static string foo3(double value)
        {
            // Zero gets the format "0". Otherwise the format is "0.#", plus one "#" for each zero
            // after the point before the first digit, plus "##". For 0.005 the loop runs twice,
            // giving "0.#####" and "0.005"; 0.5 and above give "0.###".
            if (value == 0)
                return "0";
            else if (value > 0)
            {
                var num = value;
                var str = new System.Text.StringBuilder();
                str.Append("0.#");
                for (int i = 0; num * 10 / 1 < 1; i++)
                {
                    num *= 10;
                    str.Append('#');
                }
                str.Append("##");
                return str.ToString();
            }
            else
            {
                // The mirror for negatives, looping while num * 10 > -1, so -0.005 also gets
                // "0.#####". NaN lands here as well, skips the loop and gets "0.###".
                var num = value;
                var str = new System.Text.StringBuilder();
                str.Append("0.#");
                for (int i = 0; num * 10 / 1 > -1; i++)
                {
                    num *= 10;
                    str.Append('#');
                }
                str.Append("##");
                return str.ToString();
            }
        }
        #endregion
    }
}
