using System;
using System.Collections.Generic;
using System.IO;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    // The script-path helpers of IndicatorFileHelper, moved here from IndicatorFileHelper.cs: they
    // need nothing of the indicator model that the rest of the class waits for, and the formula packs and
    // the chart group read them.
    public partial class IndicatorFileHelper
    {
        private static readonly string PythonFileSuffix = ".py";
        private static readonly string TextFileSuffix = ".txt";
        private static readonly string StrategyFileSuffix = ".sgy";
        private static readonly string AppDomainBaseDirectory = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Builds a script path under modules or users, in candle or trend, optionally in Main.
        /// Suffix precedence is .sgy, then .txt, then .py.
        /// </summary>
        public static string GetFormulaIndicatorPath(string pack_name, bool is_candle, bool is_system, bool is_mainpack, bool save_txt,
            bool isMyLanguage, bool isStrategy = false)
        {
            string tmppath = "\\function\\";
            if (is_candle)
                tmppath += "candle\\";
            else
                tmppath += "trend\\";

            string maindir = "";
            if (is_mainpack)
                maindir = "Main\\";

            string suffix = PythonFileSuffix;
            if (save_txt)
                suffix = TextFileSuffix;

            if (isMyLanguage)
                suffix = TextFileSuffix;

            if (isStrategy)
                suffix = StrategyFileSuffix;
            tmppath = tmppath + maindir + pack_name + suffix;
            string platform_path;
            if (is_system)
            {
                platform_path = AppDomainBaseDirectory + "modules" + tmppath;
            }
            else
            {
                // The user folder here comes from the token account, while other methods use
                // Helpers.GetCurUserName.
                string userName = NewProtocol.CurrentToken.Info.Account;
                platform_path = AppDomainBaseDirectory + "users\\" + userName + tmppath;
            }
            return platform_path;
        }

        /// <summary>
        /// 获取路径下所有指定格式的文件列表
        /// </summary>
        /// <returns></returns>
        public static List<PackInfo> GetFormulaPathFileListWithSuffix(bool IsUsers, string suffix)
        {
            var tmppath = @"modules\function\";
            if (IsUsers)
            {
                string userName = Helpers.GetCurUserName();
                tmppath = "users\\" + userName + "\\function\\candle\\";
            }
            else
            {
                tmppath += "candle\\";
            }

            var path = AppDomainBaseDirectory + tmppath;
            List<PackInfo> result = new List<PackInfo>();
            if (!Directory.Exists(path)) return result;
            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                if (Path.GetExtension(file) != suffix) continue;
                var packInfoModel = new PackInfo(Path.GetFileNameWithoutExtension(file), false, IsUsers, true, false);
                result.Add(packInfoModel);
            }
            // Main is only scanned when the top folder exists, because the method returns earlier
            // otherwise.
            path += @"Main\";
            if (!Directory.Exists(path)) return result;
            string[] files2 = Directory.GetFiles(path);
            foreach (string file in files2)
            {
                if (Path.GetExtension(file) != suffix) continue;
                var packInfoModel = new PackInfo(Path.GetFileNameWithoutExtension(file), true, IsUsers, true, false);
                result.Add(packInfoModel);
            }
            return result;
        }

        /// <summary>
        /// Maps user .py scripts by creation time, oldest first; clashing times are shifted to keep
        /// keys unique.
        /// </summary>
        public static SortedDictionary<DateTime, PackInfo> GetPythonPathFilesByCreatedTime()
        {
            var tmppath = @"modules\function\";
            string userName = Helpers.GetCurUserName();
            // The assignment above is overwritten; only the user candle folder is scanned.
            tmppath = "users\\" + userName + "\\function\\candle\\";
            var path = AppDomainBaseDirectory + tmppath;
            SortedDictionary<DateTime, PackInfo> result = new SortedDictionary<DateTime, PackInfo>();
            if (!Directory.Exists(path)) return result;
            string[] files = Directory.GetFiles(path);
            DateTime czDT = new DateTime();
            int index = 0;
            foreach (string file in files)
            {
                FileInfo info = new FileInfo(file);
                DateTime createTime = info.CreationTime;
                // czDT is seeded from the first file in the listing, even when that file is not a
                // .py script.
                czDT = index == 0 ? createTime : czDT;
                if (Path.GetExtension(file) != ".py") continue;
                var packInfoModel = new PackInfo(Path.GetFileNameWithoutExtension(file), false, true, true, false);

                if (result.ContainsKey(createTime))
                {
                    // A clash moves to one second after the last assigned time and writes it back
                    // to the file, so later runs see unique times. Example: two files at 10:00:00
                    // become 10:00:00 and 10:00:01.
                    createTime = czDT.AddSeconds(1);
                    info.CreationTime = createTime;
                    czDT = createTime;
                }
                result[createTime] = packInfoModel;
                index++;
            }
            path += @"Main\";
            if (!Directory.Exists(path)) return result;
            string[] files2 = Directory.GetFiles(path);
            foreach (string file in files2)
            {
                FileInfo info = new FileInfo(file);
                DateTime createTime = info.CreationTime;
                if (Path.GetExtension(file) != ".py") continue;
                var packInfoModel = new PackInfo(Path.GetFileNameWithoutExtension(file), true, true, true, false);

                // Main files are not shifted, so a time clash here replaces the earlier entry.
                result[createTime] = packInfoModel;
            }
            return result;
        }
    }
}
