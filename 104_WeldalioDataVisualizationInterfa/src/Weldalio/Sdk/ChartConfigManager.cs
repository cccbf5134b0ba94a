/*
 * Holds the signed-in user's chart display settings as one lazily loaded, shared ChartShowConfig,
 * and defines the integer constants its settings use. The first read of ChartShowConfig loads it
 * from the program's config store and passes it through GetNotNullDefaultChartShowConfig, which
 * fills every missing section with defaults so older saved settings gain newer options. Callers
 * change the shared object, then call SaveChartConfigFile to write it back and ExecuteEvent to run
 * the handlers subscribed for one ChartConfigEunm key. ResetDefaultConfig swaps in a fresh
 * default, saves it and raises UpdateDataContext. GetDashStyle turns a DrawLineType value into a
 * WPF DashStyle.
 */
using Weldalio.Core.Common;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 图表配置文件管理
    /// </summary>
    public  class ChartConfigManager
    {
        /// <summary>
        /// Handlers per ChartConfigEunm key, in subscription order. SubscribeChartConfigEvent keeps
        /// each action at most once per key, and ExecuteEvent runs only the list of the key it is
        /// given.
        /// </summary>
        private static Dictionary<ChartConfigEunm, List<Action<ChartShowConfig>>> dicChartConfigEvent = new Dictionary<ChartConfigEunm, List<Action<ChartShowConfig>>>();
        /// <summary>
        /// In the shown code this is raised only by ResetDefaultConfig, after the reset config is
        /// saved.
        /// </summary>
        public static event Action<ChartShowConfig> UpdateDataContext;

        /// <summary>
        /// 右键指向图表设置-坐标轴设置: the chart settings window is asked to show its axis page (the newer 041 manager's).
        /// </summary>
        public static event Action ShowChartConfigWindowToAxisSetting;

        /// <summary>
        /// Only raises the event; with no subscribers nothing happens.
        /// </summary>
        public static void InvokeShowChartConfigWindowToAxisSetting()
        {
            ShowChartConfigWindowToAxisSetting?.Invoke();
        }

        /// <summary>
        /// Cached config behind the ChartShowConfig property; null until the first get or set, and
        /// read directly by the save and event methods.
        /// </summary>
        private static ChartShowConfig chartShowConfig;
        private static readonly object lockhelper = new object();

        /// <summary>
        /// Built anew on each read from the current session's account, so a different signed-in
        /// account gives a different path.
        /// </summary>
        private static string filePath
        {
            get
            {
                // The signed-in session (an IAuthSession, as the newer 041 manager reads it) names the account.
                string accountNo = NewProtocol.CurrentToken.Info.Account;
                // For an account "abc" this yields the base directory plus
                // users\abc\personal_center\personal_config.json.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + accountNo + "\\personal_center\\personal_config.json");
            }
        }

        /// <summary>
        /// 重置配置文件为默认配置文件
        /// </summary>
        public static void ResetDefaultConfig()
        {
            // GetNotNullDefaultChartShowConfig(null) reads the old cached config's KLineTypeName
            // before this assignment replaces it, so a reset keeps the chosen candle type; if
            // nothing was loaded yet, the type falls back to the normal K line.
            ChartShowConfig = GetNotNullDefaultChartShowConfig(null);
            // Saved before UpdateDataContext is raised, so listeners are handed the config that is
            // already stored.
            SaveChartConfigFile();
            UpdateDataContext?.Invoke(ChartShowConfig);
        }

        /// <summary>
        /// 获取非空的默认配置
        /// </summary>
        /// <param name="chartConfig"></param>
        /// <returns></returns>
        private static ChartShowConfig GetNotNullDefaultChartShowConfig(ChartShowConfig chartConfig)
        {
            // Holds the candle type name to apply at the end; it stays empty when neither the
            // given nor the cached config has one.
            string KLineTypeName = string.Empty;
            // A null argument means a full reset: a new config whose three shown flags start on,
            // taking only the candle type from the current cached config.
            if (null == chartConfig)
            {
                if (null != chartShowConfig)
                {
                    KLineTypeName = chartShowConfig.KLineTypeName;
                }
                
                chartConfig = new ChartShowConfig();
                //添加默认的标注信息的是否显示的值为：true
                chartConfig.OpeningStatus = true;
                //添加默认的标注信息的是否显示的值为：true
                chartConfig.MarHighAndLowStatus = true;
                //添加默认的分时的均价线的是否显示的值为：true
                chartConfig.TimeAverageStatus = true;
            }
            else
            {
                //读取配置文件的成交类型
                KLineTypeName = chartConfig.KLineTypeName;
            }

            // Only a null value is set to true; a saved false is left as it is.
            if (chartConfig.MouseLeftControlCrosshairsShowOrHide == null)
            {
                chartConfig.MouseLeftControlCrosshairsShowOrHide = true;
            }

            #region  价格线
            // The older coordinate flag is turned into the trend axis type: a config with the flag
            // set ends with the flag cleared and TrendAxisType set to LimitType (1), so the flag
            // never stays set after this call. Setting TrendAxisType raises PropertyChanged when
            // the value changes.
            if (chartConfig.PriceLimitCoordinatesStatus)
            {
                chartConfig.PriceLimitCoordinatesStatus = false;
                chartConfig.TrendAxisType = TrendAxisType.LimitType;
            }
            // From here on, each section is created only when null. A section that already exists
            // keeps its own values, even zero or empty ones, so fields inside it are never
            // defaulted.
            // The axis labels of the three coordinate modes and the candle labels (the newer 041 manager's defaults).
            if (chartConfig.KLineLeftAxisShow == null)
            {
                // Only the percentage label is on by default for the left axis: 0, 1 and 0 for
                // real, percentage and logarithm.
                chartConfig.KLineLeftAxisShow = new KLineLeftAxisShow() { RealLeftAxisShow = 0, PercentageLeftAxisShow = 1, LogarithmLeftAxisShow = 0 };
            }
            if (chartConfig.KLineRightAxisShow == null)
            {
                chartConfig.KLineRightAxisShow = new KLineRightAxisShow() { RealRightAxisShow = 0, PercentageRightAxisShow = 1, LogarithmRightAxisShow = 0 };
            }
            if (chartConfig.LatestPriceLabelSetting == null)
            {
                chartConfig.LatestPriceLabelSetting = new LatestPriceLabelSetting() { LatestPriceLabelStatus = false, BrushKey = BrushKeys.Cyan5, SizeStyle = 2 };
            }

            if (chartConfig.BuySellLabelSetting == null)
            {
                chartConfig.BuySellLabelSetting = new BuySellLabelSetting() { BuySellLabelStatus = false, BuyBrushKey = BrushKeys.Red5, SellBrushKey = BrushKeys.Green4, SizeStyle = 2 };
            }

            if (null == chartConfig.LatestMarkedPrice)
            {
                chartConfig.LatestMarkedPrice = new LatestMarkedPrice()
                {
                    LatestMarkedPriceStatus = true,
                    LatestMarkedPriceStyle = LastTagType.RightCornerMarker,
                    BrushKey = BrushKeys.Gray10,
                    LineThickness = 1,
                    Opacity = 1,
                    LineType = DrawLineType.SolidLine
                };
            }

            if (null == chartConfig.CloseingPrice)
            {
                chartConfig.CloseingPrice = new CloseingPrice()
                {
                    CloseingPriceStatus = false,
                    BrushKey = BrushKeys.Gold9,
                    LineThickness = 1,
                    Opacity = 1,
                    LineType = DrawLineType.SolidLine
                };
            }

            if (null == chartConfig.PriceRiseLimit)
            {
                chartConfig.PriceRiseLimit = new PriceRiseLimit()
                {
                    PriceRiseLimitStatus = true,
                    BrushKey = BrushKeys.Red5,
                    LineThickness = 1,
                    Opacity = 1
                };
            }

            // The trend's latest-price line starts off (the newer 041 manager's default).
            if (null == chartConfig.TrendLatestPriceLineSetting)
            {
                chartConfig.TrendLatestPriceLineSetting = new TrendLatestPriceLineSetting() { TrendPriceLineStatus = false, BrushKey = BrushKeys.Cyan5, LineThickness = 1, Opacity = 1, LineType = 1 };
            }

            if (null == chartConfig.CountDown)
            {
                chartConfig.CountDown = new CountDownSetting()
                {
                    CountDownStyle = CountDownType.Small,
                    CountDownStatus = true,
                    BrushKey = BrushKeys.Orange4
                };
            }

            if (null == chartConfig.PriceDropLimit)
            {
                chartConfig.PriceDropLimit = new PriceDropLimit()
                {
                    PriceDropLimitStatus = true,
                    BrushKey = BrushKeys.Green6,
                    LineThickness = 1,
                    Opacity = 1
                };
            }

            if (null == chartConfig.Crosshairs)
            {
                chartConfig.Crosshairs = new Crosshairs()
                {
                    CrosshairsStatus = true,
                    BrushKey = BrushKeys.Gray8,
                    LineThickness = 1,
                    Opacity = 1,
                    LineType = DrawLineType.DottedLine1
                };
            }

            if (null == chartConfig.CrossFloat)
            {
                chartConfig.CrossFloat = new CrossFloat()
                {
                    CrossFloatStatus = true,
                    CrossFloatStyle = CrossFloatType.Default
                };
            }

            if (null == chartConfig.KLineGap)
            {
                chartConfig.KLineGap = new KLineGap()
                {
                    KLineGapStatus = false,
                    KLineGapStyle = KLineGapType.Gap1
                };
            }

            if (null == chartConfig.TrendLine)
            {
                chartConfig.TrendLine = new TrendLine()
                {
                    TrendLineStatus = true,
                    BrushKey = BrushKeys.Blue7,
                    LineThickness = 1,
                    Opacity = 0.25
                };
            }

            // Where the buy line of a group is new, its sell-short, close-out and reverse lines take their own
            // defaults; else they copy the buy line (the newer 041 manager's rule).
            bool newHanfingSingleLine = null == chartConfig.HanfingSingleLine;
            if (newHanfingSingleLine)
            {
                chartConfig.HanfingSingleLine = new HanfingSingleLine()
                {
                    HanfingSingleLineStatus = true,
                    BrushKey = BrushKeys.Blue7,
                    LineThickness = 1,
                    Opacity = 1,
                    LineType = DrawLineType.DottedLine1
                };
            }
            // Builds a sibling line for a null sell-short or close-out entry. If the buy line was
            // just created, the sibling gets its own brush with thickness 1, opacity 1 and
            // LineType 1 (DottedLine1); otherwise it copies the buy line's current five values,
            // e.g. a saved Red5 line of thickness 2 gives Red5 siblings of thickness 2. Siblings
            // that already exist are not touched.
            HanfingSingleLine SiblingHanfingSingleLine(string ownBrushKey) => newHanfingSingleLine
                ? new HanfingSingleLine() { HanfingSingleLineStatus = true, BrushKey = ownBrushKey, LineThickness = 1, Opacity = 1, LineType = 1 }
                : new HanfingSingleLine()
                {
                    HanfingSingleLineStatus = chartConfig.HanfingSingleLine.HanfingSingleLineStatus,
                    BrushKey = chartConfig.HanfingSingleLine.BrushKey,
                    LineThickness = chartConfig.HanfingSingleLine.LineThickness,
                    Opacity = chartConfig.HanfingSingleLine.Opacity,
                    LineType = chartConfig.HanfingSingleLine.LineType
                };
            //卖空成点
            chartConfig.HanfingSingleLineSellShort ??= SiblingHanfingSingleLine(BrushKeys.Green6);
            //平仓成点
            chartConfig.HanfingSingleLineCloseOut ??= SiblingHanfingSingleLine(BrushKeys.Blue7);

            // The order-price line starts on (the newer 041 manager's default).
            if (null == chartConfig.OrderPriceLine)
            {
                chartConfig.OrderPriceLine = new OrderPriceLine() { OrderLineStatus = true, BrushKey = BrushKeys.Blue7, LineThickness = 1, Opacity = 1, LineType = 1 };
            }

            if (null == chartConfig.CostLine)
            {
                chartConfig.CostLine = new CostLine()
                {
                    CostLineStatus = true,
                    BrushKey = BrushKeys.Blue7,
                    LineThickness = 1,
                    Opacity = 1,
                    LineType = DrawLineType.DottedLine1
                };
            }

            if (null == chartConfig.ProfitAndStop)
            {
                chartConfig.ProfitAndStop = new ProfitAndStop()
                {
                    ProfitAndStopStatus = true,
                    BrushKey = BrushKeys.Blue7,
                    LineThickness = 1,
                    Opacity = 1,
                    LineType = DrawLineType.DottedLine1
                };
            }

            // Captured before the default is assigned, so SiblingConditionSheet knows whether the
            // main condition line came from the file or was just created.
            bool newConditionSheet = null == chartConfig.ConditionSheet;
            if (newConditionSheet)
            {
                chartConfig.ConditionSheet = new ConditionSheet()
                {
                    ConditionSheetStatus = true,
                    BrushKey = BrushKeys.Blue7,
                    LineThickness = 1,
                    Opacity = 1,
                    LineType = DrawLineType.DottedLine1
                };
            }
            // Same rule as SiblingHanfingSingleLine: a new main line gives siblings their own
            // brush (Green6 for sell-short, Blue7 for the others); a saved main line is copied
            // field by field into each null sibling.
            ConditionSheet SiblingConditionSheet(string ownBrushKey) => newConditionSheet
                ? new ConditionSheet() { ConditionSheetStatus = true, BrushKey = ownBrushKey, LineThickness = 1, Opacity = 1, LineType = 1 }
                : new ConditionSheet()
                {
                    ConditionSheetStatus = chartConfig.ConditionSheet.ConditionSheetStatus,
                    BrushKey = chartConfig.ConditionSheet.BrushKey,
                    LineThickness = chartConfig.ConditionSheet.LineThickness,
                    Opacity = chartConfig.ConditionSheet.Opacity,
                    LineType = chartConfig.ConditionSheet.LineType
                };
            //卖空条件线
            chartConfig.ConditionSheetSellShort ??= SiblingConditionSheet(BrushKeys.Green6);
            //平仓条件线
            chartConfig.ConditionSheetCloseOut ??= SiblingConditionSheet(BrushKeys.Blue7);
            //反手条件线
            chartConfig.ConditionSheetReverse ??= SiblingConditionSheet(BrushKeys.Blue7);

            if (null == chartConfig.VerticalAxisCoordinates)
            {
                chartConfig.VerticalAxisCoordinates = new VerticalAxisCoordinates()
                {
                    BrushKey = BrushKeys.Gray10,
                    FontKey = FontKeys.Normal
                };
            }

            if (null == chartConfig.HorizontalAxisCoordinates)
            {
                chartConfig.HorizontalAxisCoordinates = new HorizontalAxisCoordinates()
                {
                    BrushKey = BrushKeys.Gray10,
                    FontKey = FontKeys.Normal
                };
            }
            #endregion

            #region KLineParameter
            // A saved name is written back unchanged; an empty or null one becomes the NormalKLine
            // enum name.
            if (string.IsNullOrEmpty(KLineTypeName))
            {
                chartConfig.KLineTypeName = KLineType.NormalKLine.ToString();
            }
            else
            {
                chartConfig.KLineTypeName = KLineTypeName;
            }    

            // The whole parameter block is created only when it is null; a saved block keeps its
            // members as stored, and only TowerKLine is filled in separately below.
            if (null == chartConfig.KLineParameter)
            {
                chartConfig.KLineParameter = new KLineParameter()
                {
                    //普通K线
                    NormalKLine = new NormalKLine()
                    {
                        BodyFallBrush = BrushKeys.Green6,
                        BorderRisePen = BrushKeys.Red6,
                        BorderFallPen = BrushKeys.Green6,
                        LineRisePen = BrushKeys.Red6,
                        LineFallPen = BrushKeys.Green6
                    },
                    //均价K线
                    AverageKLine = new AverageKLine()
                    {
                        BodyRiseBrush = BrushKeys.Red6,
                        BodyFallBrush = BrushKeys.Green6,
                        BorderRisePen = BrushKeys.Red6,
                        BorderFallPen = BrushKeys.Green6,
                        LineRisePen = BrushKeys.Red6,
                        LineFallPen = BrushKeys.Green6
                    },
                    //空心K线
                    SolidKLine = new SolidKLine()
                    {
                        BodyRiseBrush = BrushKeys.Red6,
                        BodyFallBrush = BrushKeys.Green6,
                        BorderRisePen = BrushKeys.Red6,
                        BorderFallPen = BrushKeys.Green6,
                        LineRisePen = BrushKeys.Red6,
                        LineFallPen = BrushKeys.Green6
                    },
                    //美国线
                    AmericanLine = new AmericanLine()
                    {
                        RisePen = BrushKeys.Red6,
                        FallPen = BrushKeys.Green6,
                        AutoLineWidth = true
                    },
                    //面积图
                    AreaMap = new AreaMap()
                    {
                        SourcePrice = KLineSourcePrice.ClosePrice.ToString(),
                        LinePen = BrushKeys.Blue6,
                        AreaFillColor = BrushKeys.Blue6,
                        LineThickness = 1
                    },
                    //基线图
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
                        BottomLineThickness = 1
                    },
                    //折线图
                    LinearMap = new LinearMap()
                    {
                        SourcePrice = KLineSourcePrice.ClosePrice.ToString(),
                        LinePen = BrushKeys.Blue6,
                        LinearType = LinearType.Normal.ToString(),
                        LineThickness = 1
                    }
                };
            }
            // Assigned even into a saved KLineParameter, so a file without the tower candle
            // setting gains it here.
            chartConfig.KLineParameter.TowerKLine ??= new TowerKLine()
            {
                BodyFallBrush = BrushKeys.Green6,
                BorderRisePen = BrushKeys.Red6,
                BorderFallPen = BrushKeys.Green6
            };
            #endregion

            #region 止盈止损 分开设置
            // Older files hold one shared profit-and-stop setting (given its default above). When the
            // separate take-profit or stop-loss entry is missing, it is copied from the shared one.
            if (chartConfig.StopProfit == null)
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

            // Copied from ProfitAndStop, which is never null at this point because it was
            // defaulted above.
            if (chartConfig.StopLoss == null)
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
            #endregion

            // The wave high and low marks carry over the older high and low flag, which a saved config always
            // holds and a fresh one has on. The default percent is 0.15.
            if (chartConfig.WaveHighLow == null)
            {
                // E.g. a saved config with MarHighAndLowStatus false gets wave marks that start
                // hidden, at 0.15.
                chartConfig.WaveHighLow = new WaveHighLowPoint() { IsShowWareHighAndLow = chartConfig.MarHighAndLowStatus, WavePercent = 0.15 };
            }

            // When a config was passed in, this is the same instance, changed in place, not a
            // copy.
            return chartConfig;
        }


        /// <summary>
        /// 获取画线类型
        /// </summary>
        /// <param name="drawLineType"></param>
        /// <returns></returns>
        public static DashStyle GetDashStyle(int drawLineType)
        {
            // The int is compared by value with each constant; 0 and any value other than 1 or 2
            // return null.
            if (drawLineType.Equals(DrawLineType.SolidLine))
            {
                return null;
            }
            else if (drawLineType.Equals(DrawLineType.DottedLine1)) //密虚线
            {
                // WPF's DashStyle takes dash lengths in multiples of the pen thickness, so the
                // drawn dash size grows with the line's thickness; the second argument is the
                // offset into the pattern.
                return new DashStyle(new double[] { 3 }, 1);
            }
            else if (drawLineType.Equals(DrawLineType.DottedLine2)) //疏虚线
            {
                return new DashStyle(new double[] { 1.5 }, 1.5);
            }

            return null;
        }

        /// <summary>
        /// 获取图表的配置文件
        /// </summary>
        public static ChartShowConfig ChartShowConfig
        {
            get
            {
                // Double-checked lock: the outer test skips locking once loaded, and the inner
                // test stops a second thread from loading again after it waited on the lock.
                if (null == chartShowConfig)
                {
                    lock (lockhelper)
                    {
                        if (null == chartShowConfig)
                        {
                            bool isExists = File.Exists(filePath);
                            // The program's user config store holds the one ChartShowConfig (its 063 readers ask it by type).
                            // One it has not saved yet is a fresh config, whose shown flags start on, as
                            // GetNotNullDefaultChartShowConfig gives a new one.
                            var store = Jalsavan.Sdk.AppService.ConfigAccessor;
                            // Asked before Get so a config that was never stored can be told apart
                            // from a saved one whose flags are false.
                            bool isSaved = store.IsSaved<ChartShowConfig>();
                            chartShowConfig = store.Get<ChartShowConfig>();
                            if (!isSaved)
                            {
                                // Only an unsaved config gets these three flags on; a saved config
                                // keeps its stored values.
                                chartShowConfig.OpeningStatus = chartShowConfig.MarHighAndLowStatus = chartShowConfig.TimeAverageStatus = true;
                            }
                        }

                        #region 默认配置处理当添加新的配置时兼容之前的配置
                        // Runs inside the lock each time the outer check found the cache empty,
                        // filling sections absent from the stored config before any caller can see
                        // it.
                        chartShowConfig = GetNotNullDefaultChartShowConfig(chartShowConfig);
                        #endregion
                    }
                }
                return chartShowConfig;
            }
            set
            {
                // Stores the value as given: no defaults are applied, nothing is saved and no
                // event is raised. Setting null makes the next get load from the store again.
                chartShowConfig = value;
            }
        }

        /// <summary>
        /// 订阅配置文件修改的事件
        /// </summary>
        /// <param name="action"></param>
        /// <param name="chartConfigEunm"></param>
        public static void SubscribeChartConfigEvent(Action<ChartShowConfig> action, params ChartConfigEunm[] chartConfigEunm)
        {
            // Each key in the params array is handled on its own; passing no keys subscribes
            // nothing.
            Array.ForEach(chartConfigEunm,o =>
            {
                if (dicChartConfigEvent.Keys.Contains(o))
                {
                    // An action already in the list is removed and added again, moving it to the
                    // end, so a repeated subscription never runs it twice. Delegate equality
                    // compares target and method, so a new lambda instance from a different
                    // closure is not matched.
                    if (dicChartConfigEvent[o].FindIndex(e => e == action) > -1)
                    {
                        dicChartConfigEvent[o]?.Remove(action);
                        dicChartConfigEvent[o]?.Add(action);
                    }
                    else
                    {
                        dicChartConfigEvent[o]?.Add(action);
                    }
                }
                else
                {
                    // The first subscription for a key creates its list with this one action.
                    dicChartConfigEvent.Add(o, new List<Action<ChartShowConfig>> { action });
                }
            });
        }

        /// <summary>
        /// 停止订阅配置文件修改的事件
        /// </summary>
        /// <param name="action"></param>
        /// <param name="chartConfigEunm"></param>
        public static void StopSubscribeChartConfigEvent(Action<ChartShowConfig> action, params ChartConfigEunm[] chartConfigEunm)
        {
            // Keys without a list, and actions not in a key's list, are skipped without error.
            Array.ForEach(chartConfigEunm, o =>
            {
                if (dicChartConfigEvent.Keys.Contains(o))
                {
                    if (dicChartConfigEvent[o].FindIndex(e => e == action) > -1)
                    {
                        dicChartConfigEvent[o]?.Remove(action);
                    }
                }
            });
        }

        /// <summary>
        /// 执行事件
        /// </summary>
        /// <param name="chartConfigEunm"></param>
        public static void ExecuteEvent(ChartConfigEunm chartConfigEunm)
        {
            // A key with no subscriptions does nothing.
            if (dicChartConfigEvent.Keys.Contains(chartConfigEunm))
            {
                // Handlers run on a copy of the list, so a handler that subscribes or unsubscribes
                // does not change this loop. They receive the cached field, not the property, so
                // no load is triggered here and handlers get null if nothing was loaded yet.
                new List<Action<ChartShowConfig>>(dicChartConfigEvent[chartConfigEunm])?.ForEach(o => { o?.Invoke(chartShowConfig); });
            }
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        public static void SaveChartConfigFile()
        {
            // Writes the cached field, not the property, so a save before any load or set passes
            // null to the store.
            Jalsavan.Sdk.AppService.ConfigAccessor.Set(chartShowConfig);
        }

    }

    /// <summary>
    /// 画图类型
    /// </summary>
    public class DrawLineType
    {
        /// <summary>
        /// 实线
        /// </summary>
        public const int SolidLine = 0;
        /// <summary>
        /// 密虚线
        /// </summary>
        public const int DottedLine1 = 1;
        /// <summary>
        /// 疏虚线
        /// </summary>
        public const int DottedLine2 = 2;

    }

    /// <summary>
    /// 画图线的粗细
    /// </summary>
    public class DrawLineTricknessType
    {
        /// <summary>
        /// Stored values 0 to 3 for the four thickness choices.
        /// </summary>
        public const int Trickness1 = 0;
        public const int Trickness2 = 1;
        public const int Trickness3 = 2;
        public const int Trickness4 = 3;
    }

    /// <summary>
    /// K线间隔类型
    /// </summary>
    public class KLineGapType
    {
        /// <summary>
        /// Stored values 0 to 4; KLineGap defaults to Gap1 (0).
        /// </summary>
        public const int Gap1 = 0;
        public const int Gap2 = 1;
        public const int Gap3 = 2;
        public const int Gap4 = 3;
        public const int Gap5 = 4;
    }

    /// <summary>
    /// 成交类型
    /// </summary>
    public class RiseAndFallModeType
    {
        /// <summary>
        /// Matches the comment on ChartShowConfig.RiseAndFallMode: 0 for settlement price, 1 for
        /// closing price.
        /// </summary>
        public const int SettlementPrice = 0;
        public const int ClosingPrice = 1;
    }
    /// <summary>
    /// 集合竞价类型
    /// </summary>
    public class CallAuctionType
    {
        /// <summary>
        /// 开盘返回后展示集合竞价
        /// </summary>
        public const int HdieBeforeShow = 0;
        /// <summary>
        /// 集合竞价中一直展示（没开盘一直展示）
        /// </summary>
        public const int AlwaysShow = 1;
        /// <summary>
        /// 集合竞价中一直不展示（没开盘一直不展示）
        /// </summary>
        public const int AlwaysHide = 2;
    }
    /// <summary>
    /// 坐标系转换类型
    /// </summary>
    public class CoordinateSwitchType
    {
        /// <summary>
        /// 普通坐标
        /// </summary>
        public const int CommonCoordinate = 0;
        /// <summary>
        /// 百分比坐标
        /// </summary>
        public const int PercentageCoordinate = 1;
        /// <summary>
        /// 对数比坐标
        /// </summary>
        public const int LogarithmicCoordinate = 2;
    }
    /// <summary>
    /// 十字光标
    /// </summary>
    public class CrossFloatType
    {
        /// <summary>
        /// 默认
        /// </summary>
        public const int Default = 0;
        /// <summary>
        /// 跟随
        /// </summary>
        public const int Float = 1;
    }
    /// <summary>
    /// 最新标记
    /// </summary>
    public class LastTagType
    {
        /// <summary>
        /// 右边角标
        /// </summary>
        public const int RightCornerMarker = 0;
        /// <summary>
        /// 水平线
        /// </summary>
        public const int LevelLine = 1;
    }
    /// <summary>
    /// 字体类型
    /// </summary>
    public class FontType
    {
        /// <summary>
        /// The values are not in declaration order: FontTypeDefault is 0, the value an unset int
        /// field has.
        /// </summary>
        public const int FontType1 = 1;
        public const int FontTypeDefault = 0;
        public const int FontType4 = 2;
    }

    /// <summary>
    /// 走势图X轴线形类型
    /// </summary>
    public class TrendAxisType
    {
        /// <summary>
        /// 标准
        /// </summary>
        public const int CommonType = 0;
        /// <summary>
        /// 涨跌
        /// </summary>
        public const int LimitType = 1;
        /// <summary>
        /// 同高同低
        /// </summary>
        public const int HoldAllType = 2;
    }

    /// <summary>
    /// K线配置类型
    /// </summary>
    public class KLineConfigType
    {
        /// <summary>
        /// K线上涨颜色
        /// </summary>
        public const int RiseBrush = 0;
        /// <summary>
        /// K线下跌颜色
        /// </summary>
        public const int FallBrush = 1;

        /// <summary>
        /// 均价K线K线实体上涨颜色
        /// </summary>
        public const int BodyRiseBrush = 2;
        /// <summary>
        /// 均价K线K线实体下跌颜色
        /// </summary>
        public const int BodyFallBrush = 3;
        /// <summary>
        /// 均价K线边框上涨颜色
        /// </summary>
        public const int BorderRiseBrush = 4;
        /// <summary>
        /// K线边框下跌颜
        /// </summary>
        public const int BorderFallBrush = 5;
        /// <summary>
        /// K线竖线上涨颜色
        /// </summary>
        public const int LineRiseBrush = 6;
        /// <summary>
        /// K线竖线下跌颜色
        /// </summary>
        public const int LineFallBrush = 7;
        /// <summary>
        /// 美国线自适应线宽
        /// </summary>
        public const int AutoLineThickness = 8;

        /// <summary>
        ///  区域图面积颜色
        /// </summary>
        public const int AreaFillColor = 9;
        /// <summary>
        /// 区域图/折线图线颜色
        /// </summary>
        public const int LineBrush = 10;
        /// <summary>
        /// 折线图样式
        /// </summary>
        public const int LinearType = 11;

        /// <summary>
        /// 基线图上方线条颜色
        /// </summary>
        public const int BaselineTopLineBrush = 12;
        /// <summary>
        /// 基线图下方线条颜色
        /// </summary>
        public const int BaselineBottomLineBrush = 13;
        /// <summary>
        /// 基线图上方填充颜色
        /// </summary>
        public const int BaselineTopFillColor = 14;
        /// <summary>
        /// 基线图下方填充颜色
        /// </summary>
        public const int BaselineBottomFillColor = 15;
        /// <summary>
        /// 基线图基准线位置
        /// </summary>
        public const int BaselinePostion = 16;
        /// <summary>
        /// 基线图基准线颜色
        /// </summary>
        public const int BaselineBrush = 17;

        /// <summary>
        /// 区域图 数据源价格
        /// </summary>
        public const int AreaMapSourcePrice = 18;

        /// <summary>
        /// 基线图 数据源价格
        /// </summary>
        public const int BaselineMapSourcePrice = 19;

        /// <summary>
        /// 折线图 数据源价格
        /// </summary>
        public const int LinearMapSourcePrice = 20;
    }
}
