/*
 * Looks up blocks by integer id: whether one exists, the list of ids, a block's name and its
 * securities.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    public interface IBlockStockFunc : IWeldalioInterface
    {
        bool IsBlockExsis(int id);

        List<int> GetBlockList();

        string GetBlockName(int id);

        List<Security> GetSecuritysFormBlock(int id);
    }
}
