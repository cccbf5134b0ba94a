/*
 * Holds the display state of a serial-number column cell in the quote table, in one of two modes.
 * A normal cell is built from a security and a field. It takes its text and foreground brush key
 * from the shared text and colour converters whenever ResetCellData runs. An add cell has a
 * placeholder security and fixed text and is drawn as an icon. For an add cell, MouseDownTest
 * reports whether a point falls inside that icon's rendered area.
 */
using Weldalio.Core;
using Weldalio.UI.Attach;
using Weldalio.Table.BaseModel;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Rendering.Engine;
using Weldalio.Table.Core.Rendering.Engine.Cell;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace Weldalio.Table
{
    /// <summary>
    /// 序号名称列数据类。
    /// </summary>
    public class SerialNumberCellData : CellDataBase, ICellDataClickInterface
    {
        /// <summary>
        /// Resource key of the icon drawn for add cells, handed to the icon metadata in
        /// CreateCellMetaData.
        /// </summary>
        private static string _addIconKey = "DrawingGroup.Self.Add";
        private Rect _rectAddCell;
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="security">证券。</param>
        /// <param name="field">字段。</param>
        /// <param name="fieldsData">字段数据集。</param>
        /// <param name="def">字段描述。</param>
        /// <param name="cellDataStyle">单元格数据样式。</param>
        public SerialNumberCellData(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def, CellDataStyle cellDataStyle, ICellDataHandler cellDataHandler = null)
        {
            this.CellDataHandler = cellDataHandler;
            this.Security = security;
            // FontSize is taken from the style only here; later ResetCellData calls leave it
            // unchanged.
            this.FontSize = cellDataStyle.FontSize;
            this.ResetCellData(field, fieldsData, def);
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        public SerialNumberCellData(bool isAddCell)
        {
            // An add cell has no real security, so it uses Security.BadSecurity and fixed text,
            // and this constructor never calls ResetCellData.
            this.Security = Security.BadSecurity;
            this.ShowText = "add";
            IsAddCell = isAddCell;
        }
        /// <summary>
        /// 创建单元格元数据。
        /// </summary>
        /// <returns>单元格元数据。</returns>
        internal override CellMetaData CreateCellMetaData()
        {
            // Add cells render as an icon, and the icon render result produced from this metadata
            // is what MouseDownTest later reads back.
            if (IsAddCell)
            {
                return new IconCellMetaData { IconKey = _addIconKey };
            }
            return base.CreateCellMetaData();
        }

        /// <summary>
        /// 是否是Add单元格
        /// </summary>
        public bool IsAddCell { get; set; }

        /// <summary>
        /// 刷新Cell数据。
        /// </summary>
        /// <param name="field">字段。</param>
        /// <param name="fieldsData">字段数据集。</param>
        /// <param name="def">字段描述。</param>
        public override void ResetCellData(Field field, IDictionary<Field, object> fieldsData, IDDtos def)
        {
            var olderShownS = this.ShowText;
            var olderForegroundKey = this.ForegroundKey;
            String showText;
            // A field whose colour rule is black takes the security's own colour key; any other
            // rule asks the converter for a brush key computed from the field's data and
            // definition.
            if (def.Color == FieldValueColor.black)
            {
                showText = TableServiceProvider.Instance.ColorKeyConvert.GetSecurityColorKey(Security, false);
            }
            else
            {
                showText = TableServiceProvider.Instance.ColorKeyConvert.GetBrushKey(this.Security, field, fieldsData, def);
            }
            ForegroundKey = showText;
            
            this.ShowText = TableServiceProvider.Instance.TextConvert.Convert(this.Security, field, fieldsData, def);
            this.Field = field;
        }
        /// <summary>
        /// 是否点击了增加
        /// </summary>
        /// <param name="point">测试点。</param>
        /// <param name="selectSecurity">选中证券。</param>
        /// <param name="frameworkElement">Framework元素。</param>
        /// <returns>点击后事件是否已经处理过。</returns>
        public bool MouseDownTest(Point point, Security selectSecurity, FrameworkElement frameworkElement)
        {
            // Only add cells respond, and the hit area is the DirtyRect of the last icon render.
            // If the render result is not an IconRenderResult, the answer is false. Example: a
            // DirtyRect at (4,2) sized 16x16 contains (10,10) and gives true, while (30,10) gives
            // false.
            if (IsAddCell)
            {
                IconRenderResult iconRenderResult = this._cellMetaData.RenderResult as IconRenderResult;
                if (iconRenderResult != null)
                {
                    if (iconRenderResult.DirtyRect.Contains(point))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
