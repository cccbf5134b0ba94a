/*
 * Holds the default settings used for newly drawn lines, with one object per drawing tool, each
 * created with its own built-in values. Simple tools carry flags, brush keys, thickness, opacity
 * and text-style fields. Tools derived from MultiScaleLineBase also carry a list of
 * LinePropertyConfig rows (index, checked, scale, brush key, opacity). InitListConfigs asks the
 * listed multi-scale tools to refill those rows, and UpdateLineConfigs merges the rows from a
 * drawn graphic into a tool's list. The AndrewPichforkLine refill copies rows from the shared
 * NewLinePropertyManger.DrawlineDefaultProperty instance.
 */
using Weldalio.UI;
using System;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class NewDrawlineDefaultProperty
    {
        /// <summary>
        /// Every property starts with a fresh instance, so a newly constructed object already holds
        /// each tool's built-in defaults without a separate load step.
        /// </summary>
        public Lang3Line          Lang3Line      { get; set; } = new Lang3Line();
        public Lang5Line          Lang5Line      { get; set; } = new Lang5Line();
        public Lang8Line          Lang8Line      { get; set; } = new Lang8Line();
        public AmplitudeRuler     AmplitudeRuler { get; set; } = new AmplitudeRuler();


        public AndrewPichforkLine AndrewPichforkLine { get; set; } = new AndrewPichforkLine();
        public ArrowLine          ArrowLine          { get; set; } = new ArrowLine();
        public ArrowMarkDown      ArrowMarkDown      { get; set; } = new ArrowMarkDown();
        public ArrowMarker        ArrowMarker        { get; set; } = new ArrowMarker();
        public ArrowMarkUp        ArrowMarkUp        { get; set; } = new ArrowMarkUp();
        public Callout            Callout            { get; set; } = new Callout();
        public ChannelLine        ChannelLine        { get; set; } = new ChannelLine();
        public Ellipse            Ellipse            { get; set; } = new Ellipse();
        public FenceLine          FenceLine          { get; set; } = new FenceLine();
        public FibPeriodLine      FibPeriodLine      { get; set; } = new FibPeriodLine();
        public GoldenSectionLine  GoldenSectionLine  { get; set; } = new GoldenSectionLine();
        public HalfLine           HalfLine           { get; set; } = new HalfLine();

        public HorizonLine HorizonLine { get; set; } = new HorizonLine();
        public JiangEnAngleLine JiangEnAngleLine { get; set; } = new JiangEnAngleLine();
        public Line             Line             { get; set; } = new Line();
        public NewBoxLine       NewBoxLine       { get; set; } = new NewBoxLine();
        public ParallelLine     ParallelLine     { get; set; } = new ParallelLine();
        public PathLine         PathLine         { get; set; } = new PathLine();
        public PeriodLine       PeriodLine       { get; set; } = new PeriodLine();
        public RectangleLine    RectangleLine    { get; set; } = new RectangleLine();

        public ResistanceArchLine ResistanceArchLine { get; set; } = new ResistanceArchLine();
        public SpeedResistance    SpeedResistance    { get; set; } = new SpeedResistance();
        public StraightLine       StraightLine       { get; set; } = new StraightLine();
        public TargetMeasureLine  TargetMeasureLine  { get; set; } = new TargetMeasureLine();
        public Text               Text               { get; set; } = new Text();
        public TimeRuler          TimeRuler          { get; set; } = new TimeRuler();
        public TrueCircle         TrueCircle         { get; set; } = new TrueCircle();
        public VerticalLine       VerticalLine       { get; set; } = new VerticalLine();
        public WaveRuler          WaveRuler          { get; set; } = new WaveRuler();
        public Graffiti           Graffiti           { get; set; } = new Graffiti();

        /// <summary>
        /// Several property names differ from their types: RegressionLine is a RegressionTrend,
        /// TriangleLine a Triangle, BullProfitLoss a BullProfitLossLine and FlagChannel a
        /// FlagChannelLine.
        /// </summary>
        public RegressionTrend    RegressionLine         { get; set; } = new RegressionTrend();
        public PercentageLine     PercentageLine         { get; set; } = new PercentageLine();
        public Triangle           TriangleLine           { get; set; } = new Triangle();

        public BullProfitLossLine BullProfitLoss { get; set; } = new BullProfitLossLine();
        public BearProfitLossLine BearProfitLoss { get; set; } = new BearProfitLossLine();

        public FlagChannelLine    FlagChannel         { get; set; } = new FlagChannelLine();


        #region 多倍周期线相关

        /// <summary>
        /// Refills the row lists of the eleven multi-scale tools named below. Other tools, such as
        /// FibPeriodLine, are not touched.
        /// </summary>
        public void InitListConfigs()
        {
            AndrewPichforkLine.InitLinePropertyConfigs();
            GoldenSectionLine.InitLinePropertyConfigs();
            JiangEnAngleLine.InitLinePropertyConfigs();
            SpeedResistance.InitLinePropertyConfigs();
            ResistanceArchLine.InitLinePropertyConfigs();
            TargetMeasureLine.InitLinePropertyConfigs();
            WaveRuler.InitLinePropertyConfigs();
            RegressionLine.InitLinePropertyConfigs();
            PercentageLine.InitLinePropertyConfigs();
            BullProfitLoss.InitLinePropertyConfigs();
            BearProfitLoss.InitLinePropertyConfigs();
        }


        #endregion
    }

    /// <summary>
    /// Base for tools that keep a list of per-level line settings. Each subclass defines how
    /// InitLinePropertyConfigs fills the list.
    /// </summary>
    public abstract class MultiScaleLineBase
    {
        /// <summary>
        /// The list starts empty, so it holds no rows until InitLinePropertyConfigs or
        /// UpdateLineConfigs runs.
        /// </summary>
        public List<LinePropertyConfig> LinePropertyConfigs { get; set; } = new List<LinePropertyConfig>();

        public abstract void InitLinePropertyConfigs();

        /// <summary>
        /// Brings this tool's rows in line with those of a drawn graphic. An unexpected row count
        /// is first reset from defaults, and then each incoming row is merged by Index.
        /// </summary>
        public void UpdateLineConfigs(GraphicsBase graphicsMulti)
        {
            //周期线表格多一行，暂时先用个节约复杂度的方法，将多一行的固定写死，单独处理
            if (LinePropertyConfigs.Count != 20 && !(graphicsMulti is GraphicsRegressionTrend) && !(graphicsMulti is GraphicsProfitLossbase))
            {
                LinePropertyConfigs.Clear();
                InitLinePropertyConfigs();
            }
            foreach (var configNew in graphicsMulti.LineConfigs)
            {
                // Rows are matched on Index. For example, an incoming row with Index 5 and a new
                // Scale overwrites the Scale of row 5.
                var configSelf = LinePropertyConfigs.Find(x => x.Index == configNew.Index);
                if (configSelf == null)
                {
                    // A row with an unmatched Index is appended as the same object the graphic
                    // holds.
                    LinePropertyConfigs.Add(configNew);
                    continue;
                }

                // Only these four fields are copied onto an existing row; its Index stays as it
                // was.
                configSelf.Scale = configNew.Scale;
                configSelf.Brushkey = configNew.Brushkey;
                configSelf.IsChecked = configNew.IsChecked;
                configSelf.Opacity = configNew.Opacity;
            }
        }
    }

    /// <summary>
    /// Lang3Line, Lang5Line and Lang8Line carry the same six settings with the same defaults:
    /// applied to new lines, dash type 0, Yellow6, thickness 1, full opacity and text mark shown.
    /// </summary>
    public class Lang3Line
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public int DashLineType { get; set; } = 0;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1.0;
        public bool IsShowTextMark { get; set; } = true;
    }

    public class Lang5Line
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public int DashLineType { get; set; } = 0;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1.0;
        public bool IsShowTextMark { get; set; } = true;
    }

    public class Lang8Line
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public int DashLineType { get; set; } = 0;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1.0;
        public bool IsShowTextMark { get; set; } = true;
    }

    /// <summary>
    /// Adds extend-left and extend-right flags, both off, and a Yellow6 background that is shown at
    /// 0.15 opacity.
    /// </summary>
    public class AmplitudeRuler
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public int DashLineType { get; set; } = 0;
        public bool IsExtendLeftLine { get; set; } = false;
        public bool IsExtendRightLine { get; set; } = false;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1.0;
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;
        public double BackgroundOpacity { get; set; } = 0.15;
        public bool BackgroundVisible { get; set; } = true;
    }

    /// <summary>
    /// Adds an extend flag (off) to the usual line defaults and inherits the row list.
    /// </summary>
    public class AndrewPichforkLine : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public bool IsExtendLine { get; set; } = false;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1.0;


        /// <summary>
        /// The list is cleared and refilled with new LinePropertyConfig objects whose fields are
        /// copied from the shared default instance's rows. Later edits to these rows therefore
        /// leave the shared rows unchanged.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.AndrewPichforkLine.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig()
                {
                    Index = item.Index,
                    IsChecked = item.IsChecked,
                    Scale = item.Scale,
                    Brushkey = item.Brushkey,
                    Opacity = item.Opacity
                });
            }
        }
    }

    /// <summary>
    /// Line defaults with extend-left and extend-right flags, both off.
    /// </summary>
    public class ArrowLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public int DashLineType { get; set; } = 0;
        public bool IsExtendLeftLine { get; set; } = false;
        public bool IsExtendRightLine { get; set; } = false;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1.0;
    }

    /// <summary>
    /// ArrowMarkDown, ArrowMarker and ArrowMarkUp share the text-style defaults from Theme, read
    /// when each object is created. They differ only in brush: Green6, Blue6 and Red6, each used
    /// for both text and background.
    /// </summary>
    public class ArrowMarkDown
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string TextFontFamilyName { get; set; } = Theme.DefaultFontFamily.ToString();
        public double TextFontSize { get; set; } = Theme.Fonts.Normal;
        public bool TextBold { get; set; } = false;
        public bool TextUnderline { get; set; } = false;
        public string TextFontBrushKey { get; set; } = BrushKeys.Green6;
        public string BackgroundBrushKey { get; set; } = BrushKeys.Green6;
        public double BackgroundOpacity { get; set; } = 1;
    }

    public class ArrowMarker
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string TextFontFamilyName { get; set; } = Theme.DefaultFontFamily.ToString();
        public double TextFontSize { get; set; } = Theme.Fonts.Normal;
        public bool TextBold { get; set; } = false;
        public bool TextUnderline { get; set; } = false;
        public string TextFontBrushKey { get; set; } = BrushKeys.Blue6;
        public string BackgroundBrushKey { get; set; } = BrushKeys.Blue6;
        public double BackgroundOpacity { get; set; } = 1;
    }

    public class ArrowMarkUp
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string TextFontFamilyName { get; set; } = Theme.DefaultFontFamily.ToString();
        public double TextFontSize { get; set; } = Theme.Fonts.Normal;
        public bool TextBold { get; set; } = false;
        public bool TextUnderline { get; set; } = false;
        public string TextFontBrushKey { get; set; } = BrushKeys.Red6;
        public string BackgroundBrushKey { get; set; } = BrushKeys.Red6;
        public double BackgroundOpacity { get; set; } = 1;
    }

    /// <summary>
    /// Gray9 text on a shown Blue6 background, plus a visible Blue6 border with dash type 0 and
    /// thickness 2.
    /// </summary>
    public class Callout
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string TextFontFamilyName { get; set; } = Theme.DefaultFontFamily.ToString();
        public double TextFontSize { get; set; } = Theme.Fonts.Normal;
        public bool TextBold { get; set; } = false;
        public bool TextUnderline { get; set; } = false;
        public string TextFontBrushKey { get; set; } = BrushKeys.Gray9;
        public string BackgroundBrushKey { get; set; } = BrushKeys.Blue6;
        public double BackgroundOpacity { get; set; } = 1.0;
        public bool BackgroundVisible { get; set; } = true;

        public bool BorderVisible { get; set; } = true;
        public string BorderBrushKey { get; set; } = BrushKeys.Blue6;
        public int BorderDashType { get; set; } = 0;
        public double BorderOpacity { get; set; } = 1.0;
        public double BorderThickness { get; set; } = 2;
    }

    /// <summary>
    /// The same line defaults as the Lang lines, without the text-mark flag.
    /// </summary>
    public class ChannelLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public int DashLineType { get; set; } = 0;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1.0;
    }
}
