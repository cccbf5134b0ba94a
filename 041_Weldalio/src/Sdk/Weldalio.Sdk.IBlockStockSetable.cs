/*
 * Settable slot for the IBlockStockChangeSetable block membership manager.
 */
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public interface IBlockStockSetable
    {
        IBlockStockChangeSetable BlockManager
        {
            set;
            get;
        }
    }
}
