/*
 * Holds the default style each chart drawing tool starts with: NewDrawlineDefaultProperty keeps
 * one property object per tool kind, each created already filled with its default values. Most
 * kinds are plain sets of brush keys, dash type, thickness, opacity, extension, arrow, text and
 * fill settings. The multi-level kinds derive from MultiScaleLineBase, which holds a list of
 * per-level LinePropertyConfig entries. InitLinePropertyConfigs rebuilds that list by copying the
 * levels of the same-named entry on NewLinePropertyManger.DrawlineDefaultProperty.
 * UpdateLineConfigs merges a drawn figure's LineConfigs into the list by Index. InitListConfigs
 * runs the rebuild for each multi-level entry, so the shared holder's lists must already be filled
 * or the copies come out empty.
 */
using System.Collections.Generic;
using Weldalio.DrawLineTool.Graphics;
using Weldalio.UI;

namespace Weldalio.DrawLineTool.Model
{
    /// <summary>
    /// Each tool kind has one default-property object here, created with that kind's defaults. A
    /// new instance is usable without setup, except for the per-level lists, which stay empty until
    /// InitListConfigs runs.
    /// </summary>
    public class NewDrawlineDefaultProperty
    {
        /// <summary>
        /// 初始化各种复合线的config
        /// </summary>
        public  void InitListConfigs()
        {
            // Each call below replaces that entry's level list with copies taken from the
            // same-named entry on the shared NewLinePropertyManger.DrawlineDefaultProperty. Every
            // call reads a different source and writes a different list, so the order of the calls
            // does not change the result.
            AndrewPichforkLine.InitLinePropertyConfigs();

            GoldenSectionLine.InitLinePropertyConfigs();
            
            JiangEnAngleLine.InitLinePropertyConfigs();

            SpeedResistance.InitLinePropertyConfigs();

            ResistanceArchLine.InitLinePropertyConfigs();

            TargetMeasureLine.InitLinePropertyConfigs();

            WaveRuler.InitLinePropertyConfigs();

            // RegressionLine is typed RegressionTrend. Its rebuild reads the RegressionLine
            // property of the shared holder.
            RegressionLine.InitLinePropertyConfigs();

            PercentageLine.InitLinePropertyConfigs();

            // UpdateLineConfigs treats figures derived from GraphicsProfitLossbase differently
            // from the other kinds: their lists are never rebuilt by the count check, and their
            // Scale is never overwritten.
            BullProfitLoss.InitLinePropertyConfigs();
            BearProfitLoss.InitLinePropertyConfigs();
        }

        /// <summary>
        /// Every property starts with its own new instance, so reading one gives a ready object.
        /// The only way to get null is for a caller to assign null through the public setter.
        /// </summary>
        public Lang3Line Lang3Line { get; set; } = new Lang3Line();

        public Lang5Line Lang5Line { get; set; } = new Lang5Line();

        public Lang8Line Lang8Line { get; set; } = new Lang8Line();

        public AmplitudeRuler AmplitudeRuler { get; set; } = new AmplitudeRuler();

        /// <summary>
        /// Multi-level entries such as this one begin with an empty LinePropertyConfigs list.
        /// Within this file, the list is filled by InitLinePropertyConfigs or grows when
        /// UpdateLineConfigs adds unmatched levels.
        /// </summary>
        public AndrewPichforkLine AndrewPichforkLine { get; set; } = new AndrewPichforkLine();

        public ArrowLine ArrowLine { get; set; } = new ArrowLine();

        public ArrowMarkDown ArrowMarkDown { get; set; } = new ArrowMarkDown();

        public ArrowMarker ArrowMarker { get; set; } = new ArrowMarker();

        public ArrowMarkUp ArrowMarkUp { get; set; } = new ArrowMarkUp();

        public Callout Callout { get; set; } = new Callout();

        public ChannelLine ChannelLine { get; set; } = new ChannelLine();

        public Ellipse Ellipse { get; set; } = new Ellipse();

        public FenceLine FenceLine { get; set; } = new FenceLine();
        
        public FibPeriodLine FibPeriodLine { get; set; } = new FibPeriodLine();

        public GoldenSectionLine GoldenSectionLine { get; set; } = new GoldenSectionLine();

        public HalfLine HalfLine { get; set; } = new HalfLine();

        public HorizonLine HorizonLine { get; set; } = new HorizonLine();

        public JiangEnAngleLine JiangEnAngleLine { get; set; } = new JiangEnAngleLine();

        public Line Line { get; set; } = new Line();

        public NewBoxLine NewBoxLine { get; set; } = new NewBoxLine();

        public ParallelLine ParallelLine { get; set; } = new ParallelLine();

        public PathLine PathLine { get; set; } = new PathLine();

        public PeriodLine PeriodLine { get; set; } = new PeriodLine();

        public RectangleLine RectangleLine { get; set; } = new RectangleLine();

        public ResistanceArchLine ResistanceArchLine { get; set; } = new ResistanceArchLine();

        public SpeedResistance SpeedResistance { get; set; } = new SpeedResistance();

        public StraightLine StraightLine { get; set; } = new StraightLine();

        public TargetMeasureLine TargetMeasureLine { get; set; } = new TargetMeasureLine();

        public Text Text { get; set; } = new Text();

        public TimeRuler TimeRuler { get; set; } = new TimeRuler();

        public TrueCircle TrueCircle { get; set; } = new TrueCircle();

        public VerticalLine VerticalLine { get; set; } = new VerticalLine();

        public WaveRuler WaveRuler { get; set; } = new WaveRuler();

        public Graffiti Graffiti { get; set; } = new Graffiti();

        /// <summary>
        /// The property name differs from its type name. RegressionTrend.InitLinePropertyConfigs
        /// looks up its source through this property name, RegressionLine, not through the type
        /// name.
        /// </summary>
        public RegressionTrend RegressionLine { get; set; } = new RegressionTrend();
        public PercentageLine PercentageLine { get; set; } = new PercentageLine();

        public Triangle TriangleLine { get; set; } = new Triangle();

        public BullProfitLossLine BullProfitLoss { get; set; } = new BullProfitLossLine();

        public BearProfitLossLine BearProfitLoss { get; set; } = new BearProfitLossLine();
        public FlagChannelLine FlagChannel { get; set; } = new FlagChannelLine();
    }

    /// <summary>
    /// 复合线种类单线Config数据结构
    /// </summary>
    public abstract class MultiScaleLineBase
    {
        /// <summary>
        /// Per-level settings keyed by LinePropertyConfig.Index. UpdateLineConfigs locates entries
        /// with List.Find, which returns the first match. If two entries share an Index, only the
        /// first is ever updated by that merge.
        /// </summary>
        public List<LinePropertyConfig> LinePropertyConfigs { get; set; } = new List<LinePropertyConfig>();

        /// <summary>
        /// 初始化Config的LinePropertyConfigs
        /// </summary>
        public abstract void InitLinePropertyConfigs();


        /// <summary>
        /// 更新LineConfigs的数据
        /// </summary>
        /// <param name="graphicsMulti"></param>
        public  void UpdateLineConfigs(GraphicsMultiScaleLinesBase graphicsMulti)
        {
            // The list is rebuilt from the shared defaults when it does not hold exactly 20
            // entries. Regression-trend and profit/loss figures are exempt and are merged into at
            // any size. Example: a list of 7 entries for a figure of another kind is discarded and
            // recopied before merging. A list of 7 for a GraphicsRegressionTrend figure is merged
            // into as it stands.
            if (this.LinePropertyConfigs.Count != 20 && !(graphicsMulti is GraphicsRegressionTrend) && !(graphicsMulti is GraphicsProfitLossbase))
            {
                // The InitLinePropertyConfigs overrides in this file also clear before copying.
                // After this step the list holds only the copied defaults, with no leftover
                // entries.
                this.LinePropertyConfigs.Clear();
                this.InitLinePropertyConfigs();
            }

            // Figure levels are merged in the figure's own order, and each one either updates or
            // adds. Example: if a figure has Index 3 twice, first with Opacity 0.5 and then with
            // Opacity 0.8, the stored entry ends with 0.8. If Index 3 was absent, the first pass
            // adds it with its Content. The second pass then updates it without touching Content.
            foreach (var config in graphicsMulti.LineConfigs)
            {
                // Find gives the first entry with the same Index, or null when there is none. That
                // result decides between the update branch and the add branch.
                var linePropertyConfig = this.LinePropertyConfigs.Find(x => x.Index == config.Index);
                if (linePropertyConfig != null)
                {
                    // Profit/loss figures keep the stored Scale. Only their brush key, check state
                    // and opacity are taken over from the figure.
                    if (!(graphicsMulti is GraphicsProfitLossbase))
                    {
                        linePropertyConfig.Scale = config.Scale;
                    }
                    
                    // Content is not copied on update, so an existing entry keeps the Content it
                    // already had, even if the figure's level carries a different one.
                    linePropertyConfig.Brushkey = config.Brushkey;
                    linePropertyConfig.IsChecked = config.IsChecked;
                    linePropertyConfig.Opacity = config.Opacity;
                }
                else
                {
                    // A figure level with no matching Index is added as a copy, so later changes
                    // to that figure's level do not show up in this list.
                    LinePropertyConfigs.Add(new LinePropertyConfig
                    {
                        Index = config.Index,
                        Scale = config.Scale,
                        IsChecked = config.IsChecked,
                        Brushkey = config.Brushkey,
                        Opacity = config.Opacity,
                        Content = config.Content
                    });
                }
            }
        }
    }


    /// <summary>
    /// Lang3种类
    /// </summary>
    public class Lang3Line
    {
        /// <summary>
        /// Starts true here, as it does in every class of this file.
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// Colours are stored as BrushKeys key strings rather than brush objects. Yellow6 is the
        /// line default for most kinds in this file.
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// There is no initializer, so the dash type starts at 0. Lang5Line and Lang8Line repeat
        /// this same set of defaults.
        /// </summary>
        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public bool IsShowTextMark { get; set; } = true;
    }

    /// <summary>
    /// Lang5种类
    /// </summary>
    public class Lang5Line
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public bool IsShowTextMark { get; set; } = true;
    }


    /// <summary>
    /// Lang8种类
    /// </summary>
    public class Lang8Line
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public bool IsShowTextMark { get; set; } = true;
    }
    /// <summary>
    /// 振幅标尺种类
    /// </summary>
    public class AmplitudeRuler
    {
        /// <summary>
        /// Line settings combined with a filled band. The fill uses the same Yellow6 key as the
        /// line, at 0.15 opacity, and is shown by default. Neither side extends unless the flags
        /// below are changed.
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public bool IsExtendLeftLine { get; set; } = false;

        public bool IsExtendRightLine { get; set; } = false;

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        public double BackgroundOpacity { get; set; } = 0.15d;

        public bool BackgroundVisible { get; set; } = true;
    }


    /// <summary>
    /// 安德鲁斯线种类
    /// </summary>
    public class AndrewPichforkLine : MultiScaleLineBase
    {
        /// <summary>
        /// Unlike the other multi-level kinds, the pitchfork has a single IsExtendLine flag and no
        /// DashLineType. Its per-level styling lives in the inherited list.
        /// </summary>
        public bool IsExtendLine { get; set; } = false;

        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        /// <summary>
        /// Copies the pitchfork levels from the shared holder into this object's list.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            // The list is emptied before copying, so repeated calls replace the entries instead of
            // piling them up.
            LinePropertyConfigs.Clear();
            // Each source level is copied into a new LinePropertyConfig. Setting properties on an
            // entry here therefore does not change the shared holder's entry, and the reverse is
            // also true.
            foreach (var config in NewLinePropertyManger.DrawlineDefaultProperty.AndrewPichforkLine.LinePropertyConfigs)
            {
                // Only Index, IsChecked, Scale, Brushkey and Opacity are copied. Content is left
                // unset, whereas the add branch of UpdateLineConfigs does carry Content.
                LinePropertyConfig newConfig = new LinePropertyConfig
                {
                    Index = config.Index,
                    IsChecked = config.IsChecked,
                    Scale = config.Scale,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity
                };
                LinePropertyConfigs.Add(newConfig);
            }
        }
    }


    /// <summary>
    /// 箭头线种类
    /// </summary>
    public class ArrowLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public bool IsExtendStart { get; set; } = false;

        public bool IsExtendEnd { get; set; } = false;

        /// <summary>
        /// Only the end arrow is on by default. Line leaves all four extend and arrow flags false,
        /// HalfLine extends only the end, and StraightLine extends both ends.
        /// </summary>
        public bool IsArrowStart { get; set; } = false;

        public bool IsArrowEnd { get; set; } = true;

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;
    }


    /// <summary>
    /// 向下标记种类
    /// </summary>
    public class ArrowMarkDown
    {
        public bool PropertyApplyNewLine { get; set; } = true;


        /// <summary>
        /// This is the literal text "FontFamily.Default" stored as a family name string, not a font
        /// object. The same string is used by the other text kinds in this file.
        /// </summary>
        public string TextFontFamilyName { get; set; } = "FontFamily.Default";

        public bool TextBold { get; set; } = false;

        public bool TextUnderline { get; set; } = false;

        public double TextFontSize { get; set; } = 14d;


        /// <summary>
        /// Text and background share the Green6 key at full opacity. ArrowMarker uses Blue6 and
        /// ArrowMarkUp uses Red6 in the same way.
        /// </summary>
        public string TextFontBrushKey { get; set; } = BrushKeys.Green6;

        public string BackgroundBrushKey { get; set; } = BrushKeys.Green6;

        public double BackgroundOpacity { get; set; } = 1d;
    }


    /// <summary>
    /// 标记种类
    /// </summary>
    public class ArrowMarker
    {
        public bool PropertyApplyNewLine { get; set; } = true;


        public string TextFontFamilyName { get; set; } = "FontFamily.Default";

        public bool TextBold { get; set; } = false;

        public bool TextUnderline { get; set; } = false;

        public double TextFontSize { get; set; } = 14d;


        public string TextFontBrushKey { get; set; } = BrushKeys.Blue6;

        public string BackgroundBrushKey { get; set; } = BrushKeys.Blue6;

        public double BackgroundOpacity { get; set; } = 1d;
    }


    /// <summary>
    /// 向上标记种类
    /// </summary>
    public class ArrowMarkUp
    {
        public bool PropertyApplyNewLine { get; set; } = true;


        public string TextFontFamilyName { get; set; } = "FontFamily.Default";

        public bool TextBold { get; set; } = false;

        public bool TextUnderline { get; set; } = false;

        public double TextFontSize { get; set; } = 14d;


        public string TextFontBrushKey { get; set; } = BrushKeys.Red6;


        public string BackgroundBrushKey { get; set; } = BrushKeys.Red6;


        public double BackgroundOpacity { get; set; } = 1d;
    }


    /// <summary>
    /// 引线种类
    /// </summary>
    public class Callout
    {
        public bool PropertyApplyNewLine { get; set; } = true;


        public string TextFontFamilyName { get; set; } = "FontFamily.Default";

        public bool TextBold { get; set; } = false;

        public bool TextUnderline { get; set; } = false;

        public double TextFontSize { get; set; } = 14d;


        /// <summary>
        /// Callout text uses Gray9 over a Blue6 background at full opacity.
        /// </summary>
        public string TextFontBrushKey { get; set; } = BrushKeys.Gray9;

        public string BackgroundBrushKey { get; set; } = BrushKeys.Blue6;

        public double BackgroundOpacity { get; set; } = 1d;

        public bool BackgroundVisible { get; set; } = true;



        /// <summary>
        /// The border shares the background's Blue6 key but is hidden by default. When shown, it is
        /// 2 units thick with dash type 0.
        /// </summary>
        public string BorderBrushKey { get; set; } = BrushKeys.Blue6;

        public double BorderOpacity { get; set; } = 1d;

        public double BorderThickness { get; set; } = 2d;

        public bool BorderVisible { get; set; } = false;

        public int BorderDashType { get; set; } = 0;
    }


    /// <summary>
    /// 轨道线种类
    /// </summary>
    public class ChannelLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;
    }

    /// <summary>
    /// 椭圆种类
    /// </summary>
    public class Ellipse
    {
        public bool PropertyApplyNewLine { get; set; } = true;


        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;


        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// The fill uses 15 percent opacity of the line's own Yellow6 key and is visible by
        /// default. NewBoxLine, RectangleLine and TrueCircle use the same line and fill defaults.
        /// </summary>
        public double BackgroundOpacity { get; set; } = 0.15;

        public bool BackgroundVisible { get; set; } = true;
    }

    /// <summary>
    /// 栅栏线种类
    /// </summary>
    public class FenceLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;
    }
    /// <summary>
    /// 斐波那契时间周期线种类
    /// </summary>
    public class FibPeriodLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public bool IsShowTextMark { get; set; } = true;
    }


    /// <summary>
    /// 黄金分割线种类
    /// </summary>
    public class GoldenSectionLine : MultiScaleLineBase
    {
        /// <summary>
        /// The golden-section kind has no DashLineType, and neither side extends by default.
        /// Per-level colours and scales come from the inherited list.
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public bool IsExtendLeftLine { get; set; } = false;

        public bool IsExtendRightLine { get; set; } = false;


        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// 初始化config数据
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            // Clearing first makes the result depend only on the shared holder's current
            // golden-section levels.
            this.LinePropertyConfigs.Clear();
            // This reads the list of the GoldenSectionLine entry on the shared holder. If that
            // list is empty, this list ends empty too.
            foreach (var config in NewLinePropertyManger.DrawlineDefaultProperty.GoldenSectionLine.LinePropertyConfigs)
            {
                // Each copy is a fresh object with Content left unset. Index is carried over so
                // that UpdateLineConfigs can later match the figure's levels against it.
                var newConfig = new LinePropertyConfig
                {
                    Index = config.Index,
                    Scale = config.Scale,
                    IsChecked = config.IsChecked,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity
                };

                this.LinePropertyConfigs.Add(newConfig);
            }
        }
    }


    /// <summary>
    /// 射线种类
    /// </summary>
    public class HalfLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public bool IsExtendStart { get; set; } = false;

        /// <summary>
        /// Only the end side extends by default, and neither arrow is drawn.
        /// </summary>
        public bool IsExtendEnd { get; set; } = true;

        public double LineOpacity { get; set; } = 1d;

        public bool IsArrowStart { get; set; } = false;

        public bool IsArrowEnd { get; set; } = false;
    }


    /// <summary>
    /// 水平线种类
    /// </summary>
    public class HorizonLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        /// <summary>
        /// Both sides extend by default, as VerticalLine does up and down. TimeRuler and
        /// AmplitudeRuler start with no extension.
        /// </summary>
        public bool IsExtendLeftLine { get; set; } = true;

        public bool IsExtendRightLine { get; set; } = true;


        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;
    }


    /// <summary>
    /// 江恩角度线种类
    /// </summary>
    public class JiangEnAngleLine : MultiScaleLineBase
    {
        /// <summary>
        /// The angle-line kind keeps a DashLineType, unlike the golden-section and pitchfork kinds.
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }


        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// Uses the same clear-then-copy pattern as the other multi-level kinds, reading the
        /// JiangEnAngleLine entry of the shared holder.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            this.LinePropertyConfigs.Clear();
            foreach (var config in NewLinePropertyManger.DrawlineDefaultProperty.JiangEnAngleLine.LinePropertyConfigs)
            {
                var newConfig = new LinePropertyConfig
                {
                    Index = config.Index,
                    Scale = config.Scale,
                    IsChecked = config.IsChecked,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity
                };

                this.LinePropertyConfigs.Add(newConfig);
            }
        }
    }


    /// <summary>
    /// 线或线段种类
    /// </summary>
    public class Line
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public bool IsExtendStart { get; set; }

        public bool IsExtendEnd { get; set; }

        public bool IsArrowStart { get; set; }

        public bool IsArrowEnd { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;
    }

    /// <summary>
    /// 矩形种类
    /// </summary>
    public class NewBoxLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;


        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;


        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        public double BackgroundOpacity { get; set; } = 0.15;

        public bool BackgroundVisible { get; set; } = true;
    }

    /// <summary>
    /// 平行线种类
    /// </summary>
    public class ParallelLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;


        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;
    }


    /// <summary>
    /// 路径线种类
    /// </summary>
    public class PathLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;


        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public bool IsShowTextMark { get; set; } = true;
    }

    /// <summary>
    /// 周期线种类
    /// </summary>
    public class PeriodLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }


        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public bool IsShowTextMark { get; set; } = true;
    }


    /// <summary>
    /// 矩形种类
    /// </summary>
    public class RectangleLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;


        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        public double BackgroundOpacity { get; set; } = 0.15;

        public bool BackgroundVisible { get; set; } = true;

    }

    /// <summary>
    /// 阻力弧线种类
    /// </summary>
    public class ResistanceArchLine : MultiScaleLineBase
    {
        /// <summary>
        /// The arc kind carries a DashLineType and a text-mark flag besides the inherited level
        /// list.
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }


        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// 初始化属性集合
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            // Emptied first so that only the shared holder's arc levels remain afterwards.
            this.LinePropertyConfigs.Clear();
            foreach (var config in NewLinePropertyManger.DrawlineDefaultProperty.ResistanceArchLine.LinePropertyConfigs)
            {
                var newConfig = new LinePropertyConfig
                {
                    Index = config.Index,
                    Scale = config.Scale,
                    IsChecked = config.IsChecked,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity
                };

                this.LinePropertyConfigs.Add(newConfig);
            }
        }
    }


    /// <summary>
    /// 速阻线种类
    /// </summary>
    public class SpeedResistance : MultiScaleLineBase
    {
        /// <summary>
        /// The speed-resistance kind has no DashLineType among its own settings.
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public bool IsShowTextMark { get; set; } = true;

        public override void InitLinePropertyConfigs()
        {
            this.LinePropertyConfigs.Clear();
            // The source is the SpeedResistance entry of the shared holder. The copies drop
            // Content, as the other overrides do.
            foreach (var config in NewLinePropertyManger.DrawlineDefaultProperty.SpeedResistance.LinePropertyConfigs)
            {
                var newConfig = new LinePropertyConfig
                {
                    Index = config.Index,
                    Scale = config.Scale,
                    IsChecked = config.IsChecked,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity
                };

                this.LinePropertyConfigs.Add(newConfig);
            }
        }
    }


    /// <summary>
    /// 直线种类
    /// </summary>
    public class StraightLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;


        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public bool IsExtendStart { get; set; } = true;

        public bool IsExtendEnd { get; set; } = true;

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public bool IsArrowStart { get; set; } = false;

        public bool IsArrowEnd { get; set; } = false;
    }

    /// <summary>
    /// 目标度量线种类
    /// </summary>
    public class TargetMeasureLine : MultiScaleLineBase
    {
        /// <summary>
        /// Both extension flags start false here, as in GoldenSectionLine and WaveRuler.
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;


        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public bool IsExtendLeftLine { get; set; } = false;

        public bool IsExtendRightLine { get; set; } = false;


        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public bool IsShowTextMark { get; set; } = true;

        public override void InitLinePropertyConfigs()
        {
            this.LinePropertyConfigs.Clear();
            // Copies the TargetMeasureLine levels field by field, so the two lists never share
            // entry objects.
            foreach (var config in NewLinePropertyManger.DrawlineDefaultProperty.TargetMeasureLine.LinePropertyConfigs)
            {
                var newConfig = new LinePropertyConfig
                {
                    Index = config.Index,
                    Scale = config.Scale,
                    IsChecked = config.IsChecked,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity
                };

                this.LinePropertyConfigs.Add(newConfig);
            }
        }
    }

    /// <summary>
    /// 文本种类
    /// </summary>
    public class Text
    {
        /// <summary>
        /// Standalone text defaults: Yellow6 text at size 14, neither bold nor underlined.
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;


        public string TextFontFamilyName { get; set; } = "FontFamily.Default";

        public bool TextBold { get; set; } = false;

        public bool TextUnderline { get; set; } = false;

        public double TextFontSize { get; set; } = 14d;


        public string TextFontBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// The background uses Gray1 at 0.15 opacity and is shown. The border takes the Yellow6
        /// text key but is hidden, and when enabled it is 2 units thick with dash type 0.
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Gray1;

        public bool BackgroundVisible { get; set; } = true;

        public double BackgroundOpacity { get; set; } = 0.15d;

        public string BorderBrushKey { get; set; } = BrushKeys.Yellow6;

        public double BorderOpacity { get; set; } = 1d;

        public double BorderThickness { get; set; } = 2d;

        public bool BorderVisible { get; set; } = false;

        public int BorderDashType { get; set; } = 0;
    }


    /// <summary>
    /// 时间标尺种类
    /// </summary>
    public class TimeRuler
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        /// <summary>
        /// Neither vertical extension is on by default, and the band fill is Yellow6 at 0.15
        /// opacity.
        /// </summary>
        public bool IsExtendUpLine { get; set; } = false;

        public bool IsExtendDownLine { get; set; } = false;


        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;


        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        public double BackgroundOpacity { get; set; } = 0.15d;


        public bool BackgroundVisible { get; set; } = true;
    }


    /// <summary>
    /// 正圆种类
    /// </summary>
    public class TrueCircle
    {
        public bool PropertyApplyNewLine { get; set; } = true;


        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;


        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        public double BackgroundOpacity { get; set; } = 0.15d;

        public bool BackgroundVisible { get; set; } = true;
    }


    /// <summary>
    /// 垂直线种类
    /// </summary>
    public class VerticalLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        /// <summary>
        /// Both vertical extensions start on, so the line spans upward and downward from its anchor
        /// by default.
        /// </summary>
        public bool IsExtendUpLine { get; set; } = true;

        public bool IsExtendDownLine { get; set; } = true;


        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;
    }


    /// <summary>
    /// 错浪标度种类
    /// </summary>
    public class WaveRuler : MultiScaleLineBase
    {
        /// <summary>
        /// The wave-ruler kind has DashLineType, left and right extension flags and a text-mark
        /// flag besides the level list.
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;


        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public bool IsExtendLeftLine { get; set; } = false;

        public bool IsExtendRightLine { get; set; } = false;


        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        public bool IsShowTextMark { get; set; } = true;

        public override void InitLinePropertyConfigs()
        {
            this.LinePropertyConfigs.Clear();
            // Reads the WaveRuler entry of the shared holder and adds one new config per source
            // level, in the source's order.
            foreach (var config in NewLinePropertyManger.DrawlineDefaultProperty.WaveRuler.LinePropertyConfigs)
            {
                var newConfig = new LinePropertyConfig
                {
                    Index = config.Index,
                    Scale = config.Scale,
                    IsChecked = config.IsChecked,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity
                };

                this.LinePropertyConfigs.Add(newConfig);
            }
        }
    }
    /// <summary>
    /// Freehand drawing defaults: line settings only, with no extension, arrow, text or fill
    /// options.
    /// </summary>
    public class Graffiti
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public int DashLineType { get; set; }

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

    }


    /// <summary>
    /// 回归趋势线种类
    /// </summary>
    public class RegressionTrend : MultiScaleLineBase
    {
        /// <summary>
        /// Neither side extends by default, and there is no DashLineType.
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;


        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public bool IsExtendLeftLine { get; set; } = false;

        public bool IsExtendRightLine { get; set; } = false;

        public double LineThickness { get; set; } = 1d;

        public double LineOpacity { get; set; } = 1d;

        /// <summary>
        /// Copies from the shared holder's RegressionLine entry. UpdateLineConfigs skips the
        /// 20-entry check for GraphicsRegressionTrend figures, so a list filled here keeps whatever
        /// size the shared defaults had.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {

            this.LinePropertyConfigs.Clear();

            // The lookup uses the property name RegressionLine, not this class's name. Renaming
            // that property on NewDrawlineDefaultProperty means changing this line too.
            foreach (var config in NewLinePropertyManger.DrawlineDefaultProperty.RegressionLine.LinePropertyConfigs)
            {
                var newConfig = new LinePropertyConfig
                {
                    Index = config.Index,
                    Scale = config.Scale,
                    IsChecked = config.IsChecked,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity
                };

                this.LinePropertyConfigs.Add(newConfig);
            }
        }
    }
}
