/*
 * Builds small vector badges for sticky-note markers. NumDic maps the digits 1 to 9 and "T" to WPF
 * path-markup strings. GetFlagPath parses one such string into a themed Path, and GetFlagGrid lays
 * a Label over a background Path in one grid cell so the label's content draws on top. The
 * sticky-note popup uses both, passing the "T" entry and its own triangle string.
 */
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 数字字典 类，用于构造数字背景
    /// </summary>
    public class NumDicCollection
    {
        #region 数字
        /// <summary>
        /// Keys are single characters, and a lookup with any other key, such as "0", throws
        /// KeyNotFoundException. The values go straight to Geometry.Parse in GetFlagPath.
        /// </summary>
        public static Dictionary<string, string> NumDic
            = new Dictionary<string, string>
            {
                {"1","M2,0L4,0 4,6 5,6 5,7 1,7 1,6 2,6 2,2 1,2 1,1 2,1 2,0z" },
                {"2","M-2.98023223876953E-08,0L6,0 6,4 2,4 2,6 6,6 6,7 -2.98023223876953E-08,7 -2.98023223876953E-08,3 4,3 4,1 -2.98023223876953E-08,1 -2.98023223876953E-08,0z" },
                {"3","M-2.98023223876953E-08,0L6,0 6,7 -2.98023223876953E-08,7 -2.98023223876953E-08,6 4,6 4,4 -2.98023223876953E-08,4 -2.98023223876953E-08,3 4,3 4,1 -2.98023223876953E-08,1 -2.98023223876953E-08,0z" },
                {"4","M-2.98023223876953E-08,0L2,0 2,3 4,3 4,0 6,0 6,7 4,7 4,4 -2.98023223876953E-08,4 -2.98023223876953E-08,0z" },
                {"5","M-2.98023223876953E-08,0L6,0 6,1 2,1 2,3 6,3 6,7 -2.98023223876953E-08,7 -2.98023223876953E-08,6 4,6 4,4 -2.98023223876953E-08,4 -2.98023223876953E-08,0z" },
                {"6","M2,4L2,6 4,6 4,4 2,4z M-2.98023223876953E-08,0L6,0 6,1 2,1 2,3 6,3 6,7 -2.98023223876953E-08,7 -2.98023223876953E-08,0z" },
                {"7","M-2.98023223876953E-08,0L6,0 6,2 5,2 5,4 4,4 4,7 2,7 2,4 3,4 3,2 4,2 4,1 -2.98023223876953E-08,1 -2.98023223876953E-08,0z" },
                {"8","M2,4L2,6 4,6 4,4 2,4z M2,1L2,3 4,3 4,1 2,1z M-2.98023223876953E-08,0L6,0 6,7 -2.98023223876953E-08,7 -2.98023223876953E-08,0z" },
                {"9","M2,1L2,3 4,3 4,1 2,1z M-2.98023223876953E-08,0L6,0 6,7 -2.98023223876953E-08,7 -2.98023223876953E-08,6 4,6 4,4 -2.98023223876953E-08,4 -2.98023223876953E-08,0z" },
                {"T","M-2.98023223876953E-08,0L6,0 6,2 5,2 5,1 4,1 4,7 2,7 2,1 1,1 1,2 -2.98023223876953E-08,2 -2.98023223876953E-08,0z" }
            };
        #endregion
        /// <summary>
        /// 获取对应数字Path
        /// </summary>
        /// <param name="_Path"></param>
        /// <returns></returns>
        public static Path GetFlagPath(String _Path)
        {
            // Any path-markup string works here, not only NumDic entries, and Geometry.Parse
            // throws a FormatException on malformed markup. Uniform stretch scales the geometry
            // into the 13 by 18 box while keeping its aspect ratio. Callers may overwrite Width
            // and Height afterwards, as the popup does.
            Path textLine = new Path
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 13,
                Height = 18,
                Name = "TextLine",
                Stretch = System.Windows.Media.Stretch.Uniform,

                StrokeThickness =0,
                Data = System.Windows.Media.Geometry.Parse(_Path)
            };
            // A resource reference rather than a fixed brush, so the fill follows theme changes; a
            // later SetResourceReference on the same property replaces it.
            textLine.SetResourceReference(Path.FillProperty, Weldalio.UI.BrushKeys.F1);

            return textLine;
        }
        /// <summary>
        /// 便签数字边框样式
        /// </summary>
        /// <param name="Text">显示数字</param>
        /// <param name="_Path">便签底色</param>
        /// <returns></returns>
        public static Grid GetFlagGrid(Label Text, Path _Path)
        {
            Grid vis = new Grid();
            Path _Path_ = new Path();
            // One star row and one star column put both children in the same cell, so the label
            // lies over the path; ZIndex 100 against 1 keeps the label above it whatever the add
            // order.
            vis.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) });
            vis.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });
            Label _Label = Text;
            // The passed-in label itself is restyled, so any font size or foreground the caller
            // set on it is overwritten.
            _Label.SetFontSizeKey(Weldalio.UI.FontKeys.Smaller);
            _Label.SetForegroundKey(Weldalio.UI.BrushKeys.F1);
            _Path_ = _Path;
            Grid.SetRow(_Label, 0);
            Grid.SetColumn(_Label, 0);
            _Label.SetValue(Panel.ZIndexProperty, 100);
            _Path_.SetValue(Panel.ZIndexProperty, 1);
            Grid.SetRow(_Path_, 0);
            Grid.SetColumn(_Path_, 0);
            // Both elements become children of this grid, and WPF throws if either already has a
            // logical parent, so callers must pass fresh elements.
            vis.Children.Add(_Path_);
            vis.Children.Add(_Label);
            return vis;
        }
    }
}
