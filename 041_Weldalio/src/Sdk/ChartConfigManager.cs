/*
 * Keeps one per-user chart display configuration in a static field. It loads it lazily from a JSON
 * file under the application's users folder, fills every missing section with defaults, and writes
 * it back on request. The ChartShowConfig getter reads the file on first access and passes the
 * result through GetNotNullDefaultChartShowConfig. It then reports the order and condition line
 * states through BratenorControl. ResetDefaultConfig rebuilds the defaults, saves them and raises
 * UpdateDataContext. Handlers can also be registered per ChartConfigEunm value, and ExecuteEvent
 * runs them with the cached configuration. Each normalization also sets the drag mode on the
 * shared CandleDataManager instance.
 */
using Jalsavan.Sdk;

using Weldalio.Bratenor;
using Weldalio.Interface;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Everything is static, so the whole process shares one configuration and one handler table.
    /// </summary>
    public class ChartConfigManager
    {
        /// <summary>
        /// Maps each ChartConfigEunm value to its handlers in call order. SubscribeChartConfigEvent
        /// keeps each delegate at most once per key, and lists are never removed, even when they
        /// become empty.
        /// </summary>
        private static Dictionary<ChartConfigEunm, List<Action<ChartShowConfig>>> dicChartConfigEvent = new Dictionary<ChartConfigEunm, List<Action<ChartShowConfig>>>();
        /// <summary>
        /// Guards only the lazy first load in the ChartShowConfig getter. The handler table and the
        /// setter do not take this lock.
        /// </summary>
        private static readonly object lockhelper = new object();
        /// <summary>
        /// Backing field for ChartShowConfig. While null, the next read of the property loads and
        /// normalizes the file. SaveChartConfigFile and ExecuteEvent read this field directly.
        /// </summary>
        private static ChartShowConfig chartShowConfig;
        /// <summary>
        /// 设置图表配置
        /// </summary>
        public static event Action<ChartShowConfig> UpdateDataContext;
        /// <summary>
        /// 当图表数据获取不到时，右键指向图表设置-坐标轴设置
        /// </summary>
        public static event Action ShowChartConfigWindowToAxisSetting;
        private static string filePath
        {
            get
            {
                var userName = NewProtocol.CurrentToken.Info.Account;
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users\" + userName + @"\personal_center\personal_config.json");
                return path;
            }
        }

        /// <summary>
        /// Order matters: the fresh defaults replace the cache first, the save writes that new
        /// cache, and only then are UpdateDataContext subscribers given the saved object.
        /// </summary>
        public static void ResetDefaultConfig()
        {
            // Passing null asks for a brand-new config. The new config still keeps the cached
            // K-line type name, CrossFloat style and ChartLinkage when a config was already
            // cached.
            ChartConfigManager.ChartShowConfig = GetNotNullDefaultChartShowConfig(null);
            ChartConfigManager.SaveChartConfigFile();
            UpdateDataContext?.Invoke(ChartConfigManager.ChartShowConfig);
        }
        /// <summary>
        /// Mutates and returns the given config, filling each null section with a default so that
        /// later code can read any section without null checks. With a null argument it starts from
        /// a new ChartShowConfig with several switches on. Sections that are already present are
        /// kept, apart from the explicit migrations below. Calling it also changes
        /// CandleDataManager's drag mode and may read the config file.
        /// </summary>
        private static ChartShowConfig GetNotNullDefaultChartShowConfig(ChartShowConfig chartConfig)
        {
            // Tracks whether the base style of a group (HanfingSingleLine, later ConditionSheet)
            // existed before this call. It is false when that base had to be created here.
            bool b = true;
			// These three hold values carried into the result. On a reset they come from the
			// cached config. Otherwise they stay empty or new, so the defaults below apply.
			string oldKLineTypeName = string.Empty;
			CrossFloat oldCrossFloat = new CrossFloat();
			ChartLinkage oldChartLinkage = new ChartLinkage();
			// A null argument is the reset path used by ResetDefaultConfig and by the first load
			// when no file exists.
			if (chartConfig == null)
            {
                if (chartShowConfig != null)
                {
                    oldKLineTypeName = chartShowConfig.KLineTypeName;
                    // Reads through the property, but chartShowConfig is non-null here, so the
                    // getter returns the cache without loading again.
                    oldCrossFloat = ChartConfigManager.ChartShowConfig.CrossFloat;
					oldChartLinkage = ChartConfigManager.ChartShowConfig.ChartLinkage;
                }
                chartConfig = new ChartShowConfig();
                chartConfig.OpeningStatus = true;
                chartConfig.TimeAverageStatus = true;
                chartConfig.MouseLeftControlCrosshairsShowOrHide = true;
                chartConfig.MarHighAndLowStatus = true;
				// ChartLinkage is copied as a whole object on reset, so the user's linkage choice
				// survives the reset.
				chartConfig.ChartLinkage = oldChartLinkage;
            }
            else
            {
                // For a loaded config the name is taken from itself and written back unchanged
                // below, unless it is empty.
                oldKLineTypeName = chartConfig.KLineTypeName;
            }

            // This property is compared with null, so it is nullable. A stored null, or an older
            // file that lacks the key, becomes true.
            if (chartConfig.MouseLeftControlCrosshairsShowOrHide == null)
            {
                chartConfig.MouseLeftControlCrosshairsShowOrHide = true;
            }

            // A set PriceLimitCoordinatesStatus is converted once into TrendAxisType = 1 and then
            // cleared. A file saved afterwards therefore no longer triggers this conversion, and a
            // later TrendAxisType change is not overwritten.
            if (chartConfig.PriceLimitCoordinatesStatus)
            {
                chartConfig.PriceLimitCoordinatesStatus = false;
                chartConfig.TrendAxisType = 1;
            }


            if (chartConfig.KLineLeftAxisShow == null)
            {
                // Default axis display: only the percentage flag is 1 on the left axis. The same
                // holds for the right axis below.
                chartConfig.KLineLeftAxisShow = new KLineLeftAxisShow() { RealLeftAxisShow = 0, PercentageLeftAxisShow = 1, LogarithmLeftAxisShow = 0 };
            }
            if (chartConfig.KLineRightAxisShow == null)
            {
                chartConfig.KLineRightAxisShow = new KLineRightAxisShow() { RealRightAxisShow = 0, PercentageRightAxisShow = 1, LogarithmRightAxisShow = 0 };
            }
            if (chartConfig.LatestMarkedPrice == null)
            {
                chartConfig.LatestMarkedPrice = new LatestMarkedPrice() { LatestMarkedPriceStatus = true, LatestMarkedPriceStyle = 0, BrushKey = BrushKeys.Gray10, LineThickness = 1, Opacity = 1, LineType = 0 };
            }
            if (chartConfig.CloseingPrice == null)
            {
                chartConfig.CloseingPrice = new CloseingPrice() { CloseingPriceStatus = false, BrushKey = BrushKeys.Gold9, LineThickness = 1, Opacity = 1, LineType = 0 };
            }
            if (chartConfig.PriceRiseLimit == null)
            {
                chartConfig.PriceRiseLimit = new PriceRiseLimit() { PriceRiseLimitStatus = true, BrushKey = BrushKeys.Red5, LineThickness = 1, Opacity = 1 };
            }
            if (chartConfig.LatestPriceLabelSetting == null)
            {
                chartConfig.LatestPriceLabelSetting = new LatestPriceLabelSetting() { LatestPriceLabelStatus = false, BrushKey = BrushKeys.Cyan5, SizeStyle = 2 };
            }

            if (chartConfig.BuySellLabelSetting == null)
            {
                chartConfig.BuySellLabelSetting = new BuySellLabelSetting() { BuySellLabelStatus = false, BuyBrushKey = BrushKeys.Red5, SellBrushKey = BrushKeys.Green4, SizeStyle = 2 };
            }
            if (chartConfig.TrendLatestPriceLineSetting == null)
            {
                chartConfig.TrendLatestPriceLineSetting = new TrendLatestPriceLineSetting() { TrendPriceLineStatus = false, BrushKey = BrushKeys.Cyan5, LineThickness = 1, Opacity = 1, LineType = 1 };
            }
            if (chartConfig.CountDown == null)
            {
                chartConfig.CountDown = new CountDownSetting() { CountDownStyle = 2, CountDownStatus = true, BrushKey = BrushKeys.Orange4 };
            }
            if (chartConfig.PriceDropLimit == null)
            {
                chartConfig.PriceDropLimit = new PriceDropLimit() { PriceDropLimitStatus = true, BrushKey = BrushKeys.Green6, LineThickness = 1, Opacity = 1 };
            }
            if (chartConfig.Crosshairs == null)
            {
                chartConfig.Crosshairs = new Crosshairs() { CrosshairsStatus = true, BrushKey = BrushKeys.Gray8, LineThickness = 1, Opacity = 1, LineType = 1 };
            }
            if (chartConfig.CrossFloat == null)
            {
                // On a reset, the style, brush, width and opacity come from the cached CrossFloat,
                // but the status is forced on. For a loaded config with no CrossFloat,
                // oldCrossFloat is a fresh CrossFloat, so its property defaults are used.
                chartConfig.CrossFloat = new CrossFloat() { CrossFloatStatus = true, CrossFloatStyle = oldCrossFloat.CrossFloatStyle, FloatBrush = oldCrossFloat.FloatBrush, FloatWidth = oldCrossFloat.FloatWidth, FloatOpacoty = oldCrossFloat.FloatOpacoty };
            }
            if (chartConfig.KLineGap == null)
            {
                chartConfig.KLineGap = new KLineGap() { KLineGapStatus = false, KLineGapStyle = 0 };
            }
            if (chartConfig.TrendLine == null)
            {
                chartConfig.TrendLine = new TrendLine() { TrendLineStatus = true, BrushKey = BrushKeys.Blue7, LineThickness = 1, Opacity = 0.25 };
            }
            //买卖成点
            if (chartConfig.HanfingSingleLine == null)
            {
                //买多成点
                b = false;
                // b is now false because the base pending-order line was just created. Its two
                // siblings below then get their own default colours instead of copying it.
                chartConfig.HanfingSingleLine = new HanfingSingleLine() { HanfingSingleLineStatus = true, BrushKey = BrushKeys.Red6, LineThickness = 1, Opacity = 1, LineType = 1 };
            }
            // When HanfingSingleLine came from the file (b true), a missing SellShort line copies
            // its status, brush, thickness, opacity and line type. Example: a file with only
            // HanfingSingleLine in Red6, thickness 2, gives SellShort and CloseOut in Red6,
            // thickness 2. Without the base, they get Green6 and Blue7.
            if (chartConfig.HanfingSingleLineSellShort == null)
            {
                //卖空成点
                if (b)
                {
                    chartConfig.HanfingSingleLineSellShort = new HanfingSingleLine()
                    {
                        HanfingSingleLineStatus = chartConfig.HanfingSingleLine.HanfingSingleLineStatus,
                        BrushKey = chartConfig.HanfingSingleLine.BrushKey,
                        LineThickness = chartConfig.HanfingSingleLine.LineThickness,
                        Opacity = chartConfig.HanfingSingleLine.Opacity,
                        LineType = chartConfig.HanfingSingleLine.LineType,
                    };
                }
                else
                {
                    chartConfig.HanfingSingleLineSellShort = new HanfingSingleLine() { HanfingSingleLineStatus = true, BrushKey = BrushKeys.Green6, LineThickness = 1, Opacity = 1, LineType = 1 };
                }
            }
            // Same rule as SellShort: copy the existing base line, or use Blue7 when the base was
            // created in this call.
            if (chartConfig.HanfingSingleLineCloseOut == null)
            {
                //平仓成点
                if (b)
                {
                    chartConfig.HanfingSingleLineCloseOut = new HanfingSingleLine()
                    {
                        HanfingSingleLineStatus = chartConfig.HanfingSingleLine.HanfingSingleLineStatus,
                        BrushKey = chartConfig.HanfingSingleLine.BrushKey,
                        LineThickness = chartConfig.HanfingSingleLine.LineThickness,
                        Opacity = chartConfig.HanfingSingleLine.Opacity,
                        LineType = chartConfig.HanfingSingleLine.LineType
                    };
                }
                else
                {
                    chartConfig.HanfingSingleLineCloseOut = new HanfingSingleLine() { HanfingSingleLineStatus = true, BrushKey = BrushKeys.Blue7, LineThickness = 1, Opacity = 1, LineType = 1 };
                }
            }
            //重置b
            b = true;
            // OrderPriceLine and CostLine have no siblings, so they do not use b.
            if (chartConfig.OrderPriceLine == null)
            {
                chartConfig.OrderPriceLine = new OrderPriceLine() { OrderLineStatus = true, BrushKey = BrushKeys.Blue7, LineThickness = 1, Opacity = 1, LineType = 1 };
            }
            if (chartConfig.CostLine == null)
            {
                chartConfig.CostLine = new CostLine() { CostLineStatus = true, BrushKey = BrushKeys.Blue7, LineThickness = 1, Opacity = 1, LineType = 1 };
            }

            // Second group using the same flag: b was reset to true just above, so only the
            // ConditionSheet outcome decides it. The SellShort, CloseOut and Reverse condition
            // lines then copy the base or take their own defaults.
            if (chartConfig.ConditionSheet == null)
            {
                //买多条件单线
                b = false;
                chartConfig.ConditionSheet = new ConditionSheet() { ConditionSheetStatus = true, BrushKey = BrushKeys.Red6, LineThickness = 1, Opacity = 1, LineType = 1 };
            }
            if (chartConfig.ConditionSheetSellShort == null)
            {
                //卖空条件线
                if (b)
                {
                    chartConfig.ConditionSheetSellShort = new ConditionSheet()
                    {
                        ConditionSheetStatus = chartConfig.ConditionSheet.ConditionSheetStatus,
                        BrushKey = chartConfig.ConditionSheet.BrushKey,
                        LineThickness = chartConfig.ConditionSheet.LineThickness,
                        Opacity = chartConfig.ConditionSheet.Opacity,
                        LineType = chartConfig.ConditionSheet.LineType
                    };
                }
                else
                {
                    chartConfig.ConditionSheetSellShort = new ConditionSheet() { ConditionSheetStatus = true, BrushKey = BrushKeys.Green6, LineThickness = 1, Opacity = 1, LineType = 1 };
                }
            }
            if (chartConfig.ConditionSheetCloseOut == null)
            {
                //平仓条件线
                if (b)
                {
                    chartConfig.ConditionSheetCloseOut = new ConditionSheet()
                    {
                        ConditionSheetStatus = chartConfig.ConditionSheet.ConditionSheetStatus,
                        BrushKey = chartConfig.ConditionSheet.BrushKey,
                        LineThickness = chartConfig.ConditionSheet.LineThickness,
                        Opacity = chartConfig.ConditionSheet.Opacity,
                        LineType = chartConfig.ConditionSheet.LineType
                    };
                }
                else
                {
                    chartConfig.ConditionSheetCloseOut = new ConditionSheet() { ConditionSheetStatus = true, BrushKey = BrushKeys.Blue7, LineThickness = 1, Opacity = 1, LineType = 1 };
                }
            }
            // Reverse follows the same copy-or-default rule as the other condition lines, with
            // Blue7 as its own default.
            if (chartConfig.ConditionSheetReverse == null)
            {
                if (b)
                {
                    chartConfig.ConditionSheetReverse = new ConditionSheet()
                    {
                        ConditionSheetStatus = chartConfig.ConditionSheet.ConditionSheetStatus,
                        BrushKey = chartConfig.ConditionSheet.BrushKey,
                        LineThickness = chartConfig.ConditionSheet.LineThickness,
                        Opacity = chartConfig.ConditionSheet.Opacity,
                        LineType = chartConfig.ConditionSheet.LineType
                    };
                }
                else
                {
                    //反手条件线
                    chartConfig.ConditionSheetReverse = new ConditionSheet() { ConditionSheetStatus = true, BrushKey = BrushKeys.Blue7, LineThickness = 1, Opacity = 1, LineType = 1 };
                }
            }
            if (chartConfig.VerticalAxisCoordinates == null)
            {
                chartConfig.VerticalAxisCoordinates = new VerticalAxisCoordinates() { BrushKey = BrushKeys.Gray10, FontKey = FontKeys.Normal };
            }
            if (chartConfig.HorizontalAxisCoordinates == null)
            {
                chartConfig.HorizontalAxisCoordinates = new HorizontalAxisCoordinates() { BrushKey = BrushKeys.Gray10, FontKey = FontKeys.Normal };
            }
            // The name is never left empty. It becomes the enum member name of the first KLineType
            // shown here, or the carried-over name.
            if (string.IsNullOrEmpty(oldKLineTypeName))
            {
                chartConfig.KLineTypeName = Weldalio.DataVisualization.Interface.KLineType.常规柱状线.ToString();
            }
            else
            {
                chartConfig.KLineTypeName = oldKLineTypeName;
            }
            // A missing KLineParameter gets every sub-style at once. When it exists, only
            // TowerKLine is checked. The other sub-objects are kept as loaded, even if some are
            // null.
            if (chartConfig.KLineParameter == null)
            {
                chartConfig.KLineParameter = new KLineParameter
                {
                    NormalKLine = new NormalKLine
                    {
                        BodyFallBrush = BrushKeys.Green6,
                        BorderRisePen = BrushKeys.Red6,
                        BorderFallPen = BrushKeys.Green6,
                        LineRisePen = BrushKeys.Red6,
                        LineFallPen = BrushKeys.Green6
                    },
                    AverageKLine = new AverageKLine
                    {
                        BodyRiseBrush = BrushKeys.Red6,
                        BodyFallBrush = BrushKeys.Green6,
                        BorderRisePen = BrushKeys.Red6,
                        BorderFallPen = BrushKeys.Green6,
                        LineRisePen = BrushKeys.Red6,
                        LineFallPen = BrushKeys.Green6
                    },
                    SolidKLine = new SolidKLine
                    {
                        BodyRiseBrush = BrushKeys.Red6,
                        BodyFallBrush = BrushKeys.Green6,
                        BorderRisePen = BrushKeys.Red6,
                        BorderFallPen = BrushKeys.Green6,
                        LineRisePen = BrushKeys.Red6,
                        LineFallPen = BrushKeys.Green6
                    },
                    AmericanLine = new AmericanLine
                    {
                        RisePen = BrushKeys.Red6,
                        FallPen = BrushKeys.Green6,
                        AutoLineWidth = true
                    },
                    AreaMap = new AreaMap()
                    {
                        SourcePrice = Weldalio.DataVisualization.Interface.KLineSourcePrice.收盘价.ToString(),
                        LinePen = BrushKeys.Blue6,
                        AreaFillColor = BrushKeys.Blue6,
                        LineThickness = 1
                    },
                    BaseLineMap = new BaseLineMap
                    {
                        SourcePrice = Weldalio.DataVisualization.Interface.KLineSourcePrice.收盘价.ToString(),
                        BaselineTopLinePen = BrushKeys.Green6,
                        BaselineBottomLinePen = BrushKeys.Red6,
                        BaselineTopFillColor = BrushKeys.Green6,
                        BaselineBottomFillColor = BrushKeys.Red6,
                        BaselinePosition = 0.5,
                        BaselinePen = BrushKeys.Gray8,
                        BaselineStyle = 1,
                        TopLineThickness = 1,
                        BottomLineThickness = 1
                    },
                    LinearMap = new LinearMap
                    {
                        SourcePrice = Weldalio.DataVisualization.Interface.KLineSourcePrice.收盘价.ToString(),
                        LinePen = BrushKeys.Blue6,
                        LinearType = Weldalio.DataVisualization.Interface.LinearType.实线.ToString(),
                        LineThickness = 1,
                    },
                    TowerKLine = new TowerKLine()
                    {
                        BodyFallBrush = BrushKeys.Green6,
                        BorderRisePen = BrushKeys.Red6,
                        BorderFallPen = BrushKeys.Green6
                    }
                };
            }
            else
            {
                if (chartConfig.KLineParameter.TowerKLine == null)
                {
                    chartConfig.KLineParameter.TowerKLine = new TowerKLine()
                    {
                        BodyFallBrush = BrushKeys.Green6,
                        BorderRisePen = BrushKeys.Red6,
                        BorderFallPen = BrushKeys.Green6
                    };
                }
            }

            #region 止盈止损 分开设置
            // Migration from the combined ProfitAndStop section: a missing StopProfit copies its
            // status and line style. The fixed default below applies only when neither is present.
            // ProfitAndStop itself is left in place.
            if (chartConfig.StopProfit == null && chartConfig.ProfitAndStop != null)
            {
                //止盈和止损分开
                chartConfig.StopProfit = new StopProfit()
                {
                    StopProfitStatus = chartConfig.ProfitAndStop.ProfitAndStopStatus,
                    BrushKey = chartConfig.ProfitAndStop.BrushKey,
                    LineThickness = chartConfig.ProfitAndStop.LineThickness,
                    Opacity = chartConfig.ProfitAndStop.Opacity,
                    LineType = chartConfig.ProfitAndStop.LineType
                };
            }
            if (chartConfig.StopProfit == null)
            {
                chartConfig.StopProfit = new StopProfit()
                {
                    StopProfitStatus = true,
                    BrushKey = BrushKeys.Red6,
                    LineThickness = 1,
                    Opacity = 1,
                    LineType = 1
                };
            }

            // Same migration for StopLoss. Its fallback colour is Green6, against Red6 for
            // StopProfit.
            if (chartConfig.StopLoss == null && chartConfig.ProfitAndStop != null)
            {
                //止盈和止损分开
                chartConfig.StopLoss = new StopLoss()
                {
                    StopLossStatus = chartConfig.ProfitAndStop.ProfitAndStopStatus,
                    BrushKey = chartConfig.ProfitAndStop.BrushKey,
                    LineThickness = chartConfig.ProfitAndStop.LineThickness,
                    Opacity = chartConfig.ProfitAndStop.Opacity,
                    LineType = chartConfig.ProfitAndStop.LineType
                };
            }
            if (chartConfig.StopLoss == null)
            {
                chartConfig.StopLoss = new StopLoss()
                {
                    StopLossStatus = true,
                    BrushKey = BrushKeys.Green6,
                    LineThickness = 1,
                    Opacity = 1,
                    LineType = 1
                };
            }

            #endregion
            // A side effect on the shared CandleDataManager instance: KLineMode 0 or 1 selects
            // Origin drag mode, and any other value selects Magnify. It runs on every
            // normalization, including a reset.
            if (chartConfig.KLineMode == 0 || chartConfig.KLineMode == 1)
            {
                CandleDataManager.GetInstance().KLineDragMode = CandleDragMode.Origin;
            } 
            else
            {
                CandleDataManager.GetInstance().KLineDragMode = CandleDragMode.Magnify;
            }

            // A missing WaveHighLow takes its visibility from MarHighAndLowStatus only when the
            // raw file text contains that key. Otherwise it defaults to true. Example: a file with
            // "MarHighAndLowStatus": false gives IsShowWareHighAndLow false. With no file, or no
            // such key, it is true. The text check tells a stored false apart from the property's
            // default value.
            if (chartConfig.WaveHighLow == null)
            {
                var configTxt = File.Exists(filePath) ? File.ReadAllText(filePath) : string.Empty;
                var currentHighLow = configTxt.Contains("MarHighAndLowStatus");
                var isShowWareHighAndLow = currentHighLow ? chartConfig.MarHighAndLowStatus : true;
                chartConfig.WaveHighLow = new WaveHighLowPoint() { IsShowWareHighAndLow = isShowWareHighAndLow, WavePercent = 0.15 };
            }
            // The same instance that was passed in is returned when it was non-null.
            return chartConfig;
        }
        /// <summary>
        /// 获取坐标轴虚线/样式
        /// </summary>
        /// <returns></returns>
        public static System.Windows.Media.DashStyle GetDashStyle(int drawLineType)
        {
            // Maps the stored line type to a WPF DashStyle. 0 returns null, 1 uses dash array {3}
            // with offset 1, 2 uses {1.5} with offset 1.5. Any other value also returns null, so
            // callers must accept a null DashStyle.
            if (drawLineType.Equals(0))
            {
                return null;
            }
            else if (drawLineType.Equals(1))
            {
                return new DashStyle(new double[] { 3 }, 1);
            }
            else if (drawLineType.Equals(2))
            {
                return new DashStyle(new double[] { 1.5 }, 1.5);
            }
            return null;
        }
        /// <summary>
        /// 图表配置
        /// </summary>
        public static ChartShowConfig ChartShowConfig
        {
            // Lazy load with a second check inside the lock, so threads that were waiting return
            // the config already built instead of loading again.
            get
            {
                if (chartShowConfig == null)
                {
                    lock (lockhelper)
                    {
                        if (ChartConfigManager.chartShowConfig != null)
                            return ChartConfigManager.chartShowConfig;
                        ChartShowConfig loaded = null;
                        // A missing file leaves loaded null, and normalization then builds a fresh
                        // default config.
                        if (File.Exists(filePath))
                        {
                            bool ret;
                            // The out flag is not consulted. Whatever the helper returns goes to
                            // normalization, which treats null like a missing file.
                            var str = Util.JsonHelper.ReadJsonFileData<ChartShowConfig>(filePath, out ret);
                            loaded = str;
                        }
                        // The field is assigned before the reporting calls below, which read these
                        // sections. Normalization guarantees that all of them are non-null.
                        ChartConfigManager.chartShowConfig = GetNotNullDefaultChartShowConfig(loaded);
                        // One report per order or condition line, sent only on first load,
                        // carrying the line's label and whether its status is on. The same event
                        // id and page are used for all eight calls.
                        BratenorControl.SendActionAnywhere(25042, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                            BratenorMouseInput.NoneMouse, BratenorBurying.View, null, new string[] { "委托价线", ChartConfigManager.chartShowConfig.OrderPriceLine.OrderLineStatus ? "勾选" : "取消勾选" });//委托价线
                        BratenorControl.SendActionAnywhere(25042, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                            BratenorMouseInput.NoneMouse, BratenorBurying.View, null, new string[] { "买多挂单线", ChartConfigManager.chartShowConfig.HanfingSingleLine.HanfingSingleLineStatus ? "勾选" : "取消勾选" });//买多挂单线
                        BratenorControl.SendActionAnywhere(25042, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                            BratenorMouseInput.NoneMouse, BratenorBurying.View, null, new string[] { "卖空挂单线", ChartConfigManager.chartShowConfig.HanfingSingleLineSellShort.HanfingSingleLineStatus ? "勾选" : "取消勾选" });//卖空挂单线
                        BratenorControl.SendActionAnywhere(25042, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                            BratenorMouseInput.NoneMouse, BratenorBurying.View, null, new string[] { "平仓挂单线", ChartConfigManager.chartShowConfig.HanfingSingleLineCloseOut.HanfingSingleLineStatus ? "勾选" : "取消勾选" });//平仓挂单线
                        BratenorControl.SendActionAnywhere(25042, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                            BratenorMouseInput.NoneMouse, BratenorBurying.View, null, new string[] { "买多条件单线", ChartConfigManager.chartShowConfig.ConditionSheet.ConditionSheetStatus ? "勾选" : "取消勾选" });//买多条件单线
                        BratenorControl.SendActionAnywhere(25042, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                            BratenorMouseInput.NoneMouse, BratenorBurying.View, null, new string[] { "卖空条件单线", ChartConfigManager.chartShowConfig.ConditionSheetSellShort.ConditionSheetStatus ? "勾选" : "取消勾选" });//卖空条件单线
                        BratenorControl.SendActionAnywhere(25042, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                            BratenorMouseInput.NoneMouse, BratenorBurying.View, null, new string[] { "平仓条件单线", ChartConfigManager.chartShowConfig.ConditionSheetCloseOut.ConditionSheetStatus ? "勾选" : "取消勾选" });//平仓条件单线
                        BratenorControl.SendActionAnywhere(25042, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                            BratenorMouseInput.NoneMouse, BratenorBurying.View, null, new string[] { "反手条件单线", ChartConfigManager.chartShowConfig.ConditionSheetReverse.ConditionSheetStatus ? "勾选" : "取消勾选" });//反手条件单线

                        // Extra reports are sent only when a mark setting is enabled. The next one
                        // fires when any value in CandleBSMarkSwitchs is true.
                        if (ChartConfigManager.chartShowConfig.IsTrendBSMarkEnabled)
                        {
                            BratenorControl.SendActionAnywhere(25042, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                                BratenorMouseInput.NoneMouse, BratenorBurying.View, null, new string[] { "图表设置", "分时成交点标注", "勾选" });//分时成交点
                        }
                        if (ChartConfigManager.chartShowConfig.CandleBSMarkSwitchs != null && ChartConfigManager.chartShowConfig.CandleBSMarkSwitchs.Any() && ChartConfigManager.chartShowConfig.CandleBSMarkSwitchs.Values.Contains(true))
                        {
                            BratenorControl.SendActionAnywhere(25042, PageNames.QuotationPage, BratenorKeyInput.NoneKey,
                                BratenorMouseInput.NoneMouse, BratenorBurying.View, null, new string[] { "图表设置", "K线成交点标注", "勾选" });//K线成交点
                        }
                    }
                }
                // After the first load this returns the cached object without touching the file
                // again.
                return chartShowConfig;
            }
            set
            {
                // Replaces the cache as given, without normalizing, saving or notifying. A null
                // value makes the next read load the file again.
                ChartConfigManager.chartShowConfig = value;
            }
        }


        /// <summary>
        /// Registers one action under each given key and creates the list on first use. Delegates
        /// are matched by delegate equality, so subscribing the same method again moves it to the
        /// end instead of adding a duplicate. Example: key K holds [A, B]; subscribing A again
        /// gives [B, A].
        /// </summary>
        public static void SubscribeChartConfigEvent(Action<ChartShowConfig> action, params ChartConfigEunm[] chartConfigEunm)
        {
            Array.ForEach(chartConfigEunm, o =>
            {
                if (dicChartConfigEvent.Keys.Contains(o))
                {

                    // The action is removed and then added again, so its position in call order is
                    // refreshed.
                    if (dicChartConfigEvent[o].FindIndex(a => a == action) > -1)
                    {
                        dicChartConfigEvent[o]?.Remove(action);
                        dicChartConfigEvent[o]?.Add(action);
                    }
                    else
                        dicChartConfigEvent[o]?.Add(action);
                }
                else
                    dicChartConfigEvent.Add(o, new List<Action<ChartShowConfig>> { action });
            });
        }
        /// <summary>
        /// Removes the action from each given key where it is present. Unknown keys and actions
        /// that are not registered are ignored. Emptied lists stay in the table.
        /// </summary>
        public static void StopSubscribeChartConfigEvent(Action<ChartShowConfig> action, params ChartConfigEunm[] chartConfigEunm)
        {
            Array.ForEach(chartConfigEunm, o =>
            {
                if (dicChartConfigEvent.Keys.Contains(o))
                {
                    if (dicChartConfigEvent[o].FindIndex(a => a == action) > -1)
                    {
                        dicChartConfigEvent[o]?.Remove(action);
                    }
                }
            });
        }
        /// <summary>
        /// Runs the handlers of one key in list order, passing the backing field directly, so this
        /// call never triggers the lazy load. The list is copied first, so a handler may subscribe
        /// or unsubscribe during the loop without breaking the iteration.
        /// </summary>
        public static void ExecuteEvent(ChartConfigEunm chartConfigEunm)
        {
            if (dicChartConfigEvent.Keys.Contains(chartConfigEunm))
                new List<Action<ChartShowConfig>>(dicChartConfigEvent[chartConfigEunm])?.ForEach(a => a?.Invoke(chartShowConfig));
        }

        /// <summary>
        /// Writes the cached field, not the property, so nothing is loaded or normalized here. The
        /// file path depends on the account that is current at call time.
        /// </summary>
        public static void SaveChartConfigFile()
        {
            Util.JsonHelper.SaveJsonFile<ChartShowConfig>(ChartConfigManager.chartShowConfig, filePath);
        }

        /// <summary>
        /// Raises ShowChartConfigWindowToAxisSetting for any subscribers. Nothing happens when
        /// there are none.
        /// </summary>
        public static void InvokeShowChartConfigWindowToAxisSetting()
        {
            ShowChartConfigWindowToAxisSetting?.Invoke();
        }
    }
}
