/*
 * Merges the quotation table's style, interaction, configuration, data and security interfaces
 * into one controller contract, and adds appearance settings.
 */
using Weldalio.Context;
using Weldalio.UI;

namespace Weldalio.Table
{
    /// <summary>
    /// 行情表控制器接口
    /// </summary>
    public interface IQuotationTableController : IQuotationTable,
        IQuotationTableStyle,
        IWeekEventLanguage, 
        IQuotationTableInteraction,
        IQuotationTableConfiguration,
        ISecuritySettable,
        IQuotationTableData
    {
         /// <summary>
         /// Brushes are given as string resource keys, not brush objects.
         /// </summary>
         string BackGroundBrushKey { get; set; }
         string HeaderBackgroundBrushKey { get; set; }
         string BorderBrushKey { get; set; }
         double BorderThickness { get; set; }
         int CellModel { get; set; }
    }
}
