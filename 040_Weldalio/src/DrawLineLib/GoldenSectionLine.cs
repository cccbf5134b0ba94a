/*
 * Holds the default look of a drawing whose levels are set by fractional scale values. Display
 * flags, a yellow line style and a text-mark switch sit beside the InitLinePropertyConfigs
 * override. That override refills the LinePropertyConfigs list inherited from MultiScaleLineBase
 * with twenty entries. Each entry pairs a Scale with a brush, a checked flag and opacity 0.15, and
 * the entries run in ascending Index and Scale.
 */
using System;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// IsExtendLeftLine and IsExtendRightLine have no initializer and so start false, while
    /// IsShowTextMark starts true; the line defaults to Yellow6 at thickness 1.0 and full opacity.
    /// </summary>
    public class GoldenSectionLine : MultiScaleLineBase
    {
        #region Properties
        /// <summary>
        /// 是否使用新画线基于属性的显示
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 左侧是否画线
        /// </summary>
        public bool IsExtendLeftLine { get; set; }

        /// <summary>
        /// 右侧是否画线
        /// </summary>
        public bool IsExtendRightLine { get; set; }

        /// <summary>
        /// 是否显示文字标识
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;
        #endregion

        #region Line Line config properties
        /// <summary>
        /// 线条笔刷Key
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        /// <summary>
        /// 线条粗细
        /// </summary>
        public double LineThickness { get; set; } = 1.0;
        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1.0;
        #endregion

        #region Comb scale config properties

        /// <summary>
        /// 初始化线条属性配置
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            // The list is cleared before adding, so a second call yields the same twenty entries
            // rather than forty and discards any earlier changes to them.
            LinePropertyConfigs.Clear();
            // Only Indexes 1 to 5 start checked; they cover Scales 0.191, 0.382, 0.500, 0.618 and
            // 1.000 in rising order.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 1, Scale = 0.191, Brushkey = BrushKeys.Gold6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 2, Scale = 0.382, Brushkey = BrushKeys.Green6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 3, Scale = 0.500, Brushkey = BrushKeys.Cyan6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 4, Scale = 0.618, Brushkey = BrushKeys.Purple6, IsChecked = true, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 5, Scale = 1.000, Brushkey = BrushKeys.Orange6, IsChecked = true, Opacity = 0.15 });
            // Later entries come in blocks of five, and each block adds 1 to the block before it:
            // Index 6 is 0.191 + 1 = 1.191, Index 10 is 1.000 + 1 = 2.000, and Index 15 is 2.000 +
            // 1 = 3.000.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 6, Scale = 1.191, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 7, Scale = 1.382, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 8, Scale = 1.500, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 9, Scale = 1.618, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 10, Scale = 2.000, Brushkey = BrushKeys.Pink6, IsChecked = false, Opacity = 0.15 });
            // From Index 11 the brushes repeat the Gold6-to-Pink6 order used for Indexes 1 to 10.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 11, Scale = 2.191, Brushkey = BrushKeys.Gold6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 12, Scale = 2.382, Brushkey = BrushKeys.Green6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 13, Scale = 2.500, Brushkey = BrushKeys.Cyan6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 14, Scale = 2.618, Brushkey = BrushKeys.Purple6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 15, Scale = 3.000, Brushkey = BrushKeys.Orange6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 16, Scale = 3.191, Brushkey = BrushKeys.Yellow6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 17, Scale = 3.382, Brushkey = BrushKeys.Blue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 18, Scale = 3.500, Brushkey = BrushKeys.DarkBlue6, IsChecked = false, Opacity = 0.15 });
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 19, Scale = 3.618, Brushkey = BrushKeys.Red6, IsChecked = false, Opacity = 0.15 });
            // The last entry reaches Scale 4.000, the largest in the list, and uses Gold6, the
            // same key as Indexes 1 and 11, not the Pink6 of Index 10.
            LinePropertyConfigs.Add(new LinePropertyConfig() { Index = 20, Scale = 4.000, Brushkey = BrushKeys.Gold6, IsChecked = false, Opacity = 0.15 });
        }

        #endregion
    }
}
