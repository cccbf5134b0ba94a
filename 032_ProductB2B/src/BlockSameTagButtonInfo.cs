/*
 * Plain data holder for a row, column and name, defaulting to zero and empty.
 */
namespace Product.B2B
{
    class BlockSameTagButtonInfo
    {
        internal int Row = 0;

        internal int Col = 0;

        internal string Name = string.Empty;
    }
}
