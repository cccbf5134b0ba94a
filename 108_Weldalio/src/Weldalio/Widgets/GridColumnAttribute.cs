/*
 * Property-level attribute that GridForEx and GridModel read to build one column. It sets the
 * header text, width and unit, alignment, colour and value format. It also sets the cap on
 * displayed characters and the field ID the cell value is converted through.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets
{
    /// <summary>
    /// 作用在属性上
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class GridColumnAttribute : Attribute
    {
        private GridUnitType _unitType;
        private FieldValueColor _color = FieldValueColor.Normal;
        /// <summary>
        /// 列名
        /// </summary>
        public string HeaderText { get; set; }
        /// <summary>
        /// 列宽
        /// </summary>
        public double Width { get; set; }
        /// <summary>
        /// Zero leaves the header column's MaxWidth unset.
        /// </summary>
        public double MaxWidth { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public GridUnitType UnitType { get => _unitType; set => _unitType = value; }

        /// <summary>
        /// 越小越靠左，越大越靠右
        /// </summary>
        public int Order { get; set; }
        public FieldValueColor Color { get => _color; set => _color = value; }
        public FieldValueFormat Format { get; set; }
        /// <summary>
        /// Display text longer than this is cut and gets "..." appended; the default int.MaxValue
        /// never cuts.
        /// </summary>
        public int MaxWords { get; set; } = int.MaxValue;
        public uint BingdingFieldID { get; set; }
    }
}
