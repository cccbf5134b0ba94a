using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// One field of a K-line (candle) row as the candle tables and bars show it (108's contribution table,
    /// 002's and 089's multi-period bars): its text and the brush key of its foreground. The callers read the
    /// pair as (text, brush key). The amount and the volume in the
    /// quote cells' unit forms (QFWYe: 万/亿; QFWVol: lots), every other field at the security's code decimals
    /// (QFWSimpleRaisePercent); a field the row lacks shows "--". The colour is the
    /// candle row's fixed column colour (FieldColorKeyCoverter's row form: open and low falling, close and high
    /// rising, the rest unchanged).
    /// </summary>
    public static partial class CandleDataConverter
    {
        public static KeyValuePair<string, string> GetDisplayTextAndForegroundKey(Security security, Field field, Dictionary<Field, object> row)
        {
            var format = field.FieldID == QuoteFields.transaction_amount.FieldID ? FieldValueFormat.QFWYe
                : field.FieldID == QuoteFields.transaction_volume.FieldID ? FieldValueFormat.QFWVol
                : FieldValueFormat.QFWSimpleRaisePercent;
            string text = FieldTextConverter.Convert(security, field, row, format);
            return new KeyValuePair<string, string>(text, FieldColorKeyCoverter.Convert(field, row));
        }
    }
}
