/*
 * Holds the default drawing settings for a set of chart line tools, such as brush keys, line
 * thickness, opacity, dash type, background and extend flags, and whether text marks are shown.
 * Tools that draw several scaled lines derive from MultiScaleLineBase, which keeps a list of
 * numbered LinePropertyConfig entries. Each subclass fills that list with its own presets in
 * InitLinePropertyConfigs. UpdateLineConfigs then merges the entries of an ILinePropertyConfig
 * into the list by Index. NormalTool sets a tool type, a handle count and a cursor from its
 * constructor arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Business;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.Resource.Cursors;
using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Settings for one multi-line tool: single-line style values plus a 20-entry preset list from
    /// MultiScaleLineBase in which the first two lines are enabled.
    /// </summary>
    public class SpeedResistance : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// The constructor does not fill LinePropertyConfigs, so the list stays empty until
        /// InitLinePropertyConfigs or UpdateLineConfigs runs.
        /// </summary>
        public SpeedResistance()
        {
        }

        /// <summary>
        /// Rebuilds the list from scratch with exactly 20 entries, Index 1 to 20. The count must
        /// stay 20, because UpdateLineConfigs rebuilds any list whose count differs. Every entry
        /// uses opacity 0.15.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            // Only Index 1 and 2 start checked, with fractional scales 0.333 and 0.667; Index 3 to
            // 20 start unchecked at scale 1.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 1, Scale = 0.333, Brushkey = BrushKeys.Gold6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 2, Scale = 0.667, Brushkey = BrushKeys.Green6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 3, Scale = 1, Brushkey = BrushKeys.Cyan6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 4, Scale = 1, Brushkey = BrushKeys.Purple6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 5, Scale = 1, Brushkey = BrushKeys.Orange6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 6, Scale = 1, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 7, Scale = 1, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 8, Scale = 1, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 9, Scale = 1, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 10, Scale = 1, Brushkey = BrushKeys.Pink6, IsChecked = false, Opacity = 0.15 });
            // Brushes repeat in a cycle of ten keys, so Index 11 reuses the brush of Index 1,
            // Index 12 that of Index 2, and so on.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 11, Scale = 1, Brushkey = BrushKeys.Gold6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 12, Scale = 1, Brushkey = BrushKeys.Green6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 13, Scale = 1, Brushkey = BrushKeys.Cyan6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 14, Scale = 1, Brushkey = BrushKeys.Purple6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 15, Scale = 1, Brushkey = BrushKeys.Orange6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 16, Scale = 1, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 17, Scale = 1, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 18, Scale = 1, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 19, Scale = 1, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 20, Scale = 1, Brushkey = BrushKeys.Pink6, IsChecked = false, Opacity = 0.15 });
        }
    }
    /// <summary>
    /// Style settings for a single line tool, with arrow flags at each end and a dash type that
    /// defaults to 0; it keeps no multi-line preset list.
    /// </summary>
    public class StraightLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public int DashLineType { get; set; }
        public bool IsArrowStart { get; set; }
        public bool IsArrowEnd { get; set; }
        /// <summary>
        /// Both extend flags default to true here; the multi-line tools below leave their extend
        /// flags false by default.
        /// </summary>
        public bool IsExtendStart { get; set; } = true;
        public bool IsExtendEnd { get; set; } = true;
    }
    /// <summary>
    /// Multi-line tool settings whose 20 presets use whole-number scales equal to their Index, with
    /// left and right extension off by default.
    /// </summary>
    public class TargetMeasureLine : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public bool IsShowTextMark { get; set; } = true;
        public bool IsExtendLeftLine { get; set; }
        public bool IsExtendRightLine { get; set; }

        public TargetMeasureLine()
        {
        }

        /// <summary>
        /// Clears and refills exactly 20 entries so that the count check in UpdateLineConfigs does
        /// not trigger a rebuild.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            // Scale runs 1, 2, 3 and so on up to 20, one step per Index. Only the first two
            // entries start checked, and brushes cycle through ten keys ending in Gray6.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 1, Scale = 1, Brushkey = BrushKeys.Green6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 2, Scale = 2, Brushkey = BrushKeys.Cyan6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 3, Scale = 3, Brushkey = BrushKeys.Purple6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 4, Scale = 4, Brushkey = BrushKeys.Orange6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 5, Scale = 5, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 6, Scale = 6, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 7, Scale = 7, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 8, Scale = 8, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 9, Scale = 9, Brushkey = BrushKeys.Pink6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 10, Scale = 10, Brushkey = BrushKeys.Gray6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 11, Scale = 11, Brushkey = BrushKeys.Green6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 12, Scale = 12, Brushkey = BrushKeys.Cyan6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 13, Scale = 13, Brushkey = BrushKeys.Purple6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 14, Scale = 14, Brushkey = BrushKeys.Orange6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 15, Scale = 15, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 16, Scale = 16, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 17, Scale = 17, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 18, Scale = 18, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 19, Scale = 19, Brushkey = BrushKeys.Pink6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 20, Scale = 20, Brushkey = BrushKeys.Gray6, IsChecked = false, Opacity = 0.15 });
        }
    }
    /// <summary>
    /// Text label settings covering font family, size, bold and underline, plus colour, visibility,
    /// opacity, thickness and dash type for the background and the border.
    /// </summary>
    public class Text
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        /// <summary>
        /// Runs when a Text is constructed. DrawLineControler.Current is dereferenced without a
        /// null check, so it must be set before then. When Theme or ThemeFamily is null, the name
        /// becomes an empty string.
        /// </summary>
        public string TextFontFamilyName { get; set; } = DrawLineControler.Current.Theme?.ThemeFamily?.ToString() ?? string.Empty.ToString();
        /// <summary>
        /// Falls back to size 14 when Theme is null, so a missing theme still gives a usable font
        /// size.
        /// </summary>
        public double TextFontSize { get; set; } = DrawLineControler.Current.Theme?.DefaultFontSize ?? 14;
        public bool TextBold { get; set; }
        public bool TextUnderline { get; set; }
        public string TextFontBrushKey { get; set; } = BrushKeys.Yellow6;
        public string BackgroundBrushKey { get; set; } = BrushKeys.F1;
        public bool BackgroundVisible { get; set; } = true;
        public double BackgroundOpacity { get; set; } = 0.15;
        public string BorderBrushKey { get; set; } = BrushKeys.Yellow6;
        public bool BorderVisible { get; set; }
        public double BorderOpacity { get; set; } = 1;
        public double BorderThickness { get; set; } = 2;
        public int BorderDashType { get; set; }
    }
    /// <summary>
    /// Style settings for a single-shape tool with a filled background at opacity 0.15 and optional
    /// extension up and down, both off by default.
    /// </summary>
    public class TimeRuler
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;
        public double BackgroundOpacity { get; set; } = 0.15;
        public int DashLineType { get; set; }
        public bool BackgroundVisible { get; set; } = true;
        public bool IsExtendUpLine { get; set; }
        public bool IsExtendDownLine { get; set; }
    }
    /// <summary>
    /// Outline and fill settings for a circle tool: the line is fully opaque and the background is
    /// visible at opacity 0.15 by default.
    /// </summary>
    public class TrueCircle
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;
        public double BackgroundOpacity { get; set; } = 0.15;
        public int DashLineType { get; set; }
        public bool BackgroundVisible { get; set; } = true;
    }
    /// <summary>
    /// Single vertical line settings, extending both up and down by default, unlike TimeRuler where
    /// both flags start false.
    /// </summary>
    public class VerticalLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public int DashLineType { get; set; }
        /// <summary>
        /// Default true for both directions.
        /// </summary>
        public bool IsExtendUpLine { get; set; } = true;
        public bool IsExtendDownLine { get; set; } = true;
    }
    /// <summary>
    /// Multi-line tool settings with no explicit constructor; its preset list is empty until
    /// InitLinePropertyConfigs or UpdateLineConfigs fills it.
    /// </summary>
    public class WaveRuler : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public bool IsShowTextMark { get; set; } = true;
        public int DashLineType { get; set; }
        public bool IsExtendLeftLine { get; set; }
        public bool IsExtendRightLine { get; set; }

        /// <summary>
        /// Builds 20 entries, of which Index 1 to 3 start checked. Scales rise from 0.382 up to 4
        /// at Index 10, and every later entry keeps scale 4.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 1, Scale = 0.382, Brushkey = BrushKeys.Gold6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 2, Scale = 0.618, Brushkey = BrushKeys.Green6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 3, Scale = 1.0, Brushkey = BrushKeys.Cyan6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 4, Scale = 1.382, Brushkey = BrushKeys.Purple6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 5, Scale = 1.618, Brushkey = BrushKeys.Orange6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 6, Scale = 2.382, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 7, Scale = 2.618, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 8, Scale = 3.382, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 9, Scale = 3.618, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            // From here to Index 20 the scale stays 4 while only the brush changes, so these
            // entries differ only in colour until a user edits them.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 10, Scale = 4, Brushkey = BrushKeys.Pink6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 11, Scale = 4, Brushkey = BrushKeys.Gold6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 12, Scale = 4, Brushkey = BrushKeys.Green6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 13, Scale = 4, Brushkey = BrushKeys.Cyan6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 14, Scale = 4, Brushkey = BrushKeys.Purple6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 15, Scale = 4, Brushkey = BrushKeys.Orange6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 16, Scale = 4, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 17, Scale = 4, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 18, Scale = 4, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 19, Scale = 4, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 20, Scale = 4, Brushkey = BrushKeys.Pink6, IsChecked = false, Opacity = 0.15 });
        }
    }
    /// <summary>
    /// Shared base for tools that draw several scaled lines. It owns the list of numbered line
    /// settings and merges updates into it by Index.
    /// </summary>
    public abstract class MultiScaleLineBase
    {
        /// <summary>
        /// Starts empty, and nothing in this base class fills it at construction. Entries are
        /// matched by Index, so each Index should appear once.
        /// </summary>
        public List<LinePropertyConfig> LinePropertyConfigs { get; set; } = new List<LinePropertyConfig>();

        /// <summary>
        /// Each override clears the list and then adds its presets, so calling it discards any
        /// edits already merged in.
        /// </summary>
        public abstract void InitLinePropertyConfigs();

        /// <summary>
        /// Copies the line settings of graphicsMulti into LinePropertyConfigs. graphicsMulti and
        /// its LineConfigs must not be null, since the loop reads both without a check.
        /// </summary>
        public void UpdateLineConfigs(ILinePropertyConfig graphicsMulti)
        {
            // Any count other than 20 resets the list to presets first. For RegressionTrend and
            // the two profit-loss tools the presets hold 2 entries, so this holds on nearly every
            // call, and entries missing from the input go back to their defaults. For example,
            // input holding only Index 1 leaves Index 2 at its preset.
            if (LinePropertyConfigs.Count != 20)
            {
                LinePropertyConfigs.Clear();
                InitLinePropertyConfigs();
            }

            // Input order matters for duplicate Index values. The later item wins, because each
            // match overwrites the same entry. An unknown Index that appears twice is appended
            // once and then updated by its second occurrence.
            foreach (var item in graphicsMulti.LineConfigs)
            {
                // List.Find returns the first entry with that Index, or null when none matches,
                // and null sends the item down the append branch.
                LinePropertyConfig linelines = LinePropertyConfigs.Find(x => x.Index == item.Index);
                // An Index with no preset is appended as a copy, so later edits to that item do
                // not change this list. Appending past 20 entries also makes the next call
                // rebuild the defaults.
                if (linelines == null)
                {
                    LinePropertyConfigs.Add(new LinePropertyConfig() { Index = item.Index, IsChecked = item.IsChecked, Scale = item.Scale, Brushkey = item.Brushkey, Opacity = item.Opacity, Content = item.Content });
                }
                else
                {
                    // A matched entry takes Scale, Brushkey, IsChecked and Opacity from the input
                    // but keeps its own Content, so preset labels such as those of the profit-loss
                    // tools survive a merge.
                    linelines.Scale = item.Scale;
                    linelines.Brushkey = item.Brushkey;
                    linelines.IsChecked = item.IsChecked;
                    linelines.Opacity = item.Opacity;
                }
            }
        }

    }
    /// <summary>
    /// Freehand drawing settings: colour, thickness, opacity and dash type only, with no fill and
    /// no preset list.
    /// </summary>
    public class Graffiti
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public int DashLineType { get; set; }
    }
    /// <summary>
    /// Multi-line tool whose preset list holds just two entries, both checked. The entries have
    /// scales of opposite sign.
    /// </summary>
    public class RegressionTrend : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public bool IsExtendLeftLine { get; set; }
        public bool IsExtendRightLine { get; set; }

        /// <summary>
        /// Produces 2 entries rather than 20, so every call to UpdateLineConfigs rebuilds this list
        /// before merging, unless appended entries happen to bring the count to 20.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 1, Scale = 1, Brushkey = BrushKeys.Gold6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 2, Scale = -1, Brushkey = BrushKeys.Green6, IsChecked = true, Opacity = 0.15 });
        }
    }
    /// <summary>
    /// Multi-line tool with 20 presets, of which Index 1 to 4 start checked, and text marks shown
    /// by default.
    /// </summary>
    public class PercentageLine : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public bool IsShowTextMark { get; set; } = true;
        public bool IsExtendLeftLine { get; set; }
        public bool IsExtendRightLine { get; set; }

        /// <summary>
        /// Scales rise through 0.382, 0.5, 0.618 and 1, then through values between 1.382 and
        /// 2.618, and reach 3 at Index 12.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 1, Scale = 0.382, Brushkey = BrushKeys.Gold6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 2, Scale = 0.50, Brushkey = BrushKeys.Green6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 3, Scale = 0.618, Brushkey = BrushKeys.Cyan6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 4, Scale = 1, Brushkey = BrushKeys.Purple6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 5, Scale = 1.382, Brushkey = BrushKeys.Orange6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 6, Scale = 1.50, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 7, Scale = 1.618, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 8, Scale = 2, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 9, Scale = 2.382, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 10, Scale = 2.50, Brushkey = BrushKeys.Pink6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 11, Scale = 2.618, Brushkey = BrushKeys.Gold6, IsChecked = false, Opacity = 0.15 });
            // From Index 12 to 20 every scale is 3, so only the brush tells these entries apart.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 12, Scale = 3, Brushkey = BrushKeys.Green6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 13, Scale = 3, Brushkey = BrushKeys.Cyan6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 14, Scale = 3, Brushkey = BrushKeys.Purple6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 15, Scale = 3, Brushkey = BrushKeys.Orange6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 16, Scale = 3, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 17, Scale = 3, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 18, Scale = 3, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 19, Scale = 3, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 20, Scale = 3, Brushkey = BrushKeys.Pink6, IsChecked = false, Opacity = 0.15 });
        }
    }
    /// <summary>
    /// Triangle settings with outline, background fill at opacity 0.15, and text marks shown by
    /// default.
    /// </summary>
    public class Triangle
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;
        public double BackgroundOpacity { get; set; } = 0.15;
        public bool BackgroundVisible { get; set; } = true;
        public bool IsShowTextMark { get; set; } = true;
        public int DashLineType { get; set; }
    }
    /// <summary>
    /// Two-entry multi-line tool in which each preset carries a Content label. Because the list has
    /// 2 entries, UpdateLineConfigs rebuilds it on each call.
    /// </summary>
    public class BullProfitLossLine : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public bool IsShowTextMark { get; set; } = true;
        public int DashLineType { get; set; }
        public bool IsExtendLeftLine { get; set; }
        public bool IsExtendRightLine { get; set; }

        /// <summary>
        /// Index 1 uses Red6 and Index 2 uses Green6, both with scale 0.01 and both checked.
        /// BearProfitLossLine lists the same two labels and brushes in reverse order.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            // Content is set only in these presets and in appended entries, because a merge into
            // an existing Index leaves Content unchanged.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 1, Scale = 0.01, Brushkey = BrushKeys.Red6, IsChecked = true, Opacity = 0.15, Content = "止盈价差" });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 2, Scale = 0.01, Brushkey = BrushKeys.Green6, IsChecked = true, Opacity = 0.15, Content = "止损价差" });
        }
    }

    /// <summary>
    /// Counterpart of BullProfitLossLine with two labelled entries in the opposite order; it is
    /// also rebuilt on each UpdateLineConfigs call.
    /// </summary>
    public class BearProfitLossLine : MultiScaleLineBase
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public bool IsShowTextMark { get; set; } = true;
        public int DashLineType { get; set; }
        public bool IsExtendLeftLine { get; set; }
        public bool IsExtendRightLine { get; set; }

        /// <summary>
        /// Both scales start at double.MinValue, the most negative finite double, instead of a
        /// small positive value.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            // Index 1 here pairs Green6 with the label that BullProfitLossLine gives to its Index
            // 2, so code that reads entries by Index sees different labels for the two tools.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 1, Scale = double.MinValue, Brushkey = BrushKeys.Green6, IsChecked = true, Opacity = 0.15, Content = "止损价差" });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 2, Scale = double.MinValue, Brushkey = BrushKeys.Red6, IsChecked = true, Opacity = 0.15, Content = "止盈价差" });
        }
    }
    /// <summary>
    /// Settings for a filled channel tool: outline, background fill at opacity 0.15, text marks and
    /// dash type, with no preset list.
    /// </summary>
    public class FlagChannelLine
    {
        public bool PropertyApplyNewLine { get; set; } = true;
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        public double LineThickness { get; set; } = 1;
        public double LineOpacity { get; set; } = 1;
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;
        public double BackgroundOpacity { get; set; } = 0.15;
        public bool BackgroundVisible { get; set; } = true;
        public bool IsShowTextMark { get; set; } = true;
        public int DashLineType { get; set; }
    }

    /// <summary>
    /// A Tool whose type, handle count and cursor are all set once in its constructor.
    /// </summary>
    public class NormalTool : Tool
    {
        /// <summary>
        /// handleCount is stored as given, with no range check.
        /// </summary>
        public NormalTool(ToolType tool, int handleCount)
        {
            CurToolType = tool;
            HandleCount = handleCount;
            // Only ToolType.TrueCircle gets the Ellipse cursor; every other tool type, including
            // ones added later, gets the Line cursor.
            ToolCursor = CurToolType == ToolType.TrueCircle ? CursorManager.Cursors.Ellipse : CursorManager.Cursors.Line;
        }
    }

}
