/*
 * Supplies small flag glyphs as path data and builds them into WPF shapes. NumDic maps the keys
 * "1" to "10" and "T" to path-markup strings. GetFlagPath parses one of them into a gray Path with
 * no stroke. GetFlagGrid places that Path and a Label in the same Grid cell, so the label's text
 * draws over the glyph.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI;
using Weldalio.UI.Controls;


namespace Weldalio.Sdk
{
    public class NumDicCollection
    {
        /// <summary>
        /// Reading a key that is not listed here through the indexer throws KeyNotFoundException;
        /// TryGetValue avoids that.
        /// </summary>
        public static Dictionary<string, string> NumDic = new Dictionary<string, string>()
        {
        { "1","m 7,4 h 2 v 6 h 1 v 1 H 6 V 10 H 7 V 6 H 6 V 5 h 1 z"},
        { "2","m 5,4 h 6 V 8 H 7 v 2 h 4 v 1 H 5 V 7 H 9 V 5 H 5 Z"},
        { "3","m 5,4 h 6 v 7 H 5 V 10 H 9 V 8 H 5 V 7 H 9 V 5 H 5 Z"},
        { "4","M 5,4 H 7 V 7 H 9 V 4 h 2 v 7 H 9 V 8 H 5 Z"},
        { "5","m 5,4 h 6 V 5 H 7 v 2 h 4 v 4 H 5 V 10 H 9 V 8 H 5 Z"},
        { "6","m 7,8 v 2 H 9 V 8 Z M 5,4 h 6 V 5 H 7 v 2 h 4 v 4 H 5 Z"},
        { "7","m 5,4 h 6 V 6 H 10 V 8 H 9 v 3 H 7 V 8 H 8 V 6 H 9 V 5 H 5 Z"},
        { "8","m 7,8 v 2 H 9 V 8 Z M 7,5 V 7 H 9 V 5 Z M 5,4 h 6 v 7 H 5 Z"},
        { "9","M 7,5 V 7 H 9 V 5 Z M 5,4 h 6 v 7 H 5 V 10 H 9 V 8 H 5 Z"},
        { "10","m 5,7 h 6 V 9 H 5 Z"},
        { "T","m 5,4 h 6 V 6 H 10 V 5 H 9 v 6 H 7 V 5 H 6 V 6 H 5 Z"},
        };

        /// <summary>
        /// 获取绘图标志
        /// </summary>
        /// <param name="_Path"></param>
        /// <returns></returns>
        public static System.Windows.Shapes.Path GetFlagPath(string _Path)
        {
            Path path = new Path() { Name = "TextLine" };
            path.Stretch = Stretch.None;
            path.StrokeThickness = 0;
            // Geometry.Parse throws FormatException on markup it cannot read.
            path.Data = Geometry.Parse(_Path);
            // This is a resource reference rather than a fixed brush, so the fill changes when the
            // Gray1 resource is redefined.
            path.SetResourceReference(Path.FillProperty, BrushKeys.Gray1);
            return path;
        }

        /// <summary>
        /// 获取绘图文字
        /// </summary>
        /// <param name="Text">文字块</param>
        /// <param name="_Path">绘图Path</param>
        /// <returns></returns>
        public static Grid GetFlagGrid(Label Text, Path _Path)
        {
            Grid grid = new Grid();
            grid.Children.Add(_Path);
            grid.Children.Add(Text);
            return grid;
        }
    }
}
