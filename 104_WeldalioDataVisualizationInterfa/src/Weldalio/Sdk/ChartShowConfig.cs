using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 图表配置信息展示
    /// </summary>
    public class ChartShowConfig: INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the only two properties that raise PropertyChanged. Every other
        /// property is a plain auto-property, so bindings see changes to those only when the whole
        /// DataContext is replaced.
        /// </summary>
        private bool _kLineAxisOverTurn;
        /// <summary>
        /// Holds one of the TrendAxisType constants, 0 to 2. The setter does no range check.
        /// </summary>
        private int _trendAxisType;
        /// <summary>
        /// 展示开闭口信息
        /// </summary>
        public bool OpeningStatus { get; set; }

        /// <summary>
        /// 展示刻度信息
        /// </summary>
        public Crosshairs Crosshairs { get; set; }

        /// <summary>
        /// 展示最高最低价信息
        /// </summary>
        public LatestMarkedPrice LatestMarkedPrice { get; set; }

        /// <summary>
        /// 展示昨收价信息
        /// </summary>
        public CloseingPrice CloseingPrice { get; set; }

        /// <summary>
        /// 展示涨停板信息
        /// </summary>
        public PriceRiseLimit PriceRiseLimit { get; set; }

        /// <summary>
        /// 跌停价
        /// </summary>
        public PriceDropLimit PriceDropLimit { get; set; }

        /// <summary>
        /// 展示标记历史最高及最低信息
        /// </summary>
        public bool MarHighAndLowStatus { get; set; }

        /// <summary>
        /// 倒计时
        /// </summary>
        public CountDownSetting CountDown { get; set; }

        /// <summary>
        /// 分时均价线
        /// </summary>
        public bool TimeAverageStatus { get; set; }

        /// <summary>
        /// 十字光标
        /// </summary>
        public CrossFloat CrossFloat { get; set; }
        /// <summary>
        /// K线间隔
        /// </summary>
        public KLineGap KLineGap { get; set; }

        /// <summary>
        /// K线类型名称
        /// </summary>
        public string KLineTypeName { get; set; }

        /// <summary>
        /// 趋势线
        /// </summary>
        public TrendLine TrendLine { get; set; }

        /// <summary>
        /// 陷阱单线
        /// </summary>
        public HanfingSingleLine HanfingSingleLine { get; set; }

        /// <summary>
        /// 成本线
        /// </summary>
        public CostLine CostLine { get; set; }

        /// <summary>
        /// 止盈止损线
        /// </summary>
        public ProfitAndStop ProfitAndStop { get; set; }

        /// <summary>
        /// 条件单
        /// </summary>
        public ConditionSheet ConditionSheet { get; set; }


        /// <summary>
        /// 成交时机（0.结算价 1.收盘价）
        /// </summary>
        public int RiseAndFallMode { get; set; }

        /// <summary>
        /// 当前是否为涨跌坐标
        /// </summary>
        public bool PriceLimitCoordinatesStatus { get; set; }

        /// <summary>
        /// 集合竞价 （AlwaysShow.集合竞价中一直展示   AlwaysHide.集合竞价中一直不展示    HdieBeforeShow.开盘返回后展示）
        /// </summary>
        public int CallAuction { get; set; }

        /// <summary>
        /// 坐标系切换（0：普通坐标系    1：百分比坐标系 2：对数坐标系）
        /// </summary>
        public int CoordinateSwitch { get; set; }

        /// <summary>
        /// 坐标翻转状态   false:不翻转 true:翻转
        /// </summary>
        public bool CoordinateFlipStatus { get; set; }

        /// <summary>
        /// 垂直坐标
        /// </summary>
        public VerticalAxisCoordinates VerticalAxisCoordinates { get; set; }

        /// <summary>
        /// 水平坐标
        /// </summary>
        public HorizontalAxisCoordinates HorizontalAxisCoordinates { get; set; }

        /// <summary>
        ///  K线参数
        /// </summary>
        public KLineParameter KLineParameter { get; set; }

        /// <summary>
        /// 是否启用预警线编辑模式（非配置文件内容）
        /// </summary>
        public bool ShowWarningLine { get; set; } = true;

        /// <summary>
        /// 记忆走势图多指标
        /// </summary>
        public bool MultipleTrendMemory { get; set; } = true;
        /// <summary>
        /// 记忆K图缩放块数（非配置文件内容）
        /// </summary>
        public bool KLineZoomIndexMemory { get; set; } = true;

        /// <summary>
        /// Notifies only on an actual change; assigning the current value stays silent.
        /// </summary>
        public bool KLineAxisOverTurn
        {
            get
            {
                return _kLineAxisOverTurn;
            }

            set
            {
                // The equality guard stops redundant notifications, for example when a two-way
                // binding writes back the value it just read.
                if (_kLineAxisOverTurn != value)
                {
                    _kLineAxisOverTurn = value;
                    // CallerMemberName supplies "KLineAxisOverTurn" as the property name. Renaming
                    // the property also renames the notification, so anything matching it by name
                    // must follow.
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification, unlike KLineAxisOverTurn.
        /// </summary>
        public bool KLineDeputyAxisOverTurn { get; set; }

        /// <summary>
        /// Also written by the old-flag conversion in ChartConfigManager, which fires
        /// PropertyChanged when the value moves from 0 to LimitType.
        /// </summary>
        public int TrendAxisType
        {
            get
            {
                return _trendAxisType;
            }

            set
            {
                if (_trendAxisType != value)
                {
                    _trendAxisType = value;
                    // CallerMemberName supplies "TrendAxisType" here.
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Handlers run synchronously on whichever thread calls the setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Reads the delegate once, so a handler removed between the null check and the call
            // cannot make the call throw.
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// 十字光标配置模型
    /// </summary>
    public class CrossFloat
    {
        /// <summary>
        /// 是否开启十字光标标志
        /// </summary>
        public bool CrossFloatStatus { get; set; }
        /// <summary>
        /// 十字光标类型
        /// </summary>
        public int CrossFloatStyle { get; set; }
    }

    /// <summary>
    /// K线间隔配置模型
    /// </summary>
    public class KLineGap
    {
        /// <summary>
        /// 是否开启K线间隔标志
        /// </summary>
        public bool KLineGapStatus { get; set; }
        /// <summary>
        /// K线间隔样式
        /// </summary>
        public int KLineGapStyle { get; set; }
    }

    /// <summary>
    /// 刻度配置模型
    /// </summary>
    public class Crosshairs
    {
        /// <summary>
        /// 最高最低价状态标志
        /// </summary>
        public bool CrosshairsStatus { get; set; }
        /// <summary>
        /// 画刷键
        /// </summary>
        public string BrushKey { get; set; }
        /// <summary>
        /// 线厚
        /// </summary>
        public int LineThickness { get; set; }
        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; }
        /// <summary>
        /// 画图样式
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 最高最低价配置模型
    /// </summary>
    public class LatestMarkedPrice
    {
        /// <summary>
        /// 最高最低价状态标志
        /// </summary>
        public bool LatestMarkedPriceStatus { get; set; }
        /// <summary>
        /// 最高最低价样式
        /// </summary>
        public int LatestMarkedPriceStyle { get; set; }
        /// <summary>
        /// 画刷键
        /// </summary>
        public string BrushKey { get; set; }
        /// <summary>
        /// 线厚
        /// </summary>
        public int LineThickness { get; set; }
        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; }
        /// <summary>
        /// 画图样式
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 昨收价配置模型
    /// </summary>
    public class CloseingPrice
    {
        /// <summary>
        /// 昨收价状态标志
        /// </summary>
        public bool CloseingPriceStatus { get; set; }
        /// <summary>
        /// 画刷键
        /// </summary>
        public string BrushKey { get; set; }
        /// <summary>
        /// 线厚
        /// </summary>
        public int LineThickness { get; set; }
        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; }
        /// <summary>
        /// 画图样式
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 涨停价配置模型
    /// </summary>
    public class PriceRiseLimit
    {
        /// <summary>
        /// 涨停价状态标志
        /// </summary>
        public bool PriceRiseLimitStatus { get; set; }
        /// <summary>
        /// 画刷键
        /// </summary>
        public string BrushKey { get; set; }
        /// <summary>
        /// 线厚
        /// </summary>
        public int LineThickness { get; set; }
        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; }
        /// <summary>
        /// 画图样式
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 跌停价配置模型
    /// </summary>
    public class PriceDropLimit
    {
        /// <summary>
        /// 跌停价状态标志
        /// </summary>
        public bool PriceDropLimitStatus { get; set; }
        /// <summary>
        /// 画刷键
        /// </summary>
        public string BrushKey { get; set; }
        /// <summary>
        /// 线厚
        /// </summary>
        public int LineThickness { get; set; }
        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; }
        /// <summary>
        /// 画图样式
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 趋势线
    /// </summary>
    public class TrendLine
    {
        /// <summary>
        /// 是否显示趋势线
        /// </summary>
        public bool TrendLineStatus { get; set; }
        /// <summary>
        /// 画刷键
        /// </summary>
        public string BrushKey { get; set; }
        /// <summary>
        /// 线厚
        /// </summary>
        public int LineThickness { get; set; }
        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; }
    }

    /// <summary>
    /// 陷阱单
    /// </summary>
    public class HanfingSingleLine
    {
        /// <summary>
        /// 是否开启陷阱单
        /// </summary>
        public bool HanfingSingleLineStatus { get; set; }
        /// <summary>
        /// 画刷键
        /// </summary>
        public string BrushKey { get; set; }
        /// <summary>
        /// 线厚
        /// </summary>
        public int LineThickness { get; set; }
        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; }
        /// <summary>
        /// 画图样式
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 成本线
    /// </summary>
    public class CostLine
    {
        /// <summary>
        /// 是否开启成本线
        /// </summary>
        public bool CostLineStatus { get; set; }
        /// <summary>
        /// 画刷键
        /// </summary>
        public string BrushKey { get; set; }
        /// <summary>
        /// 线厚
        /// </summary>
        public int LineThickness { get; set; }
        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; }
        /// <summary>
        /// 画图样式
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 倒计时
    /// </summary>
    public class CountDownSetting
    {
        /// <summary>
        /// 是否启动倒计时
        /// </summary>
        public bool CountDownStatus { get; set; }
        /// <summary>
        /// 画刷键
        /// </summary>
        public string BrushKey { get; set; }
        /// <summary>
        /// 倒计时样式
        /// </summary>
        public int CountDownStyle { get; set; }
    }

    /// <summary>
    /// 止盈止损线
    /// </summary>
    public  class ProfitAndStop
    {
        /// <summary>
        /// 是否启用止盈止损线
        /// </summary>
        public bool ProfitAndStopStatus { get; set; }
        /// <summary>
        /// 画刷键
        /// </summary>
        public string BrushKey { get; set; }
        /// <summary>
        /// 线厚
        /// </summary>
        public int LineThickness { get; set; }
        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; }
        /// <summary>
        /// 画图样式
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 条件单
    /// </summary>
    public  class ConditionSheet
    {
        /// <summary>
        /// 是否启用条件单
        /// </summary>
        public bool ConditionSheetStatus { get; set; }
        /// <summary>
        /// 画刷键
        /// </summary>
        public string BrushKey { get; set; }
        /// <summary>
        /// 线厚
        /// </summary>
        public int LineThickness { get; set; }
        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; }
        /// <summary>
        /// 画图样式
        /// </summary>
        public int LineType { get; set; }
    }

    /// <summary>
    /// 垂直坐标
    /// </summary>
    public  class VerticalAxisCoordinates
    {
        /// <summary>
        /// 画刷键
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 字体键
        /// </summary>
        public string FontKey { get; set; }
    }

    /// <summary>
    /// 水平坐标配置
    /// </summary>
    public  class HorizontalAxisCoordinates
    {
        /// <summary>
        /// 画刷键
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// 字体键
        /// </summary>
        public string FontKey { get; set; }
    }

    /// <summary>
    ///  K线参数
    /// </summary>
    public  class KLineParameter
    {
        /// <summary>
        ///  普通K线
        /// </summary>
        public NormalKLine NormalKLine { get; set; }

        /// <summary>
        /// 均价线K线
        /// </summary>
        public AverageKLine AverageKLine { get; set; }

        /// <summary>
        /// 空心K线
        /// </summary>
        public SolidKLine SolidKLine { get; set; }

        /// <summary>
        ///  美国线
        /// </summary>
        public AmericanLine AmericanLine { get; set; }

        /// <summary>
        /// 面积图
        /// </summary>
        public AreaMap AreaMap { get; set; }

        /// <summary>
        ///  基线图
        /// </summary>
        public BaseLineMap BaseLineMap { get; set; }

        /// <summary>
        /// 线折线图
        /// </summary>
        public LinearMap LinearMap { get; set; }
    }

    /// <summary>
    /// 美国线
    /// </summary>
    public class AmericanLine
    {
        /// <summary>
        /// 下跌K线颜色
        /// </summary>
        public string FallPen;

        /// <summary>
        /// 上涨K线颜色
        /// </summary>
        public string RisePen;

        /// <summary>
        /// 自适应线宽
        /// </summary>
        public bool AutoLineWidth;
    }

    /// <summary>
    /// 面积图
    /// </summary>
    public class AreaMap
    {
        /// <summary>
        /// 数据源价格
        /// </summary>
        public string SourcePrice;

        /// <summary>
        /// 线条颜色
        /// </summary>
        public string LinePen;

        /// <summary>
        /// 面块颜色
        /// </summary>
        public string AreaFillColor;

        /// <summary>
        /// 线条粗细
        /// </summary>
        public int LineThickness;
    }

    /// <summary>
    /// 基线图
    /// </summary>
    public class BaseLineMap
    {
        /// <summary>
        /// 数据源价格
        /// </summary>
        public string SourcePrice;

        /// <summary>
        /// 基线图上方线条颜色
        /// </summary>
        public string BaselineTopLinePen;

        /// <summary>
        /// 基线图下方线条颜色
        /// </summary>
        public string BaselineBottomLinePen;

        /// <summary>
        /// 基线图上方填充颜色
        /// </summary>
        public string BaselineTopFillColor;

        /// <summary>
        /// 基线图下方填充颜色
        /// </summary>
        public string BaselineBottomFillColor;

        /// <summary>
        /// 基线图基准线位置
        /// </summary>
        public double BaselinePosition;

        /// <summary>
        /// 基线图基准线颜色
        /// </summary>
        public string BaselinePen;

        /// <summary>
        /// 基线图基准线样式
        /// </summary>
        public int BaselineStyle;

        /// <summary>
        /// 基线图上方线条厚度
        /// </summary>
        public int TopLineThickness;

        /// <summary>
        /// 基线图下方线条厚度
        /// </summary>
        public int BottomLineThickness;
    }

    /// <summary>
    /// 普通K线表现类型
    /// </summary>
    public  class NormalKLine
    {
        /// <summary>
        /// 下跌笔颜色
        /// </summary>
        public string BodyFallBrush;

        /// <summary>
        /// 上涨轮廓线颜色
        /// </summary>
        public string BorderRisePen;

        /// <summary>
        /// 下跌轮廓线颜色
        /// </summary>
        public string BorderFallPen;

        /// <summary>
        /// 上涨竖线颜色
        /// </summary>
        public string LineRisePen;

        /// <summary>
        /// 下跌竖线颜色
        /// </summary>
        public string LineFallPen;
    }

    /// <summary>
    /// 均价K线表现类型
    /// </summary>
    public class AverageKLine
    {
        /// <summary>
        /// 上涨笔颜色
        /// </summary>
        public string BodyRiseBrush;

        /// <summary>
        /// 下跌笔颜色
        /// </summary>
        public string BodyFallBrush;

        /// <summary>
        /// 上涨轮廓线颜色
        /// </summary>
        public string BorderRisePen;

        /// <summary>
        /// 下跌轮廓线颜色
        /// </summary>
        public string BorderFallPen;

        /// <summary>
        /// 上涨竖线颜色
        /// </summary>
        public string LineRisePen;

        /// <summary>
        /// 下跌竖线颜色
        /// </summary>
        public string LineFallPen;
    }

    /// <summary>
    /// 空心K线表现类型
    /// </summary>
    public class SolidKLine
    {
        /// <summary>
        /// 上涨笔颜色-现在是空心表现
        /// </summary>
        public string BodyRiseBrush;

        /// <summary>
        /// 下跌笔颜色
        /// </summary>
        public string BodyFallBrush;

        /// <summary>
        /// 上涨轮廓线颜色
        /// </summary>
        public string BorderRisePen;

        /// <summary>
        /// 下跌轮廓线颜色
        /// </summary>
        public string BorderFallPen;

        /// <summary>
        /// 上涨竖线颜色
        /// </summary>
        public string LineRisePen;

        /// <summary>
        /// 下跌竖线颜色
        /// </summary>
        public string LineFallPen;
    }

    /// <summary>
    /// 线折线图
    /// </summary>
    public class LinearMap
    {
        /// <summary>
        /// 数据源价格
        /// </summary>
        public string SourcePrice;

        /// <summary>
        /// 折线颜色
        /// </summary>
        public string LinePen;

        /// <summary>
        /// 折线样式
        /// </summary>
        public string LinearType;

        /// <summary>
        /// 线条厚度
        /// </summary>
        public int LineThickness;
    }
}
