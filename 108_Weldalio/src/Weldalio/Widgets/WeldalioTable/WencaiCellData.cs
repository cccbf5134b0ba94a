/*
 * Builds and draws cells for WenCai and Telsatix data fields and handles the hover that opens a
 * source-trace popup. ResetCellData formats the value and picks a color key. DrawText draws
 * through the base class and records DrawRect for the column's alignment. HitTest reads Field,
 * Security and DrawRect, writes the shared SourcePopupHelper state, and shows or hides the tip, so
 * it relies on a prior DrawText.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets.WeldalioTable;

public class WencaiCellData : CellDataBase
{
    /// <summary>
    /// Text bounds from the last DrawText, 15 px tall starting 2 px below posY; used by HitTest.
    /// </summary>
    public Rect DrawRect;

    public WencaiCellData(Security security, Field field, Dictionary<Field, object> fieldsData, IDDtos def)
    {
        Security = security;
        ResetCellData(field, fieldsData, def);
    }

    public override void ResetCellData(Field field, Dictionary<Field, object> fieldsData, IDDtos def)
    {
        var oldShowText = ShowText;
        var oldForegroundKey = ForegroundKey;

        // The default color is DataFieldValue; missing data turns it Gray8 only for Telsatix
        // fields.
        string foregroundKey = BrushKeys.DataFieldValue;
        if (field is TelsatixField telsatixField)
        {
            if (fieldsData is not null && fieldsData.ContainsKey(field))
            {
                var tempStr = FieldTextConverter.Convert(FieldTypeConvert.GetTelsatixDataType(telsatixField.type), fieldsData[field], null);
                // Option bit 16 enables sign coloring: "--" is gray, and any other text takes its
                // key from ConvertWhenByZero on the raw value.
                if ((telsatixField.Option & 16) == 16)
                {
                    if (tempStr == "--")
                    {
                        foregroundKey = BrushKeys.Gray8;
                    }
                    else
                    {
                        foregroundKey = FieldColorKeyCoverter.ConvertWhenByZero(fieldsData[field].ValueAsDouble());
                    }
                }
                ShowText = tempStr;
            }
            else
            {
                foregroundKey = BrushKeys.Gray8;
                ShowText = "--";
            }
        }
        else
        {
            object value;

            if (fieldsData is not null && fieldsData.TryGetValue(field, out value) && value is FieldValue fieldData)
            {
                string str = FieldTextConverter.Convert(fieldData.datatype, fieldData.value, null);
                // Percent format appends "%" and adds "+" only when the text parses as a positive
                // number: "1.5" gives "+1.5%", "-2" gives "-2%", "0" gives "0%". Bad values stay
                // as converted.
                if (def.Format == FieldValueFormat.Percent && fieldData.IsBad == false)
                {
                    double d;
                    if (double.TryParse(str, out d))
                    {
                        str = d > 0 ? "+" + str + "%" : str + "%";
                    }
                    else
                    {
                        str = str + "%";
                    }
                }
                if (def.Color == FieldValueColor.FGPlusMinus && fieldData.IsBad == false)
                {
                    foregroundKey = FieldColorKeyCoverter.ConvertWhenByZero(fieldData.ValueAsDouble());
                }
                ShowText = str;
            }
            else
            {
                ShowText = "--";
            }
        }
        ForegroundKey = foregroundKey;
        Field = field;
        InitFormattedText(oldShowText, oldForegroundKey);
    }

    public override void DrawText(DrawingContext dc, IDDtos IDDtos, FormattedText formattedText, double posX, double posY, double textWidth)
    {
        base.DrawText(dc, IDDtos, formattedText, posX, posY, textWidth);
        // Right alignment uses x = max(posX, posX + MaxTextWidth - textWidth); for example, posX
        // 100, width 80 and text 30 give 150. Center uses half that free space. Left indents 8 px
        // unless the column is under 26 px wide.
        switch (TableHelper.GetAlignment(TableFieldHelper.GetFieldFromIDDtos(IDDtos), IDDtos.Alignment))
        {
            case ColumnAlignment.Center:
                DrawRect = new Rect(Math.Max(posX, posX + (formattedText.MaxTextWidth - textWidth) / 2), posY + 2, formattedText.Width, 15);
                break;
            case ColumnAlignment.Right:
                DrawRect = new Rect(Math.Max(posX, posX + formattedText.MaxTextWidth - textWidth), posY + 2, formattedText.Width, 15);
                break;
            default:
                DrawRect = new Rect(IDDtos.WeldalioWidth < 26 ? posX : posX + 8, posY + 2, formattedText.Width, 15);
                break;
        }
    }

    public bool HitTest(Point mousePoint)
    {
        // Empty text, "--", and markets outside the listed Shanghai, Shenzhen, US and Hong Kong
        // ones hide the tip and report no hit.
        if (string.IsNullOrEmpty(ShowText) || ShowText == "--" || Security.Market.IsOneOf(new Market[] { Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.HongkongStock, Markets.HongkongStockG }) == false)
        {
            TipService.HideTip(DepencyObject, true);
            return false;
        }
        string timestamp = string.Empty;
        bool tracesource_flag = false;
        // Index name, timestamp and trace flag come from whichever field type matches. For any
        // other type, including null, hover_field keeps its previous value and the flag stays
        // false.
        if( Field is IwencaiField iWenCaiField)//Field 为空 表格第一个字段 ==>注意 这个是一个坑  因为我们把table进行了移动 所有field会为空时 就需要特别注意
        {
            SourcePopupHelper.hover_field = iWenCaiField.index_name;
            timestamp = iWenCaiField.timestamp;
            tracesource_flag = iWenCaiField.tracesource_flag;
        }
        else if(Field is TelsatixField telsatixField)
        {
            SourcePopupHelper.hover_field = telsatixField.IndexName;
            timestamp = telsatixField.Timestamp;
            tracesource_flag = telsatixField.tracesource_flag;
        }
        // A popup control with no width is given a 5x5 size before being shown.
        if (SourcePopupHelper.PopCrowserControl.Width <= 0)
        {
            SourcePopupHelper.PopCrowserControl.Width = 5;
            SourcePopupHelper.PopCrowserControl.Height = 5;
        }
        var url = GetUrl(Security, SourcePopupHelper.hover_field, timestamp);//tooltip 中的数据会偏移
        if (SourcePopupHelper.Url != url)
        {
            SourcePopupHelper.Url = url;
        }
        SourcePopupHelper.security = Security;
        // The tip opens right of DrawRect only for traceable fields with the point over the text;
        // the method returns true even when the tip is hidden.
        if (tracesource_flag && DrawRect.Contains(mousePoint))
        {
            TipService.ShowTip(DepencyObject, SourcePopupHelper.PopCrowserControl, DrawRect.X + DrawRect.Width, DrawRect.Y + DrawRect.Height / 2, true);
        }
        else
        {
            TipService.HideTip(DepencyObject, true);
        }
        return true;
    }

    private string GetUrl(Security security, string indexName, string timestamp)
    {
        // The trace address combines the security code, the escaped index name (empty when null),
        // the timestamp, the market's OldID and the web theme key.
        string key = ThemeHelpers.GetWebTheme();
        string market = security.Market.Info.OldID.ToString();

        return string.Format("http://trace.example/trace/stock/index/code/{0}/indexname/{1}/timestamp/{2}/market/{3}/skinname/{4}/", security.Code, Uri.EscapeDataString(indexName ?? string.Empty), timestamp, market, key);
    }
}
