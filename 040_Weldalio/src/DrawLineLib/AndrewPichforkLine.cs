/*
 * Holds the default look of a drawing that is built from several scale levels, and fills in its
 * list of levels. The class adds its own display flag, a line-extension switch and a yellow line
 * style on top of MultiScaleLineBase. Its InitLinePropertyConfigs override replaces the inherited
 * LinePropertyConfigs list with twenty entries. Each entry carries an Index, a Scale, a brush key,
 * a checked flag and an opacity, so the drawing's look comes from these plain properties plus that
 * list.
 */
using System;
using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// By default the line is not extended and is drawn in Yellow6 at thickness 1.0 and full
    /// opacity; none of these properties check or clamp the values callers assign.
    /// </summary>
    public class AndrewPichforkLine : MultiScaleLineBase
    {
        #region Properties
        /// <summary>
        /// 是否使用新画线基于属性的显示
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 是否扩展直线
        /// </summary>
        public bool IsExtendLine { get; set; } = false;

        #endregion

        #region Line Line config properties
        /// <summary>
        ///线条笔刷Key
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        /// <summary>
        ///线条粗细
        /// </summary>
        public double LineThickness { get; set; } = 1.0;
        /// <summary>
        ///线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1.0;

        #endregion

        #region Comb scale config properties

        /// <summary>
        /// 初始化线条属性配置
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            // The list is cleared first so that a repeated call rebuilds it instead of appending a
            // second set of twenty, which also means any edits made to the entries are lost each
            // time this runs.
            LinePropertyConfigs.Clear();
            // Every entry here has Scale 1.000 and Opacity 0.15, so entries differ only in Index,
            // brush and checked state, and Index 1 is the only one checked by default.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 1, Scale = 1.000, Brushkey = BrushKeys.Gold6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 2, Scale = 1.000, Brushkey = BrushKeys.Green6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 3, Scale = 1.000, Brushkey = BrushKeys.Cyan6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 4, Scale = 1.000, Brushkey = BrushKeys.Purple6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 5, Scale = 1.000, Brushkey = BrushKeys.Orange6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 6, Scale = 1.000, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 7, Scale = 1.000, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 8, Scale = 1.000, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 9, Scale = 1.000, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 10, Scale = 1.000, Brushkey = BrushKeys.Pink6, IsChecked = false, Opacity = 0.15 });
            // Brushes run through a ten-key cycle from Gold6 to Pink6, and Index 11 starts it
            // again, so Index n and n+10 share a brush, for example Cyan6 at both Index 3 and
            // Index 13.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 11, Scale = 1.000, Brushkey = BrushKeys.Gold6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 12, Scale = 1.000, Brushkey = BrushKeys.Green6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 13, Scale = 1.000, Brushkey = BrushKeys.Cyan6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 14, Scale = 1.000, Brushkey = BrushKeys.Purple6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 15, Scale = 1.000, Brushkey = BrushKeys.Orange6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 16, Scale = 1.000, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 17, Scale = 1.000, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 18, Scale = 1.000, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 19, Scale = 1.000, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            // Index 20 closes the second cycle with Pink6, leaving Indexes numbered 1 to 20 in
            // ascending order with no gaps.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 20, Scale = 1.000, Brushkey = BrushKeys.Pink6, IsChecked = false, Opacity = 0.15 });
        }

        #endregion
    }
}
