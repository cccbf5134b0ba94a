/*
 * Turns a downloaded BlockListData into a BlockList. The BlockIdNameText string gives the order
 * and names of the blocks, and DetailedBlocks gives each block's stocks and version. A block
 * appears in the result only when its id is found in both.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace Product.B2B
{
    public static class BlockListDataExtensions
    {
        public static BlockList ParseToBlockList(this BlockListData blockListData)
        {
            var result = new BlockList();

            foreach (var block in blockListData.TransToBlockIdNameList())
            {
                // If several detailed blocks share the id, the first one wins; listed ids with no
                // detail are dropped.
                var detailedBlock = blockListData.DetailedBlocks.FirstOrDefault(b => b.BlockId == block.BlockId);

                if (detailedBlock != null)
                {
                    var versionBlock = detailedBlock.TransToVersionBlock();
                    versionBlock.BlockName = block.BlockName;
                    result.Blocks.Add(versionBlock);
                }
            }
            // The list-level version is copied however many blocks matched.
            result.BlocksVersion = blockListData.BlocksVersion;
            return result;
        }

        private class BriefBlock
        {
            public int BlockId { set; get; }
            public string BlockName { set; get; }
        }

        /// <summary>
        /// Parses text of the form "id,name|id,name". For "1,A|x,B|3", "1,A" gives block 1 named A,
        /// "x,B" is skipped silently because x is not an integer, and "3" is logged and skipped
        /// because it does not have two parts. A name that contains a comma also fails the two-part
        /// check.
        /// </summary>
        private static List<BriefBlock> TransToBlockIdNameList(this BlockListData blockListData)
        {
            var result = new List<BriefBlock>();

            // Null text gives an empty list, and so an empty result.
            var transitionArr = blockListData.BlockIdNameText?.Split('|');

            if (transitionArr == null)
                return result;

            foreach (var blockText in transitionArr)
            {
                string[] blockArr = blockText.Split(',');

                if (blockArr.Length != 2)
                {
                    Logger.Error("BlockIdNameText格式有误", true);
                    continue;
                }

                if (int.TryParse(blockArr[0], out int blockId))
                {
                    var blockName = blockArr[1];
                    result.Add(new BriefBlock { BlockId = blockId, BlockName = blockName });
                }
            }
            return result;
        }

        private static VersionBlock TransToVersionBlock(this BlockData blockData)
        {
            // Stocks are parsed from the text field by ProtocolV3Helper; the caller fills in
            // BlockName.
            var result = new VersionBlock
            {
                Securities = ProtocolV3Helper.ParseToSecurities(blockData.DetailedStocks),
                BlockId = blockData.BlockId,
                StockVersion = blockData.StockVersion
            };
            return result;
        }
    }
}
