/*
 * Reads the block-list download whose stocks arrive as objects, not text, and turns it into a
 * BlockList. The response exposes BlockList lazily: the first read runs ParseToBlockList on data,
 * and later reads reuse the result. Parsing walks the groups text for block order and names, looks
 * up each id among the group entries, and builds a VersionBlock. Its securities carry optional
 * add-price and add-time fields.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace Product.B2B
{
    public class SelfBlockV3DownloadRespondWithField
    {
        public int flag { set; get; }

        public string msg { set; get; }

        public FieldData data { set; get; }

        private BlockList _BlockList;

        /// <summary>
        /// Parsed on the first read and cached; data must be set before then.
        /// </summary>
        public BlockList BlockList
        {
            get
            {
                if (_BlockList == null)
                {
                    _BlockList = SelfBlockV3DownloadExtensions.ParseToBlockList(data);
                }
                return _BlockList;
            }
        }
    }

    public class FieldData
    {
        //最新分组Version版本号
        public long version { set; get; }
 
        //分组列表
        public string groups { set; get; }
        //用于存储个股数据 与BlockListData不同的地方
        public FieldGroup[] group { set; get; }
    }

    /// <summary>
    /// One block's stock version, stocks and id, matched to the groups text by groupId.
    /// </summary>
    public class FieldGroup
    {
        public long version { set; get; }

        public Stock[] stocks { set; get; }

        public int groupId { set; get; }

    }
    public class Stock
    {
        //自选股代码: SZ000001 
        public string sc { set; get; }

        //所属市场 0:沪市A股; 1:深市A股[ 0:SH; 1:SZ; 2:CFFEX; 3:DCE; 4:CZCE; 5:SHFE; 6:INE; 137:沪市指数; 138:深市指数; 156:香港; 157:美国; 192:基金; 193:全球指数; 194:fco; 223:债券; 239:quamevik;
        public string mk { set; get; }

        //加自选价格
        public string p { set; get; }

        //添加时间
        public string t { set; get; }
    }

    public static class SelfBlockV3DownloadExtensions
    {
        public static BlockList ParseToBlockList(this FieldData blockListData)
        {
            var result = new BlockList();

            // Result order follows the groups text; ids with no matching group entry are dropped,
            // and duplicate ids in group resolve to the first match.
            foreach (var block in blockListData.TransToBlockIdNameList())
            {
                var fieldGroup = blockListData.group.FirstOrDefault(b => b.groupId == block.BlockId);

                if (fieldGroup != null)
                {
                    var versionBlock = fieldGroup.TransToVersionBlock();
                    versionBlock.BlockName = block.BlockName;
                    result.Blocks.Add(versionBlock);
                }
            }
            result.BlocksVersion = blockListData.version;
            return result;
        }

        private class BriefBlock
        {
            public int BlockId { set; get; }
            public string BlockName { set; get; }
        }

        /// <summary>
        /// Same "id,name|id,name" rule as for BlockListData: entries without exactly two
        /// comma-separated parts are logged and skipped, non-integer ids are skipped silently, and
        /// null text gives an empty list.
        /// </summary>
        private static List<BriefBlock> TransToBlockIdNameList(this FieldData blockListData)
        {
            var result = new List<BriefBlock>();

            var transitionArr = blockListData.groups?.Split('|');

            if (transitionArr == null)
                return result;

            foreach (var blockText in transitionArr)
            {
                string[] blockArr = blockText.Split(',');

                if (blockArr.Length != 2)
                {
                    Logger.Error("groups格式有误", true);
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

        private static VersionBlock TransToVersionBlock(this FieldGroup blockData)
        {
            var result = new VersionBlock();
            // Null stocks give a block with no securities that still has its id and version.
            if (blockData.stocks != null)
            {
                foreach (var stock in blockData.stocks)
                {
                    // The market text goes through the explicit conversion to Market, together
                    // with the code.
                    var security = new UserSecurity((Market)stock.mk, stock.sc);

                    // Price and time become fields only when non-blank, so a stock with neither
                    // carries no extra fields.
                    if (!string.IsNullOrWhiteSpace(stock.p))
                    {
                        security.UserSecurityFields.Add(new UserSecurityAddPrice() { FieldValue = stock.p });
                    }

                    if (!string.IsNullOrWhiteSpace(stock.t))
                    {
                        security.UserSecurityFields.Add(new UserSecurityAddTime() { FieldValue = stock.t });
                    }
                    result.Securities.Add(security);
                }
            }
            result.BlockId = blockData.groupId;
            result.StockVersion = blockData.version;

            return result;
        }
    }
}
