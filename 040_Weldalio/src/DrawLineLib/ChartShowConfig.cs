using System.Collections.Generic;
using System.ComponentModel;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Chart display settings. Only KLineAxisOverTurn, TrendAxisType and KLinePositionSetting raise
    /// PropertyChanged; every other property changes silently, so bound views will not see those
    /// changes. Nested setting objects without an initializer, such as Crosshairs or
    /// KLineParameter, are null until assigned.
    /// </summary>
    public class ChartShowConfig : INotifyPropertyChanged
    {
        /// <summary>
        /// Nullable, so callers must handle null as a state of its own alongside true and false.
        /// </summary>
        public bool? MouseLeftControlCrosshairsShowOrHide { get; set; }
        //The Opening Status  
        public bool OpeningStatus { get; set; }

        //The Crosshair parameter setting 
        public Crosshairs Crosshairs { get; set; }

        //The Lastest Marked Price parameter setting
        public LatestMarkedPrice LatestMarkedPrice { get; set; }

        //分时最新价线: the trend chart's latest-price line (063's TrendLatestPriceTag draws it)
        public TrendLatestPriceLineSetting TrendLatestPriceLineSetting { get; set; }

        // The candle chart's latest-price label and its buy/sell labels (016's ChartSettingControl; 041's ChartConfigManager gives their defaults)
        public LatestPriceLabelSetting LatestPriceLabelSetting { get; set; }

        public BuySellLabelSetting BuySellLabelSetting { get; set; }

        //分时最新价闪烁: the trend chart's latest price flashes on a change
        public bool TrendLatestPriceFlashingStatus { get; set; }

        //The Closeing Price parameter setting
        public CloseingPrice CloseingPrice { get; set; }

        //The Price Rise Limit parameter setting
        public PriceRiseLimit PriceRiseLimit { get; set; }

        //The Price Drop Limit parameter setting
        public PriceDropLimit PriceDropLimit { get; set; }

        //The Mark High And Low Status
        public bool MarHighAndLowStatus { get; set; }

        //The Count Down Setting
        public CountDownSetting CountDown { get; set; }

        //The Time Average Status
        public bool TimeAverageStatus { get; set; }

        //The Cross Float parameter setting
        public CrossFloat CrossFloat { get; set; }

        //The Chart Linkage parameter setting
        public ChartLinkage ChartLinkage { get; set; }

        //The K Line Gap parameter setting
        public KLineGap KLineGap { get; set; }

        //The KLineType Name 
        public string KLineTypeName { get; set; }

        //The LineMarking Status
        public bool LineMarkingStatus { get; set; }

        //The TrendLine parameter setting
        public TrendLine TrendLine { get; set; }

        //The HanfingSingleLine parameter setting
        public HanfingSingleLine HanfingSingleLine { get; set; }

        // The sell-open and the close lines of the resting orders (063's QuamevikPositionLine; 041's ChartConfigManager gives their defaults)
        public HanfingSingleLine HanfingSingleLineSellShort { get; set; }

        public HanfingSingleLine HanfingSingleLineCloseOut { get; set; }

        //委托价线: the line at the price of the order being entered (063's OrderLineChartFunction)
        public OrderPriceLine OrderPriceLine { get; set; }

        //The CostLine parameter setting
        public CostLine CostLine { get; set; }

        //The Profit And Stop parameter setting
        public ProfitAndStop ProfitAndStop { get; set; }

        // 止盈/止损 set apart (041's ChartConfigManager copies them from ProfitAndStop when a file lacks them)
        public StopProfit StopProfit { get; set; }

        public StopLoss StopLoss { get; set; }

        //The Coordinate Switch 
        public int CoordinateSwitch { get; set; }

        //The Coordinate FlipStatus
        public bool CoordinateFlipStatus { get; set; }

        //The ConditionSheet parameter setting
        public ConditionSheet ConditionSheet { get; set; }

        // The sell-short, close-out and reverse condition-order lines (041's ChartConfigManager gives their defaults)
        public ConditionSheet ConditionSheetSellShort { get; set; }

        public ConditionSheet ConditionSheetCloseOut { get; set; }

        public ConditionSheet ConditionSheetReverse { get; set; }

        //波段高低点: the wave high/low marks and the swing that makes one
        public WaveHighLowPoint WaveHighLow { get; set; }

        //换月标识, K线分隔线, K线水印
        public bool SwapMonthMark { get; set; }

        public bool KLineSeparatorVisible { get; set; }

        public bool KLineWaterMarkVisible { get; set; }

        //进入画线时打开社区
        public bool OpenCommunityWhenEnterDrawline { get; set; }

        //The PriceLimit Coordinates
        public bool PriceLimitCoordinatesStatus { get; set; }

        //The VerticalAxis Coordinates 
        public VerticalAxisCoordinates VerticalAxisCoordinates { get; set; }

        //The HorizontalAxis Coordinates 
        public HorizontalAxisCoordinates HorizontalAxisCoordinates { get; set; }

        //The K Line Parameter setting
        public KLineParameter KLineParameter { get; set; }

        //The Cross period setting
        public CrossPeriodRange SecondLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "秒级",
        };
        /// <summary>
        /// Each period range starts checked, with an empty CrossPeriodList; PeriodLevel is a label
        /// kept exactly as given.
        /// </summary>
        public CrossPeriodRange MinuteLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "分级",
        };
        public CrossPeriodRange DayLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "日级",
        };
        public CrossPeriodRange WeekLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "周级",
        };
        public CrossPeriodRange MonthLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "月级",
        };
        public CrossPeriodRange SeasonLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "季线",
        };
        public CrossPeriodRange YearLevelPeriods { get; set; } = new CrossPeriodRange()
        {
            IsChecked = true,
            PeriodLevel = "年级",
        };

        /// <summary>
        /// These setters raise PropertyChanged only when the value actually changes; assigning the
        /// same value is silent.
        /// </summary>
        private bool _kLineAxisOverTurn;
        /// <summary>
        /// The KLine Axis Over Turn
        /// </summary>
        public bool KLineAxisOverTurn
        {
            get
            {
                return this._kLineAxisOverTurn;
            }

            set
            {

                if (this._kLineAxisOverTurn != value)
                {
                    this._kLineAxisOverTurn = value;
                    // The property name is passed as a literal. Renaming the property without
                    // updating this string makes bindings stop seeing changes.
                    this.OnPropertyChanged("KLineAxisOverTurn");
                }
            }
        }

        private int _trendAxisType;
        /// <summary>
        /// The Trend(2-Scale Separate) Axis Type
        /// </summary>
        public int TrendAxisType
        {
            get
            {
                return this._trendAxisType;
            }

            set
            {

                if (this._trendAxisType != value)
                {
                    this._trendAxisType = value;
                    this.OnPropertyChanged("TrendAxisType");
                }
            }
        }

        private int _kLinePositionSetting;
        /// <summary>
        /// The KLine PositionSetting
        /// </summary>
        public int KLinePositionSetting
        {
            get
            {
                return this._kLinePositionSetting;
            }

            set
            {

                if (this._kLinePositionSetting != value)
                {
                    this._kLinePositionSetting = value;
                    this.OnPropertyChanged("KLinePositionSetting");
                }
            }
        }
        //The KLineDepitAxis OverTurnStatus
        public bool KLineDeputyAxisOverTurn { get; set; }

        /// <summary>
        /// Unlike the three properties above, KLineMode raises no change notification.
        /// </summary>
        private int _klineMode;
        //The KLine Mode
        public int KLineMode
        {
            get
            {
                return this._klineMode;
            }
            set
            {
                this._klineMode = value;
            }
        }

        //The KLine LeftAxis Show
        public KLineLeftAxisShow KLineLeftAxisShow { get; set; }

        //The KLine RightAxis Show
        public KLineRightAxisShow KLineRightAxisShow { get; set; }

        //The Rise And Fall Mode
        public int RiseAndFallMode { get; set; }

        //auction
        public int CallAuction { get; set; }

        /// <summary>
        /// Only raised by the three notifying properties above.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        //The Multiple Trend Memory
        public bool MultipleTrendMemory { get; set; } = true;

        /// <summary>
        /// Locating a candle time moves every visible chart (on) or only the current one (off); set by
        /// the locate-candle dialog's check box, read by LinkageManager.
        /// </summary>
        public bool IsLocateAllCandleTime { get; set; }

        //The KLine ZoomIndex Memory
        public bool KLineZoomIndexMemory { get; set; } = true;

        //The ShowWarning Line
        public bool ShowWarningLine { get; set; } = true;

        /// <summary>
        /// Defaults to true, like the memory and warning-line flags above.
        /// </summary>
        public bool KLineHorSplitter { get; set; } = true;

        /// <summary>
        /// Where a cross-period line shows (the draw-line chart function reads them): on every period,
        /// on the periods each level's list checks, on shorter or on longer periods than its own.
        /// By default on every period, which is what a cross-period line is drawn for.
        /// </summary>
        public bool DrawLineFixCrossPeriod { get; set; } = true;
        public bool DrawLineDiyCrossPeriod { get; set; }
        public bool DrawLineCrossToSmallPeriod { get; set; }
        public bool DrawLineCrossToBigPeriod { get; set; }

        /// <summary>分时成交点标注: the trend chart's buy/sell marks, one switch for every account (063's menu item).</summary>
        public bool IsTrendBSMarkEnabled { get; set; }

        /// <summary>日K成交点标注: the candle chart's buy/sell marks, one switch per broker account ID (063's menu item); none is on.</summary>
        public Dictionary<string, bool> CandleBSMarkSwitchs { get; set; } = new Dictionary<string, bool>();

        /// <summary>指标选择栏: whether the chart shows its indicator selection bar (063's function visibility menu).</summary>
        public bool IsShowIndicatorPanel { get; set; }

        /// <summary>
        /// The handler is copied to a local so an unsubscribe between the null check and the call
        /// cannot leave it null.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// The Cross Float Parameter
    /// </summary>
    public class CrossFloat
    {
        public bool CrossFloatStatus { get; set; }
        public int CrossFloatStyle { get; set; }
        /// <summary>
        /// The float box's width, as 016's FloatSettingControl sets it: 0 two columns, 1 one column.
        /// The defaults here are the ones that panel's reset button restores.
        /// </summary>
        public int FloatWidth { get; set; }
        /// <summary>The float box's opacity, 0 to 1.</summary>
        public double FloatOpacoty { get; set; } = 1;
        /// <summary>The brush key of the float box's text.</summary>
        public string FloatBrush { get; set; } = Weldalio.UI.BrushKeys.F1;
    }

    /// <summary>
    /// The K Line Gap Parameter
    /// </summary>
    public class KLineGap
    {
        public bool KLineGapStatus { get; set; }
        public int KLineGapStyle { get; set; }
    }

    /// <summary>
    /// The Crosshair Parameter
    /// </summary>
    public class Crosshairs
    {
        public bool CrosshairsStatus { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        /// <summary>
        /// No range is enforced on Opacity, LineThickness or LineType in these setting classes; any
        /// assigned value is kept as is.
        /// </summary>
        public double Opacity { get; set; }
        public int LineType { get; set; }
    }

    /// <summary>
    /// The Lastest Marked Price Parameter
    /// </summary>
    public class LatestMarkedPrice
    {
        public bool LatestMarkedPriceStatus { get; set; }

        public int LatestMarkedPriceStyle { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        public double Opacity { get; set; }
        public int LineType { get; set; }
    }

    /// <summary>
    /// The trend chart's latest-price line
    /// </summary>
    public class TrendLatestPriceLineSetting
    {
        public bool TrendPriceLineStatus { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        public double Opacity { get; set; }
        public int LineType { get; set; }
    }

    /// <summary>
    /// The Lastest Closeing Price Parameter
    /// </summary>
    public class CloseingPrice
    {
        public bool CloseingPriceStatus { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        public double Opacity { get; set; }
        public int LineType { get; set; }
    }

    /// <summary>
    /// The Price Rise Limit Parameter
    /// </summary>
    public class PriceRiseLimit
    {
        public bool PriceRiseLimitStatus { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        public double Opacity { get; set; }
        public int LineType { get; set; }
    }

    /// <summary>
    /// The Price Drop Limit Parameter
    /// </summary>
    public class PriceDropLimit
    {
        public bool PriceDropLimitStatus { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        public double Opacity { get; set; }
        public int LineType { get; set; }
    }

    /// <summary>
    /// The TrendLine Parameter
    /// </summary>
    public class TrendLine
    {
        public bool TrendLineStatus { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        public double Opacity { get; set; }
    }

    /// <summary>
    /// The HanfingSingleLine Parameter
    /// </summary>
    public class HanfingSingleLine
    {
        public bool HanfingSingleLineStatus { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        public double Opacity { get; set; }
        public int LineType { get; set; }
    }

    /// <summary>
    /// The Order Price Line Parameter
    /// </summary>
    public class OrderPriceLine
    {
        public bool OrderLineStatus { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        public double Opacity { get; set; }
        public int LineType { get; set; }
    }

    /// <summary>
    /// The Latest Price Label Parameter
    /// </summary>
    public class LatestPriceLabelSetting
    {
        public bool LatestPriceLabelStatus { get; set; }
        public string BrushKey { get; set; }
        public int SizeStyle { get; set; }
    }

    /// <summary>
    /// The Buy Sell Label Parameter
    /// </summary>
    public class BuySellLabelSetting
    {
        public bool BuySellLabelStatus { get; set; }
        public string BuyBrushKey { get; set; }
        public string SellBrushKey { get; set; }
        public int SizeStyle { get; set; }
    }

    /// <summary>
    /// The CostLine Parameter
    /// </summary>
    public class CostLine
    {
        public bool CostLineStatus { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        public double Opacity { get; set; }
        public int LineType { get; set; }
    }

    /// <summary>
    /// The Count Down Parameter
    /// </summary>
    public class CountDownSetting
    {
        public bool CountDownStatus { get; set; }
        public string BrushKey { get; set; }
        public int CountDownStyle { get; set; }
    }

    /// <summary>
    /// The Profit And Stop Parameter
    /// </summary>
    public class ProfitAndStop
    {
        public bool ProfitAndStopStatus { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        public double Opacity { get; set; }
        public int LineType { get; set; }
    }

    /// <summary>
    /// The Stop Profit Parameter
    /// </summary>
    public class StopProfit
    {
        public bool StopProfitStatus { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        public double Opacity { get; set; }
        public int LineType { get; set; }
    }

    /// <summary>
    /// The Stop Loss Parameter
    /// </summary>
    public class StopLoss
    {
        public bool StopLossStatus { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        public double Opacity { get; set; }
        public int LineType { get; set; }
    }

    /// <summary>
    /// The Wave High Low Point Parameter: WavePercent is the swing, as a fraction, that makes a high or a low
    /// </summary>
    public class WaveHighLowPoint
    {
        public bool IsShowWareHighAndLow { get; set; }
        public double WavePercent { get; set; }
    }

    /// <summary>
    /// The Condition Sheet Parameter
    /// </summary>
    public class ConditionSheet
    {
        public bool ConditionSheetStatus { get; set; }
        public string BrushKey { get; set; }
        public int LineThickness { get; set; }
        public double Opacity { get; set; }
        public int LineType { get; set; }
    }

    /// <summary>
    /// The HorizontalAxis Coordinates  Parameter
    /// </summary>
    public class HorizontalAxisCoordinates
    {
        public string BrushKey { get; set; }
        public string FontKey { get; set; }
    }

    /// <summary>
    /// The VerticalAxis Coordinates  Parameter
    /// </summary>
    public class VerticalAxisCoordinates
    {
        public string BrushKey { get; set; }
        public string FontKey { get; set; }
    }

    /// <summary>
    /// The K Line Parameter
    /// </summary>
    public class KLineParameter
    {
        /// <summary>
        /// Each chart-type setting starts null until assigned.
        /// </summary>
        public NormalKLine NormalKLine { get; set; }
        public AverageKLine AverageKLine { get; set; }
        public SolidKLine SolidKLine { get; set; }
        public AmericanLine AmericanLine { get; set; }
        public AreaMap AreaMap { get; set; }
        public BaseLineMap BaseLineMap { get; set; }
        public LinearMap LinearMap { get; set; }
        public TowerKLine TowerKLine { get; set; }
    }

    /// <summary>
    /// The KLine Left Axis Show
    /// </summary>
    public class KLineLeftAxisShow
    {
        public int RealLeftAxisShow { get; set; }
        public int PercentageLeftAxisShow { get; set; }
        public int LogarithmLeftAxisShow { get; set; }
    }

    /// <summary>
    /// The KLine Right Axis Show
    /// </summary>
    public class KLineRightAxisShow
    {
        public int RealRightAxisShow { get; set; }
        public int PercentageRightAxisShow { get; set; }
        public int LogarithmRightAxisShow { get; set; }
    }

    /// <summary>
    /// The AmericanLine K Line Parameter
    /// </summary>
    public class AmericanLine
    {
        /// <summary>
        /// This class and the chart-type classes below use public fields rather than properties,
        /// and WPF data binding does not work against fields.
        /// </summary>
        public string FallPen;
        public string RisePen;
        public bool AutoLineWidth;
    }

    /// <summary>
    /// The AreaMap  Parameter
    /// </summary>
    public class AreaMap
    {
        public string SourcePrice;
        public string LinePen;
        public string AreaFillColor;
        public int LineThickness;
    }

    /// <summary>
    /// The BaseLineMap  Parameter
    /// </summary>
    public class BaseLineMap
    {
        public string SourcePrice;
        public string BaselineTopLinePen;
        public string BaselineBottomLinePen;
        public string BaselineTopFillColor;
        public string BaselineBottomFillColor;
        public double BaselinePosition;
        public string BaselinePen;
        public int BaselineStyle;
        public int TopLineThickness;
        public int BottomLineThickness;
    }

    /// <summary>
    /// The NormalKLine  Parameter
    /// </summary>
    public class NormalKLine
    {
        /// <summary>
        /// The defaults give no BodyRiseBrush (the rising body is hollow), unlike AverageKLine and
        /// SolidKLine; TowerKLine is the same as this class. 016's ChartSettingControl reads and sets it.
        /// </summary>
        public string BodyRiseBrush;
        public string BodyFallBrush;
        public string BorderRisePen;
        public string BorderFallPen;
        public string LineRisePen;
        public string LineFallPen;
    }

    /// <summary>
    /// The AverageKLine  Parameter
    /// </summary>
    public class AverageKLine
    {
        public string BodyRiseBrush;
        public string BodyFallBrush;
        public string BorderRisePen;
        public string BorderFallPen;
        public string LineRisePen;
        public string LineFallPen;
    }

    /// <summary>
    /// The SolidKLine  Parameter
    /// </summary>
    public class SolidKLine
    {
        public string BodyRiseBrush;
        public string BodyFallBrush;
        public string BorderRisePen;
        public string BorderFallPen;
        public string LineRisePen;
        public string LineFallPen;
    }

    /// <summary>
    /// The LinearMap  Parameter
    /// </summary>
    public class LinearMap
    {
        public string SourcePrice;
        public string LinePen;
        public string LinearType;
        public int LineThickness;
    }

    /// <summary>
    /// The TowerKLine  Parameter
    /// </summary>
    public class TowerKLine
    {
        public string BodyRiseBrush;
        public string BodyFallBrush;
        public string BorderRisePen;
        public string BorderFallPen;
    }

    public class CrossPeriodItem
    {
        public int PeriodId { get; set; }
        public string PeriodName { get; set; }
        public bool IsChecked { get; set; }
    }

    public class CrossPeriodRange
    {
        /// <summary>
        /// A public field that starts as an empty list, so it is non-null unless replaced.
        /// </summary>
        public List<CrossPeriodItem> CrossPeriodList = new List<CrossPeriodItem>();
        public bool IsChecked { get; set; }
        public string PeriodLevel { get; set; }
    }
}
