/*
 * Provides text helpers for table drawing. One shared default-font typeface is used for all
 * formatted text, and Auto column alignment is resolved from the field's kind.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Weldalio.Table.BaseModel;
using Weldalio.DataModel.Business;
using static Weldalio.UI.Theme;
using Weldalio.Core;
using Weldalio.Sdk.Datas.Telsatix;

namespace Weldalio.Table
{
    internal class TableHelper
    {
        public static readonly Typeface tf = new Typeface(Weldalio.UI.Theme.Fonts.DefaultFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        /// <summary>
        /// 如果用户的设置是Unknow，则需要处理一下对齐方式；否则直接使用用户的设置
        /// </summary>
        public static ColumnAlignment GetAlignment(Weldalio.Core.Field field, ColumnAlignment alignment)
        {
            if (alignment == ColumnAlignment.Auto)
            {
                if (field.IsBelongsToWenCai())
                {
                    string value = field.GetTelsatixValueType();
                    // For WenCai fields, only a Telsatix value type of STR, in any letter case,
                    // aligns left; an empty or other type aligns right.
                    if (!string.IsNullOrEmpty(value) && value.ToUpper() == "STR") return ColumnAlignment.Left;
                    return ColumnAlignment.Right;
                }
                else
                {
                    // Other fields align left only for reason, full code, security name, LKYY and
                    // industry; every other field aligns right.
                    if (field.Equals(QuoteFields.REASON) || field.Equals(QuoteFields.full_code) || field.Equals(QuoteFields.security_name)
                        || field.Equals(QuoteFields.LKYY) || field.Equals(QuoteFields.industry))
                        return ColumnAlignment.Left;
                    return ColumnAlignment.Right;
                }
            }
            else
            {
                return alignment;
            }
        }
        public static FormattedText GetFormattedText(string text, Brush brush, double size)
        {
            // Text is shaped with the current culture, left to right, using the shared typeface at
            // the given size.
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, tf, size, brush);
        }
    }
}
