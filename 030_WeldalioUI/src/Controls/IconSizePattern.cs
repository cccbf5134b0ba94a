/*
 * Names icon size patterns and maps each one to a side length through IconSizePatterns.Sides. Many
 * members are distinct enum values that share a side; Size12, Twelve and Small all give 12. Code
 * that needs a side must therefore look it up in the dictionary and not read the enum's number.
 * Members whose side is not fixed map to NaN.
 */
using System.Collections.Generic;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// Members take implicit values counted up from Tiny = 0, so inserting a member in the middle
    /// shifts every later number, and any number kept elsewhere would then name a different
    /// pattern.
    /// </summary>
    public enum IconSizePattern
    {
        /// <summary>
        /// 超微图标，极小的按钮使用
        /// </summary>
        Tiny,
        /// <summary>
        /// 微小图标，一般工具条按钮使用
        /// </summary>
        Mini,
        /// <summary>
        /// 控件中等图标
        /// </summary>
        ControlMedium,
        /// <summary>
        /// 控件图标，一般控件按钮使用
        /// </summary>
        Control,
        /// <summary>
        /// 弹出框或提示框图标
        /// </summary>
        DialogPrompt,
        /// <summary>
        /// 较大图标，较大的按钮使用
        /// </summary>
        Bigger,
        /// <summary>
        /// 大图标，特大按钮使用
        /// </summary>
        Big,
        /// <summary>
        /// 主视图图标
        /// </summary>
        LargeLogo,
        /// <summary>
        /// 临时占位使用
        /// </summary>
        Temp1,
        /// <summary>
        /// 临时占位使用
        /// </summary>
        Temp2,
        /// <summary>
        /// 自适应大小
        /// </summary>
        Adaptive,
        /// <summary>
        /// 按名称所示边长（像素）的固定尺寸
        /// </summary>
        Size4,
        /// <summary>
        /// Each of these looks up the side its name carries: W20H20, Pt20 and _20x20 all give 20,
        /// and S8X8 gives 8.
        /// </summary>
        Size12,
        Size_12,
        Height12,
        Designated12,
        Twelve,
        Size14,
        S14,
        Size16,
        Size16x,
        S16,
        Small_16,
        S8X8,
        Pt20,
        _20x20,
        W20H20,
        Size24,
        SizeFix26x26,
        Size32,
        SP_32X32,
        Small32X32,
        W40H40,
        _48x48,
        Fixed48,
        SP_96X96,
        /// <summary>
        /// 不定尺寸，由使用方给出宽高
        /// </summary>
        Pattern2,
        /// <summary>
        /// These carry no size and look up NaN, like Adaptive and Pattern2.
        /// </summary>
        OnlyDrawingVector,
        LargeTitle,
        Custom,
        HeightDefined,
        Other,
        /// <summary>
        /// 按名称对应的图标档位取边长
        /// </summary>
        VerySmall,
        /// <summary>
        /// These share the side of the core tier their name matches: VerySmall and Smaller give 8
        /// like Tiny, Small and S give 12 like Mini, Middle gives 14, Normal 16 and Large 32, and
        /// BIG and Size6080 give 60 like Big.
        /// </summary>
        Smaller,
        Small,
        S,
        MiniNew,
        Middle,
        Medium,
        MiddleIcon,
        Normal,
        Regular,
        NORMAL_7,
        Large,
        BIG,
        Size6080,
        /// <summary>
        /// 提示框图标，同DialogPrompt
        /// </summary>
        Pattern9,
        /// <summary>
        /// These three look up 32, the same side as DialogPrompt and Pattern9.
        /// </summary>
        Style7,
        FourS,
        Default2,
        /// <summary>
        /// 名称不含尺寸，按图形自身大小
        /// </summary>
        X3,
        /// <summary>
        /// Like X3, these have no fixed side and look up NaN.
        /// </summary>
        Fixed,
        Three,
        Secondary,
        Promoted,
        P1,
        ImgTextVt,
        Form,
        Code,
        Button
    }

    /// <summary>
    /// The side of each size pattern, kept apart from the icon controls that apply it.
    /// </summary>
    public static class IconSizePatterns
    {
        /// <summary>
        /// Built once during IconSizePatterns' type initialization and shared by all callers. The
        /// initializer calls Add, so a member listed twice throws when the type initializes. A
        /// member left out throws KeyNotFoundException on Sides[member], and TryGetValue avoids
        /// that for a value such as a cast int. Every member currently has exactly one entry. Test
        /// a NaN side with double.IsNaN, because NaN never compares equal to itself.
        /// </summary>
        public static Dictionary<IconSizePattern, double> Sides { get; } = new Dictionary<IconSizePattern, double>
        {
            {IconSizePattern.Tiny, 8},
            {IconSizePattern.Mini,12},
            {IconSizePattern.ControlMedium,14},
            {IconSizePattern.Control,16},
            {IconSizePattern.DialogPrompt,32},//info,warn,error
            {IconSizePattern.Bigger,48},
            {IconSizePattern.Big,60},
            {IconSizePattern.LargeLogo,96},
            { IconSizePattern.Temp1, 25},
            { IconSizePattern.Temp2, 220},
            {IconSizePattern.Adaptive, double.NaN},
            {IconSizePattern.Size4, 4},
            {IconSizePattern.Size12, 12},
            {IconSizePattern.Size_12, 12},
            {IconSizePattern.Height12, 12},
            {IconSizePattern.Designated12, 12},
            {IconSizePattern.Twelve, 12},
            {IconSizePattern.Size14, 14},
            {IconSizePattern.S14, 14},
            {IconSizePattern.Size16, 16},
            {IconSizePattern.Size16x, 16},
            {IconSizePattern.S16, 16},
            {IconSizePattern.Small_16, 16},
            {IconSizePattern.S8X8, 8},
            {IconSizePattern.Pt20, 20},
            {IconSizePattern._20x20, 20},
            {IconSizePattern.W20H20, 20},
            {IconSizePattern.Size24, 24},
            {IconSizePattern.SizeFix26x26, 26},
            {IconSizePattern.Size32, 32},
            {IconSizePattern.SP_32X32, 32},
            {IconSizePattern.Small32X32, 32},
            {IconSizePattern.W40H40, 40},
            {IconSizePattern._48x48, 48},
            {IconSizePattern.Fixed48, 48},
            {IconSizePattern.SP_96X96, 96},
            {IconSizePattern.Pattern2, double.NaN},
            {IconSizePattern.OnlyDrawingVector, double.NaN},
            {IconSizePattern.LargeTitle, double.NaN},
            {IconSizePattern.Custom, double.NaN},
            {IconSizePattern.HeightDefined, double.NaN},
            {IconSizePattern.Other, double.NaN},
            {IconSizePattern.VerySmall, 8},
            {IconSizePattern.Smaller, 8},
            {IconSizePattern.Small, 12},
            {IconSizePattern.S, 12},
            {IconSizePattern.MiniNew, 12},
            {IconSizePattern.Middle, 14},
            {IconSizePattern.Medium, 14},
            {IconSizePattern.MiddleIcon, 14},
            {IconSizePattern.Normal, 16},
            {IconSizePattern.Regular, 16},
            {IconSizePattern.NORMAL_7, 16},
            {IconSizePattern.Large, 32},
            {IconSizePattern.BIG, 60},
            {IconSizePattern.Size6080, 60},
            {IconSizePattern.Pattern9, 32},
            {IconSizePattern.Style7, 32},
            {IconSizePattern.FourS, 32},
            {IconSizePattern.Default2, 32},
            {IconSizePattern.X3, double.NaN},
            {IconSizePattern.Fixed, double.NaN},
            {IconSizePattern.Three, double.NaN},
            {IconSizePattern.Secondary, double.NaN},
            {IconSizePattern.Promoted, double.NaN},
            {IconSizePattern.P1, double.NaN},
            {IconSizePattern.ImgTextVt, double.NaN},
            {IconSizePattern.Form, double.NaN},
            {IconSizePattern.Code, double.NaN},
            {IconSizePattern.Button, double.NaN}
        };
    }
}
