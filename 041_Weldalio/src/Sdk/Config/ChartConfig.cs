/*
 * Holds per-account chart and trade display settings as one object tree that is loaded from and
 * saved to a JSON file under the application's users folder. ChartConfig is a lazily created
 * shared instance: Instance loads it on first access through Init, and Save writes that shared
 * instance back, creating the folder when needed. The file path is recomputed on every use from
 * the current login token, so it follows an account change, but the loaded object stays the same
 * until Init runs again. ChartOperation and TradeOperation group the nested line and candle style
 * classes, whose property initializers give the values a newly created object starts with.
 * CommonLine, TrendLine and StandardLine add Clone and a field-by-field Equals, so a copy can be
 * compared with the object it came from.
 */
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.IO;

namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// 个股图表配置
    /// </summary>
    public class ChartConfig
    {
        /// <summary>
        /// The shared instance; volatile so that a thread finding it non-null in the unlocked check
        /// in Instance reads the reference most recently assigned by another thread.
        /// </summary>
        volatile static ChartConfig _chartConfig;
        /// <summary>
        /// Guards both the first creation in Instance and every reload in Init, so a reload and a
        /// first access cannot assign the shared instance at the same time.
        /// </summary>
        static readonly object _lockHelper = new object();
        static string _filePath => (NewProtocol.CurrentToken != null && NewProtocol.CurrentToken.Info != null) ?
                    System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", NewProtocol.CurrentToken.Info.Account, "ChartConfig", "ChartConfig.json") : string.Empty;

        /// <summary>
        /// Lazy accessor using double-checked locking around Init, so the file is read on the first
        /// access rather than at type load.
        /// </summary>
        public static ChartConfig Instance
        {
            get
            {
                // Fast path: once an object has been assigned, no lock is taken on later reads.
                if (_chartConfig == null)
                {
                    lock (_lockHelper)
                    {
                        // Checked again inside the lock because another thread may have finished
                        // loading while this one waited, and a second load would replace that
                        // object.
                        if (_chartConfig == null)
                        {
                            // Init takes the same lock again; Monitor locks are reentrant for the
                            // thread that already holds them, so this nested lock does not block.
                            Init();
                        }
                    }
                }
                // Returns whatever Init last assigned; the reference is not replaced afterwards
                // unless Init is called again.
                return _chartConfig;
            }
        }

        /// <summary>
        /// Loads or reloads the shared instance from the current account's path; later reads of
        /// Instance see the new object, while references callers already hold still point to the
        /// old one.
        /// </summary>
        public static void Init()
        {
            lock (_lockHelper)
            {
                // The out value is discarded, so only the returned object is kept; with no
                // logged-in token the path passed here is the empty string.
                _chartConfig = JsonHelper.ReadJsonFileData<ChartConfig>(_filePath, out _, true);
            }
        }

        /// <summary>
        /// Writes the shared Instance, not this object, to the current account's file, so a
        /// ChartConfig created any other way is not itself written by calling Save on it.
        /// </summary>
        public void Save()
        {
            // With no logged-in account the path is empty and the save is skipped without any
            // error or message.
            if (!string.IsNullOrEmpty(_filePath))
            {
                // FileInfo is only used to get the parent folder of the target file.
                var fileInfo = new FileInfo(_filePath);
                // The folder is created before writing so the first save for a new account does
                // not fail; CreateDirectory also creates any missing parent folders such as users.
                if (!Directory.Exists(fileInfo.Directory.FullName))
                {
                    Directory.CreateDirectory(fileInfo.Directory.FullName);
                }
                // Reading Instance here loads the file first if nothing has been loaded yet, and
                // the path is computed again at this point.
                JsonHelper.SaveJsonFile(Instance, _filePath);
            }
        }

        #region 图表操作
        /// <summary>
        /// 图表操作
        /// </summary>
        public ChartOperation ChartOperation { get; set; } = new ChartOperation();
        #endregion

        #region 交易操作
        /// <summary>
        /// 交易操作
        /// </summary>
        public TradeOperation TradeOperation { get; set; } = new TradeOperation();
        #endregion
    }

    /// <summary>
    /// 图表操作
    /// </summary>
    public class ChartOperation
    {
        /// <summary>
        /// hover浮窗信息
        /// </summary>
        public FloatWindowType FloatWindowType { get; set; }

        /// <summary>
        /// K线与分时图切换缩放
        /// </summary>
        public ChartMouseWheelType ZoomTrendAndCandle { get; set; }

        /// <summary>
        /// 切换左侧股票代码，默认Ctrl+滚轮
        /// </summary>
        public ChartMouseWheelType CastLeftStock { get; set; } = ChartMouseWheelType.CtrlMouseWheel;

        /// <summary>
        /// 竞价图切换模式
        /// </summary>
        public AuctionType BeforeAuctionType { get; set; }

        /// <summary>
        /// 委托类型
        /// </summary>
        public DelegateType DelegateType { get; set; }

        /// <summary>
        /// 滚轮显示设置按钮（默认开启）
        /// </summary>
        public bool MouseWheelShowSettingWindow { get; set; } = true;

        /// <summary>
        /// 鼠标左键控制十字线显示/隐藏（默认开启）
        /// </summary>
        public bool MouseLeftControlCrosshairsShowOrHide { get; set; } = true;

        /// <summary>
        /// 十字线
        /// </summary>
        public Crosshairs Crosshairs { get; set; } = new Crosshairs();

        /// <summary>
        /// 划线
        /// </summary>
        public TrendLine TrendLine { get; set; } = new TrendLine();

        /// <summary>
        /// 均价线
        /// </summary>
        public CommonLine AverageLine { get; set; } = new CommonLine()
        {
            IsEnabled = true,
            BrushKey = BrushKeys.Gold7,
        };

        /// <summary>
        /// 叠加线线段1
        /// </summary>
        public CommonLine OverlapLineOne { get; set; } = new CommonLine()
        {
            BrushKey = BrushKeys.Purple7,
        };

        /// <summary>
        /// 叠加线线段2
        /// </summary>
        public CommonLine OverlapLineTwo { get; set; } = new CommonLine()
        {
            BrushKey = BrushKeys.Orange7,
        };

        /// <summary>
        /// 叠加线线段3
        /// </summary>
        public CommonLine OverlapLineThree { get; set; } = new CommonLine()
        {
            BrushKey = BrushKeys.Pink7
        };

        /// <summary>
        /// K线样式
        /// </summary>
        public CandleLineParameter CandleLineParameter { get; set; } = new CandleLineParameter();

        /// <summary>
        /// K线跳空
        /// </summary>
        public GapType CandleGapType { get; set; } = GapType.Gap1;
    }

    /// <summary>
    /// 交易操作
    /// </summary>
    public class TradeOperation
    {
        #region 委托线操作

        #region 分时

        /// <summary>
        /// 分时：买点图标
        /// </summary>
        public CommonLine TrendBTSPoint { get; set; } = new CommonLine();

        /// <summary>
        /// 分时：持仓线
        /// </summary>
        public CommonLine TrendPositionLine { get; set; } = new CommonLine()
        {
            BrushKey = BrushKeys.Yellow7,
        };

        /// <summary>
        /// 分时：委托线
        /// </summary>
        public TradeEndalriVo TrendEndalriVo { get; set; } = new TradeEndalriVo()
        {
            BrushKey = BrushKeys.Orange7
        };

        /// <summary>
        /// 分时：条件单线
        /// </summary>
        public TradeEndalriVo TrendConditionOrderLine { get; set; } = new TradeEndalriVo()
        {
            BrushKey = BrushKeys.Orange7
        };
        #endregion

        #region K线

        /// <summary>
        /// K线：买点图标
        /// </summary>
        public CommonLine CandleBTSPoint { get; set; } = new CommonLine();

        /// <summary>
        /// K线：持仓线
        /// </summary>
        public CommonLine CandlePositionLine { get; set; } = new CommonLine()
        {
            BrushKey = BrushKeys.Yellow7,
        };

        /// <summary>
        /// K线：条件单线
        /// </summary>
        public TradeEndalriVo CandleConditionOrderLine { get; set; } = new TradeEndalriVo()
        {
            BrushKey = BrushKeys.Orange7
        };
        #endregion

        #endregion

        #region 上下限价线

        /// <summary>
        /// 价格保护线（上限）
        /// </summary>
        public StandardLine PriceCageUpper { get; set; } = new StandardLine();

        /// <summary>
        /// 价格保护线（下限）
        /// </summary>
        public StandardLine PriceCageLower { get; set; } = new StandardLine()
        {
            BrushKey = BrushKeys.Green6
        };

        /// <summary>
        /// 价格保护线显示状态
        /// </summary>
        public ShowPriceCageType showPriceCageType { get; set; } = ShowPriceCageType.AlwaysHide;
        #endregion
    }

    /// <summary>
    /// 公用线属性
    /// </summary>
    public class CommonLine
    {
        /// <summary>
        /// 使用
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 线的颜色
        /// </summary>
        public string BrushKey { get; set; } = BrushKeys.Blue7;

        /// <summary>
        /// 线的透明度
        /// </summary>
        public double Opacity { get; set; } = 1.0;

        /// <summary>
        /// 线的粗细
        /// </summary>
        public int LineThickness { get; set; } = 1;

        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <returns></returns>
        public CommonLine Clone()
        {
            // Copies all four properties into a new object; BrushKey is an immutable string, so
            // the copy can be edited without changing the source.
            return new CommonLine
            {
                IsEnabled = this.IsEnabled,
                BrushKey = this.BrushKey,
                LineThickness = this.LineThickness,
                Opacity = this.Opacity,
            };
        }

        /// <summary>
        /// Equal only to another CommonLine with the same enabled flag, brush key, thickness and
        /// opacity; opacity uses exact double comparison, so 0.5 equals 0.5 but 0.5000001 does not.
        /// </summary>
        public override bool Equals(object obj)
        {
            // as yields null for a null argument or a different type, and the null check below
            // then makes Equals return false.
            var line = obj as CommonLine;
            return line != null &&
                   line.IsEnabled == IsEnabled &&
                   line.BrushKey == BrushKey &&
                   line.LineThickness == LineThickness &&
                   line.Opacity == Opacity;
        }
    }

    /// <summary>
    /// 委托线属性
    /// </summary>
    public class TradeEndalriVo
    {
        /// <summary>
        /// 使用
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// 锁定委托线
        /// </summary>
        public bool IsLock { get; set; }

        /// <summary>
        /// 以万为单位显示
        /// </summary>
        public bool UintTenThousand { get; set; } = true;

        /// <summary>
        /// 线的颜色
        /// </summary>
        public string BrushKey { get; set; } = BrushKeys.Gold5;

        /// <summary>
        /// 线的透明度
        /// </summary>
        public double Opacity { get; set; } = 1.0;

        /// <summary>
        /// 线的粗细
        /// </summary>
        public int LineThickness { get; set; } = 1;
    }

    /// <summary>
    /// 划线属性
    /// </summary>
    public class TrendLine
    {
        /// <summary>
        /// 线的颜色
        /// </summary>
        public string BrushKey { get; set; } = BrushKeys.DataTrendLine;

        /// <summary>
        /// 阴影模式
        /// </summary>
        public bool DrawShadow { get; set; } = true;

        /// <summary>
        /// 线的粗细
        /// </summary>
        public int LineThickness { get; set; } = 1;

        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; } = 1.0;

        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <returns></returns>
        public TrendLine Clone()
        {
            // Copies DrawShadow, BrushKey, LineThickness and Opacity, which are all four TrendLine
            // properties.
            return new TrendLine
            {
                DrawShadow = this.DrawShadow,
                BrushKey = this.BrushKey,
                LineThickness = this.LineThickness,
                Opacity = this.Opacity,
            };
        }

        /// <summary>
        /// Compares the same four properties Clone copies, so a fresh Clone is equal to its source
        /// until one of them is edited; opacity is compared exactly.
        /// </summary>
        public override bool Equals(object obj)
        {
            var line = obj as TrendLine;
            return line != null &&
                   line.DrawShadow == DrawShadow &&
                   line.BrushKey == BrushKey &&
                   line.LineThickness == LineThickness &&
                   line.Opacity == Opacity;
        }
    }

    /// <summary>
    /// 十字光标属性
    /// </summary>
    public class Crosshairs
    {
        /// <summary>
        /// 线的颜色
        /// </summary>
        public string BrushKey { get; set; } = BrushKeys.Gray7;

        /// <summary>
        /// 线的粗细
        /// </summary>
        public int LineThickness { get; set; } = 1;

        /// <summary>
        /// 线的透明度
        /// </summary>
        public double Opacity { get; set; } = 1.0;

        /// <summary>
        /// 线类型
        /// </summary>
        public int LineType { get; set; } = DrawLineType.DottedLine1;
    }

    /// <summary>
    /// K线样式
    /// </summary>
    public class CandleLineParameter
    {
        /// <summary>
        /// 一般K线样式设置
        /// </summary>
        public NormalCandleLine NormalCandleLine { get; set; } = new NormalCandleLine();

        /// <summary>
        /// 涨停K线样式设置
        /// </summary>
        public LimitCandle LimitCandleUp { get; set; } = new LimitCandle()
        {
            IsEnabled = true,
            BrushKey = BrushKeys.Yellow6,
        };

        /// <summary>
        /// 跌停K线样式设置
        /// </summary>
        public LimitCandle LimitCandleDown { get; set; } = new LimitCandle()
        {
            IsEnabled = true,
            BrushKey = BrushKeys.Purple6,
        };

        /// <summary>
        /// 炸板K线样式设置
        /// </summary>
        public LimitCandle BombCandleBoard { get; set; } = new LimitCandle()
        {
            IsEnabled = true,
            BrushKey = BrushKeys.Pink8,
        };

        /// <summary>
        /// 天地板K线样式设置
        /// </summary>
        public LimitCandle UpWarpCandleBoard { get; set; } = new LimitCandle()
        {
            BrushKey = BrushKeys.DarkBlue8,
        };
    }

    /// <summary>
    ///  一般K线样式
    /// </summary>
    public class NormalCandleLine
    {
        /// <summary>
        /// 涨，实体（默认透明）
        /// </summary>
        public string BodyRiseBrushKey { get; set; } = BrushKeys.Transparent;

        /// <summary>
        /// 涨，边框（默认 red7）
        /// </summary>
        public string BorderRiseBrushKey { get; set; } = BrushKeys.CandleRise;

        /// <summary>
        /// 涨，线（默认 red7）
        /// </summary>
        public string LineRiseBrushKey { get; set; } = BrushKeys.CandleRise;

        /// <summary>
        /// 跌，实体（默认 blue7）
        /// </summary>
        public string BodyFallBrushKey { get; set; } = BrushKeys.CandleFall;

        /// <summary>
        /// 跌，边框（默认 blue7）
        /// </summary>
        public string BorderFallBrushKey { get; set; } = BrushKeys.CandleFall;

        /// <summary>
        /// 跌，线（默认 blue7）
        /// </summary>
        public string LineFallBrushKey { get; set; } = BrushKeys.CandleFall;
    }

    /// <summary>
    /// 特殊K线样式
    /// </summary>
    public class LimitCandle
    {
        /// <summary>
        /// 使用
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 颜色
        /// </summary>
        public string BrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; } = 1.0;
    }

    /// <summary>
    /// 价格保护线属性
    /// </summary>
    public class StandardLine
    {
        /// <summary>
        /// 线的颜色
        /// </summary>
        public string BrushKey { get; set; } = BrushKeys.Red6;

        /// <summary>
        /// 线的透明度
        /// </summary>
        public double Opacity { get; set; } = 0.5;

        /// <summary>
        /// 线的粗细
        /// </summary>
        public int LineThickness { get; set; } = 1;

        /// <summary>
        /// 线类型
        /// </summary>
        public int LineType { get; set; } = DrawLineType.DottedLine1;

        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <returns></returns>
        public StandardLine Clone()
        {
            // Copies BrushKey, LineThickness, Opacity and LineType, which are all four
            // StandardLine properties.
            return new StandardLine
            {
                BrushKey = this.BrushKey,
                LineThickness = this.LineThickness,
                Opacity = this.Opacity,
                LineType = this.LineType
            };
        }

        /// <summary>
        /// Matches Clone field for field, so a copy compares equal to its source until one is
        /// changed; a null or non-StandardLine argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var line = obj as StandardLine;
            return line != null &&
                   line.BrushKey == BrushKey &&
                   line.LineThickness == LineThickness &&
                   line.Opacity == Opacity &&
                   line.LineType == LineType;
        }
    }

    /// <summary>
    /// Int codes stored in the LineType properties of Crosshairs and StandardLine, both of which
    /// default to DottedLine1: 0 is a solid line, 1 and 2 are two dotted styles.
    /// </summary>
    public sealed class DrawLineType
    {
        /// <summary>
        /// 实线
        /// </summary>
        public const int SolidLine = 0;
        /// <summary>
        /// 虚线1
        /// </summary>
        public const int DottedLine1 = 1;
        /// <summary>
        /// 虚线2
        /// </summary>
        public const int DottedLine2 = 2;

        /// <summary>
        /// Private constructor, so the class serves only as a holder for the constants and cannot
        /// be created from outside.
        /// </summary>
        DrawLineType()
        {
        }
    }
}
