using System.Collections.Generic;
using System.Windows;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Rendering.Engine;
using Weldalio.Table.Core.Rendering.Engine.Cell;

namespace Weldalio.Table
{
    /// <summary>
    /// One cell of a quotation table: the text shown, its brush keys and font size, computed from a
    /// security's field values through the table's text and colour converters. Subclasses add icons
    /// or special rules; the description the render engine draws is built once and kept until
    /// ResetMetaData. Extra holds a second value shown beside the text, or the flash of a price
    /// change ("Rise_Brush"/"fall_Brush" as its ForegroundKey).
    /// </summary>
    public class CellDataBase
    {
        public CellDataBase()
        {
        }

        public CellDataBase(string showText, string foregroundKey, CellDataStyle cellDataStyle)
        {
            ShowText = showText;
            ForegroundKey = foregroundKey;
            FontSize = cellDataStyle?.FontSize ?? 0;
        }

        public Security Security { get; set; }

        public Field Field { get; set; }

        public string ShowText { get; set; }

        public string ForegroundKey { get; set; }

        /// <summary>
        /// Background brush keys; the first one is drawn.
        /// </summary>
        public List<string> BackgroundKey { get; set; }

        public double FontSize { get; set; }

        public bool IsUnderline { get; set; }

        public CellDataBase Extra { get; set; }

        /// <summary>
        /// Drawing keys of the icons shown with the text.
        /// </summary>
        public List<string> ImageKey { get; } = new List<string>();

        public ICellDataHandler CellDataHandler { get; set; }

        protected IWeldalioContext WeldalioContext => TableServiceProvider.Instance.WeldalioContext;

        /// <summary>
        /// The description last handed to the render engine; its RenderResult is what hit tests see.
        /// </summary>
        protected internal CellMetaData _cellMetaData;

        /// <summary>
        /// Cells drawn as plain text may take the renderer's text-only path.
        /// </summary>
        internal virtual bool SupportsOptimizedTextRendering => false;

        internal CellMetaData GetCellMetaData()
        {
            return _cellMetaData ??= CreateCellMetaData();
        }

        internal virtual CellMetaData CreateCellMetaData()
        {
            var metaData = new CellMetaData(CellRenderers.Text)
            {
                Value = ShowText,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            if (!string.IsNullOrEmpty(ForegroundKey))
            {
                metaData.AddAttribute(CellProperties.ForegroundKey, ForegroundKey);
            }
            if (BackgroundKey != null && BackgroundKey.Count > 0)
            {
                metaData.AddAttribute(CellProperties.BackgroundKey, BackgroundKey[0]);
            }
            if (FontSize > 0)
            {
                metaData.AddAttribute(CellProperties.FontSize, FontSize);
            }
            return metaData;
        }

        public void ResetMetaData()
        {
            _cellMetaData = null;
        }

        public virtual void ResetCellData(Field field, IDictionary<Field, object> fieldsData, IDDtos def)
        {
            ResetMetaData();
            Field = field;
            ShowText = GetConvertedText(Security, field, fieldsData, def);
            ForegroundKey = GetConvertedColor(Security, field, fieldsData, def);
        }

        public virtual bool IsNeedUpdate(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def)
        {
            return ShowText != GetConvertedText(security, field, fieldsData, def)
                || ForegroundKey != GetConvertedColor(security, field, fieldsData, def);
        }

        protected string GetConvertedText(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def)
        {
            return TableServiceProvider.Instance.TextConvert.Convert(security, field, fieldsData, def);
        }

        protected string GetConvertedColor(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def)
        {
            return TableServiceProvider.Instance.ColorKeyConvert.GetBrushKey(security, field, fieldsData, def);
        }

        /// <summary>
        /// How the cell's text sits in its header column: the column's alignment as the header
        /// helper settles it for the column's field.
        /// </summary>
        public ColumnAlignment GetAlignment(IDDtos header)
        {
            return TableHelper.GetAlignment(TableFieldHelper.GetFieldFromIDDtos(header), header.Alignment);
        }

        /// <summary>
        /// Where a point of the cell falls; a plain cell only tells whether it was drawn there.
        /// </summary>
        public virtual HitTestResult HitTest(Point position)
        {
            return HitTestMeta(position) != null ? HitTestResult.InCell : HitTestResult.None;
        }

        /// <summary>
        /// The drawn part under the point, or null.
        /// </summary>
        public virtual IRenderResult HitTestMeta(Point position)
        {
            var result = _cellMetaData?.RenderResult;
            return result != null && result.DirtyRect.Contains(position) ? result : null;
        }
    }

    /// <summary>
    /// The table-wide style a cell takes its font size from.
    /// </summary>
    public class CellDataStyle
    {
        public double FontSize { get; set; }

        /// <summary>
        /// Whether name cells show the alert bell of a watched security (they do unless the table turns it off).
        /// </summary>
        public bool ShowBell { get; set; } = true;

        /// <summary>
        /// Whether cells show the securities' number marks.
        /// </summary>
        public bool ShowMark { get; set; } = true;
    }

    /// <summary>
    /// Handed to each cell by the table that owns it.
    /// </summary>
    public interface ICellDataHandler
    {
    }

    /// <summary>
    /// What a point of a cell hits: nothing, the cell, or one of its detail badges.
    /// </summary>
    public enum HitTestResult
    {
        None,
        InCell,
        InCellDetail1,
        InCellDetail2,
        Cell,
        Text,
        NameText,
        RemarkMark,
        RzrqIcon,
        LgtIcon,
        IwencaiCell,
        SearchBtn,
    }
}
