/*
 * Holds the default style settings for each chart drawing tool, with one plain settings class per
 * shape or line tool. Each default comes from an auto-property initializer: the line colour is a
 * brush key string, thickness and opacity are 1, and any background fill starts at 0.15 opacity.
 * Classes derived from MultiScaleLineBase override InitLinePropertyConfigs, which clears their own
 * LinePropertyConfigs and refills it with copies of the entries held by the matching object under
 * NewLinePropertyManger.DrawlineDefaultProperty. DrawlineDefaultProperty and that matching object
 * must therefore be set and filled before InitLinePropertyConfigs runs. Otherwise the loop
 * dereferences null and throws.
 */
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// Settings for a plain segment tool. It has separate flags for extending past the left and the
    /// right end, and both start false. PropertyApplyNewLine starts true here, as it does on every
    /// settings class in this namespace.
    /// </summary>
    public class Line
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// Stores a key name from BrushKeys rather than a brush object, so the colour is looked up
        /// by key wherever the setting is applied.
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// Has no initializer, so it starts at 0, the default for int. This holds for every
        /// DashLineType and BorderDashType in this namespace.
        /// </summary>
        public int DashLineType { get; set; }

        public bool IsExtendLeftLine { get; set; }

        public bool IsExtendRightLine { get; set; }
    }

    /// <summary>
    /// Has the same line settings as the simple tools plus IsShowTextMark, which starts true. It
    /// has no extend flags.
    /// </summary>
    public class FibPeriodLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public bool IsShowTextMark { get; set; } = true;
    }

    /// <summary>
    /// Carries only the five shared line settings. StraightLine, VerticalLine, ParallelLine,
    /// FenceLine and Graffiti have the same shape but are separate types, so changing one of them
    /// does not change the others.
    /// </summary>
    public class HorizonLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }
    }

    public class ParallelLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }
    }

    /// <summary>
    /// Has the same members as FibPeriodLine and PeriodLine, but it is a separate type with its own
    /// defaults.
    /// </summary>
    public class PathLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public bool IsShowTextMark { get; set; } = true;
    }

    public class StraightLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }
    }

    public class VerticalLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }
    }

    /// <summary>
    /// Has a single IsExtendLine flag instead of the left and right pair used by Line and the
    /// multi-scale tools.
    /// </summary>
    public class HalfLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public bool IsExtendLine { get; set; }
    }

    /// <summary>
    /// Per-scale settings live in LinePropertyConfigs, inherited from MultiScaleLineBase. This
    /// class declares no DashLineType of its own, unlike JiangEnAngleLine or ResistanceArchLine.
    /// </summary>
    public class GoldenSectionLine : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public bool IsExtendLeftLine { get; set; }

        public bool IsExtendRightLine { get; set; }

        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// Rebuilds the per-scale list from the shared defaults. Clearing first means a repeated
        /// call replaces the entries instead of appending to them. For example, with 5 default
        /// entries, two calls still leave 5. If this instance is the very object held in
        /// DrawlineDefaultProperty.GoldenSectionLine, the Clear also empties the source and the
        /// loop adds nothing.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();

            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.GoldenSectionLine.LinePropertyConfigs)
            {
                // Creates a new LinePropertyConfig for each default entry, so editing this list's
                // entries leaves the default entries untouched. Only Index, IsChecked, Scale,
                // Brushkey and Opacity are copied. Content is not copied here, unlike in the
                // profit/loss tools.
                LinePropertyConfigs.Add(new LinePropertyConfig() { Index = item.Index, IsChecked = item.IsChecked, Scale = item.Scale, Brushkey = item.Brushkey, Opacity = item.Opacity });
            }
        }
    }

    /// <summary>
    /// A multi-scale tool with a dash type and a text mark but no extend flags. Its scale list is
    /// refilled from DrawlineDefaultProperty.JiangEnAngleLine.
    /// </summary>
    public class JiangEnAngleLine : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// Follows the same clear-then-copy steps as GoldenSectionLine, reading from the
        /// JiangEnAngleLine defaults. The same five fields are copied.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();

            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.JiangEnAngleLine.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig() { Index = item.Index, IsChecked = item.IsChecked, Scale = item.Scale, Brushkey = item.Brushkey, Opacity = item.Opacity });
            }
        }
    }

    /// <summary>
    /// A multi-scale tool with both extend flags and a text mark but no dash type. It takes its
    /// scales from DrawlineDefaultProperty.TargetMeasureLine.
    /// </summary>
    public class TargetMeasureLine : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public bool IsExtendLeftLine { get; set; }

        public bool IsExtendRightLine { get; set; }

        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// Clears and then copies the TargetMeasureLine default entries field by field. Running it
        /// again gives the same list length.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();

            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.TargetMeasureLine.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig() { Index = item.Index, IsChecked = item.IsChecked, Scale = item.Scale, Brushkey = item.Brushkey, Opacity = item.Opacity });
            }
        }
    }

    /// <summary>
    /// Has the same members as FibPeriodLine, but it is a distinct type, so each tool keeps its own
    /// defaults.
    /// </summary>
    public class PeriodLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public bool IsShowTextMark { get; set; } = true;
    }

    /// <summary>
    /// A multi-scale tool with no dash type and no extend flags. Only the text mark toggle is added
    /// to the base line settings.
    /// </summary>
    public class SpeedResistance : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// Refills the list from DrawlineDefaultProperty.SpeedResistance, clearing first so entries
        /// never build up across calls.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();

            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.SpeedResistance.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig() { Index = item.Index, IsChecked = item.IsChecked, Scale = item.Scale, Brushkey = item.Brushkey, Opacity = item.Opacity });
            }
        }
    }

    public class FenceLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }
    }

    /// <summary>
    /// A multi-scale tool that has a dash type and a text mark. Its scales come from
    /// DrawlineDefaultProperty.ResistanceArchLine.
    /// </summary>
    public class ResistanceArchLine : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// Uses the same clear-then-copy steps as the other multi-scale tools. Content is left out
        /// of the copy.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();

            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.ResistanceArchLine.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig() { Index = item.Index, IsChecked = item.IsChecked, Scale = item.Scale, Brushkey = item.Brushkey, Opacity = item.Opacity });
            }
        }
    }

    /// <summary>
    /// A closed shape with both an outline and a fill. RectangleLine, TrueCircle and NewBoxLine
    /// declare the same eight settings.
    /// </summary>
    public class Ellipse
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        /// <summary>
        /// The fill uses the same Yellow6 key as the outline, so by default the fill is a faint
        /// version of the outline colour.
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 0.15 against a line opacity of 1 means the fill shows at 15% while the outline is fully
        /// opaque.
        /// </summary>
        public double BackgroundOpacity { get; set; } = 0.15;

        public bool BackgroundVisible { get; set; } = true;
    }

    public class RectangleLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        public double BackgroundOpacity { get; set; } = 0.15;

        public bool BackgroundVisible { get; set; } = true;
    }

    public class TrueCircle
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        public double BackgroundOpacity { get; set; } = 0.15;

        public bool BackgroundVisible { get; set; } = true;
    }

    /// <summary>
    /// Settings for a text label, covering font, background and border. It has no line brush or
    /// thickness.
    /// </summary>
    public class Text
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// Calls ToString on Theme.DefaultFontFamily once, when the object is built, and stores the
        /// result as a name string. Later changes to the theme font do not update existing
        /// instances.
        /// </summary>
        public string TextFontFamilyName { get; set; } = Theme.DefaultFontFamily.ToString();

        /// <summary>
        /// Takes its size from Theme.Fonts.Normal at construction time.
        /// </summary>
        public double TextFontSize { get; set; } = Theme.Fonts.Normal;

        public bool TextBold { get; set; }

        public bool TextUnderline { get; set; }

        public string TextFontBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// The text background defaults to BrushKeys.F1 rather than the Yellow6 key used by the
        /// other fills. Its opacity is still 0.15.
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.F1;

        public bool BackgroundVisible { get; set; } = true;

        public double BackgroundOpacity { get; set; } = 0.15;

        public string BorderBrushKey { get; set; } = BrushKeys.Yellow6;

        public double BorderOpacity { get; set; } = 1;

        /// <summary>
        /// Starts at 2 even though the border is hidden by default. The thickness only matters once
        /// BorderVisible is turned on.
        /// </summary>
        public double BorderThickness { get; set; } = 2;

        public bool BorderVisible { get; set; } //文本默认的border是不virtible

        public int BorderDashType { get; set; }
    }

    /// <summary>
    /// A ruler with an outline and a fill. Its extend flags run up and down instead of left and
    /// right.
    /// </summary>
    public class TimeRuler
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        public double BackgroundOpacity { get; set; } = 0.15;

        public bool BackgroundVisible { get; set; } = true;

        /// <summary>
        /// Both vertical extension flags start false.
        /// </summary>
        public bool IsExtendUpLine { get; set; }

        public bool IsExtendDownLine { get; set; }
    }

    /// <summary>
    /// A multi-scale ruler with left and right extend flags and a text mark. Its scale list is
    /// rebuilt from DrawlineDefaultProperty.WaveRuler.
    /// </summary>
    public class WaveRuler : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public bool IsExtendLeftLine { get; set; }

        public bool IsExtendRightLine { get; set; }

        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// Clears the list, then copies the WaveRuler defaults entry by entry into new objects.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();

            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.WaveRuler.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig() { Index = item.Index, IsChecked = item.IsChecked, Scale = item.Scale, Brushkey = item.Brushkey, Opacity = item.Opacity });
            }
        }
    }

    /// <summary>
    /// A multi-scale tool with extend flags but no dash type or text mark.
    /// </summary>
    public class RegressionTrend : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public bool IsExtendLeftLine { get; set; }

        public bool IsExtendRightLine { get; set; }

        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();

            // The source is the RegressionLine member of DrawlineDefaultProperty. It is not a
            // member named after this class.
            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.RegressionLine.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig() { Index = item.Index, IsChecked = item.IsChecked, Scale = item.Scale, Brushkey = item.Brushkey, Opacity = item.Opacity });
            }
        }
    }

    public class Graffiti
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }
    }

    /// <summary>
    /// Has the same fill and outline settings as Ellipse. It is kept as its own type so its
    /// defaults can differ.
    /// </summary>
    public class NewBoxLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        public double BackgroundOpacity { get; set; } = 0.15;

        public bool BackgroundVisible { get; set; } = true;
    }

    /// <summary>
    /// A multi-scale tool with both extend flags and a text mark. Its scales come from
    /// DrawlineDefaultProperty.PercentageLine.
    /// </summary>
    public class PercentageLine : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public bool IsExtendLeftLine { get; set; }

        public bool IsExtendRightLine { get; set; }

        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// Clears and refills from the PercentageLine defaults. The same five fields are copied as
        /// in the other tools.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();

            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.PercentageLine.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig() { Index = item.Index, IsChecked = item.IsChecked, Scale = item.Scale, Brushkey = item.Brushkey, Opacity = item.Opacity });
            }
        }
    }
    /// <summary>
    /// Combines the fill settings of the closed shapes with a text mark toggle that starts true.
    /// </summary>
    public class Triangle
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        public double BackgroundOpacity { get; set; } = 0.15;

        public bool BackgroundVisible { get; set; } = true;

        public bool IsShowTextMark { get; set; } = true;
    }

    /// <summary>
    /// A multi-scale tool with a dash type, extend flags and a text mark. Its entries also carry
    /// Content from the BullProfitLoss defaults.
    /// </summary>
    public class BullProfitLossLine : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public bool IsExtendLeftLine { get; set; }

        public bool IsExtendRightLine { get; set; }

        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// Differs from the other overrides by also copying Content, so each rebuilt entry keeps
        /// the default's text as well as its scale and colour.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();

            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.BullProfitLoss.LinePropertyConfigs)
            {
                // Six fields are copied here: Index, IsChecked, Scale, Brushkey, Opacity and
                // Content.
                LinePropertyConfigs.Add(new LinePropertyConfig() { Index = item.Index, IsChecked = item.IsChecked, Scale = item.Scale, Brushkey = item.Brushkey, Opacity = item.Opacity, Content = item.Content });
            }
        }
    }

    /// <summary>
    /// Mirrors BullProfitLossLine but reads its entries from
    /// DrawlineDefaultProperty.BearProfitLoss.
    /// </summary>
    public class BearProfitLossLine : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public bool IsExtendLeftLine { get; set; }

        public bool IsExtendRightLine { get; set; }

        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// Clears and then copies the six fields, Content included, from each BearProfitLoss
        /// default entry.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();

            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.BearProfitLoss.LinePropertyConfigs)
            {
                // Creates a new object for each entry, so edits to this list do not reach the
                // shared BearProfitLoss defaults.
                LinePropertyConfigs.Add(new LinePropertyConfig() { Index = item.Index, IsChecked = item.IsChecked, Scale = item.Scale, Brushkey = item.Brushkey, Opacity = item.Opacity, Content = item.Content });
            }
        }
    }

    /// <summary>
    /// Has a fill like the closed shapes plus a text mark, but no extend flags. It is not a
    /// multi-scale tool, so it has no per-scale list to initialise.
    /// </summary>
    public class FlagChannelLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;

        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        public double LineThickness { get; set; } = 1;

        public double LineOpacity { get; set; } = 1;

        public int DashLineType { get; set; }

        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        public double BackgroundOpacity { get; set; } = 0.15;

        public bool BackgroundVisible { get; set; } = true;

        public bool IsShowTextMark { get; set; } = true;
    }
}
