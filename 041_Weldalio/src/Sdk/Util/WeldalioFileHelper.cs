/*
 * Gathers files from the user temp folder. It keeps the newest file in each of six name categories
 * and every crash file written today. It also makes fresh _copy.log copies of matching logs under
 * a version folder. One pass over the temp folder tracks the latest LastWriteTime per category,
 * and the copies are made before the list is returned.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// 用于获取需要的文件
    /// </summary>
    internal static class WeldalioFileHelper
    {
        /// <summary>
        /// 获取需要的文件，包括：
        /// 本地临时目录下PassPort、SessionState、PushJob、Hard、Soft、CBAS各自最新的一个文件
        /// 本地临时目录下当天修改过的HevoCrash文件
        /// 本地临时目录/Weldalio/WeldalioB2C/&lt;版本号&gt;/下所有 同花顺远航版*.log 文件的副本（文件名加 _copy 后缀），原来的文件不动
        /// </summary>
        /// <returns>文件列表</returns>
        public static List<FileInfo> GetFiles()
        {
            var fileList = new List<FileInfo>();
            var path = Path.GetTempPath();
            var dir = new DirectoryInfo(path);


            FileInfo passPortFile = null;
            FileInfo sessionStateFile = null;
            FileInfo pushJobFile = null;
            FileInfo hardFile = null;
            FileInfo reqSoftFile = null;
            FileInfo bratenorFile = null;
            // Categories are tested in this order and each file goes only to its first match, so a
            // name containing both "Hard" and "Soft" counts as Hard.
            foreach (FileInfo fi in dir.GetFiles())
            {
                var name = fi.Name;
                if (name.Contains("PassPort"))
                {
                    if (passPortFile == null || fi.LastWriteTime > passPortFile.LastWriteTime)
                        passPortFile = fi;
                }
                else if (name.Contains("SessionState"))
                {
                    if (sessionStateFile == null || fi.LastWriteTime > sessionStateFile.LastWriteTime)
                        sessionStateFile = fi;
                }
                else if (name.Contains("PushJob"))
                {
                    if (pushJobFile == null || fi.LastWriteTime > pushJobFile.LastWriteTime)
                        pushJobFile = fi;
                }
                else if (name.Contains("Hard"))
                {
                    if (hardFile == null || fi.LastWriteTime > hardFile.LastWriteTime)
                        hardFile = fi;
                }
                else if (name.Contains("Soft"))
                {
                    if (reqSoftFile == null || fi.LastWriteTime > reqSoftFile.LastWriteTime)
                        reqSoftFile = fi;
                }
                else if (name.Contains("BRATENOR"))
                {
                    if (bratenorFile == null || fi.LastWriteTime > bratenorFile.LastWriteTime)
                        bratenorFile = fi;
                }
                else if (name.Contains("WeldalioCrash"))
                {
                    // Compares local calendar dates as yyyy-MM-dd strings, so any file written
                    // today qualifies whatever the time.
                    if (fi.LastWriteTime.ToString("yyyy-MM-dd") == DateTime.Now.ToString("yyyy-MM-dd"))
                        fileList.Add(fi);
                }
            }

            var dir1 = new DirectoryInfo(path + "\\Weldalio\\WeldalioB2C\\" + AppHelpers.GetExeVersion());
            // A missing version folder yields no copies; subfolders are searched too.
            foreach (FileInfo fi in dir1.Exists ? dir1.GetFiles("同花顺远航版*.log", SearchOption.AllDirectories) : new FileInfo[0])
            {
                // Names containing "copy" are skipped so copies made by an earlier call are not
                // copied again.
                if (!fi.Name.Contains("copy"))
                {
                    // Cuts the last four characters, the ".log" of a name like "x.log", giving
                    // "x_copy.log"; an existing copy is overwritten.
                    var newFilePath = fi.FullName.Substring(0, fi.FullName.Length - 4) + "_copy.log";
                    File.Copy(fi.FullName, newFilePath, true);
                    fileList.Add(new FileInfo(newFilePath));
                }
            }
            // These six are added even when no file matched, so any of these slots can hold null.
            fileList.Add(passPortFile);
            fileList.Add(sessionStateFile);
            fileList.Add(pushJobFile);
            fileList.Add(hardFile);
            fileList.Add(reqSoftFile);
            fileList.Add(bratenorFile);
            return fileList;
        }
    }
}
