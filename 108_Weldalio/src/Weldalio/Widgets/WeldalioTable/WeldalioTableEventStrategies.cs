/*
 * Two table event handlers that delegate to the table: one marks the security name column for
 * replotting, and the other passes the security in Args1 to CastSecurityChange. Both return true.
 */
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Widgets.WeldalioTable
{
    // 在这个文件里创建各个事件的策略类

    /// <summary>
    /// 更新证券名称事件
    /// </summary>
    public class ReplotSecurityColumnStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, WeldalioTableWidget weldalioTable)
        {
            weldalioTable.TableData.AddReplotColumnByField(QuoteFields.security_name);
            return true;
        }
    }

    /// <summary>
    /// 改变选中的证券事件
    /// </summary>
    public class SelectChangedStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, WeldalioTableWidget weldalioTable)
        {
            // If Args1 is not a Security, null is passed on.
            var security = args.Args1 as Core.Security;
            weldalioTable.CastSecurityChange(security);
            return true;
        }
    }
}
