/*
 * Renders an integer cell as a direction mark with text. The constructor stores the handler,
 * security and font size, then ResetCellData, which only defers to the base, loads the text.
 * CreateCellMetaData later turns ShowText into right-aligned icon-and-text metadata.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Rendering.Engine.Cell;
using Weldalio.UI;

namespace Weldalio.Table;

public class ArrowCellData : CellDataBase
{
    public ArrowCellData(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def,
        CellDataStyle cellDataStyle, ICellDataHandler cellDataHandler)
    {
        CellDataHandler = cellDataHandler;
        Security = security;
        FontSize = cellDataStyle.FontSize;
        ResetCellData(field, fieldsData, def);
    }

    internal override CellMetaData CreateCellMetaData()
    {
        var metaData = new IconTextCellMetaData();
        AppendAttribute(metaData);
        return metaData;
    }

    private void AppendAttribute(IconTextCellMetaData metaData)
    {
        metaData.IconHeight = 12;
        metaData.IconWidth = 5;
        metaData.HorizontalAlignment = HorizontalAlignment.Right;
        // Text that is not an integer keeps only the icon size and alignment, with no icon key.
        if (int.TryParse(ShowText, out var value))
        {
            // int.MinValue means no data: it shows "--" in the unchanged colour with no icon.
            // Returning here also keeps Math.Abs below from overflowing.
            if (value == int.MinValue)
            {
                metaData.Value = "--";
                metaData.AddAttribute(CellProperties.ForegroundKey, BrushKeys.DataUnchanged);
                return;
            }

            if (value != 0)
            {
                metaData.IconKey = value > 0 ? "DrawingGroup.RiseMark" : "DrawingGroup.DownMark";
                // Only negatives get an explicit Value, with the sign dropped because the down
                // mark already shows direction. For example, -15 becomes "15" with DownMark.
                if (value < 0)
                {
                    metaData.Value = Math.Abs(value).ToString();
                }
            }
            else
            {
                metaData.IconKey = "DrawingGroup.ZeroMark";
            }
        }
    }

    public override void ResetCellData(
        Field field,
        IDictionary<Field, object> fieldsData,
        IDDtos def)
    {
        base.ResetCellData(field, fieldsData, def);
    }
}
