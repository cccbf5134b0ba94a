/*
 * After a column width change, takes the header list from the table view and makes it the business
 * header list. It then saves, rebuilds the field dictionary and redraws in the same order as the
 * drag handler, and always returns false.
 */
using Weldalio.Table.BaseModel;
using System.Collections.Generic;
using Weldalio.Table;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// 更新列宽事件
    /// 从表格视图同步表头后保存方案
    /// </summary>
    public class UpdateColumnWidthStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
        {
            List<IDDtos> listAllHeaders = weldalioTable.TableView.ListAllHeaderItems;
            weldalioTable.Bussiness.ListAllHeaderItems = listAllHeaders;
            weldalioTable.Bussiness.HeadSchemeService.UpdateSchemeOrder(weldalioTable.Bussiness.GridIdentity, listAllHeaders);
            weldalioTable.HeadSchemeManager.InitDicitionary(listAllHeaders);
            weldalioTable.TableView.SetColumnsInfo(listAllHeaders);
            return false;
        }
    }
}
