/*
 * Class-level attribute whose settings GridForEx reads to configure a GridModel: grid lines,
 * overall width, font size key and row height.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;
namespace Weldalio.Widgets
{
    /// <summary>
    /// 作用在类上
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GridAttribute : Attribute
    {
        /// <summary>
        /// 是否显示表格线
        /// </summary>
        public bool IsShowLines { get; set; }

        /// <summary>
        /// 容器（Grid）宽度，默认100%
        /// </summary>
        public double Width { get; set; }

        public string BackGround { get; set; }
        public string FontSize { get; set; }
        /// <summary>
        /// Used as both the header grid's minimum height and each data row's fixed height.
        /// </summary>
        public double RowHeight { get; set; }
    }
}
