/*
 * Keeps one static chart display configuration and makes sure every settings section in it is
 * present. The ChartShowConfig getter builds the configuration on first read through
 * GetNotNullDefaultChartShowConfig. That method fills each null section with a default object,
 * converts the PriceLimitCoordinatesStatus flag into a TrendAxisType, and sets KLineTypeName. The
 * setter stores whatever it is given without filling in defaults. GetDashStyle turns the int codes
 * from DrawLineType into WPF dash patterns, and the constant classes below hold the int codes the
 * settings use.
 */
using System;
using Weldalio.DrawLineLib;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.Util;
using System.IO;
using Newtonsoft.Json;
using Weldalio.Core;
using System.Windows;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// All members are static; an instance of this class carries no state of its own.
    /// </summary>
    public class ChartConfigManager
    {
        public static event Action<ChartShowConfig> UpdateDataContext;
        /// <summary>
        /// Guards the first-read initialisation in the ChartShowConfig getter.
        /// </summary>
        private static readonly object lockhelper = new object();
        /// <summary>
        /// Null until the getter or setter first runs; the getter replaces a null value with a
        /// fully defaulted config.
        /// </summary>
        private static ChartShowConfig chartShowConfig = null;

        /// <summary>
        /// Combines the application base directory with
        /// users\&lt;account&gt;\personal_center\personal_config.json, using the account of
        /// NewProtocol.CurrentToken at the moment of the read, so the path follows whatever token
        /// is current.
        /// </summary>
        private static string filePath
        {
            get
            {
                var account = NewProtocol.CurrentToken.Info.Account;
                string totalPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + account + "\\personal_center\\personal_config.json");
                return totalPath;
            }
        }

        private static ChartShowConfig GetNotNullDefaultChartShowConfig(ChartShowConfig chartConfig)
        {
            // Holds the KLineTypeName to keep; if it stays empty, KLineTypeName defaults to
            // NormalKLine further down.
            string volumeAttribute = string.Empty;
            if (chartConfig == null)
            {
                // With no config passed in, the name comes from the cached static config if one
                // exists; the getter calls this only after finding that cache null, so on that
                // path the name normally falls back to NormalKLine.
                if (chartShowConfig != null)
                {
                    volumeAttribute = chartShowConfig.KLineTypeName;
                }
                // A fresh config sets OpeningStatus, MarHighAndLowStatus and TimeAverageStatus to
                // true; a passed-in config keeps its own values for these three.
                chartConfig = new ChartShowConfig();
                chartConfig.OpeningStatus = true;
                chartConfig.MarHighAndLowStatus = true;
                chartConfig.TimeAverageStatus = true;
            }
            else
            {
                volumeAttribute = chartConfig.KLineTypeName;
            }

            // A set PriceLimitCoordinatesStatus becomes TrendAxisType.LimitType and the flag is
            // cleared, so the conversion happens at most once per config; a false flag leaves
            // TrendAxisType unchanged.
            if (chartConfig.PriceLimitCoordinatesStatus)
            {
                chartConfig.PriceLimitCoordinatesStatus = false;
                chartConfig.TrendAxisType = TrendAxisType.LimitType;
            }
            #region LatestMarkedPrice
            // Each section below is replaced only when it is null; an existing section is kept
            // whole, so its individual fields are never patched with defaults.
            if (chartConfig.LatestMarkedPrice == null)
            {
                // Defaults to on, drawn as a right-corner marker in Gray10 at thickness 1 with a
                // solid line.
                chartConfig.LatestMarkedPrice = new LatestMarkedPrice()
                {
                    LatestMarkedPriceStatus = true,
                    LatestMarkedPriceStyle = LastTagType.RightCornerMarker,
                    BrushKey = BrushKeys.Gray10,
                    LineThickness = 1,
                    Opacity = 1,
                    LineType = DrawLineType.SolidLine,
                };
            }
            #endregion
            #region CloseingPrice
            // CloseingPrice and KLineGap are the only sections here that default to off.
            if (chartConfig.CloseingPrice == null)
            {
                chartConfig.CloseingPrice = new CloseingPrice()
                {
                    CloseingPriceStatus = false,
                    BrushKey = BrushKeys.Gold9,
                    LineThickness = 1,
                    Opacity = 1,
                    LineType = DrawLineType.SolidLine,
                };
            }
            #endregion
            #region PriceRiseLimit
            if (chartConfig.PriceRiseLimit == null)
            {
                chartConfig.PriceRiseLimit = new PriceRiseLimit()
                {
                    PriceRiseLimitStatus = true,
                    BrushKey = BrushKeys.Red5,
                    LineThickness = 1,
                    Opacity = 1,
                };
            }
            #endregion
            #region CountDown
            if (chartConfig.CountDown == null)
            {
                chartConfig.CountDown = new CountDownSetting()
                {
                    CountDownStyle = CountDownType.Small,
                    CountDownStatus = true,
                    BrushKey = BrushKeys.Orange4,
                };
            }
            #endregion
            #region PriceDropLimit
            if (chartConfig.PriceDropLimit == null)
            {
                chartConfig.PriceDropLimit = new PriceDropLimit()
                {
                    PriceDropLimitStatus = true,
                    BrushKey = BrushKeys.Green6,
                    LineThickness = 1,
                    Opacity = 1,
                };
            }
            #endregion
            #region Crosshairs
            if (chartConfig.Crosshairs == null)
            {
                chartConfig.Crosshairs = new Crosshairs()
                {
                    CrosshairsStatus = true,
                    BrushKey = BrushKeys.Gray8,
                    LineThickness = 1,
                    Opacity = 1,
                    LineType = DrawLineType.DottedLine1,
                };
            }
            #endregion
            #region CrossFloat
            if (chartConfig.CrossFloat == null)
            {
                chartConfig.CrossFloat = new CrossFloat()
                {
                    CrossFloatStatus = true,
                    CrossFloatStyle = CrossFloatType.Default,
                };
            }
            #endregion
            #region KLineGap
            if (chartConfig.KLineGap == null)
            {
                chartConfig.KLineGap = new KLineGap()
                {
                    KLineGapStatus = false,
                    KLineGapStyle = KLineGapType.Gap1,
                };
            }
            #endregion
            #region TrendLine
            if (chartConfig.TrendLine == null)
            {
                // The trend line defaults to opacity 0.25, while every other line section here
                // defaults to 1.
                chartConfig.TrendLine = new TrendLine()
                {
                    TrendLineStatus = true,
                    BrushKey = BrushKeys.Blue7,
                    LineThickness = 1,
                    Opacity = 0.25,
                };
            }
            #endregion
            #region HanfingSingleLine
            if (chartConfig.HanfingSingleLine == null)
            {
                chartConfig.HanfingSingleLine = new HanfingSingleLine()
                {
                    HanfingSingleLineStatus = true,
                    BrushKey = BrushKeys.Blue7,
                    LineThickness = 1,
                    Opacity = 1.0,
                    LineType = DrawLineType.DottedLine1,
                };
            }
            #endregion
            #region CostLine
            if (chartConfig.CostLine == null)
            {
                chartConfig.CostLine = new CostLine()
                {
                    CostLineStatus = true,
                    BrushKey = BrushKeys.Blue7,
                    LineThickness = 1,
                    Opacity = 1.0,
                    LineType = DrawLineType.DottedLine1,
                };
            }
            #endregion
            #region ProfitAndStop
            if (chartConfig.ProfitAndStop == null)
            {
                chartConfig.ProfitAndStop = new ProfitAndStop()
                {
                    ProfitAndStopStatus = true,
                    BrushKey = BrushKeys.Blue7,
                    LineThickness = 1,
                    Opacity = 1.0,
                    LineType = DrawLineType.DottedLine1,
                };
            }
            #endregion
            #region ConditionSheet
            if (chartConfig.ConditionSheet == null)
            {
                chartConfig.ConditionSheet = new ConditionSheet()
                {
                    ConditionSheetStatus = true,
                    BrushKey = BrushKeys.Blue7,
                    LineThickness = 1,
                    Opacity = 1.0,
                    LineType = DrawLineType.DottedLine1,
                };
            }
            #endregion
            #region VerticalAxisCoordinates
            // The two axis sections carry only a brush key and a font key, defaulting to Gray10
            // and FontKeys.Normal.
            if (chartConfig.VerticalAxisCoordinates == null)
            {
                chartConfig.VerticalAxisCoordinates = new VerticalAxisCoordinates()
                {
                    BrushKey = BrushKeys.Gray10,
                    FontKey = FontKeys.Normal,
                };
            }
            #endregion
            #region HorizontalAxisCoordinates
            if (chartConfig.HorizontalAxisCoordinates == null)
            {
                chartConfig.HorizontalAxisCoordinates = new HorizontalAxisCoordinates()
                {
                    BrushKey = BrushKeys.Gray10,
                    FontKey = FontKeys.Normal,
                };
            }
            #endregion

            #region KLine

            // A null or empty name, as with a fresh default, becomes "NormalKLine"; otherwise the
            // remembered name is written back, which for a passed-in config is its own value.
            if (String.IsNullOrEmpty(volumeAttribute))
                chartConfig.KLineTypeName = KLineType.NormalKLine.ToString();
            else
                chartConfig.KLineTypeName = volumeAttribute;

            // Styles are stored as brush keys, and source price and linear type as enum name
            // strings produced by ToString.
            if (chartConfig.KLineParameter == null)
            {
                chartConfig.KLineParameter = new KLineParameter()
                {
                    NormalKLine = new NormalKLine()
                    {
                        BodyFallBrush = BrushKeys.Green6,
                        BorderRisePen = BrushKeys.Red6,
                        BorderFallPen = BrushKeys.Green6,
                        LineRisePen = BrushKeys.Red6,
                        LineFallPen = BrushKeys.Green6,
                    },
                    AverageKLine = new AverageKLine()
                    {
                        BodyRiseBrush = BrushKeys.Red6,
                        BodyFallBrush = BrushKeys.Green6,
                        BorderRisePen = BrushKeys.Red6,
                        BorderFallPen = BrushKeys.Green6,
                        LineRisePen = BrushKeys.Red6,
                        LineFallPen = BrushKeys.Green6,
                    },
                    SolidKLine = new SolidKLine()
                    {
                        BodyRiseBrush = BrushKeys.Red6,
                        BodyFallBrush = BrushKeys.Green6,
                        BorderRisePen = BrushKeys.Red6,
                        BorderFallPen = BrushKeys.Green6,
                        LineRisePen = BrushKeys.Red6,
                        LineFallPen = BrushKeys.Green6,
                    },
                    AmericanLine = new AmericanLine()
                    {
                        RisePen = BrushKeys.Red6,
                        FallPen = BrushKeys.Green6,
                        AutoLineWidth = true,
                    },
                    AreaMap = new AreaMap()
                    {
                        SourcePrice = KLineSourcePrice.ClosePrice.ToString(),
                        LinePen = BrushKeys.Blue6,
                        AreaFillColor = BrushKeys.Blue6,
                        LineThickness = 1,
                    },
                    BaseLineMap = new BaseLineMap()
                    {
                        SourcePrice = KLineSourcePrice.ClosePrice.ToString(),
                        BaselineTopLinePen = BrushKeys.Green6,
                        BaselineBottomLinePen = BrushKeys.Red6,
                        BaselineTopFillColor = BrushKeys.Green6,
                        BaselineBottomFillColor = BrushKeys.Red6,
                        BaselinePosition = 0.5,
                        BaselinePen = BrushKeys.Gray8,
                        BaselineStyle = DrawLineType.DottedLine1,
                        TopLineThickness = 1,
                        BottomLineThickness = 1,
                    },
                    LinearMap = new LinearMap()
                    {
                        SourcePrice = KLineSourcePrice.ClosePrice.ToString(),
                        LinePen = BrushKeys.Blue6,
                        LinearType = LinearType.Normal.ToString(),
                        LineThickness = 1,
                    },
                };
            }

            #endregion

            // Returns the same object it was given, mutated in place, unless the argument was
            // null.
            return chartConfig;
        }

        /// <summary>
        /// Maps a DrawLineType code to a dash pattern. DottedLine1 gives equal dashes and gaps of 3
        /// with offset 1, and DottedLine2 gives 1.5 with offset 1.5. SolidLine and any unknown code
        /// give null, so callers must handle a null DashStyle.
        /// </summary>
        public static DashStyle GetDashStyle(int drawLineType)
        {
            if (drawLineType.Equals(DrawLineType.SolidLine))
                return null;
            if (drawLineType.Equals(DrawLineType.DottedLine1))
                return new DashStyle(new double[] { 3 }, 1);
            if (drawLineType.Equals(DrawLineType.DottedLine2))
                return new DashStyle(new double[] { 1.5 }, 1.5);
            return null;
        }

        /// <summary>
        /// Created lazily on first read and then shared by all callers.
        /// </summary>
        public static ChartShowConfig ChartShowConfig
        {
            get
            {

                if (chartShowConfig == null)
                {
                    // Passes the field itself, which is null here unless another thread set it in
                    // the meantime, so the fresh-default branch normally runs.
                    lock (lockhelper)
                    {
                        chartShowConfig = GetNotNullDefaultChartShowConfig(chartShowConfig);
                    }
                }

                return chartShowConfig;
            }
            set
            {
                // Stores the value as given with no defaults filled in, so readers may see null
                // sections until the field is set to null and read again.
                chartShowConfig = value;
            }
        }
    }

    // 画线方式
    public class DrawLineType
    {
        // 实线
        public const int SolidLine = 0;

        // 虚线1
        public const int DottedLine1 = 1;

        // 虚线2
        public const int DottedLine2 = 2;
    }

    // 十字光标信息浮层
    public class CrossFloatType
    {
        // 跟随坐标
        public const int Default = 0;

        // 左上角
        public const int Float = 1;
    }

    // 当前最新成交价标记
    public class LastTagType
    {
        // K线右侧游标
        public const int RightCornerMarker = 0;

        // 水平线
        public const int LevelLine = 1;
    }

    // 倒计时样式
    public class CountDownType
    {
        // 小
        public const int Small = 0;

        // 中
        public const int Middle = 1;

        // 大
        public const int Big = 2;
    }

    // K线间隔样式
    public class KLineGapType
    {
        // 间隙1
        public const int Gap1 = 0;

        // 间隙2
        public const int Gap2 = 1;

        // 间隙3
        public const int Gap3 = 2;

        // 间隙4
        public const int Gap4 = 3;

        // 间隙5
        public const int Gap5 = 4;
    }

    /// <summary>
    /// LimitType is the value GetNotNullDefaultChartShowConfig assigns when it converts the
    /// PriceLimitCoordinatesStatus flag.
    /// </summary>
    public class TrendAxisType
    {
        //普通类型
        public const int CommonType = 0;
        //含涨停跌停
        public const int LimitType = 1;
        //包含所有数据
        public const int HoldAllType = 2;
    }

    // K线放置位置
    public class KLinePositionSetting
    {
        //左右
        public const int BothSides = 0;
        //靠左
        public const int LeftSides = 1;
        //靠右
        public const int RightSides = 2;
        //无
        public const int NoneSides = 3;
    }
}
