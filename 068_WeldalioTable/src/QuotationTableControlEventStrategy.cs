/*
 * Table event handlers that each return a bool to their caller. Header clicks update the business
 * sort field and order, reset the scroll position or flag a data request, and log the user action.
 * The other two handlers queue a redraw of the security name column or pass on the newly selected
 * security.
 */
using System;
using System.Linq;
using System.Windows;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Measurablity;

namespace Weldalio.Table
{
    internal class ClickHeaderStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
        {
            // Returns true without changing anything when header clicks are disabled, the business
            // rejects the field, the field is listed as unsortable, or an IsBelongsToTelsaTix
            // field is clicked outside the my_favourite block.
            if (!weldalioTable.IsCanClickHeader)
            {
                return true;
            }

            Field field = TableFieldHelper.GetFieldFromIDDtos(args.Args1 as Weldalio.Table.BaseModel.IDDtos);
            if (!weldalioTable.Bussiness.IsCanClickHeader(field) || weldalioTable.NotSupportSortFields.Contains(field))
            {
                return true;
            }

            if (field.IsBelongsToTelsaTix() && weldalioTable.Bussiness.Block != Weldalio.DataModel.Business.Blocks.my_favourite)
            {
                return true;
            }

            string content = "";
            // 设置排序字段和排序方式
            if (weldalioTable.Bussiness.SortField.Equals(field))
            {
                // Clicking the current sort column flips its order: Desc becomes Asc and any other
                // value becomes Desc. A newly chosen column starts at Desc.
                weldalioTable.Bussiness.SortOrder =
                    weldalioTable.Bussiness.SortOrder == SortOrder.Desc? SortOrder.Asc: SortOrder.Desc;

                content = string.Format("调整排序列{0}方向为{1}", field.FieldUniqueID, weldalioTable.Bussiness.SortOrder);
            }
            else
            {
                weldalioTable.Bussiness.SortField = field;
                weldalioTable.Bussiness.SortOrder = SortOrder.Desc;
                content = string.Format("切换到新的排序列{0} {1}", field.FieldUniqueID, weldalioTable.Bussiness.SortOrder);
            }

            // performDataQuote starts true only when the first visible row is 0. If the business
            // allows a reset, the selection is flagged for reset on data return and the scrollbar
            // moves to 0; otherwise performDataQuote is forced to true. The method returns false
            // exactly when it is true.
            bool performDataQuote = (weldalioTable.RowBeginIndex == 0);
            // 重置滚动条的位置
            if (weldalioTable.Bussiness.IsCanResetFirstWhenClickHeader())
            {
                weldalioTable.IsResetSelectOnDataReturn = true;
                weldalioTable.SetVScrollbarValue(0);
            }
            else
            {
                performDataQuote = true;
            }

            weldalioTable.Bussiness.HandleDragRowAble();

            TableServiceProvider.Instance.WeldalioContext?.GetInterface<IClientContextManager>()?.OnUserActionPush(content, weldalioTable);
            return !performDataQuote;
        }
    }

    internal class ReplotSecurityColumnStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
        {
            // 重新绘制证券名称列
            ((ITableDataInterface)weldalioTable.TableData).AddReplotColumnByField(QuoteFields.security_name);
            return true;
        }
    }

    internal class SelectChangedStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
        {
            Security? selectSecurity = args.Args1 as Security;
            weldalioTable.CastSecurityChange(selectSecurity);
            return true;
        }
    }
}
