/*
 * Shows a field's converted text together with a secondary value in parentheses, taken from a
 * related field. ResetCellData fills ShowText and the colour from fieldsData. It then asks the
 * request interface for the fields linked to this one, and when the first linked value is a double
 * it stores that value as Extra. CreateCellMetaData then builds a right-aligned combo and inserts
 * Extra's text as a gray part at its front.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Rendering.Engine.Cell;
using Weldalio.UI;

namespace Weldalio.Table;

public class DoubleFieldCellData : CellDataBase
{
    private readonly IRequestInterface _requestInterface;

    public DoubleFieldCellData(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def,
        IRequestInterface requestInterface, CellDataStyle cellDataStyle, ICellDataHandler cellDataHandler)
    {
        CellDataHandler = cellDataHandler;
        Security = security;
        _requestInterface = requestInterface;
        FontSize = cellDataStyle.FontSize;
        ResetCellData(field, fieldsData, def);
    }

    internal override CellMetaData CreateCellMetaData()
    {
        var metaData = new IconTextComboMetaData(true);
        metaData.HorizontalAlignment = HorizontalAlignment.Right;
        // The "--" placeholder skips the extra part, so cells without data show no parenthesised
        // value.
        if (ShowText != "--")
        {
            AppendAttributeMetaData(metaData);
        }

        return metaData;
    }

    private void AppendAttributeMetaData(IconTextComboMetaData metaData)
    {
        var extraMetaData = new CellMetaData
        {
            Value = $"({Extra.ShowText})",
            CellType = CellRenderers.Text
        };
        // The extra part copies this cell's font size and underline setting so the two pieces
        // render alike.
        extraMetaData.AddAttribute(CellProperties.ForegroundKey, BrushKeys.Gray9);
        extraMetaData.AddAttribute(CellProperties.FontSize, FontSize);
        extraMetaData.HorizontalAlignment = HorizontalAlignment.Right;
        if (IsUnderline)
        {
            extraMetaData.AddAttribute(CellProperties.UnderLine, IsUnderline);
        }

        // Index 0 puts the parenthesised value ahead of any parts the combo already holds.
        metaData.CellMetaDatas.Insert(0, extraMetaData);
    }

    public override void ResetCellData(
        Field field,
        IDictionary<Field, object> fieldsData,
        IDDtos def)
    {
        ResetMetaData();
        ShowText = "";
        // Without field data, ShowText stays empty and no conversion runs.
        if (fieldsData != null)
        {
            ShowText = GetConvertedText(Security, field, fieldsData, def);
            ForegroundKey = GetConvertedColor(Security, field, fieldsData, def);
        }

        // Only the first linked field is used. When none is found, or its value is not a double,
        // Extra is not reassigned.
        var quoteFields = _requestInterface.FindFieldByPrimaryKey(field);
        if (quoteFields.Count > 0)
        {
            var quoteField = quoteFields.First();
            if (fieldsData != null && fieldsData.TryGetValue(quoteField, out var value) && value is double extraValue)
            {
                // NaN is shown as "0"; any other double uses its default ToString. For example,
                // 1.5 gives "1.5", which appears as "(1.5)".
                Extra = new CellDataBase(!double.IsNaN(extraValue) ? value.ToString() : "0", BrushKeys.Gray9,
                    new CellDataStyle { FontSize = FontSize });
                Extra.Field = quoteField;
            }
        }

        Field = field;
    }
}
