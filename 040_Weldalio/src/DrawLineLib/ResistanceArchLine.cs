/*
 * Holds the default look of a drawing whose levels are set by scale values. A display flag, a dash
 * type, a text-mark switch and a yellow line style sit beside the InitLinePropertyConfigs
 * override. That override refills the LinePropertyConfigs list inherited from MultiScaleLineBase
 * with twenty entries. Only four of those entries have distinct rising scales and start checked,
 * and the rest are unchecked entries at Scale 1.000.
 */
using System;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// DashLineType starts at the int default of 0 and IsShowTextMark starts true; the line
    /// defaults to Yellow6 at thickness 1.0 and full opacity, and none of these values are
    /// range-checked.
    /// </summary>
    public class ResistanceArchLine : MultiScaleLineBase
    {
        #region Properties
        /// <summary>
        /// 是否使用新画线基于属性的显示
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚线
        /// </summary>
        public int DashLineType { get; set; }

        /// <summary>
        /// 是否显示文字标识
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;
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
            // Clearing first keeps a repeated call from adding a second set of twenty entries, and
            // it discards earlier edits to them.
            LinePropertyConfigs.Clear();
            // Indexes 1 to 4 start checked, with Scales rising 0.382, 0.500, 0.618 and then 1.000.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 1, Scale = 0.382, Brushkey = BrushKeys.Gold6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 2, Scale = 0.500, Brushkey = BrushKeys.Green6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 3, Scale = 0.618, Brushkey = BrushKeys.Cyan6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 4, Scale = 1.000, Brushkey = BrushKeys.Purple6, IsChecked = true, Opacity = 0.15 });
            // From Index 5 on, every Scale stays at 1.000 and every entry starts unchecked, so
            // Index 4 and Index 5 share Scale 1.000 but only Index 4 is checked.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 5, Scale = 1.000, Brushkey = BrushKeys.Orange6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 6, Scale = 1.000, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 7, Scale = 1.000, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 8, Scale = 1.000, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 9, Scale = 1.000, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            // Brushes cycle from Gold6 through Pink6 every ten entries, so Index 10 and Index 20
            // both use Pink6.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 10, Scale = 1.000, Brushkey = BrushKeys.Pink6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 11, Scale = 1.000, Brushkey = BrushKeys.Gold6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 12, Scale = 1.000, Brushkey = BrushKeys.Green6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 13, Scale = 1.000, Brushkey = BrushKeys.Cyan6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 14, Scale = 1.000, Brushkey = BrushKeys.Purple6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 15, Scale = 1.000, Brushkey = BrushKeys.Orange6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 16, Scale = 1.000, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 17, Scale = 1.000, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 18, Scale = 1.000, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 19, Scale = 1.000, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            // Every entry, checked or not, uses Opacity 0.15, and the list ends at Index 20.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 20, Scale = 1.000, Brushkey = BrushKeys.Pink6, IsChecked = false, Opacity = 0.15 });
        }

        #endregion
    }
}
