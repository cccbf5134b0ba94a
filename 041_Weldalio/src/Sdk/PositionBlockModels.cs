using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The block layout that PositionBlockManager saves and reads (PositionBlock.xml): the grid's
    /// columns and rows and the block shown at each position.
    /// </summary>
    public class PositionBlockModel
    {
        public PositionBlockColRow PositionColRow { get; set; }
    }

    public class PositionBlockColRow
    {
        public int Col { get; set; }

        public int Row { get; set; }

        public List<PositionBlockPositionIndex> PositionIndices { get; set; } = new List<PositionBlockPositionIndex>();
    }

    public class PositionBlockPositionIndex
    {
        public int Index { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// The futures layout's colours that PositionBlockManager saves and reads (FuturePositionColor.xml):
    /// the grid's columns and rows and the brush key at each position.
    /// </summary>
    public class FuturesPositionColorModel
    {
        public PositionColRow PositionColRow { get; set; }
    }

    public class PositionColRow
    {
        public int Col { get; set; }

        public int Row { get; set; }

        public List<PositionIndex> PositionIndexes { get; set; } = new List<PositionIndex>();
    }

    public class PositionIndex
    {
        public int Index { get; set; }

        public string BrushKey { get; set; }
    }
}
