/*
 * Reads and edits the XML files and module folders behind the module list. DirectoryWalk resolves
 * a module root and a system config under the application directory; XmlLoader turns each
 * IndexNode element of that config into an IndexCard, and GetInfo fills each card with file paths
 * found in the module's own folder. The per-user UserIndexConfig.xml holds one index element per
 * installed module. CreateNewUserXmlConfig creates that file, XmlWriter appends to it, XmlDeleter
 * removes from it, and DirectoryWalkUser reads its ids, which IndexCard.isSetup checks on every
 * read. The remaining methods rename, copy and delete module files on disk.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.IO;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 模块对象包括一系列属性；b以及方法 act：这个类更像是一个工具类不应该包含属性
    /// </summary>
    public class IndexCard
    {
        //附属对象：各种对象共同组成一个模块
        #region
        /// <summary>
        /// 模块的唯一标识，也用于搜索各个组成文件
        /// </summary>
        public string IndexId { get; set; }

        /// <summary>
        /// 封面图
        /// </summary>
        public string CoverImg { get; set; }

        /// <summary>
        /// 详情页图片
        /// </summary>
        public string[] DetailsImages { get; set; }

        /// <summary>
        /// 模块名
        /// </summary>
        public string index_name { get; set; }

        /// <summary>
        /// 模块评分
        /// </summary>
        public double score { get; set; }

        /// <summary>
        /// 模块标签，用于搜索模块
        /// </summary>
        public string[] Tags { get; set; }

        /// <summary>
        /// 模块作者
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// 模块下载数量
        /// </summary>
        public int DownLoadCount { get; set; }

        /// <summary>
        /// 描述性文本
        /// </summary>
        public string indexDesc { get; set; }

        /// <summary>
        /// 模块发布日期
        /// </summary>
        public string CreateTime { get; set; }


        /// <summary>
        /// Holds the full path of the module's .py file as found by GetInfo, not the code itself;
        /// it stays null when the module folder has no .py entry.
        /// </summary>
        public string PyOringinCode { get; set; }

        /// <summary>
        /// 当前用户是否已安装该模块
        /// </summary>
        public bool isSetup => IndexFileTools.DirectoryWalkUser(Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName(), "UserIndexConfig.xml")).Contains(IndexId);

        #endregion end
    }

    /// <summary>
    /// Stateless static helpers: most methods take full paths as arguments, and only DirectoryWalk
    /// resolves paths against BaseDir itself.
    /// </summary>
    public class IndexFileTools
    {
        #region
        /// <summary>
        /// 获取应用程序基础路径
        /// </summary>
        public static string BaseDir => AppDomain.CurrentDomain.BaseDirectory;


        /// <summary>
        /// 响应了卡片加载的初始化步骤
        /// </summary>
        /// <param name="systemindexpath">定位存储全部模块（包括用户自己设计）路径</param>
        /// <param name="xmlFilePath">总的模块配置文件，包含你本体的全部模块信息</param>
        /// <returns></returns>
        public static List<IndexCard> DirectoryWalk(string systemindexpath, string xmlFilePath)
        {
            List<IndexCard> cards = new List<IndexCard>();

            // Path.Combine keeps systemindexpath as it is when it is rooted, so an absolute path
            // bypasses BaseDir; a relative one such as modules\System_Index becomes BaseDir
            // followed by modules\System_Index.
            string root_dir = Path.Combine(BaseDir, systemindexpath);
            // Appends a separator when one is missing so root_dir names a directory; indexing the
            // last character needs a non-empty string, which combining with BaseDir ensures.
            if (root_dir[root_dir.Length - 1] != System.IO.Path.DirectorySeparatorChar)
            {
                root_dir += System.IO.Path.DirectorySeparatorChar;
            }

            // The config path is resolved against BaseDir the same way; any load or parse error
            // reaches the caller, because nothing here catches it.
            XmlLoader(Path.Combine(BaseDir, xmlFilePath), root_dir, ref cards);
            return cards;
        }

        /// <summary>
        /// 获取用户配置文件中的全部id 
        /// </summary>
        /// <param name="xml_path">xml配置文件位置</param>
        /// <returns>获取全部id</returns>
        public static List<string> DirectoryWalkUser(string xml_path)
        {
            List<string> indexIdCollection = new List<string>();
            XmlDocument xDoc = new XmlDocument();
            // Load throws when the file is missing or not well formed, and this method lets that
            // escape; callers such as IndexCard.isSetup therefore depend on CreateNewUserXmlConfig
            // having run first.
            xDoc.Load(xml_path);
            //获取数据
            foreach (XmlNode node in xDoc.SelectNodes("//index"))
            {
                // The //index query matches index elements at any depth. An element lacking
                // Index_ID throws NullReferenceException, and an id repeated in the file is added
                // once per element.
                indexIdCollection.Add(node.Attributes["Index_ID"].Value);
            }
            return indexIdCollection;
        }

        /// <summary>
        /// Appends one card per IndexNode to root_dirs, in document order; the list is only
        /// mutated, so the ref is not needed for the caller to see the additions.
        /// </summary>
        public static void XmlLoader(string path, string root_dir, ref List<IndexCard> root_dirs)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(path);

            //获取数据
            foreach (XmlNode node in xDoc.SelectNodes("//IndexNode"))
            {
                IndexCard card = new IndexCard();
                // All five attributes are required. A missing one makes the indexer return null
                // and .Value throws, which aborts the loop but leaves the cards already read in
                // the list.
                card.IndexId = node.Attributes["Index_ID"].Value;
                card.index_name = node.Attributes["Index_Name"].Value;
                card.Author = node.Attributes["Index_Author"].Value;
                // Split does not trim, so "a, b" yields "a" and " b"; an empty attribute yields a
                // single empty tag.
                card.Tags = node.Attributes["Index_Tags"].Value.Split(',');
                card.CreateTime = node.Attributes["Index_CreateTime"].Value;
                // Fills the file-based fields from root_dir/<IndexId>/. The card is still added
                // when that folder is absent, with those fields left null.
                GetInfo(card.IndexId, root_dir, ref card);

                root_dirs.Add(card);
            }
        }

        /// <summary>
        /// 获取模块市场模块的列表
        /// </summary>
        /// <param name="path">xml配置文件地址</param>
        /// <returns></returns>
        public static List<string> MarketIndexCollection(string path)
        {
            // Any failure, including a missing file, returns an empty list, so callers cannot tell
            // an error from a file with no entries.
            try
            {
                List<string> indexNames = new List<string>();
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(path);
                //获取数据
                foreach (XmlNode node in xDoc.SelectNodes("//index"))
                {
                    // Collects Index_Name rather than Index_ID, in document order.
                    indexNames.Add(node.Attributes["Index_Name"].Value);
                }
                return indexNames;
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }
        /// <summary>
        /// Removes every index element whose Index_ID equals indxid, so duplicates left by repeated
        /// XmlWriter calls all go at once; elements without Index_ID are skipped by the
        /// null-conditional check. The file is saved even when nothing matched, and any exception
        /// is swallowed, which leaves the file unchanged if it happens before Save.
        /// </summary>
        public static void XmlDeleter(string xmlapth, string username, string indxid)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlapth);
                XmlNodeList nodedomain = xmlDoc.SelectNodes("//index");
                List<XmlNode> matches = nodedomain.Cast<XmlNode>().Where(n => n.Attributes["Index_ID"]?.Value == indxid).ToList();
                if (matches.Count > 0)
                {
                    foreach (var node in matches)
                    {
                        _ = node.ParentNode.RemoveChild(node);
                    }
                }
                xmlDoc.Save(xmlapth);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// 在用户文件下创建模块启用配置文件，用于创建用户模块配置，主要在于开启模块详情页
        /// </summary>
        /// <param name="xmlpath">配置文件路径</param>
        public static void CreateNewUserXmlConfig(string xmlpath)
        {
            // Does nothing when the file exists, so existing entries are never overwritten; the
            // parent folder must already exist, because XmlDocument.Save does not create it.
            if (!File.Exists(xmlpath))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // The declaration names GB2312, and Save writes the file in the encoding that the
                // declaration names.
                var xmlelem = xmlDoc.CreateXmlDeclaration("1.0", "GB2312", "");
                _ = xmlDoc.AppendChild(xmlelem);

                // UserIndexConfig is the root element that XmlWriter later looks up to append
                // index elements.
                XmlElement xmlElem2 = xmlDoc.CreateElement("UserIndexConfig");
                _ = xmlDoc.AppendChild(xmlElem2);

                xmlDoc.Save(xmlpath);
            }
        }
        /// <summary>
        /// 用户量化启用规则设置函数，用于储存用户已经在启用的规则
        /// </summary>
        /// <param name="xmlapth"></param>
        /// <param name="indxid"></param>
        /// <param name="indexname"></param>
        public static void XmlWriter(string xmlapth, string indxid, string indexname, string username)
        {
            try
            {
                #region
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlapth);

                // If the root element is absent, root is null and AppendChild throws; the catch
                // below swallows that, so nothing is saved. No duplicate check is made, so writing
                // the same id twice adds two index elements.
                XmlNode root = xmlDoc.SelectSingleNode("//UserIndexConfig");

                XmlElement elem = xmlDoc.CreateElement("index");

                elem.SetAttribute("Index_ID", indxid);
                elem.SetAttribute("Index_Name", indexname);
                _ = root.AppendChild(elem);

                xmlDoc.Save(xmlapth);
                #endregion
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// 单独加载用户库函数
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<string> UserIndexLoader(string path)
        {
            // Returns null, not an empty list, when the folder is absent.
            if (Directory.Exists(path))
            {
                // Keeps the text after the last backslash of each subdirectory path, so
                // root\sub\abc gives abc; only the backslash is treated as a separator.
                return Directory.GetDirectories(path).Select(it => it.Split('\\').Last()).ToList();
            }
            return null;
        }

        /// <summary>
        /// Fills PyOringinCode, indexDesc, DetailsImages and CoverImg with paths, not contents,
        /// from the entries of root_dir/&lt;id&gt;. Extensions compare case-sensitively, so a .PY
        /// file is ignored. Entries come back in no guaranteed order, so when a folder holds two
        /// .py files or two subdirectories, the last one seen wins.
        /// </summary>
        public static void GetInfo(string id, string root_dir, ref IndexCard indexCard)
        {
            /*
             *  我们约定模块组成
             * id:0  # root_dir/id/id.py #为模块的量化编码文件
             * id:1  # root_dir/id/id.txt#为模块的描述文本文件
             * id:2  # root_dir/id/image####/##/##.png为模块的插图文件
             * 
             */
            string workingDir = Path.Combine(root_dir, id);
            if (Directory.Exists(workingDir))
            {
                string[] children = Directory.GetFileSystemEntries(workingDir);
                if (children.Length > 0)
                {
                    foreach (var item in children)
                    {
                        if (Path.GetExtension(item) == ".py")
                        {
                            indexCard.PyOringinCode = item;
                        }
                        else if (Path.GetExtension(item) == ".txt")
                        {
                            indexCard.indexDesc = item;
                        }
                        else if (Directory.Exists(item))
                        {
                            // item is already a full path, so Path.Combine returns it unchanged.
                            // Only files directly inside the subdirectory are listed; nested
                            // folders are not searched.
                            string[] imgeFils = Directory.GetFiles(Path.Combine(workingDir, item));
                            indexCard.DetailsImages = imgeFils;
                            // The first listed file becomes the cover, and a card whose image
                            // folder is empty gets a null cover.
                            indexCard.CoverImg = imgeFils.Length > 0 ? imgeFils[0] : null;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 文件重命令函数
        /// </summary>
        /// <param name="OriginFile">原有文件的路径</param>
        /// <param name="TargetFile"></param>
        /// <returns></returns>
        public static ErrorType ReanameFile(string OriginFile, string TargetFile)
        {
            try
            {
                // An existing target is reported as FileExists instead of letting File.Move throw.
                if (File.Exists(TargetFile))
                {
                    return ErrorType.FileExists;
                }
                //重命名文件  
                File.Move(OriginFile, TargetFile);
                //删除原来文件  
                File.Delete(OriginFile);

                // Normal is returned only when both Move and the following Delete complete; any
                // exception, such as one from a missing source file, becomes UnKown.
                return ErrorType.Normal;
            }
            catch
            {
                return ErrorType.UnKown;
            }
        }
        /// <summary>
        /// Renames the first file in ItemPath whose name without extension equals indexname
        /// (ordinal, case-sensitive) to naem, keeping its extension, so abc.py with naem xyz
        /// becomes xyz.py. Only that one file is renamed, even if abc.txt also exists. Returns
        /// false when the folder is missing, nothing matches, or the rename does not return Normal.
        /// </summary>
        public static bool RenameFileHelper(string ItemPath, string indexname, string naem)
        {
            if (Directory.Exists(ItemPath))
            {
                foreach (string item in Directory.GetFiles(ItemPath))
                {
                    if (Path.GetFileNameWithoutExtension(item).Equals(indexname))
                    {
                        return ReanameFile(item, Path.Combine(ItemPath, naem + Path.GetExtension(item))) == ErrorType.Normal;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 文件拷贝
        /// </summary>
        /// <param name="OriginPath">原始目录</param>
        /// <param name="ItemPath">目标目录</param>
        /// <param name="strength">是否允许强制拷贝</param>
        /// <returns></returns>
        public static bool Copy(string OriginPath, string ItemPath, bool strength = false)
        {
            try
            {
                // ItemPath must be non-empty; an empty string throws here and is caught as false.
                // The trailing separator lets the file name be joined by plain concatenation
                // below.
                if (ItemPath[ItemPath.Length - 1] != System.IO.Path.DirectorySeparatorChar)
                {
                    ItemPath += System.IO.Path.DirectorySeparatorChar;
                }
                if (!Directory.Exists(ItemPath))
                {
                    _ = Directory.CreateDirectory(ItemPath);
                }
                // Copies only the first .py file found and returns true at once; a folder with no
                // .py file returns false. When strength is false, an existing target makes
                // File.Copy throw, which the catch turns into false.
                foreach (string file in Directory.GetFiles(OriginPath))
                {
                    if (File.Exists(file) && System.IO.Path.GetExtension(file) == ".py")
                    {
                        File.Copy(file, (ItemPath + Path.GetFileName(file)), strength);
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// IndexPath is a path without extension, so dir\abc deletes dir\abc.py if it exists,
        /// otherwise dir\abc.txt, and never both in one call. Returns false when neither file
        /// exists or the deletion throws.
        /// </summary>
        public static bool DeleteIndex(string IndexPath)
        {
            try
            {
                if (File.Exists(IndexPath + ".py"))
                {
                    File.Delete(IndexPath + ".py");
                    return true;
                }
                else if (File.Exists(IndexPath + ".txt"))
                {
                    File.Delete(IndexPath + ".txt");
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        #endregion
    }
}
