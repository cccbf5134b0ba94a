/*
 * Adds either one security or a list of securities to the user's own stock list.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 添加我的自选的辅助类
    /// </summary>
    public interface ISelfStockHelper : IWeldalioInterface
    {
        void AddSecurity(Security code);
        void AddSecurity(List<Security> codes);
    }
}
