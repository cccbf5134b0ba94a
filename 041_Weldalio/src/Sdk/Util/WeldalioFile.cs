/*
 * Wraps common file, directory, XML-save and process-start operations so their exceptions are
 * caught instead of thrown. Each caught failure is reported through
 * StatisticApmCenter.Instance.GenerateWidgetApmInfo with a WidgetStatisticInfo naming the
 * operation. The bool-returning methods then return false, while the void methods give callers no
 * sign of failure.
 */
using Weldalio.Sdk.Apm;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Xml;

namespace Weldalio.Sdk.Util
{
    public static class WeldalioFile
    {
        /// <summary>
        /// Returns true only when the file existed and was deleted; a missing file and a failed
        /// delete both return false, and only the failure is reported.
        /// </summary>
        public static bool Delete(string Path)
        {
            try
            {
                if (File.Exists(Path))
                {
                    File.Delete(Path);
                    return true;
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo
                (
                new WidgetStatisticInfo { WidgetName = "WeldalioFile", Business = "Delete", Message = Path + "删除异常" }
                 , ex);
            }
            return false;
        }

        /// <summary>
        /// Deletes the directory recursively with all its contents; as in Delete, false covers both
        /// a missing directory and a reported failure.
        /// </summary>
        public static bool DeleteDirectory(string dirPath)
        {
            try
            {
                if (Directory.Exists(dirPath))
                {
                    Directory.Delete(dirPath, true);
                    return true;
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo
                 (
                     new WidgetStatisticInfo { WidgetName = "WeldalioFile", Business = "DeleteDirectory", Message = dirPath + "删除异常" }
                      , ex);
            }
            return false;
        }
        public static bool Create(string fileName)
        {
            try
            {
                // File.Create creates or truncates the file; the using block disposes the returned
                // stream at once, so no handle stays open.
                using (File.Create(fileName)) { return true; }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo
                (
                new WidgetStatisticInfo { WidgetName = "WeldalioFile", Business = "Create", Message = fileName + ":Create File Error!" }
                 , ex);
            }
            return false;
        }

        public static bool Copy(string sourceFilePath, string targetFilePath)
        {
            try
            {
                // Overwrite is not allowed, so an existing target makes File.Copy throw and the
                // method returns false after reporting.
                File.Copy(sourceFilePath, targetFilePath);
                return true;
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo
                (
                new WidgetStatisticInfo { WidgetName = "WeldalioFile", Business = "Copy", Message = sourceFilePath + " to " + targetFilePath + " :Create File Error!" }
                 , ex);
            }
            return false;
        }

        /// <summary>
        /// Extension method on XmlDocument; false means Save threw.
        /// </summary>
        public static bool XmlSave(this XmlDocument xml, string fileName)
        {
            try
            {
                xml.Save(fileName);
                return true;
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo
                 (
                     new WidgetStatisticInfo { WidgetName = "WeldalioFile", Business = "XmlSave", Message = fileName + "xml保存异常" }
                      , ex);
            }
            return false;
        }

        /// <summary>
        /// Creates or overwrites configFile with content; a failure is reported under the widget
        /// name JsonHelper, with no path included.
        /// </summary>
        public static void WriteAllText(string configFile, string content)
        {
            try
            {
                File.WriteAllText(configFile, content);
            }
            catch (Exception ex)
            {
                WidgetStatisticInfo widgetStatisticInfo = new WidgetStatisticInfo { WidgetName = "JsonHelper", Business = "WriteAllText" };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(widgetStatisticInfo, ex);
            }
        }

        /// <summary>
        /// 启动Launcher
        /// </summary>
        /// <param name="launcherPath"></param>
        public static void StartLauncherWithParameter(string launcherPath, string arg)
        {
            // A missing launcher is skipped silently: nothing is started and nothing is reported.
            if (!File.Exists(launcherPath))
            {
                return;
            }

            try
            {
                // Process.Start does not wait for the launched process; arg is passed unchanged as
                // its command line.
                System.Diagnostics.Process.Start(launcherPath, arg);
            }
            catch (Exception ex)
            {
                WidgetStatisticInfo widgetStatisticInfo = new WidgetStatisticInfo { WidgetName = "WeldalioFile", Business = "StartLauncherWithParameter" };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(widgetStatisticInfo, ex);
            }
        }

        /// <summary>
        /// Same as WeldalioDirectory.CreateDirectory, but returns nothing and the report carries no
        /// path.
        /// </summary>
        public static void WeldalioCreateDirectory(string filePath)
        {
            try
            {
                // Also succeeds when the directory already exists.
                Directory.CreateDirectory(filePath);
            }
            catch (Exception ex)
            {
                WidgetStatisticInfo widgetStatisticInfo = new WidgetStatisticInfo { WidgetName = "WeldalioFile", Business = "WeldalioCreateDirectory" };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(widgetStatisticInfo, ex);
            }
        }
    }
}
