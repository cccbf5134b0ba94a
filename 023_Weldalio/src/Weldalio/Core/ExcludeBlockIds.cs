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
    }
}
