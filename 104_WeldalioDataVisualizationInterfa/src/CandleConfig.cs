/*
 * Holds static candle-chart styling and price-source state for drawing code to read. Pens and
 * colors come two ways. The Normal* getters build pens on demand from brush keys in
 * ChartConfig.Instance and rebuild them when the theme color changes. The public fields are filled
 * in one batch by ReloadCandleConfigs. CurrentKLineType drives GetKLineSourcePrice, which sets
 * CurrentKLineSourcePrice, which SetSourcePrice and UpdateSourcePrice then apply to CandlePoint
 * values, so after a type change these calls must run in that order.
 */
using Weldalio.Core;
using Weldalio.DrawLineLib;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    public static class CandleConfig
    {
        /// <summary>
        /// Cached pens behind the six Normal* getters; each is null until its first read and is
        /// replaced whenever the theme brush for the configured key no longer matches.
        /// </summary>
        private static Pen _normalCandleLineBodyRisePen;
        private static Pen _normalCandleLineBorderRisePen;
        private static Pen _normalCandleLineRisePen;
        private static Pen _normalCandleLineBodyFallPen;
        private static Pen _normalCandleLineBorderFallPen;
        private static Pen _normalCandleLineFallPen;

        /// <summary>
        /// Filled only by GetCongifColor through ReloadCandleConfigs; until that runs, the pens and
        /// brushes are null and the colors and flags hold their type defaults.
        /// </summary>
        public static Pen RisePen;
        public static Pen FallPen;
        public static Brush BodyRiseBrush;
        public static Brush BodyFallBrush;
        public static Pen BorderRisePen;
        public static Pen BorderFallPen;
        public static Pen LineRisePen;
        public static Pen LineFallPen;
        public static bool AutoLineWidth;
        public static Color AreaFillColor;
        public static Pen LinePen;
        public static Pen BaselineTopLinePen;
        public static Pen BaselineBottomLinePen;
        public static Color BaselineTopFillColor;
        public static Color BaselineBottomFillColor;
        public static double BaselinePostion;
        public static Pen BaselinePen;
        public static LinearType LinearType;

        public static Pen BaselineTopLineBoldPen;
        public static Pen BaselineBottomLineBoldPen;
        public static Pen LineBoldPen;

        /// <summary>
        /// Read straight from the shared ChartConfig instance on each access.
        /// </summary>
        public static CandleLineParameter CandleLineParameter
        {
            get { return ChartConfig.Instance.ChartOperation.CandleLineParameter; }
        }

        public static Pen NormalCandleLineBodyRisePen
        {
            get
            {
                // A Transparent key is swapped for BrushKeys.F1 before lookup, so this pen is
                // never built from the Transparent brush; the fall-body getter does the same, but
                // the border and line getters do not.
                var colorKey = ChartConfig.Instance.ChartOperation.CandleLineParameter.NormalCandleLine.BodyRiseBrushKey;
                if (colorKey.Equals(BrushKeys.Transparent))
                    colorKey = BrushKeys.F1;
                // Reuses the cached pen while EqualsRGB says the current theme brush for the key
                // matches the pen's brush, so a theme switch or a changed key yields a new pen on
                // the next read with no explicit reset.
                if (_normalCandleLineBodyRisePen == null
                    || !Theme.Brushes[colorKey].EqualsRGB(_normalCandleLineBodyRisePen.Brush))
                {
                    _normalCandleLineBodyRisePen = Theme.Pens.MakePen(colorKey);
                }
                return _normalCandleLineBodyRisePen;
            }
        }

        public static Pen NormalCandleLineBorderRisePen
        {
            get
            {
                var colorKey = ChartConfig.Instance.ChartOperation.CandleLineParameter.NormalCandleLine.BorderRiseBrushKey;
                // Same cache-and-compare rule as the body getter, but with no Transparent
                // substitution: the key is looked up as configured.
                if (_normalCandleLineBorderRisePen == null
                    || !Theme.Brushes[colorKey].EqualsRGB(_normalCandleLineBorderRisePen.Brush))
                {
                    _normalCandleLineBorderRisePen = Theme.Pens.MakePen(colorKey);
                }
                return _normalCandleLineBorderRisePen;
            }
        }
        public static Pen NormalCandleLineRisePen
        {
            get
            {
                var colorKey = ChartConfig.Instance.ChartOperation.CandleLineParameter.NormalCandleLine.LineRiseBrushKey;
                if (_normalCandleLineRisePen == null
                    || !Theme.Brushes[colorKey].EqualsRGB(_normalCandleLineRisePen.Brush))
                {
                    _normalCandleLineRisePen = Theme.Pens.MakePen(colorKey);
                }
                return _normalCandleLineRisePen;
            }
        }


        public static Pen NormalCandleLineBodyFallPen
        {
            get
            {
                var colorKey = ChartConfig.Instance.ChartOperation.CandleLineParameter.NormalCandleLine.BodyFallBrushKey;
                if (colorKey.Equals(BrushKeys.Transparent))
                    colorKey = BrushKeys.F1;
                if (_normalCandleLineBodyFallPen == null
                    || !Theme.Brushes[colorKey].EqualsRGB(_normalCandleLineBodyFallPen.Brush))
                {
                    _normalCandleLineBodyFallPen = Theme.Pens.MakePen(colorKey);
                }
                return _normalCandleLineBodyFallPen;
            }
        }

        public static Pen NormalCandleLineBorderFallPen
        {
            get
            {
                var colorKey = ChartConfig.Instance.ChartOperation.CandleLineParameter.NormalCandleLine.BorderFallBrushKey;
                if (_normalCandleLineBorderFallPen == null
                    || !Theme.Brushes[colorKey].EqualsRGB(_normalCandleLineBorderFallPen.Brush))
                {
                    _normalCandleLineBorderFallPen = Theme.Pens.MakePen(colorKey);
                }
                return _normalCandleLineBorderFallPen;
            }
        }

        public static Pen NormalCandleLineFallPen
        {
            get
            {
                var colorKey = ChartConfig.Instance.ChartOperation.CandleLineParameter.NormalCandleLine.LineFallBrushKey;
                if (_normalCandleLineFallPen == null
                    || !Theme.Brushes[colorKey].EqualsRGB(_normalCandleLineFallPen.Brush))
                {
                    _normalCandleLineFallPen = Theme.Pens.MakePen(colorKey);
                }
                return _normalCandleLineFallPen;
            }
        }

        /// <summary>
        /// The limit-candle settings are read live from ChartConfig on every access, so changes
        /// made there show up at once.
        /// </summary>
        public static LimitCandle LimitCandleUp
        {
            get { return ChartConfig.Instance.ChartOperation.CandleLineParameter.LimitCandleUp; }
        }

        public static LimitCandle LimitCandleDown
        {
            get { return ChartConfig.Instance.ChartOperation.CandleLineParameter.LimitCandleDown; }
        }

        public static LimitCandle BombCandleBoard
        {
            get { return ChartConfig.Instance.ChartOperation.CandleLineParameter.BombCandleBoard; }
        }

        public static LimitCandle UpWarpCandleBoard
        {
            get { return ChartConfig.Instance.ChartOperation.CandleLineParameter.UpWarpCandleBoard; }
        }

        /// <summary>
        /// The setter writes into the shared ChartConfig, so a change made here is seen by every
        /// reader of ChartOperation.CandleGapType.
        /// </summary>
        public static GapType CandleGapType
        {
            get { return ChartConfig.Instance.ChartOperation.CandleGapType; }

            set { ChartConfig.Instance.ChartOperation.CandleGapType = value; }
        }

        /// <summary>
        /// Starts as NormalKLine; GetKLineSourcePrice maps it to CurrentKLineSourcePrice.
        /// </summary>
        public static KLineType CurrentKLineType { get; set; } = KLineType.NormalKLine;

        /// <summary>
        /// Holds the enum's zero value until GetKLineSourcePrice runs; SetSourcePrice falls back to
        /// the close price for any value it does not list.
        /// </summary>
        public static KLineSourcePrice CurrentKLineSourcePrice { get; set; }

        private static void GetCongifColor()
        {
            // RisePen, BorderRisePen, LineRisePen and BaselineTopLinePen are all read from
            // ChartHelpers.CandleRisePen, and the matching fall fields from CandleFallPen.
            RisePen = ChartHelpers.CandleRisePen;
            FallPen = ChartHelpers.CandleFallPen;

            BodyRiseBrush = Theme.Brushes[BrushKeys.CandleRise];
            BodyFallBrush = Theme.Brushes[BrushKeys.CandleFall];

            BorderRisePen = ChartHelpers.CandleRisePen;
            BorderFallPen = ChartHelpers.CandleFallPen;

            LineRisePen = ChartHelpers.CandleRisePen;
            LineFallPen = ChartHelpers.CandleFallPen;

            // Reset on every reload, so any earlier change to AutoLineWidth, BaselinePostion or
            // LinearType is lost when ReloadCandleConfigs runs.
            AutoLineWidth = false;

            AreaFillColor = Theme.SolidColorBrushes[BrushKeys.F2].Color;
            LinePen = Theme.Pens.MakePen(BrushKeys.F2);
            // The bold variants pass a thickness of 3 to MakePen; the plain LinePen uses MakePen's
            // default thickness.
            LineBoldPen = Theme.Pens.MakePen(BrushKeys.F2, 3);

            BaselineTopLinePen = ChartHelpers.CandleRisePen;
            BaselineTopLineBoldPen = ChartHelpers.CandleFallPen;
            BaselineBottomLinePen = Theme.Pens.MakePen(BrushKeys.CandleRise, 3);
            BaselineBottomLineBoldPen = Theme.Pens.MakePen(BrushKeys.CandleRise, 3);
            BaselineTopFillColor = Theme.SolidColorBrushes[BrushKeys.CandleFall].Color;
            BaselineBottomFillColor = Theme.SolidColorBrushes[BrushKeys.CandleRise].Color;
            BaselinePostion = 0.5; // default
            // WPF dash lengths scale with pen thickness, so at thickness 3 the pattern 2, 3 draws
            // 6-unit dashes and 9-unit gaps.
            var dashStyle = new DashStyle();
            dashStyle.Dashes = new DoubleCollection();
            dashStyle.Dashes.Add(2);
            dashStyle.Dashes.Add(3);
            BaselinePen = Theme.Pens.MakePen(BrushKeys.CandleRise, 3, dashStyle);
            LinearType = LinearType.Normal;
        }

        public static void GetKLineSourcePrice()
        {
            // 将 KLineType 对应到默认的 返回值
            string newKLineSourcePriceKey;
            // Only AverageKLine gets AverageClosePrice; every other type, NormalKLine included,
            // maps to ClosePrice.
            switch (CurrentKLineType)
            {
                case KLineType.AverageKLine:
                    newKLineSourcePriceKey = KLineSourcePrice.AverageClosePrice.ToString();
                    break;
                default:
                    newKLineSourcePriceKey = KLineSourcePrice.ClosePrice.ToString();
                    break;
            }

            KLineSourcePrice newKLineSourcePrice;
            //用 ClosePrice 作为默认的 key，基本不会取不到值，就算取不到，也会用 默认值
            if (Enum.TryParse(newKLineSourcePriceKey, out newKLineSourcePrice))
            {
                CurrentKLineSourcePrice = newKLineSourcePrice;
            }
            else
            {
                //new attributeKey map to KLineSourcePrice fail.
                CurrentKLineSourcePrice = KLineSourcePrice.ClosePrice;
            }
        }


        /// <summary>
        /// The public pens, brushes and colors reflect the Theme only as it was at the last call of
        /// this method.
        /// </summary>
        public static void ReloadCandleConfigs()
        {
            GetCongifColor();
        }

        public static int KeyLeftEnd = -100;
        public static int KeyRightEnd = 100;

        public static void SetSourcePrice(CandlePoint point)
        {
            // Worked example with open 7, high 14, low 6, close 13: HeghestLowsetBy2 gives 10,
            // HeghestLowsetCloseBy3 gives 33/3 = 11, and both AverageClosePrice and
            // HeghestLowsetCloseOpenBy4 give 40/4 = 10.
            switch (CurrentKLineSourcePrice)
            {
                case KLineSourcePrice.ClosePrice:
                    point.sourcePrice = point.close;
                    break;

                case KLineSourcePrice.HighestPrice:
                    point.sourcePrice = point.high;
                    break;

                case KLineSourcePrice.LowestPrice:
                    point.sourcePrice = point.low;
                    break;

                case KLineSourcePrice.OpenPrice:
                    point.sourcePrice = point.open;
                    break;

                case KLineSourcePrice.HeghestLowsetBy2:
                    point.sourcePrice = (point.high + point.low) / 2;
                    break;

                case KLineSourcePrice.HeghestLowsetCloseBy3:
                    point.sourcePrice = (point.close + point.high + point.low) / 3;
                    break;

                case KLineSourcePrice.AverageClosePrice:
                case KLineSourcePrice.HeghestLowsetCloseOpenBy4:
                    point.sourcePrice = (point.open + point.close + point.high + point.low) / 4;
                    break;
                // Any unlisted value falls back to the close price, the same as ClosePrice.
                default:
                    point.sourcePrice = point.close;
                    break;
            }
        }

        /// <summary>
        /// Applies CurrentKLineSourcePrice as it stands at call time to each point in list order;
        /// an empty list does nothing and a null list throws from the foreach.
        /// </summary>
        public static void UpdateSourcePrice(List<CandlePoint> points)
        {
            foreach (var item in points)
            {
                SetSourcePrice(item);
            }
        }
    }
}
