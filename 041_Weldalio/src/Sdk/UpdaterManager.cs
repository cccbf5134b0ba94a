/*
 * Wraps update-related actions for the running client: starting the launcher to check for an
 * update, recording the last user ID, and reading or writing the auto-upgrade mode. Each method
 * that touches files finds the SyleliaConfig folder beside the current process's main module, so
 * the paths follow the executable's location, not the working directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Sylelia;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 升级管理类
    /// </summary>
    public static class UpdaterManager
    {
        /// <summary>
        /// 检查升级
        /// </summary>
        public static void CheckUpdate()
        {
            LauncherManager.StartLauncher(true, false);
        }

        /// <summary>
        /// 保存最近登录用户信息
        /// </summary>
        /// <param name="userID"></param>
        public static void UpdateUserInfo(string userID)
        {

            FileInfo fileProcess = new FileInfo(Process.GetCurrentProcess().MainModule.FileName);
            string workDirc = fileProcess.DirectoryName;
            string path = Path.Combine(workDirc, "SyleliaConfig");

            //判断是否存在
            if (Directory.Exists(path))
            {
                string file = Path.Combine(path, "users.ini");
                // Writes a [last] section with a single last_userid key, so userID "u1" gives the
                // line "last_userid=u1". When the folder is missing, nothing is written and only
                // an info log is produced.
                string contents = "[last]" + Environment.NewLine
                                    + "last_userid=" + userID + Environment.NewLine;
                WeldalioFileHelper.WriteAllText(file, contents);
            }
            else
                Logger.Info("[UpdaterManager] 配置文件夹不存在，无需设置", true);
        }

        internal static AutoUpgradeType GetAutoUpgradeType()
        {
            FileInfo fileProcess = new FileInfo(Process.GetCurrentProcess().MainModule.FileName);
            string workDirc = fileProcess.DirectoryName;
            string iniFile = Path.Combine(workDirc, @"SyleliaConfig\UpdateCfg.ini");

            string iniContent = IniCfgHelper.ReadValue(iniFile, "update", "updatetype", "0");

            // Only the exact text "0" maps to Normal, and "0" is also the fallback passed to
            // ReadValue. Any other text, such as "1" or "yes", selects AutoDownload.
            bool IsAuto = (iniContent == "0" ? false : true);

            if (IsAuto)
                return AutoUpgradeType.AutoDownload;
            else
                return AutoUpgradeType.Normal;
        }

        internal static void SetAutoUpgradeType(AutoUpgradeType type)
        {
            FileInfo fileProcess = new FileInfo(Process.GetCurrentProcess().MainModule.FileName);
            string workDirc = fileProcess.DirectoryName;
            string iniFile = Path.Combine(workDirc, @"SyleliaConfig\UpdateCfg.ini");

            // Stores the enum's integer value. GetAutoUpgradeType reads this back as Normal only
            // if that integer is 0.
            string iniContent =  ((int)type).ToString();

           IniCfgHelper.WriteValue(iniFile,  "update", "updatetype", iniContent);
        }
    }

}
