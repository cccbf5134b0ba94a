/*
 * Resolves a column's alignment when none is set: WenCai fields align by their value type, and
 * other fields by a fixed list.
 */
using System;
using System.Windows;
using Weldalio.Table.BaseModel;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Datas.Telsatix;
using Weldalio.Table;

namespace Weldalio.Widgets.WeldalioTable
{
    public class TableHelper
    {
		public static ColumnAlignment GetAlignment(Field field, ColumnAlignment alignment)
		{
            // Explicit alignments pass through unchanged. For WenCai fields, a type of "STR" in
            // any case aligns left, and anything else, including an empty type, aligns right.
            // Otherwise only REASON, full_code, security_name, LKYY and industry align left.
            if (alignment == ColumnAlignment.none)
			{
                if (FieldExtensions.IsBelongsToWenCai(field))
				{
                    string fieldtype = TelsatixExtention.GetTelsatixValueType(field);
                    if (!string.IsNullOrEmpty(fieldtype) && fieldtype.ToUpper() == "STR")
					{
                        return ColumnAlignment.Left;
					}
					else
					{
                        return ColumnAlignment.Right;
                    }                  
				}
				else
				{
					if(field.Equals(QuoteFields.REASON) || field.Equals(QuoteFields.full_code) || field.Equals(QuoteFields.security_name) || field.Equals(QuoteFields.LKYY) || field.Equals(QuoteFields.industry))
					{
                        return ColumnAlignment.Left;
                    }
					
                    return ColumnAlignment.Right;
                }
                
            }
            return alignment;
		}
    }
}
