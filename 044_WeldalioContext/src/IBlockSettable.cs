/*
 * Lets a component be given a single Block to work on.
 */
using Block = Weldalio.Core.Block;

namespace Weldalio.Context
{
    public interface IBlockSettable
    {
        Block Block { get; set; }
    }
}
