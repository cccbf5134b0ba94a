/*
 * Lets a component be given a collection of Blocks to work on.
 */
using System.Collections.Generic;
using Block = Weldalio.Core.Block;

namespace Weldalio.Context
{
    public interface IBlocksSettable
    {
        ICollection<Block> Blocks { get; set; }
    }
}
