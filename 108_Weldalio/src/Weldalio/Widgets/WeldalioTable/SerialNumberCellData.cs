/*
 * Text cell for a row's serial number. ResetCellData takes the color key from the column's color
 * rule or from the security's color, formats the text, and passes the previous text and key to
 * InitFormattedText. DrawText places the text against the right side.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets.WeldalioTable;

//代码执行顺序构造函数 Resetcelldata(内容获取/参数配置) Initformattedtext()初始化

public class SerialNumberCellData : CellDataBase
{
    public SerialNumberCellData(Security security,Field field, Dictionary<Field, object> fieldsData, IDDtos def)
    {
        Security = security;
        ResetCellData(field, fieldsData, def);
    }
    public override void ResetCellData(Field field, Dictionary<Field, object> fieldsData, IDDtos def)
    {
        var oldShowText = ShowText;
        var oldForegroundKey = ForegroundKey;

        string foregroundKey;
        if(def.Color != FieldValueColor.Default)
        {
            foregroundKey = FieldColorKeyCoverter.Convert(Security, field, fieldsData, def.Color);
        }
        else { foregroundKey = security_color_converter.GetSecurityColorKey(Security); }

        ForegroundKey = foregroundKey;
        ShowText = FieldTextConverter.Convert(Security, field, fieldsData, def.Format);
        Field = field;
        InitFormattedText(oldShowText, oldForegroundKey);
    }
    public override void DrawText(DrawingContext dc, IDDtos IDDtos, FormattedText formattedText, double posX, double posY, double textWidth)
    {
        // MaxTextWidth is the column width minus 16. X is the larger of posX and 8 plus the free
        // space. Example: width 60 and text 20 give MaxTextWidth 44 and x = max(posX, 32).
        formattedText.MaxTextWidth = Math.Max(0, IDDtos.WeldalioWidth - 16);

        dc.DrawText(formattedText, new Point(Math.Max(posX, 8 + (formattedText.MaxTextWidth - textWidth)), posY));
    }
}
