/*
 * Fills a Telsatix cell's text and foreground key on each reset. With a handler it uses the base
 * converters. Without one it reads the value straight from fieldsData, formats it by the field's
 * own data type and colors it through GetTelsatixColorKey. Field is assigned only after the text
 * and color have been set, in both paths.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Table.BaseModel;
using Weldalio.Sdk.Datas.Telsatix;
using Weldalio.UI;

namespace Weldalio.Table
{
    /// <summary>
    /// Cell for a TelsatixField value; it uses the cell handler when one is set and otherwise formats
    /// the raw value itself.
    /// </summary>
    public class TelsaTixCellData : CellDataBase
    {
       
        public TelsaTixCellData(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def, CellDataStyle cellDataStyle, ICellDataHandler cellDataHandler)
        {
            this.CellDataHandler = cellDataHandler;
            this.Security = security;
            this.FontSize = cellDataStyle.FontSize;
            this.ResetCellData(field, fieldsData, def);
        }
       
        public override void ResetCellData(Field field, IDictionary<Field, object> fieldsData, IDDtos def)
        {
            ResetMetaData();
            var oldText = this.ShowText;
            var oldForegroundKey = this.ForegroundKey;
            if (CellDataHandler != null)
            {
                this.ShowText = GetConvertedText(Security, field, fieldsData, def);
                this.ForegroundKey = GetConvertedColor(Security, field, fieldsData, def);
            }
            else
            {
                var telsatixField = field as TelsatixField;
                // A missing field or value gives "--", and its color comes from GetTelsatixColorKey
                // with a null value.
                if (telsatixField != null && fieldsData != null && fieldsData.ContainsKey(field))
                {

                    var value = fieldsData[field];
                    // The field's type code is mapped to a FieldDataType, and the converter is
                    // passed a null field, so the value is formatted by that type alone.
                    var fieldDataType = FieldTypeConvert.GetTelsatixDataType(telsatixField.type);
                    ShowText = TableServiceProvider.Instance.TextConvert.Convert(fieldDataType, value, (Field)null);
                    ForegroundKey = GetTelsatixColorKey(telsatixField, value);
                }
                else
                {
                    ShowText = "--";
                    ForegroundKey = GetTelsatixColorKey(telsatixField, null);
                }
            }

            this.Field = field;
        }

        string GetTelsatixColorKey(TelsatixField telsatixField, object fieldValue)
        {
            // Only fields with the 16 flag set in Option get value-based colors; other fields, and
            // a null field, use the plain data value brush.
            if (telsatixField == null || (telsatixField.Option & 16) != 16)
            {
                return BrushKeys.DataFieldValue;
            }
            // Under that flag, a missing value is drawn gray.
            if (fieldValue == null)
            {
                return BrushKeys.Gray8;
            }
            // The raw value is read as a double and passed to ConvertWhenByZero for the key.
            return TableServiceProvider.Instance.ColorKeyConvert.ConvertWhenByZero(new FieldValue(fieldValue).ValueAsDouble());
        }

        
    }
}
