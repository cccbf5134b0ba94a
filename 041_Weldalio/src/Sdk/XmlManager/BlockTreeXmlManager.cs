/*
 * Builds and queries a cached XML tree of blocks and the security codes each block holds.
 * StartInitBlockTree loads the stored tree and fills the Blocks lists from it. It then downloads a
 * zip of INI files, unpacks them and has InitAndSaveBlockTree turn them into a new XML document
 * saved to BlockTreeXmlFilePath, and reloads and refills from that file. LoadBlockXmlByFilePath
 * fills the static node lists (_tempBlockTreeNode, _tempSecurityNode), and most lookups read those
 * lists instead of walking the document. The build step itself shares the static XPath string and
 * the depth and path maps between its recursive helpers.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Weldalio.Sdk.IniManager;
using Weldalio.Sdk.StockDataCorrelation;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockDataCorrelation.Enum;

namespace Weldalio.Sdk.XmlManager
{
    /// <summary>
    /// All state is static and shared by every caller with no locking, so the build, load and
    /// lookup methods must not run at the same time.
    /// </summary>
    public static class BlockTreeXmlManager
    {
        /// <summary>
        /// Every path hangs off the application base directory. The stored tree is loaded here only
        /// when the user copy exists; otherwise the node lists stay empty until
        /// InitTempBlockTreeXml falls back to the copy in the install directory.
        /// </summary>
        static BlockTreeXmlManager()
        {
            _notesXml = new XmlDocument();
            BlockTreeXmlFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\internal\\block_tree.xml");
            InboxBlockTreeXmlFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data\\public\\block_tree.xml");
            StockUnzipDirectoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\internal\\Stock");
            StockZipFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\internal\\Stock.zip");
            if (File.Exists(BlockTreeXmlFilePath))
            {
                LoadBlockXmlByFilePath(BlockTreeXmlFilePath);
            }
        }

        /// <summary>
        /// Holds the loaded or freshly built document. InitAndSaveBlockTree swaps in a new
        /// instance, so node lists taken from the old one point at stale nodes until the file is
        /// loaded again.
        /// </summary>
        private static XmlDocument _notesXml;
        /// <summary>
        /// 需要读取的文件名
        /// </summary>
        private static List<string> _effectiveFileList = new List<string> { BlockIniFile.block_content_bond,
             BlockIniFile.block_content_bond_stock_link,
            BlockIniFile.block_content_conception,
            BlockIniFile.block_content_every_day,
            BlockIniFile.block_content_fs,
            BlockIniFile.block_content_hk,
            BlockIniFile.block_content_hk_industry,
            BlockIniFile.block_content_industry,
            BlockIniFile.block_content_industry3,
            BlockIniFile.block_content_mg,
            BlockIniFile.block_content_mg_industry,
            BlockIniFile.block_content_other,
            BlockIniFile.block_content_region,
            BlockIniFile.block_content_util,
            BlockIniFile.block_content_zr,
            BlockIniFile.block_content_mg_etf,
            BlockIniFile.block_tree};
        /// <summary>
        /// 界面查询用到的路径
        /// </summary>
        private static string XPath { get; set; }
        //找到要查询的xmlNode
        private static List<XmlNode> _tempXmlNode = new List<XmlNode>();
        //存储内部的blockTree等节点
        private static List<XmlNode> _tempBlockTreeNode = new List<XmlNode>();
        //所有的security节点
        private static List<XmlNode> _tempSecurityNode = new List<XmlNode>();
        /// <summary>
        /// Parsed INI content keyed by file name without extension. Entries are overwritten but
        /// never cleared, so a file missing from a later download keeps its data from an earlier
        /// one.
        /// </summary>
        private static Dictionary<string, IniDictionary> _dicList = new Dictionary<string, IniDictionary>();
        /// <summary>
        /// 根据blockid转化成对应的secutyCode及新的（市场id+code）
        /// </summary>
        private static Dictionary<Block, string> _dicBlockToString = new Dictionary<Block, string>();
        /// <summary>
        /// 是否能完成初始化，如果没完成不读取内存存储的值
        /// </summary>
        public static bool _blockTreeInitFinished = false;
        /// <summary>
        /// block_tree_blockid,blockXmlNode
        /// </summary>
        private static Dictionary<string, XmlNode> _dicBlockXmlNode = new Dictionary<string, XmlNode>();
        /// <summary>
        /// 存储一次查询后的BlockTreeNode的Xpath
        /// </summary>
        private static Dictionary<int, string> _dicXmlNodePath = new Dictionary<int, string>();
        /// <summary>
        /// 存储节点相对于block_tree的节点，0代表是最上级下一层，依次排序
        /// </summary>
        private static Dictionary<XmlNode, int> _dicXmlNodeDeep = new Dictionary<XmlNode, int>();
        /// <summary>
        /// 当前XML文件路径
        /// </summary>
        public static string BlockTreeXmlFilePath { get; internal set; } = string.Empty;
        /// <summary>
        /// 安装目录下的xml
        /// </summary>
        public static string InboxBlockTreeXmlFilePath { get; internal set; } = string.Empty;
        /// <summary>
        /// Stock解压缩的文件夹路径 用户目录下internal下
        /// </summary>
        public static string StockUnzipDirectoryPath { get; internal set; } = string.Empty;
        /// <summary>
        /// Stock压缩文件路径 用户目录下internal下
        /// </summary>
        public static string StockZipFilePath { get; internal set; } = string.Empty;

        /// <summary>
        /// The four lookups read whatever document is loaded at that moment, which is why
        /// StartInitBlockTree calls this once before the download and once after the reload.
        /// </summary>
        private static async Task InitBlocksDataList()
        {
            //获得地域板块
            List<Block> regionBlocks = GetBlockAreaByBlockId("47");
            //获得指数板块
            List<Block> indexStockList = GetBlockAreaByBlockId("D18F");
            //获得行业
            List<Block> industryStockList = GetSecondAreaByBlockId("DFF8");
            //获得热点概念
            List<Block> conceptStockList = GetBlockAreaByBlockId("2B");
            //按照顺序依次添加
            if (regionBlocks.Count != 0)
            {
                // Each list is replaced only when its lookup found something, so an empty or
                // failed lookup keeps the lists from the previous pass.
                Blocks.region_stocks_list = regionBlocks;
            }
            if (indexStockList.Count != 0)
            {
                Blocks.index_stocks_list = indexStockList;
            }
            if (industryStockList.Count != 0)
            {
                Blocks.Industry_stocks_list = industryStockList;
            }
            if (conceptStockList.Count != 0)
            {
                Blocks.Idea_stocks_list = conceptStockList;
            }
            KeyElfCache.init_index_short_key();
            await BlockRequestSecurityClass.InitTHSZSBlocks();
        }
        /// <summary>
        /// 内存操作之前先完成BlockTree.xml文件的创建工作
        /// </summary>
        /// <returns></returns>
        public static async Task StartInitBlockTree()
        {
            try
            {
                // The flag stays false if any step throws, because the catch only logs. In that
                // case GetSecurityRexByBlockId never reads its cache.
                _blockTreeInitFinished = false;
                // The first pass serves the existing file, or the install copy, while the download
                // is pending.
                InitTempBlockTreeXml();
                await InitBlocksDataList();
                // If the download returns nothing, the user file may already have been deleted.
                // The following InitTempBlockTreeXml then falls back to the install-directory
                // copy.
                await ReDownloadAndBuildBlockTree();
                // Reloading is needed because the build left the node lists pointing into the
                // replaced document.
                InitTempBlockTreeXml();
                await InitBlocksDataList();
                // Cached code strings from the old tree are dropped so that later lookups scan the
                // new SecurityCode nodes.
                _dicBlockToString.Clear();
                _blockTreeInitFinished = true;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }
        /// <summary>
        /// 从服务器获得新的tree.xml文件，覆盖原有的文件并重新生成数据到缓存中
        /// </summary>
        public static async Task ReDownloadAndBuildBlockTree()
        {
            // The old user file is removed before the download result is known, and only when the
            // internal directory exists.
            if (Directory.Exists(StockCommonClass.InternalDirectoryPath))
            {
                if (File.Exists(BlockTreeXmlFilePath))
                {
                    File.Delete(BlockTreeXmlFilePath);
                }
            }
            // The request returns the whole archive as bytes, and null means no data. In that case
            // the old unpacked files and zip are left in place.
            byte[] bytes = await HttpHelper.HttpByteArrayAsync("https://cloud.10jqka.com.cn/storage/stockblock_jalsavan/union3/%26storetype%7E1%26reqtype%7Edownload", null, "application/x-www-form-urlencoded", 4000, 1);
            if (bytes != null)
            {
                // ZipFile.ExtractToDirectory without an overwrite flag throws when a target file
                // already exists, so the folder and old zip are cleared first.
                if (Directory.Exists(StockUnzipDirectoryPath))
                {
                    Directory.Delete(StockUnzipDirectoryPath, true);
                }
                if (System.IO.File.Exists(StockZipFilePath))
                {
                    System.IO.File.Delete(StockZipFilePath);
                }
                if (System.IO.File.Exists(StockUnzipDirectoryPath))
                {
                    System.IO.File.Delete(StockUnzipDirectoryPath);
                }
                // OpenOrCreate does not shorten an existing file, which is why the old zip is
                // deleted just above.
                using (FileStream fs = new FileStream(StockZipFilePath, (FileMode.OpenOrCreate)))
                {
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Flush();
                    fs.Close();
                }
                System.IO.Compression.ZipFile.ExtractToDirectory(StockZipFilePath, StockUnzipDirectoryPath);
                // The zip itself is deleted at the end of InitAndSaveBlockTree, but the unpacked
                // folder stays until the next download or DeleteUnZipDirection.
                InitAndSaveBlockTree(StockUnzipDirectoryPath);
            }
        }

        /// <summary>
        /// 把所有文件合并到一个对象中,数据库需要动态读取配置的数据
        /// </summary>
        public static void InitAndSaveBlockTree(string dirSource)
        {
            // Only files in the top level of the folder are read. A file counts only when its base
            // name, with any extension, is in _effectiveFileList.
            string[] data = Directory.GetFiles(dirSource);
            foreach (var file in data)
            {
                if (_effectiveFileList.Contains(Path.GetFileNameWithoutExtension(file)))
                {
                    string key = Path.GetFileNameWithoutExtension(file);
                    var value = Weldalio.Core.Protocols.WeldalioHelper.ParseIniFile(file, 0);
                    _dicList[key] = value;
                }
            }
            // A fresh document is needed because BuildBlockTree appends the root element and would
            // otherwise add a second tree to the old one.
            _notesXml = new XmlDocument();
            // This call sits outside the try, so a missing block_tree entry or a build error
            // reaches the caller and nothing is saved.
            BuildBlockTree();
            try
            {
                // Save failures are only logged. The zip is then left on disk, because its delete
                // comes after the save.
                if (File.Exists(BlockTreeXmlFilePath))
                {
                    File.Delete(BlockTreeXmlFilePath);
                }
                _notesXml.Save(BlockTreeXmlFilePath);
                if (System.IO.File.Exists(StockZipFilePath))
                {
                    System.IO.File.Delete(StockZipFilePath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }
        /// <summary>
        /// 把数据构建到数据字典中
        /// </summary>
        private static void BuildBlockTree()
        {
            // Reading the indexer throws KeyNotFoundException when no block_tree file was parsed,
            // and this stops the whole build.
            var blockTreeData = _dicList[BlockIniFile.block_tree];
            // Builds only the block elements, with no codes yet. The leaf scan below therefore
            // sees the pure hierarchy.
            BuildXmlTree(BlockIniFile.block_tree, BlockIniFile.block_tree, blockTreeData);
            _dicBlockXmlNode.Clear();
            _dicXmlNodeDeep.Clear();
            _dicXmlNodePath.Clear();
            // The scan must run after the tree is built and before any SecurityCode is appended.
            // It maps each leaf's BlockId to its node, and appended codes would make leaves look
            // like inner nodes.
            GetAllLastNode(_notesXml.ChildNodes[0], 0);
            try
            {
                // One try wraps the whole loop, so an exception in one file skips every file after
                // it. The ones already attached stay in the tree.
                foreach (KeyValuePair<string, IniDictionary> item in _dicList)
                {
                    if (item.Key == BlockIniFile.block_tree)
                    {
                        continue;
                    }
                    MakeBlockTreeNode(item);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "BuildBlockTree.BlockTreeXmlManager", "MakeBlockTreeNodeError");
            }
        }

        /// <summary>
        /// Each entry in the block_content section maps a block id to a comma-separated code list.
        /// A SecurityCode element is added under the leaf with that id, and ids that are not leaves
        /// are skipped.
        /// </summary>
        private static void MakeBlockTreeNode(KeyValuePair<string, IniDictionary> item)
        {
            var nodeBlockContent = (Dictionary<string, string>)item.Value["block_content"];
            foreach (var info in nodeBlockContent)
            {
                // GetNodeXPath builds by prepending to this shared field, so it must be empty
                // before each entry.
                XPath = string.Empty;
                _dicBlockXmlNode.TryGetValue(info.Key, out XmlNode nodeXml);
                //需要通过path获得对应节点
                if (nodeXml != null)
                {
                    // The path is cached by depth alone. Every blockTree element at one depth has
                    // the same element-name path (weldalio/block_tree/block_tree...), so one path
                    // per depth is enough. The actual node is then told apart by its BlockId. When
                    // a node has no depth entry, deep stays 0.
                    if (_dicXmlNodeDeep.TryGetValue(nodeXml, out int deep))
                    {
                        if (_dicXmlNodePath.TryGetValue(deep, out string sdk))
                        {
                            XPath = sdk;
                        }
                        else
                        {
                            GetNodeXPath(nodeXml);
                            _dicXmlNodePath[deep] = XPath;
                        }
                    }
                    else
                    {
                        GetNodeXPath(nodeXml);
                        _dicXmlNodePath[deep] = XPath;
                    }
                    // The cached path matches every block element at that depth, so the BlockId
                    // filter picks the node. When several nodes share an id, the first in document
                    // order gets the codes.
                    var node = _notesXml.SelectSingleNode($"/{XPath}[@{StaticString.BlockId}='{nodeXml.Attributes[StaticString.BlockId].InnerText.ToString()}']");
                    //在每个blockTree节点下创建SecurityCode节点
                    var securityCodeSelect = _notesXml.CreateElement("SecurityCode");
                    node.AppendChild(securityCodeSelect);
                    var attrIdSelect = _notesXml.CreateAttribute(StaticString.BlockId);
                    attrIdSelect.Value = info.Key;
                    securityCodeSelect.Attributes.Append(attrIdSelect);
                    var attrIdNameSelect = _notesXml.CreateAttribute(StaticString.SecuritieCodes);
                    attrIdNameSelect.Value = info.Value;
                    securityCodeSelect.Attributes.Append(attrIdNameSelect);
                }
            }
        }


        /// <summary>
        /// 属性为blockName或者blockId的blockTree节点，注意取得是缓存的
        /// </summary>
        /// <param name="blockNameOrBlockId"></param>
        public static XmlNode GetXmlNodeFromTempBlockTree(Block block, RequestTypeEnum requestType, string blockNameOrBlockId)
        {
            XmlNode xmlNode = null;
            // The block state and the string together choose the branch. A bad block with a
            // non-empty string uses the string; a good block with an empty string uses the block's
            // own id or name. Every other combination returns null.
            if (block.IsBad && !string.IsNullOrEmpty(blockNameOrBlockId))//若是板块不好时 优先通过blockId查找
            {
                // The stored id is hex but the argument is read as decimal. For example, stored
                // "1A" is 26 and matches the argument "26". A non-numeric argument makes Convert
                // throw FormatException, which reaches the caller.
                if (requestType == RequestTypeEnum.ByBlockId)
                {
                    xmlNode = _tempBlockTreeNode.FirstOrDefault(q =>
                    //转换为int赋值时,用System.Convert会自动转换进制，xmlToInt用int.Parse后xmlToInt会变成10进制，需要用NumberStyles.HexNumber转换
                    int.Parse(q.Attributes[StaticString.BlockId].InnerText.ToString(), NumberStyles.HexNumber) == Convert.ToInt32(blockNameOrBlockId));
                }
                else
                {
                    xmlNode = _tempBlockTreeNode.FirstOrDefault(q =>
                      q.Attributes[StaticString.DisplayName].InnerText.ToString() == blockNameOrBlockId);
                }
            }
            else if (!block.IsBad && string.IsNullOrEmpty(blockNameOrBlockId))
            {
                if (requestType == RequestTypeEnum.ByBlockId)
                {
                    xmlNode = _tempBlockTreeNode.FirstOrDefault(q =>
                    //转换为int赋值时,用System.Convert会自动转换进制，xmlToInt用int.Parse后xmlToInt会变成10进制，需要用NumberStyles.HexNumber转换
                    int.Parse(q.Attributes[StaticString.BlockId].InnerText.ToString(), NumberStyles.HexNumber) == block.id);
                }
                else
                {
                    xmlNode = _tempBlockTreeNode.FirstOrDefault(q =>
                      q.Attributes[StaticString.DisplayName].InnerText.ToString() == block.name);
                }
            }
            return xmlNode;
        }

        /// <summary>
        /// 根据一个security对象，zoom里面所有包含这个security对象的SecurityCode节点,有可能会查不到
        /// 暂时先用第一个find出来的，不一定是正确的。
        /// </summary>
        /// <returns></returns>
        public static List<XmlNode> GetXmlNodesBySecurity(Security security)
        {
            string securityCode;
            // When OldID is non-zero the prefix comes from Helpers.GetMarketId; otherwise it is
            // the market's ToString text. The text is then joined to the code with ':', the same
            // "market:code" form GetSecuritiesByBlockId splits apart.
            securityCode = security.Market.Info.OldID != 0 ? Helpers.GetMarketId(security, security.Market.Info.OldID) + ":" + security.Code : security.Market.ToString() + ":" + security.Code;
            string newCodeType = string.Format($"{securityCode}");
            // A SecurityCode node matches when one item of its comma-separated code list equals this text.
            var result = _tempSecurityNode.Where(q => q.Attributes[StaticString.SecuritieCodes].InnerText.ToString().Split(',').Contains(newCodeType)).ToList();
            return result;

        }
        /// <summary>
        /// 本地缓存获取所有blocktree节点(非线程安全)
        /// </summary>
        public static void GetAllBlockTreeNodes(XmlNode rootNode, ref List<XmlNode> listXmlNode)
        {
            // A null root yields nothing. GetBlockAreaByBlockId relies on this when no node has
            // the requested id.
            if (rootNode == null)
            {
                return;
            }

            // The name test ignores case and is a substring check. The walk is pre-order, so a
            // parent comes before its children and the root itself is included when it matches.
            if (rootNode.LocalName.ToUpper().Contains(BlockIniFile.block_tree.ToUpper()))
            {
                listXmlNode.Add(rootNode);
            }

            foreach (var xml in rootNode.ChildNodes)
            {
                GetAllBlockTreeNodes(xml as XmlNode, ref listXmlNode);
            }
        }

        /// <summary>
        /// 本地缓存获取所有blocktree节点(非线程安全)
        /// </summary>
        public static void GetAllSecondBlockNodes(XmlNode rootNode, ref List<XmlNode> listXmlNode)
        {
            // Only direct children are collected. A null root throws here, and
            // GetSecondAreaByBlockId catches that and returns an empty list.
            foreach (var xml in rootNode.ChildNodes)
            {
                var item = xml as XmlNode;
                if (item != null && item.LocalName.ToUpper().Contains(BlockIniFile.block_tree.ToUpper()))
                {
                    listXmlNode.Add(item);
                }
            }
        }

        /// <summary>
        ///获取最后一层xml节点(非线程安全)
        /// </summary>
        /// <param name="rootNode"></param>
        public static void GetAllLastNode(XmlNode rootNode, int deepIndex)
        {
            // Leaves get their depth from the call chain. The root starts at 0, first-level block
            // elements get 1 and their children 2. If the same BlockId appears on two leaves, the
            // first in document order wins.
            if (rootNode.ChildNodes.Count == 0)
            {
                _dicXmlNodeDeep.Add(rootNode, deepIndex);
                // The element is assumed to carry a BlockId attribute. A childless root has none,
                // so this lookup throws.
                var key = rootNode.Attributes[StaticString.BlockId].InnerText.ToString();
                if (!_dicBlockXmlNode.ContainsKey(key))
                {
                    _dicBlockXmlNode.Add(key, rootNode);
                }

            }
            deepIndex++;
            foreach (var xml in rootNode.ChildNodes)
            {
                GetAllLastNode(xml as XmlNode, deepIndex);
            }
        }

        /// <summary>
        /// Each call adds one element per entry of the section named keyNode. It then recurses for
        /// every entry whose value contains '@', reading the section keyNode/entryKey and extending
        /// rootNode by one block_tree segment. For example, entry k in the top section leads to
        /// section "block_tree/k" with rootNode "block_tree/block_tree".
        /// </summary>
        public static void BuildXmlTree(string rootNode, string keyNode, IniDictionary blockTree)
        {
            CreateBlockTreeNode(rootNode, keyNode, (Dictionary<string, string>)blockTree[keyNode]);
            var sectionData = (Dictionary<string, string>)blockTree[keyNode];
            foreach (var sec in sectionData)
            {
                // Entries without '@' become leaf elements with no section of their own.
                if (sec.Value.Contains("@"))
                {
                    var rootnode = string.Format("{0}/{1}", rootNode, BlockIniFile.block_tree);
                    var keynode = string.Format("{0}/{1}", keyNode, sec.Key);
                    BuildXmlTree(rootnode, keynode, blockTree);
                }
            }
        }
        /// <summary>
        /// 本地缓存获取所有security节点(非线程安全)
        /// </summary>
        internal static void GetAllSecurityNodes(XmlNode rootNode, ref List<XmlNode> listXmlNode)
        {
            // Unlike GetAllBlockTreeNodes there is no null check, so a null root throws.
            if (rootNode.LocalName.ToUpper().Contains(BlockIniFile.securityNode.ToUpper()))
            {
                listXmlNode.Add(rootNode);
            }

            foreach (var xml in rootNode.ChildNodes)
            {
                GetAllSecurityNodes(xml as XmlNode, ref listXmlNode);
            }
        }
        /// <summary>
        /// 存储xml的节点的对应的路径
        /// </summary>
        /// <param name="transNode"></param>
        public static void GetNodeXPath(XmlNode transNode)
        {
            if (transNode != null)
            {
                // The walk stops at the child of the document node. For a node two levels down, it
                // yields "weldalio/block_tree/block_tree", and the caller adds the leading "/".
                if (!transNode.ParentNode.LocalName.ToUpper().Contains("DOCUMENT"))
                {
                    XPath = "/" + transNode.LocalName + XPath;
                    GetNodeXPath(transNode.ParentNode);

                }
                else
                {
                    XPath = transNode.LocalName + XPath;
                }
            }
        }
        /// <summary>
        /// The parent is found first and then one child element is appended per entry. Every child
        /// keeps the entry key as BlockId and the text after the last '@' of the value as
        /// DisplayName.
        /// </summary>
        public static void CreateBlockTreeNode(string rootnode, string keyNode, Dictionary<string, string> rootKeyValue)
        {
            XmlNode nodeParent;
            // At the top level the parent is the weldalio root, which is created on the first
            // call.
            if (rootnode == BlockIniFile.block_tree)
            {
                nodeParent = _notesXml.SelectSingleNode($"/weldalio");
            }
            else
            {
                // For a nested section this first tries the id found after '@' in the section's
                // first entry. An empty section makes First throw InvalidOperationException.
                nodeParent = _notesXml.SelectSingleNode($"/weldalio/{rootnode}[@BlockId='{rootKeyValue.First().Value.Substring(rootKeyValue.First().Value.LastIndexOf("@") + 1)}']");
            }
            // When that lookup finds nothing, the parent is the element one level up whose BlockId
            // is the last segment of keyNode. For rootnode "block_tree/block_tree" and keyNode
            // "block_tree/k", it selects /weldalio/block_tree[@BlockId='k'].
            if (nodeParent == null)
            {
                if (rootnode == BlockIniFile.block_tree)
                {
                    nodeParent = _notesXml.CreateElement("weldalio");
                    _notesXml.AppendChild(nodeParent);
                }
                else
                {
                    var rootNodeName = rootnode.Substring(0, rootnode.LastIndexOf("/"));
                    var rootNodeId = keyNode.Substring(keyNode.LastIndexOf("/") + 1);
                    nodeParent = _notesXml.SelectSingleNode($"/weldalio/{rootNodeName}[@BlockId='{rootNodeId}']");
                }
            }
            foreach (var item in rootKeyValue)
            {
                XmlElement nodeBlockTree;
                if (rootnode != BlockIniFile.block_tree)
                {
                    // Nested elements take the last path segment as their name, so every level
                    // uses the same element name.
                    nodeBlockTree = _notesXml.CreateElement(rootnode.Substring(rootnode.LastIndexOf("/") + 1));
                }
                else
                {
                    nodeBlockTree = _notesXml.CreateElement(rootnode);
                }
                nodeParent.AppendChild(nodeBlockTree);
                //BlockId属性
                var attrId = _notesXml.CreateAttribute(StaticString.BlockId);
                attrId.Value = item.Key;
                nodeBlockTree.Attributes.Append(attrId);
                //DisplayName属性
                var attrIdName = _notesXml.CreateAttribute(StaticString.DisplayName);
                // A value without '@' gives LastIndexOf -1, and the whole value becomes the name.
                attrIdName.Value = item.Value.Substring(item.Value.LastIndexOf("@") + 1);
                nodeBlockTree.Attributes.Append(attrIdName);
            }
        }

        /// <summary>
        /// 根据blockid获取对应的SecurityCode路径节点
        /// </summary>
        internal static string GetSecurityRexByBlockId(Block block)
        {
            // A cached empty string counts as a miss, so blocks with no codes are scanned again on
            // each call.
            if (_blockTreeInitFinished && _dicBlockToString.TryGetValue(block, out string s) && !string.IsNullOrEmpty(s))
            {
                return s;
            }
            else
            {
                System.Xml.XmlNode nodeSecurityCode = null;
                // A bad block returns an empty string and is not cached.
                if (!block.IsBad && _tempSecurityNode != null)
                {
                    for (int i = 0; i < _tempSecurityNode.Count; i++)
                    {
                        var xml = _tempSecurityNode[i];
                        // The first SecurityCode node whose hex BlockId equals block.id wins. A
                        // non-hex id throws, and the exception reaches the caller.
                        if (int.Parse(xml.Attributes[StaticString.BlockId].InnerText.ToString(), NumberStyles.HexNumber) == block.id)
                        {
                            nodeSecurityCode = xml;
                            break;
                        }
                    }
                    if (nodeSecurityCode == null)
                    {
                        // Misses are cached too, but the check above still rescans them.
                        _dicBlockToString[block] = "";
                        return "";
                    }
                    _dicBlockToString[block] = nodeSecurityCode.Attributes[StaticString.SecuritieCodes].InnerText.ToString();
                    return nodeSecurityCode.Attributes[StaticString.SecuritieCodes].InnerText.ToString();
                }
                return "";
            }
        }
        /// <summary>
        /// 根据blockid查询所有的security
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        public static List<Security> GetSecuritiesByBlockId(Block block)
        {
            string nodeSecurityCode = GetSecurityRexByBlockId(block);
            if (string.IsNullOrEmpty(nodeSecurityCode))
            {
                return new List<Security>();
            }
            // Given "17:600000,,-16:000001", the empty item is skipped and each remaining item
            // yields one security, unless its market does not parse.
            var trimItem = nodeSecurityCode.Split(new char[] { ',' });
            List<Security> securityInfoList = new List<Security>();
            foreach (var q in trimItem)
            {
                if (string.IsNullOrEmpty(q))
                {
                    continue;
                }
                // Items without exactly one ':' are dropped.
                var marketCodePairs = q.Split(new char[] { ':' });
                if (marketCodePairs.Length == 2)
                {
                    string securityCode = marketCodePairs[1];
                    string marketId = marketCodePairs[0];
                    // A market part with '(' is skipped and gives no security.
                    if (!marketCodePairs[0].Contains("("))
                    {
                        // A market part that does not parse leaves 0, and that value is still
                        // passed to ParseFromOldID.
                        int.TryParse(marketId, out int marketIdInt);
                        // Negative ids are moved into the 0 to 255 range, so -16 becomes 240.
                        if (marketIdInt < 0)
                        {
                            marketIdInt = 256 + marketIdInt;
                        }
                        // The id is cast to short for ParseFromOldID. A null or bad market drops
                        // the item.
                        var marketInfo = Weldalio.Core.Market.ParseFromOldID((short)(marketIdInt));
                        if (!Weldalio.Core.Market.IsNullOrBad(marketInfo))
                        {

                            securityInfoList.Add(new Security(marketInfo, new Code(securityCode)));
                        }
                    }
                }
            }
            return securityInfoList;
        }

        /// <summary>
        /// 根据securuty节点查询父节点,因为有可能blockTree下不仅仅只有一个SecurityCode节点(停牌error除外)，防止程序报错所以额外返回一个父节点的集合，以便遍历（有可能有多层blocktree节点）
        ///删除SecurityCode节点时需用到
        /// </summary>
        /// <returns></returns>
        public static void GetAllBlockTreeNodeBySecurityNode(XmlNode securityNode, ref List<XmlNode> parentBlockTreeNode)
        {
            // The walk goes up to the document node and adds each block element it passes, nearest
            // first. The starting node is included when it matches, and here the name test is
            // case-sensitive.
            if (securityNode != null)
            {
                if (securityNode.LocalName.Contains(BlockIniFile.block_tree))
                {
                    parentBlockTreeNode.Add(securityNode);
                }
                GetAllBlockTreeNodeBySecurityNode(securityNode.ParentNode, ref parentBlockTreeNode);
            }

        }
        /// <summary>
        /// 根据securuty节点查询父节点的父节点
        /// 删除[xml].blocktree节点时需用到
        /// </summary>
        /// <returns></returns>
        public static List<XmlNode> GetUpOneBlockTreeNodeBySecurityNode(List<XmlNode> securityNode)
        {

            // Only the direct parent of each SecurityCode node is taken. Two matches under the
            // same block give that block twice.
            List<XmlNode> parentBlockTreeNode = new List<XmlNode>();
            foreach (var item in securityNode)
            {
                if (item.ParentNode != null)
                {
                    if (item.ParentNode.LocalName.ToString().Contains(BlockIniFile.block_tree))
                    {
                        parentBlockTreeNode.Add(item.ParentNode);
                    }
                }
            }
            return parentBlockTreeNode;
        }

        /// <summary>
        /// 方便测试接口或者手动调用先从压缩文件获得
        /// </summary>
        public static void LoadBlockXmlByFilePath(string filePath = null)
        {
            try
            {
                // The lists are replaced before loading, so a failed load leaves them empty and
                // all list-based lookups return nothing.
                _tempSecurityNode = new List<XmlNode>();
                _tempBlockTreeNode = new List<XmlNode>();
                // A null path loads BlockTreeXmlFilePath.
                if (filePath != null)
                {
                    _notesXml.Load(filePath);
                }
                else
                {
                    _notesXml.Load(BlockTreeXmlFilePath);
                }
                // The lists are built from the first child of the document, which is the weldalio
                // root element.
                GetAllSecurityNodes(_notesXml.ChildNodes[0], ref _tempSecurityNode);
                GetAllBlockTreeNodes(_notesXml.ChildNodes[0], ref _tempBlockTreeNode);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }


        /// <summary>
        /// 第一层级
        /// 根据blockType获取所有对应的板块信息（会非常的消耗时间）
        /// </summary>
        /// <param name="blockType"></param>
        /// <returns></returns>
        public static List<Block> GetBlockAreaByBlockId(string blockType)
        {
            // The result includes the starting node itself when it qualifies. Any exception, such
            // as an attribute that is missing or not hex, turns into an empty list.
            List<Block> blockStockList = new List<Block>();
            try
            {
                //找到节点blockType所有的子节点(地域，行业等等这种都是以blockType为根节点)
                List<XmlNode> blockTreeNodes = new List<XmlNode>();
                GetAllBlockTreeNodes(_notesXml.ChildNodes[0], ref blockTreeNodes);
                // The id is compared as exact text, not as a hex number, so "2b" does not match
                // "2B".
                var rootNode = blockTreeNodes.FirstOrDefault(q => q.Attributes[StaticString.BlockId].InnerText.ToString().Equals(blockType));
                List<XmlNode> secondBlockNode = new List<XmlNode>();
                // When no node matches, rootNode is null and the walk adds nothing, so the result
                // is empty.
                GetAllBlockTreeNodes(rootNode, ref secondBlockNode);
                foreach (var item in secondBlockNode)
                {
                    // Only the first child is checked. This is enough for built trees, because
                    // SecurityCode is appended only to nodes that were leaves during the build.
                    if ((item.ChildNodes.Count != 0 && item.ChildNodes[0].LocalName == BlockIniFile.securityNode)
                        || item.ChildNodes.Count == 0)//如果它的孩子是blockTree那么它不是我们的目标节点
                    {
                        // Stored ids are hex, so "1A" becomes block id 26.
                        Block block = new Block(int.Parse(item.Attributes[StaticString.BlockId].InnerText.ToString(), NumberStyles.HexNumber),
                            item.Attributes[StaticString.DisplayName].InnerText.ToString());
                        blockStockList.Add(block);
                    }
                }
            }
            catch (Exception)
            {
                return new List<Block>();
            }
            return blockStockList;
        }

        /// <summary>
        /// Same filter as GetBlockAreaByBlockId, but only the direct children of the matched node
        /// are examined. An unknown id throws inside the helper and yields an empty list.
        /// </summary>
        public static List<Block> GetSecondAreaByBlockId(string blockType)
        {
            List<Block> blockStockList = new List<Block>();
            try
            {
                //找到节点blockType所有的子节点(地域，行业等等这种都是以blockType为根节点)
                List<XmlNode> blockTreeNodes = new List<XmlNode>();
                GetAllBlockTreeNodes(_notesXml.ChildNodes[0], ref blockTreeNodes);
                var rootNode = blockTreeNodes.FirstOrDefault(q => q.Attributes[StaticString.BlockId].InnerText.ToString().Equals(blockType));
                List<XmlNode> secondBlockNode = new List<XmlNode>();
                GetAllSecondBlockNodes(rootNode, ref secondBlockNode);
                foreach (var item in secondBlockNode)
                {
                    if ((item.ChildNodes.Count != 0 && item.ChildNodes[0].LocalName == BlockIniFile.securityNode)
                        || item.ChildNodes.Count == 0)//如果它的孩子是blockTree那么它不是我们的目标节点
                    {
                        Block block = new Block(int.Parse(item.Attributes[StaticString.BlockId].InnerText.ToString(), NumberStyles.HexNumber),
                            item.Attributes[StaticString.DisplayName].InnerText.ToString());
                        blockStockList.Add(block);
                    }
                }
            }
            catch (Exception)
            {
                return new List<Block>();
            }
            return blockStockList;
        }

        /// <summary>
        ///根据单只股票获取所有它的block自动去重（包括隐藏）
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static List<Block> GetAllBlockBySecurityCode(Security security)
        {
            List<Block> securityNodeBlock = new List<Block>();
            try
            {
                // Blocks come from the parents of every SecurityCode node listing the security.
                // Each match adds one entry, and any parse error turns into an empty list.
                var targetBlockTreeNodes = GetUpOneBlockTreeNodeBySecurityNode(GetXmlNodesBySecurity(security));
                foreach (var item in targetBlockTreeNodes)
                {
                    int newBlockId = (int.Parse(item.Attributes[StaticString.BlockId].InnerText.ToString(), NumberStyles.HexNumber));
                    string blockName = (item.Attributes[StaticString.DisplayName].InnerText.ToString());
                    securityNodeBlock.Add(new Block(newBlockId, blockName));
                }
            }
            catch (Exception)
            {
                return new List<Block>();
            }
            return securityNodeBlock;
        }
        /// <summary>
        /// 自动更新的时候需要删除解压缩的文件
        /// </summary>
        internal static void DeleteUnZipDirection()
        {
            // Only top-level files are removed, so the non-recursive Directory.Delete succeeds
            // only when the folder has no subfolders.
            if (Directory.Exists(StockUnzipDirectoryPath))
            {
                string[] strArr = System.IO.Directory.GetFiles(StockUnzipDirectoryPath);
                foreach (var s in strArr)
                {
                    File.Delete(s);
                }
                Directory.Delete(StockUnzipDirectoryPath);
            }
        }

        /// <summary>
        /// 根据blockId找板块名字
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        public static string GetBlockNameByBlockId(Block block)
        {
            try
            {
                // A missing match gives null, so reading its attribute throws. That exception,
                // like a non-hex id, ends in an empty string.
                return _tempBlockTreeNode.FirstOrDefault(q =>
                  int.Parse(q.Attributes[StaticString.BlockId].InnerText.ToString(), NumberStyles.HexNumber) == block.id).Attributes[StaticString.DisplayName].InnerText.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 根据blockName找blockId
        /// </summary>
        /// <param name="blockName"></param>
        /// <returns></returns>
        public static int GetBlockIdByBlockName(string blockName)
        {
            try
            {
                // The first node with an equal display name wins, and its hex id is returned as an
                // int.
                return int.Parse(_tempBlockTreeNode.FirstOrDefault(q =>
                    q.Attributes[StaticString.DisplayName].InnerText.ToString() == blockName).Attributes[StaticString.BlockId].InnerText.ToString(), NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                // -100 marks "not found or not parseable".
                return -100;
            }
        }

        /// <summary>
        /// The user copy is preferred. The install-directory copy is used only when the user file
        /// does not exist.
        /// </summary>
        public static void InitTempBlockTreeXml()
        {
            if (File.Exists(BlockTreeXmlFilePath))
            {
                LoadBlockXmlByFilePath(BlockTreeXmlFilePath);
            }
            else
            {
                LoadBlockXmlByFilePath(InboxBlockTreeXmlFilePath);
            }
        }
    }
}
