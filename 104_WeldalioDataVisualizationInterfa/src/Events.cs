/*
 * Argument types passed with chart events, mostly ChartEventArgs subclasses holding data. Some
 * carry get-only values fixed by their constructors, others settable properties or public fields
 * with defaults such as NaN or "--" meaning nothing given. A few derive from EventArgs or from
 * nothing at all. The only logic is IndicatorInfoCollectionArgs picking the selected indicator,
 * IndicatorInfo copying itself, and VarityOverlappingEventArgs replacing a missing base security.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk.Config;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using Weldalio.Context;
using System.Windows.Controls;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    public class AuctionSetArgs : ChartEventArgs
    {
        public AuctionType BeforeAuctionType { get; set; }

        /// <summary>
        /// Left false unless set.
        /// </summary>
        public bool SetByUser { get; set; }

        public AuctionSetChartType ChartType { get; set; }
    }

    public class BoolArgs : ChartEventArgs
    {
        public bool IsTrue { get; set; }

        public BoolArgs(bool isTrue)
        {
            this.IsTrue = isTrue;
        }
    }

    public class CancleEventSubscribeArgs : ChartEventArgs
    {
        /// <summary>
        /// A public field with no constructor, so it holds the enum's default until assigned.
        /// </summary>
        public EventType cancleSubscribeEventType;
    }

    public class CandleDataEventArgs : EventArgs
    {
        public Security Security { get; set; }

        public string SecurityName { get; set; }

        public Period KLinePeriod { get; set; }

        public DateTime FirstKLine { get; set; }

        public DateTime LastKLine { get; set; }

        public RightArgs RightOpt { get; set; }
    }

    public class IndicatorInfoCollectionArgs : ChartEventArgs
    {
        public Security Security { get; set; }
        public Period Period { get; set; }
        public List<IndicatorInfo> IndicatorInfos { get; set; }
        public int FirstSelectedIndex { get; set; }
        /// <summary>
        /// Takes the first entry whose IsSelected is exactly true, so null and false are both
        /// skipped. Gives null when none matches, and FirstOrDefault throws ArgumentNullException
        /// when IndicatorInfos is null. FirstSelectedIndex is a separate property that this class
        /// does not keep in step with it.
        /// </summary>
        public IndicatorInfo CurrentIndicatorInfos => this.IndicatorInfos.FirstOrDefault(it => it.IsSelected == true);
    }

    public class IndicatorInfo : ChartEventArgs
    {
        public string PackName { get; set; }
        public string PackKey { get; set; }
        public IndicatorLanguageType PackType { get; set; }
        public bool IsMainPack { get; set; }
        /// <summary>
        /// Three states: null until set, then true or false.
        /// </summary>
        private Nullable<bool> _isSelected = null;
        public Nullable<bool> IsSelected { get { return _isSelected; } set { _isSelected = value; } }

        public IndicatorInfo Clone()
        {
            // A new object with only these five properties copied.
            return new IndicatorInfo
            {
                PackName = PackName,
                PackKey = PackKey,
                PackType = PackType,
                IsMainPack = IsMainPack,
                IsSelected = IsSelected
            };
        }
    }

    public class ChangeAxisYArg : ChartEventArgs
    {
        public YAxisValueType yType;
        public ChangeAxisYArg(YAxisValueType type)
        {
            this.yType = type;
        }
    }

    /// <summary>
    /// Not an event argument type, and both flags start false.
    /// </summary>
    public class ChartReplotAndRequestArgs 
    {
        public bool NeedReplot;
        public bool NeedRequest;
    }
    public class ChartEventExtraArgs : ChartEventArgs
    {
        /// <summary>
        /// Starts false.
        /// </summary>
        public bool IsHandled;
    }
    public class ChufuquanArgs : ChartEventArgs
    {
        public RightArgs RightArg { get; set; }

        public ChufuquanArgs(RightArgs rightArg)
        {
            this.RightArg = rightArg;
        }
    }

    public class CourierEventArgs : ChartEventArgs
    {
        public CourierEventType EventType { get; set; }

        public FrameworkElement Element { get; set; }

        public CourierEventArgs(CourierEventType eventType, FrameworkElement element = null)
        {
            this.EventType = eventType;
            this.Element = element;
        }
    }

    public class CrossDateChangedArgs : ChartEventArgs
    {
        /// <summary>
        /// 是否处在主图区域：K线图
        /// </summary>
        public bool IsOverMainChart { get; set; }
        /// <summary>
        /// 传过去的时间
        /// </summary>
        public DateTime time;
        /// <summary>
        /// 鼠标所在位置(页面相对值)
        /// </summary>
        public double MouseX;
        /// <summary>
        /// 是否需要更新十字光标可见性
        /// </summary>
        public bool NeedUpdateVisibility { get; set; } = true;
        /// <summary>
        /// 是否需要缩放
        /// </summary>
        public bool IsZoom;
        /// <summary>
        /// 代理的图表区域，比如时间轴通过该参数判断十字光标位置
        /// </summary>
        public object Source { set; get; }
        /// <summary>
        /// 价格值（搭配YAxisValue使用）
        /// </summary>
        public double PriceValue = double.NaN;
        /// <summary>
        /// y轴上的价格
        /// </summary>
        public string YAxisValue = String.Empty;
        /// <summary>
        /// K线状态（搭配YAxisValue使用）
        /// </summary>
        public string KLineState { set; get; } = "--";
    }

    public class CursorArgs : ChartEventArgs
    {
        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public Cursor ChartCursor { get; private set; }

        public CursorArgs(Cursor cursor)
        {
            this.ChartCursor = cursor;
        }
    }

    public class FieldsPushDataArgs : ChartEventArgs
    {
        /// <summary>
        /// Get-only, fixed by the constructor.
        /// </summary>
        public KeyValuePair<DateTime, Dictionary<Field, FieldValue>> PushData { get; }

        public FieldsPushDataArgs(KeyValuePair<DateTime, Dictionary<Field, FieldValue>> pushData)
        {
            this.PushData = pushData;
        }
    }

    public class HistoryTrendEventArgs : ChartEventArgs
    {
        public string PageName { get; set; }
        public Security CurrentSecurity { get; set; }
        public bool IsHistoryTrend { get; set; }
        public DateTime HistoryDate { get; set; }
        public bool IsFromDoubleClick { get; set; }
        public string YesterdayStr { get; set; }
        public double YesterdayPreClose { get; set; }
        public bool IsLatestDay { get; set; }
        public bool NotShowAuction { get; set; }
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public Dictionary<Security, SortedDictionary<DateTime, Dictionary<Field, FieldValue>>> OverlapValueCacheDic { get; set; }
    }

    public class IndicatorManageArgs : ChartEventArgs
    {
        public IIndicatorManage indicatorManage;
        public IndicatorManageArgs(IIndicatorManage indicatorManage,string pageName, string type)
        {
            this.indicatorManage = indicatorManage;
            this.PageName = pageName;
            this.Type = type;
        }
        public string PageName { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Null until assigned, so code that runs it must check for null.
        /// </summary>
        public Action OnWindowClosed { get; set; }
    }

    public class IndicatorRenameArgs : EventArgs
    {
        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<KeyValuePair<string, string>> listOldNameToNewName = new List<KeyValuePair<string, string>>();
    }

    public class IndicatorTitleEventArgs : ChartEventArgs
    {
        public string IndicatorKey { get; }
        public string IndicatorName { get; }
        public List<MainTitleArgs> MainTitleArgs { get; }
        public TitleOperationType OperationType { get; }
        /// <summary>
        /// The only member that can change after construction.
        /// </summary>
        public Boolean IsVisible { get; set; }
        public IndicatorTitleEventArgs(string indicatorKey, string indicatorName, List<MainTitleArgs> mainTitleArgs, TitleOperationType titleOperationType, Boolean isVisible)
        {
            this.IndicatorKey = indicatorKey;
            this.IndicatorName = indicatorName;
            this.MainTitleArgs = mainTitleArgs;
            this.OperationType = titleOperationType;
            this.IsVisible = isVisible;
        }
    }

    /// <summary>
    /// 遮罩参数
    /// </summary>
    public class IntervalMaskArgs : ChartEventArgs
    {
        public double Left { get; }
        public double Right { get; }

        public bool MasterNeed { get; }

        /// <summary>
        /// With no arguments both bounds are NaN and MasterNeed is true; the NeedRemove argument is
        /// the value stored in MasterNeed.
        /// </summary>
        public IntervalMaskArgs(double left = double.NaN, double right = double.NaN, bool NeedRemove = true)
        {
            this.Left = left;
            this.Right = right;
            this.MasterNeed = NeedRemove;
        }
    }

    /// <summary>
    /// 区间统计事件参数
    /// </summary>
    public class IntervalStatisticEventArgs : ChartEventArgs
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
        public string SecurityName { get; set; }
        public bool CandleXAxisChanged { get; set; }
    }

    public class IsVisibleChangedArgs : ChartEventArgs
    {
        public bool IsVisible;

        public IsVisibleChangedArgs(bool isVisible)
        {
            IsVisible = isVisible;
        }
    }

    public class KeyResultArgs : ChartEventArgs
    {
        public ComponentType ComponentType { get; set; }

        public bool Result { get; set; }

        public KeyResultArgs(ComponentType componentType, bool result)
        {
            this.ComponentType = componentType;
            this.Result = result;
        }
    }

    public class LimitUpDownArgs : ChartEventArgs
    {
        public bool IsSet { get; set; }
        public bool IsReplot { get; set; }
    }

    public class PriceCageArgs : ChartEventArgs
    {
        public bool IsOpen { get; set; }
        public bool IsAutoOpen { get; set; }
        public bool IsInit { get; set; }
    }

    public class MainTitleArgs : ChartEventArgs
    {
        public string TitleMsg { get; set; }
        public string TitleBrushKey { get; set; }
        public Boolean? IsRise { get; set; }//0平，1涨，-1跌
        public Thickness CurThickness { get; set; }

        /// <summary>
        /// A thickness left at default is zero on every side, and isRise is null when not given.
        /// </summary>
        public MainTitleArgs(string titleMsg, string titleBrushKey, Boolean? isRise = null, Thickness thickness = default)
        {
            TitleMsg = titleMsg;
            TitleBrushKey = titleBrushKey;
            IsRise = isRise;
            CurThickness = thickness;
        }
    }

    public class MeasureDistanceEventArgs : EventArgs
    {
        /// <summary>
        /// The raw event arguments, kept beside the start and end points.
        /// </summary>
        public EventArgs realEventArgs { get; set; }
        public Point StartPoint { get; set; }//测量距离起点
        public Point EndPoint { get; set; }//测量距离终点
    }

    /// <summary>
    /// A removal names only the security, a hide its texts too (063's OverIndicatorTitleManager): the texts and brush key
    /// are optional, null where not given.
    /// </summary>
    public class OverlapTitleArgs: ChartEventArgs
    {
        public OverlapTitleType overlapTitleType { get; }
        /// <summary>
        /// The initializer runs before the constructor, which then replaces it with the argument,
        /// so a null security passed in stays null.
        /// </summary>
        public Security security { get; } = Security.BadSecurity;
        public List<string> titleMsg { get; }
        public string brushKey { get; }
        public bool OverlapLineHide { get; set; } = false;
        public OverlapTitleArgs(OverlapTitleType overlapTitleType, Security security, List<string> titleMsg = null, string brushKey = null)
        {
            this.overlapTitleType = overlapTitleType;
            this.security = security;
            this.titleMsg = titleMsg;
            this.brushKey = brushKey;
        }
    }

    /// <summary>
    /// Has no members, so only its type carries meaning.
    /// </summary>
    public class OverlapUpdateTitleBrushEvent
    {
        //叠加品种标题颜色默认
    }

    public class PeriodArgs : ChartEventArgs
    {
        /// <summary>
        /// Replaced by the constructor argument, so this default never survives construction.
        /// </summary>
        public Period Period { get; set; } = Periods.day;

        public PeriodArgs(Period period)
        {
            this.Period = period;
        }
    }
    public class PriceLimitsEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Dates per limit state. ChartHelpers.GetCurrentLimitStatePen reads the four pens, giving
        /// BombBoardPen to both BombBoard and BombHole and UpWarpPen to both UpWarp and DownWarp.
        /// </summary>
        public Dictionary<LimitState, List<DateTime>> DataDic { get; set; }
        public Pen LimitUpPen { get; set; }
        public Pen LimitDownPen { get; set; }
        public Pen BombBoardPen { get; set; }
        public Pen UpWarpPen { get; set; }
    }
    public class ChartGridEventArgs : ChartEventArgs
    {
        /// <summary>
        /// A public field, null until assigned.
        /// </summary>
        public Grid ChartGird;
    }
    public class ChartGridScreenShotEventArgs : ChartGridEventArgs
    {
        /// <summary>
        /// Starts at 1.
        /// </summary>
        public double ScaleFactor = 1;
    }

    public class SecurityChangedArgs : ChartEventArgs
    {
        /// <summary>
        /// A public field, so a handler can replace it after construction.
        /// </summary>
        public Security NewSecurity;

        public SecurityChangedArgs(Security security)
        {
            this.NewSecurity = security;
        }
    }

    /// <summary>The folder and file a draw-line chart asks its host to save a picture of the chart to.</summary>
    public class DrawLineScreenShotArgs : ChartEventArgs
    {
        public string SaveDir { get; }
        public string FileName { get; }

        public DrawLineScreenShotArgs(string saveDir, string fileName)
        {
            this.SaveDir = saveDir;
            this.FileName = fileName;
        }
    }

    /// <summary>The period (its name and id) a draw-line chart asks its host to show.</summary>
    public class DrawLinePeriodChangedArgs : ChartEventArgs
    {
        public string Name { get; }
        public int PeriodID { get; }

        public DrawLinePeriodChangedArgs(string name, int periodID)
        {
            this.Name = name;
            this.PeriodID = periodID;
        }
    }

    public class ShowCourierWindowEventArgs : ChartEventArgs
    {
        public bool IsVisible { get; set; }

        public ShowCourierWindowEventArgs(bool isVisible)
        {
            this.IsVisible = isVisible;
        }
    }

    public class ShowCrossLineArgs : ChartEventArgs
    {
        public bool IsVisible;

        public ShowCrossLineArgs(bool isVisible)
        {
            this.IsVisible = isVisible;
        }
    }

    public class StringArgs : ChartEventArgs
    {
        /// <summary>
        /// The constructor overwrites the empty default, so a null argument leaves Str null.
        /// </summary>
        public String Str = String.Empty;

        public StringArgs(String str)
        {
            Str = str;
        }
    }

    public class TestMouseArgs : EventArgs
    {
        /// <summary>
        /// Public fields; IsHandled starts false.
        /// </summary>
        public Point Point;
        public bool IsHandled;
        public MouseEventArgs RawEvent;
    }

    public class TrendCrossDateArgs : CrossDateChangedArgs
    {
        /// <summary>
        /// Inherits every CrossDateChangedArgs default, such as NeedUpdateVisibility true and
        /// PriceValue NaN.
        /// </summary>
        public bool IsOutAutionArea { get; set; }
    }

    public class TrendPlaybackTimeEventArgs : ChartEventArgs
    {
        public DateTime DisplayTime { get; }
        public DateTime TradeTime { get; }

        /// <summary>
        /// Both times are required and can't change afterwards.
        /// </summary>
        public TrendPlaybackTimeEventArgs(DateTime displayTime, DateTime tradeTime)
        {
            this.DisplayTime = displayTime;
            this.TradeTime = tradeTime;
        }
    }

    public class TrendSecurityChangedArgs : SecurityChangedArgs
    {
        /// <summary>
        /// The only member added to its base; it starts false.
        /// </summary>
        public bool IsInAutionArea { get; set; }

        public TrendSecurityChangedArgs(Security security)
            : base(security)
        {
        }

     
    }

    public class VarityOverlappingEventArgs : ChartEventArgs
    {
        public List<Security> OverlappedSecurities { get; }
        public Dictionary<Security, OverlapDetail> OverlapDetailDic { get; }
        public bool IsReplot { get; }//区分标题更新和取值&标题刷新
        public Security BaseSecurity { get; }
        public bool IsTrend { get; }
        /// <summary>
        /// Unlike the get-only members above, these two are set after construction.
        /// </summary>
        public EventType OverlapType { get; set; }
        public bool IsHistoryTrend { get; set; }
        /// <summary>
        /// 063's overlay menu item gives no base security (and no details when it clears): the base is then none.
        /// </summary>
        public VarityOverlappingEventArgs(bool isTrend, List<Security> securities, Dictionary<Security, OverlapDetail> overlapDetail = null, Security baseSecurity = null, bool isReplot = false)
        {
            this.IsTrend = isTrend;
            this.OverlappedSecurities = securities;
            // May be null.
            this.OverlapDetailDic = overlapDetail;
            this.BaseSecurity = baseSecurity ?? Security.BadSecurity;
            this.IsReplot = isReplot;
        }
    }
    public class OverlapDetail
    {
        /// <summary>
        /// Starts as an empty list.
        /// </summary>
        public List<string> TitleMsg { get; set; } = new List<string>();
        public string BrushKey { get; set; }
        public bool OverlapLineHide { get; set; } = false;
    }
    public class YRangeChangedEventArgs : ChartEventArgs
    {

        public double Low { get; }
        public double High { get; }
        public double PercentLow { get; }
        /// <summary>
        /// Each bound is NaN when not given.
        /// </summary>
        public double PercentHgih { get; }

        public YRangeChangedEventArgs(double low= double.NaN, double high = double.NaN, double percentlow = double.NaN, double percenthigh = double.NaN)
        {
            this.Low = low;
            this.High = high;
            this.PercentLow = percentlow;
            this.PercentHgih = percenthigh;
        }
    }
}
