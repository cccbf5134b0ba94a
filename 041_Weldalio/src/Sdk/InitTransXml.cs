using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.IniManager;
using Weldalio.Sdk.StockDataCorrelation;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The block-tree lookups by numeric block id, read from the block_tree.xml that
    /// BlockTreeXmlManager writes (its user copy, else the install copy). BlockTreeXmlManager holds
    /// the same lookups by hex id text (GetBlockAreaByBlockId(id.ToString("X")), ...).
    /// </summary>
    public static class InitTransXml
    {
        private static readonly string UserTreePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\internal\\block_tree.xml");
        private static readonly string InboxTreePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data\\public\\block_tree.xml");

        /// <summary>The user's copy of the tree (BlockTreeXmlManager writes it).</summary>
        public static string BlockTreeXmlFilePath => UserTreePath;

        /// <summary>The install copy of the tree.</summary>
        public static string InboxBlockTreeXmlFilePath => InboxTreePath;
        private static XmlDocument _tree;

        /// <summary>The loaded tree; a missing or unreadable file is tried again on the next call.</summary>
        private static XmlNode Root
        {
            get
            {
                if (_tree?.DocumentElement == null)
                {
                    var doc = new XmlDocument();
                    try
                    {
                        doc.Load(File.Exists(UserTreePath) ? UserTreePath : InboxTreePath);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Quote.LogError(ex.ToString());
                    }
                    _tree = doc;
                }
                return _tree.DocumentElement;
            }
        }

        private static IEnumerable<XmlNode> Nodes(XmlNode node, string name)
        {
            if (node == null) yield break;
            if (node.LocalName.ToUpper().Contains(name.ToUpper())) yield return node;
            foreach (XmlNode child in node.ChildNodes)
                foreach (var found in Nodes(child, name)) yield return found;
        }

        private static Block ToBlock(XmlNode node)
        {
            return new Block(int.Parse(node.Attributes[StaticString.BlockId].InnerText, NumberStyles.HexNumber), node.Attributes[StaticString.DisplayName].InnerText);
        }

        /// <summary>
        /// The sectors under the tree node of this id (the node itself included): the nodes that hold
        /// securities or nothing; grouping nodes are skipped. Empty when the id or the tree is missing.
        /// </summary>
        public static List<Block> GetBlockAreaByBlockId(int blockType)
        {
            try
            {
                var root = Nodes(Root, BlockIniFile.block_tree).FirstOrDefault(q => ToBlock(q).id == blockType);
                return Nodes(root, BlockIniFile.block_tree)
                    .Where(q => q.ChildNodes.Count == 0 || q.ChildNodes[0].LocalName == BlockIniFile.securityNode)
                    .Select(ToBlock).ToList();
            }
            catch (Exception)
            {
                return new List<Block>();
            }
        }

        /// <summary>
        /// The sectors directly under the tree node of this id (not deeper): those that hold
        /// securities or nothing. Empty when the id or the tree is missing.
        /// </summary>
        public static List<Block> GetSecondAreaByBlockId(int blockType)
        {
            try
            {
                var root = Nodes(Root, BlockIniFile.block_tree).FirstOrDefault(q => ToBlock(q).id == blockType);
                return root == null ? new List<Block>() : root.ChildNodes.Cast<XmlNode>()
                    .Where(q => q.LocalName.ToUpper().Contains(BlockIniFile.block_tree.ToUpper()))
                    .Where(q => q.ChildNodes.Count == 0 || q.ChildNodes[0].LocalName == BlockIniFile.securityNode)
                    .Select(ToBlock).ToList();
            }
            catch (Exception)
            {
                return new List<Block>();
            }
        }

        /// <summary>The id of the block of this display name; -100 when the tree lacks it.</summary>
        public static int GetBlockIdByBlockName(string blockName)
        {
            try
            {
                var node = Nodes(Root, BlockIniFile.block_tree).FirstOrDefault(q => q.Attributes[StaticString.DisplayName]?.InnerText == blockName);
                return node == null ? -100 : ToBlock(node).id;
            }
            catch (Exception)
            {
                return -100;
            }
        }

        /// <summary>The tree's display name of the block of this id, "" when the tree lacks it.</summary>
        public static string GetBlockNameByBlockId(int blockId)
        {
            return GetBlockNameByBlockId(new Block(blockId, ""));
        }

        /// <summary>
        /// Whether the block is a subdivision (GetSubdivideBlocks): its tree node sits under a block
        /// node that lists securities of its own, an index's block, not under a grouping node.
        /// </summary>
        public static bool IsSubdivideBlock(Block block)
        {
            try
            {
                var parent = Nodes(Root, BlockIniFile.block_tree).FirstOrDefault(q => ToBlock(q).id == block.id)?.ParentNode;
                return parent != null && parent.LocalName.ToUpper().Contains(BlockIniFile.block_tree.ToUpper())
                    && parent.ChildNodes.Cast<XmlNode>().Any(q => q.LocalName == BlockIniFile.securityNode);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The securities of a subdivision: those its own security nodes list (a subdivision
        /// holds no deeper blocks).
        /// </summary>
        public static List<Security> GetConceptSecurities(Block block)
        {
            try
            {
                var node = Nodes(Root, BlockIniFile.block_tree).FirstOrDefault(q => ToBlock(q).id == block.id);
                return node == null ? new List<Security>() : node.ChildNodes.Cast<XmlNode>()
                    .Where(q => q.LocalName == BlockIniFile.securityNode)
                    .SelectMany(q => q.Attributes[StaticString.SecuritieCodes].InnerText.Split(','))
                    .Select(ParseSecurity).Where(it => it != null).Distinct().ToList();
            }
            catch (Exception)
            {
                return new List<Security>();
            }
        }

        /// <summary>
        /// Every block whose SecurityCode node lists the security as "market:code" (the old numeric
        /// market id when it has one).
        /// </summary>
        public static List<Block> GetAllBlockBySecurityCode(Security security)
        {
            try
            {
                string code = (security.Market.Info.OldID != 0 ? Helpers.GetMarketId(security, security.Market.Info.OldID) : security.Market.ToString()) + ":" + security.Code;
                return Nodes(Root, BlockIniFile.securityNode)
                    .Where(q => q.Attributes[StaticString.SecuritieCodes].InnerText.Contains(code)
                        && q.ParentNode != null && q.ParentNode.LocalName.Contains(BlockIniFile.block_tree))
                    .Select(q => ToBlock(q.ParentNode)).ToList();
            }
            catch (Exception)
            {
                return new List<Block>();
            }
        }

        /// <summary>
        /// The tree's blocks whose display name holds the keyword (case ignored), in the tree's order,
        /// at most limit of them. Empty when the tree is missing.
        /// </summary>
        public static List<Block> SearchBlocksByName(string keyword, int limit)
        {
            try
            {
                return Nodes(Root, BlockIniFile.block_tree).Select(ToBlock)
                    .Where(q => q.name?.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0).Take(limit).ToList();
            }
            catch (Exception)
            {
                return new List<Block>();
            }
        }

        /// <summary>
        /// The blocks directly under the tree node whose id is blockId (its text as the tree writes
        /// it): a block's subdivision. Empty when the id or the tree is missing.
        /// </summary>
        public static List<Block> GetSubdivideBlocks(string blockId)
        {
            try
            {
                var node = Nodes(Root, BlockIniFile.block_tree).FirstOrDefault(q => string.Equals(q.Attributes[StaticString.BlockId]?.InnerText, blockId, StringComparison.OrdinalIgnoreCase));
                return node == null ? new List<Block>() : node.ChildNodes.Cast<XmlNode>()
                    .Where(q => q.LocalName.ToUpper().Contains(BlockIniFile.block_tree.ToUpper()))
                    .Select(ToBlock).ToList();
            }
            catch (Exception)
            {
                return new List<Block>();
            }
        }

        /// <summary>The tree's display name of the block, "" when the tree lacks it.</summary>
        public static string GetBlockNameByBlockId(Block block)
        {
            try
            {
                return Nodes(Root, BlockIniFile.block_tree).FirstOrDefault(q => ToBlock(q).id == block.id)?.Attributes[StaticString.DisplayName].InnerText ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// The securities the tree lists under the block: the "market:code" entries of its security
        /// nodes (the market as its old id; entries of another form are skipped). Empty when the
        /// block or the tree is missing.
        /// </summary>
        public static List<Security> GetSecuritiesByBlockId(Block block)
        {
            try
            {
                var node = Nodes(Root, BlockIniFile.block_tree).FirstOrDefault(q => ToBlock(q).id == block.id);
                return Nodes(node, BlockIniFile.securityNode)
                    .SelectMany(q => q.Attributes[StaticString.SecuritieCodes].InnerText.Split(','))
                    .Select(ParseSecurity).Where(it => it != null).Distinct().ToList();
            }
            catch (Exception)
            {
                return new List<Security>();
            }
        }

        /// <summary>
        /// The securities of a block given by its id (a decimal number) or by its display name; a
        /// given good block is used as it is.
        /// </summary>
        public static System.Threading.Tasks.Task<IEnumerable<Security>> GetSecurity(Block block, string blockNameOrBlockId)
        {
            if (block != null && !block.IsBad)
                return System.Threading.Tasks.Task.FromResult<IEnumerable<Security>>(GetSecuritiesByBlockId(block));
            List<Security> securities;
            if (int.TryParse(blockNameOrBlockId, out int id))
            {
                securities = GetSecuritiesByBlockId(new Block(id, ""));
            }
            else
            {
                var node = Nodes(Root, BlockIniFile.block_tree).FirstOrDefault(q => q.Attributes[StaticString.DisplayName]?.InnerText == blockNameOrBlockId);
                securities = node == null ? new List<Security>() : GetSecuritiesByBlockId(ToBlock(node));
            }
            return System.Threading.Tasks.Task.FromResult<IEnumerable<Security>>(securities);
        }

        private static Security ParseSecurity(string entry)
        {
            var pair = entry.Split(':');
            if (pair.Length != 2 || pair[0].Contains("(") || !int.TryParse(pair[0], out int marketId))
                return null;
            // Market ids may be written as signed bytes: -1 is 255.
            if (marketId < 0) marketId += 256;
            var market = Market.ParseFromOldID((short)marketId);
            return Market.IsNullOrBad(market) ? null : new Security(market, new Code(pair[1]));
        }
    }
}
