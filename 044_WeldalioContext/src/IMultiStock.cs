/*
 * Opens a multi-stock view from a block, a list of securities, one security, a row and a column.
 */
using System.Collections.Generic;
using Block = Weldalio.Core.Block;
using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    /// <summary>
    /// 提供双/多屏客户端
    /// </summary>
    public interface IMultiStock : IWeldalioInterface
    {
        void OpenMutiStock(Block block, List<Security> securities, Security security, int row, int col);
    }
}
