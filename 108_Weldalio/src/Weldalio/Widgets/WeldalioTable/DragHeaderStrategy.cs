/*
 * Reorders columns after a header drag. The item in Args1 is moved behind the one in Args2 in the
 * business header list. The list is then saved as the board's scheme, the field-to-header
 * dictionary is rebuilt and the view gets the new column info. It returns false on every path.
 */
using Weldalio.Sdk;
using Weldalio.Table.BaseModel;
using Weldalio.Widgets.WeldalioTable;
using System.Collections.Generic;
using Weldalio.Table;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// 拖拽表头事件
    /// 表头拖动后调整列之前的顺序
    /// </summary>
    public class DragHeaderStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
        {
            List<IDDtos> listAllHeaders = weldalioTable.Bussiness.ListAllHeaderItems;
            //触发拖动的列
            if (args.Args1 != null && args.Args2 != null)
            {
                IDDtos iddtoSrc = args.Args1 as IDDtos;
                IDDtos iddtoAfter = args.Args2 as IDDtos;
                //第一个header就是序号，不能拖动到序号前面
                if (iddtoAfter.ID == 0)
                {
                    // Shows a modal tip and stops before any reordering or saving.
                    HeadSchemeManager.ShowColumnChangeTip();
                    return false;
                }
                else if (iddtoSrc.ID == iddtoAfter.ID)
                {
                    return false;
                }
                //调整列字段顺序
                HeadSchemeManager.ModifyHeadItems(listAllHeaders, iddtoSrc, iddtoAfter);
            }
            // When either argument is null, the list is saved and redrawn without being reordered.
            weldalioTable.Bussiness.HeadSchemeService.UpdateSchemeOrder(weldalioTable.Bussiness.GridIdentity, listAllHeaders);
            weldalioTable.HeadSchemeManager.InitDicitionary(listAllHeaders);
            weldalioTable.TableView.SetColumnsInfo(listAllHeaders);
            return false;
        }
    }
}
