/*
 * Block membership contract: test one security, or add or delete a list; each returns a bool.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface IBlockStockChangeSetable
    {
        bool IsInBlock(Block blockid, Security security);
        bool AddSecurityToBlock(Block blockid, List<Security> codes);
        bool DelBlock(Block blockid, List<Security> codes);
    }
}
