/*
 * Marks a property as a grid column and carries its settings. RenderHeader turns HeaderText,
 * Width, UnitType and MaxWidth into the header cell and its column definition. SetData formats and
 * colours each cell through the field resolved from BingdingFieldID.
 */
using Weldalio.Sdk.ModuleModel;
using System;
using System.Windows;

namespace Module.LimitupGene.GridEx.Design
{
    [AttributeUsage(AttributeTargets.Property| AttributeTargets.Field)]
    public class GridColumnAttribute : Attribute
    {

        /// <summary>
        /// 列头的TEXT
        /// </summary>
        public string HeaderText
        {
            get;set;
        }
        public double Width
        {
            get; set;
        }
        /// <summary>
        /// Zero means no limit: RenderHeader sets ColumnDefinition.MaxWidth only when this is
        /// nonzero.
        /// </summary>
        public double MaxWidth
        {
            get; set;
        }

        /// <summary>
        /// 水平布局
        /// </summary>
        public HorizontalAlignment HorizontalAlignment
        {
            get; set;
        }

        GridUnitType _unitType;
        /// <summary>
        /// Combined with Width into a GridLength; left unset, it is GridUnitType.Auto, the enum's
        /// zero value.
        /// </summary>
        public GridUnitType UnitType
        {
            get
            {
                return _unitType;
            }
            set
            {
                _unitType = value;
            }
        }

        /// <summary>
        /// 排列顺序，从左到右
        /// </summary>
        public int Order
        {
            // Columns are sorted ascending by this value before the header and rows are built.
            get; set;
        }

        /// <summary>
        /// Initialised to FieldValueColor.Color, which applies when the attribute does not set
        /// Color.
        /// </summary>
        FieldValueColor _color = FieldValueColor.Color;

        public FieldValueColor Color { get => _color; set => _color = value; }
        public FieldValueFormat Format { get; set; }

       /// <summary>
       /// Resolved with GeneField.FromID in SetData; that field drives both the cell text
       /// conversion and the colour key.
       /// </summary>
       public uint BingdingFieldID
        {
            get;set;
        }
    }
}
