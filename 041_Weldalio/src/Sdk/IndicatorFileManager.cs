/*
 * Reads indicator metadata from disk under the application base directory. GetSystemFunInfoList
 * deserializes the bundled function list from JSON once and keeps it in a static cache, and
 * GetComposedFullDesp turns one entry into help text. The two scanning methods list script files
 * with a given extension in a candle folder and its Main subfolder. They mark Main files through
 * the second IndicatorPackInfo argument; one returns a list, the other a dictionary ordered by
 * file creation time.
 */
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Weldalio.DataVisualization.Component;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    public class IndicatorFileManager
    {
        /// <summary>
        /// Shared by all callers for the life of the process. It stays null until a load returns a
        /// non-null response, so a failed load is retried on the next call.
        /// </summary>
        private static List<FuncModel> _localFuncModelCache;
        public static string BaseDir
        {
            get => AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Writes the name and short definition, then the usage, remark and example sections, each
        /// only when non-empty. The "\n" inside AppendLine adds a blank line after each of the
        /// first three sections.
        /// </summary>
        public static string GetComposedFullDesp(FuncModel funcModel)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"{funcModel.Name} {funcModel.ShortDefine}\n");
            if (!string.IsNullOrEmpty(funcModel.Instruction))
            {
                sb.AppendLine($"用法：");
                sb.AppendLine($"{funcModel.Instruction}\n");
            }
            if (!string.IsNullOrEmpty(funcModel.Remark))
            {
                sb.AppendLine($"备注：");
                sb.AppendLine($"{funcModel.Remark}\n");
            }
            if (!string.IsNullOrEmpty(funcModel.Example))
            {
                sb.AppendLine($"示例：");
                sb.AppendLine($"{funcModel.Example}");
            }
            return sb.ToString();
        }

        /// <summary>
        /// 系统指标函数信息
        /// </summary>
        public static List<FuncModel> GetSystemFunInfoList()
        {
            // Nothing here clears the cache, so edits to the JSON file are not seen after the
            // first successful load.
            if (_localFuncModelCache != null)
                return _localFuncModelCache;

            string relativePath = $"modules\\MyLanguageFuncLib\\all_func.json";
            // File.OpenRead throws if the file is missing, and nothing in this method catches it.
            using (FileStream fileStream = File.OpenRead(AppDomain.CurrentDomain.BaseDirectory + relativePath))
            {
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    string jsonString = streamReader.ReadToEnd();
                    FuncModelResp funcModelResp = JsonParser.Instanse.DeserializeToStr<FuncModelResp>(jsonString);
                    if (funcModelResp != null)
                    {
                        // If the response has no Data, the cache becomes null and null is
                        // returned; the next call then reads the file again.
                        _localFuncModelCache = funcModelResp.Data;
                        return _localFuncModelCache;
                    }
                }
            }

            return new List<FuncModel>();
        }

            //  获取自定义指标的所有内容，
        public static List<IndicatorPackInfo> GetCustomIndicatorPathFilesListWithSuffix(bool isUser, string suffix)
        {
            // User files come from users\<name>\function\candle\ and built-in ones from
            // modules\function\candle\, both under the base directory.
            string path = "modules\\function\\";
            string itemPath;
            if (isUser)
            {
                string username = Helpers.GetCurUserName();
                path = "users\\" + username + "\\function\\candle\\";
                itemPath = AppDomain.CurrentDomain.BaseDirectory + path;
            }
            else
            {
                path += "candle\\";
                itemPath = AppDomain.CurrentDomain.BaseDirectory + path;
            }


            List<IndicatorPackInfo> list = new List<IndicatorPackInfo>();

            // 存储的文件列表
            if (!Directory.Exists(itemPath))
            {
                return list;
            }

            // The py flag depends only on the suffix, so it is the same for every entry in one
            // call.
            var is_py_file = suffix == ".py";
            string[] files = Directory.GetFiles(itemPath);
            foreach (string item in files)
            {
                string FileExtension = Path.GetExtension(item);
                // Extensions are compared with ordinal equality, so suffix must include the dot
                // and match case: ".py" does not match "X.PY".
                if (FileExtension == suffix)
                {
                    IndicatorPackInfo info = new IndicatorPackInfo(Path.GetFileNameWithoutExtension(item), false, isUser, is_py_file
                    , false, false, false, false, false);
                    list.Add(info);
                }
            }
            // 存储的的main 文件列表
            itemPath += "Main\\";
            // If the candle folder is missing, the method has already returned, so Main is never
            // scanned on its own.
            if (!Directory.Exists(itemPath))
            {
                return list;
            }
            files = Directory.GetFiles(itemPath);
            foreach (string item in files)
            {
                string FileExtension = Path.GetExtension(item);
                if (FileExtension == suffix)
                {
                    IndicatorPackInfo info = new IndicatorPackInfo(Path.GetFileNameWithoutExtension(item), true, isUser, is_py_file
                    , false, false,false, false, false);

                    list.Add(info);

                }
            }


            return list;

        }

        /// <summary>
        ///  获取  自定义指标的文件路径
        /// </summary>

        public static SortedDictionary<DateTime, IndicatorPackInfo> GetUserCustomIndicatorDicWithSuffix(string suffix)
        {

            // Scans only the current user's candle folder and its Main subfolder. Entries are
            // keyed by creation time, so iteration runs from oldest to newest.
            string user_name = Helpers.GetCurUserName();
            string path = "users\\" + user_name + "\\function\\candle\\";
            string itemPath = AppDomain.CurrentDomain.BaseDirectory + path;
            SortedDictionary<DateTime, IndicatorPackInfo> list = new SortedDictionary<DateTime, IndicatorPackInfo>();

            // 存储的文件列表
            if (!Directory.Exists(itemPath))
            {
                return list;
            }

            string[] files = Directory.GetFiles(itemPath);
            foreach (string item in files)
            {
                string FileExtension = Path.GetExtension(item);
                if (FileExtension == suffix)
                {
                    FileInfo fileInfo = new FileInfo(item);
                    // Files with equal creation times share a key, so the later one replaces the
                    // earlier. Main files are added last and win such ties.
                    DateTime cTime = fileInfo.CreationTime;
                    var is_py_file = FileExtension == ".py";
                    IndicatorPackInfo info = new IndicatorPackInfo(Path.GetFileNameWithoutExtension(item), false, true,
                        is_py_file, false, false, false, false, false);
                    // 文件名+false +用户自建 +.PY文件
                    list[cTime] = (info);
                }
            }
            // 存储的的main 文件列表
            itemPath += "Main\\";
            if (!Directory.Exists(itemPath))
            {
                return list;
            }
            files = Directory.GetFiles(itemPath);
            foreach (string item in files)
            {
                string FileExtension = Path.GetExtension(item);
                if (FileExtension == suffix)
                {
                    FileInfo fileInfo = new FileInfo(item);
                    DateTime cTime = fileInfo.CreationTime;
                    var is_py_file = FileExtension == ".py";
                    IndicatorPackInfo info = new IndicatorPackInfo(Path.GetFileNameWithoutExtension(item), true, true
                    , is_py_file, false, false, false, false, false);

                    list[cTime] = (info);

                }
            }
            return list;
        }
    }
}
