using System;

namespace Weldalio.Core
{
    /// <summary>
    /// Flag values are powers of two so block ids combine with bitwise OR; None means no block is
    /// excluded.
    /// </summary>
    [Flags]
    public enum ExcludeBlockIds
    {
        None = 0,
        BlockOne = 1,
        BlockTwo = 2,
        BlockThree = 4,
        EFFD = 8,

        // No block excluded, under the names other callers give it.
        none = None,
        NONE = None,
        no = None,
        // The security grid's exclusions (ChiNext, STAR, ST and STAR, long options).
        NotCyb = 16,
        NotKcb = 32,
        ExcludeSTAndStar = 64,
        EXCLUDE_BLOCK_LONGOPT = 128,
    }
}
