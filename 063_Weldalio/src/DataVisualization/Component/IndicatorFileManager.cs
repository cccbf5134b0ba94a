/*
 * Reads indicator metadata and files from disk. DirectoryWalk passes an XML index to XmlLoader,
 * which turns each IndexNode element into an IndexCard and calls GetInfo to attach the .py source,
 * the .txt description and the image paths found in the folder named after that card's id. The
 * other static helpers load the built-in function library from JSON, rename, copy and delete
 * indicator files, and build the disk path of a formula indicator for the system or for the
 * current account. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Newtonsoft.Json;
using System.Text;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.DataVisualization.Component
{
    public class IndicatorFileManager
    {

        public static string BaseDir => AppDomain.CurrentDomain.BaseDirectory;

        public static List<IndexCard> DirectoryWalk(string systemindexpath, string xmlFilePath)
        {
            List<IndexCard> dirs = new List<IndexCard>();

            string root_dir = Path.Combine(BaseDir, systemindexpath);
            if (root_dir[root_dir.Length - 1] != Path.DirectorySeparatorChar)
            {
                root_dir += Path.DirectorySeparatorChar;
            }

            XmlLoader(Path.Combine(BaseDir, xmlFilePath), root_dir, ref dirs);

        

            return dirs;
        }

        public static string GetComposedFullDesp(FuncModel funcModel)
        {
            var sb = new StringBuilder();
            // Each AppendLine adds its own newline after the explicit \n, so every section is
            // followed by a blank line. A null Name, ShortDefine, Instruction or Remark
            // concatenates as empty text, and a null Example is replaced explicitly.
            sb.AppendLine(funcModel.Name + " " + funcModel.ShortDefine+"\n");
            sb.AppendLine("用法：");
            sb.AppendLine(funcModel.Instruction+"\n");
            sb.AppendLine("备注：");
            sb.AppendLine(funcModel.Remark+"\n");
            sb.AppendLine("示例：");
            sb.AppendLine((funcModel.Example ?? ""));

            return sb.ToString();
        }

        public static void XmlLoader(string path, string root_dir, ref List<IndexCard> root_dirs)
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(path);

            XmlNodeList indexnodeList = xd.SelectNodes("//IndexNode");
            foreach (XmlNode node in indexnodeList)
            {
                IndexCard indexCard = new IndexCard();
                // All five attributes must be present: a missing one makes the indexer return
                // null, and the .Value access then throws, aborting the load.
                indexCard.IndexId = node.Attributes["Index_ID"].Value;
                indexCard.index_name = node.Attributes["Index_Name"].Value;
                indexCard.Author = node.Attributes["Index_Author"].Value;
                // Tags are split on commas without trimming, so "a, b" yields "a" and " b".
                indexCard.Tags = node.Attributes["Index_Tags"].Value.Split(',');
                indexCard.CreateTime = node.Attributes["Index_CreateTime"].Value;
                GetInfo(indexCard.IndexId, root_dir, ref indexCard);
                root_dirs.Add(indexCard);
            }

        }

        public static List<FuncModel> GetSystemFunInfoList()
        {
            // Resolves to BaseDirectory followed by modules\MyLanguageFuncLib\all_func.json; a
            // missing file makes File.OpenRead throw to the caller.
            var path = "modules\\MyLanguageFuncLib\\all_func.json";
            using (FileStream fs = File.OpenRead(AppDomain.CurrentDomain.BaseDirectory + path))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    var apiResp = JsonConvert.DeserializeObject<FuncModelResp>(sr.ReadToEnd());

                    // A body that deserializes to null, such as the literal null, yields an empty
                    // list; otherwise the response's Data is returned as it is.
                    var list = apiResp != null ? apiResp.Data : new List<FuncModel>();
                    return list;
                }
            }
        }

        /// <summary>
        /// GetSystemFunInfoList read off the caller's thread (the formula editor fills its function library with it).
        /// </summary>
        public static System.Threading.Tasks.Task<List<FuncModel>> GetSystemFunInfoListAsync()
        {
            return System.Threading.Tasks.Task.Run(() => GetSystemFunInfoList());
        }

        public static void GetInfo(string id, string root_dir, ref IndexCard indexCard)
        {

            string path = Path.Combine(root_dir, id);
            if (Directory.Exists(path))
            {
                // Entries come back as full paths, with files and subfolders together, so each
                // item is classified by its extension or by being a directory.
                string[] filels = Directory.GetFileSystemEntries(path);
                if (filels.Length == 0)
                {
                    return;
                }

                foreach (string item in filels)
                {
                    // Extension tests are case-sensitive, and later matches overwrite earlier
                    // ones, so with several .py or .txt files the card keeps whichever the
                    // enumeration yields last.
                    if(Path.GetExtension(item) == ".py")
                    {
                        indexCard.PyOringinCode = item;

                    }else  if (Path.GetExtension(item) == ".txt")
                    {
                        indexCard.indexDesc = item;
                    }
                    else if (Directory.Exists(item))
                    {

                        // Every file in the subfolder becomes a detail image and the first one
                        // becomes the cover; with several subfolders, the last one processed wins.
                        string[] files = Directory.GetFiles(Path.Combine(path, item));

                        indexCard.DetailsImages = files;
                        if (files.Length > 0)
                        {
                            indexCard.CoverImg = files[0];
                        }
                    }


                }
            }
            else
            {
                return;
            }

            
        }

        public static Widgets.ErrorType ReanameFile(string OriginFile, string TargetFile)
        {
            if (File.Exists(TargetFile))
            {
                return Widgets.ErrorType.FileExists;
            }

            try
            {
                File.Move(OriginFile, TargetFile);
                // After a successful Move the origin no longer exists, and File.Delete does not
                // throw for a missing file, so this step does not change the result.
                File.Delete(OriginFile);
                return Widgets.ErrorType.Normal;

            }
            catch
            {
                return Widgets.ErrorType.UnKown;
            }
        }

        /// <summary>
        /// Renames only the first file whose name without extension equals indexname, keeping its
        /// extension. Returns true only when that rename succeeds.
        /// </summary>
        public static bool RenameFileHelper(string ItemPath, string indexname, string naem)
        {

            if (Directory.Exists(ItemPath))
            {
                string[] files = Directory.GetFiles(ItemPath);
                foreach (string item in files)
                {
                    if (Path.GetFileNameWithoutExtension(item).Equals(indexname))
                    {
                        // The name comparison is ordinal and case-sensitive; the loop stops at the
                        // first match whether or not the rename succeeds.
                        return ReanameFile(item, Path.Combine(ItemPath, naem + Path.GetExtension(item))) == Widgets.ErrorType.Normal;
                    }
                }
            }
            return false;
        }

        public static bool Copy(string OriginPath, string ItemPath, bool strength = false)
        {
            try
            {

                if (ItemPath[ItemPath.Length - 1] != Path.DirectorySeparatorChar)
                {
                    ItemPath += Path.DirectorySeparatorChar;
                }

                if (!Directory.Exists(ItemPath))
                {
                    Directory.CreateDirectory(ItemPath);
                }


                string[] files = Directory.GetFiles(OriginPath);
                foreach (string item in files)
                {
                    if (File.Exists(item))
                    {
                        string FileExtension = Path.GetExtension(item);
                        // Only the first top-level .py file in OriginPath is copied, and the
                        // method then returns true; false means no .py file was found or an
                        // exception was caught, including the one an empty ItemPath causes above.
                        if (FileExtension == ".py")
                        {
                            string destFileName = ItemPath + Path.GetFileName(item);
                            // strength is the overwrite flag: when it is false and the destination
                            // exists, File.Copy throws, and the catch logs the error and returns
                            // false.
                            File.Copy(item, destFileName, strength);
                            return true;
                        }

                    }

                }
                return false;

            }
            catch (Exception ex)
            {
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo{WidgetName = "IndicatorFileManager",Business = "Copy"}, ex);
                return false;
            }
        }


        public static bool DeleteIndex(string IndexPath)
        {
            // Because || short-circuits, the .txt deletion is attempted only when deleting the .py
            // returns false.
            var res =  WeldalioFileHelper.Delete(IndexPath + ".py") || WeldalioFileHelper.Delete(IndexPath + ".txt");
            return res;
        }

        //  获取路径
        public static string  GetFormulaIndicatorPath(string pack_name,bool is_candle,bool is_system,
          bool is_mainpack, bool save_txt, bool isMyLanguage, bool isStrategy = false)
        {

            // Example: pack_name "MA", with is_candle, is_mainpack and is_system true and save_txt
            // false, gives BaseDirectory + modules\function\candle\Main\MA.py; with is_system
            // false, the same flags give BaseDirectory +
            // users\{account}\function\candle\Main\MA.py.
            string path = "\\function\\";
            if (is_candle)
            {

                path += "candle\\";
            }
            else
            {

               path += "trend\\";
            }

            String mainpath = "";
            if (is_mainpack)
            {
                mainpath = "Main\\";
            }
            String endpath = ".py";
            
            if (save_txt)
            {
                endpath = ".txt";

            }
            path = path + mainpath + pack_name + endpath;

            string finallypath;
            if (is_system)
            {
                finallypath = AppDomain.CurrentDomain.BaseDirectory + "modules" + path;
                
            }
            else
            {
                // User paths are keyed by the current token's account, read at call time.
                var username = Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account;
                finallypath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + username + path;
            }
            return finallypath;
        }



    }
}
