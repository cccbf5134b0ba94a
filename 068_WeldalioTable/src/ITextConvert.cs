using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Table.BaseModel;

namespace Weldalio.Table
{
    /// <summary>
    /// Turns field values into the texts the table shows.
    /// </summary>
    public interface ITextConvert
    {
        /// <summary>
        /// The text of one field of a security, formatted as its header column asks.
        /// </summary>
        string Convert(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def);

        string Convert(FieldDataType type, object value, Field defaultField = null);

        /// <summary>
        /// A number with thousands grouping and the given decimals.
        /// </summary>
        string GetQFWNumber(double value, int decim);

        /// <summary>
        /// The ten-thousand unit suffix of the current language.
        /// </summary>
        string GetWan();

        /// <summary>
        /// The hundred-million unit suffix of the current language.
        /// </summary>
        string GetYi();

        /// <summary>
        /// The background brush keys a field's value calls for, if any.
        /// </summary>
        List<string> IsChangeBackGroud(Security security, Field field, IDictionary<Field, object> fieldsData);

        bool IsLimitUpOrLimitDown(Security security, double value, double upperlim, double lowerlim);
    }

    /// <summary>
    /// Picks the brush keys of the table's texts.
    /// </summary>
    public interface IColorKeyConvert
    {
        /// <summary>
        /// The brush key of one field of a security, by its header column's colour rule.
        /// </summary>
        string GetBrushKey(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def);

        /// <summary>
        /// The rise, fall or unchanged brush key of a value compared with zero.
        /// </summary>
        string ConvertWhenByZero(double value);

        /// <summary>
        /// The brush key of a security's name or code.
        /// </summary>
        string GetSecurityColorKey(Security security, bool isSelected);

        /// <summary>
        /// The name of the current theme as the web pages take it.
        /// </summary>
        string GetWebTheme();
    }
}

namespace Weldalio.Table
{
    /// <summary>
    /// The rise and fall colours of a colour converter: the keys it gives a value above and below
    /// zero, and the theme's brushes under them (the optimized renderer's flash backgrounds).
    /// </summary>
    public static class ColorKeyConvertExtensions
    {
        public static string GetRiseBrushKey(this IColorKeyConvert convert) => convert.ConvertWhenByZero(1);

        public static string GetFallBrushKey(this IColorKeyConvert convert) => convert.ConvertWhenByZero(-1);

        public static System.Windows.Media.Brush GetRiseBrush(this IColorKeyConvert convert) =>
            Core.Rendering.SafeWpfResource.GetThemeBrush(convert.GetRiseBrushKey());

        public static System.Windows.Media.Brush GetFallBrush(this IColorKeyConvert convert) =>
            Core.Rendering.SafeWpfResource.GetThemeBrush(convert.GetFallBrushKey());
    }
}
