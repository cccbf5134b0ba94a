/*
 * Announces which blocks have focus and keeps the current focused set readable.
 */
using System;
using System.Collections.Generic;
using Block = Weldalio.Core.Block;

namespace Weldalio.Context
{
    public interface IBlockFocusChanged
    {
        event Action<IReadOnlyCollection<Block>> BlockFocusChanged;
        IReadOnlyCollection<Block> FocusedBlocks { get; }
    }
}
