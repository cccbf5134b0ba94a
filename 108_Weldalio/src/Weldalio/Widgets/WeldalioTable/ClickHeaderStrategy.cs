/*
 * Sets the table's sort field and order when a header is clicked, and skips headers that may not
 * sort. The clicked item becomes a Field and is checked against the unsupported list and the
 * TelsaTix block rule. It then either flips the current order or becomes the new sort field in
 * descending order, and the view scrolls back to the top.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Table.BaseModel;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// 点击表头事件
    /// 点击表头排序的时候触发到表格下载数据
    /// </summary>
    public class ClickHeaderStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, WeldalioTableWidget weldalioTable)
        {
            var headerTabField = TableFieldHelper.GetFieldFromIDDtos(args.Args1 as IDDtos);

            //禁止心选、序号、点卖点买列点击触发排序
            if (weldalioTable.Bussiness.ListUnSupportClickHeaderFieldID.Contains(headerTabField))
            {
                return true;
            }

            //只有自选股板块支持按伏曜字段排序
            if (headerTabField.IsBelongsToTelsaTix() && weldalioTable.Block != Blocks.my_favourite)
            {
                // TelsaTix fields can only be sorted on the my_favourite block.
                return true;
            }

            //排序字段等于点击的方案，方向反转，通常来说应该是递减
            if (weldalioTable.Bussiness.SortField.Equals(headerTabField))
            {
                // Repeated clicks alternate DESC, ASC, DESC; any order other than DESC turns into
                // DESC.
                weldalioTable.Bussiness.SortOrder = weldalioTable.Bussiness.SortOrder == SortOrder.DESC ? SortOrder.ASC : SortOrder.DESC;
            }
            else
            {
                weldalioTable.Bussiness.SortField = headerTabField;
                //排序默认都是递减
                weldalioTable.Bussiness.SortOrder = SortOrder.DESC;
            }

            weldalioTable.IsResetSelectOnDataReturn = true;
            // Read before the scrollbar moves to the top, so it reflects the first row shown when
            // the header was clicked.
            bool isMoreData = (weldalioTable.RowBeginIndex == 0) ? false : true;
            weldalioTable.SetVScrollbarValue(0);
            // 请求第一条数据就不重新请求了，因为在Requst中自动已经请求
            return isMoreData;
        }
    }
}
