/*
 * Stores and loads per-user custom page files: docking layouts written by XmlLayoutSerializer as
 * "<name>Template.config" and linked-panel settings serialized as SortCollection in
 * "<name>Config.xml". The single instance comes from Instance. Path helpers create their folder
 * when it is missing and return a file path, and the save and load methods build on them. Layout
 * saves go through a temp file that then replaces the template, while page data is written
 * straight to its file. User folders sit under users/<current user>/CustomPage, and system folders
 * under modules/CustomPageConfig beside the app.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Layout.Serialization;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using WeldalioDirectory = Weldalio.Sdk.Util.WeldalioDirectory;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class CustomPageManager
    {
        #region 单例

        /// <summary>
        /// Shared lock for both the singleton and the lazily created settings box.
        /// </summary>
        private static object _locked = new object();

        private static CustomPageManager _instance = null;

        public static CustomPageManager Instance
        {
            get
            {
                // Double-checked: the unlocked test skips locking once the instance exists, and
                // the locked test stops two threads from both creating it.
                if (_instance == null)
                {
                    lock (_locked)
                    {
                        if (_instance == null)
                        {
                            _instance = new CustomPageManager();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        /// <summary>
        /// Created on first access, under the same lock as Instance.
        /// </summary>
        public CustomWidgetSettingBox CustomWidgetSettingBox
        {
            get
            {
                if (_customWidgetSettingBox == null)
                {
                    lock (_locked)
                    {
                        if (_customWidgetSettingBox == null)
                        {
                            _customWidgetSettingBox = new CustomWidgetSettingBox();
                        }
                    }
                }
                return _customWidgetSettingBox;
            }
        }

        private CustomWidgetSettingBox _customWidgetSettingBox;

        private CustomPageManager()
        {
        }

        /// <summary>
        /// 自定义布局模板文件夹
        /// </summary>
        public static readonly string CustomDockingTemplateFolderPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "CustomPage", "CustomDockingTemplate");
        /// <summary>
        /// 自定义页面模块配置文件夹
        /// </summary>
        public static readonly string CustomPageConfigFolderPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "CustomPage", "CustomPageTemplate");
        /// <summary>
        /// 系统布局模块
        /// </summary>
        public static readonly string SystemCustomPagePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules", "CustomPageConfig");

        /// <summary>
        /// Built from SystemCustomPagePath declared above; static fields initialise in text order,
        /// so moving this line above it would combine with null.
        /// </summary>
        public static readonly string SystemDockingTemplateFolderPath = System.IO.Path.Combine(SystemCustomPagePath, "CustomDockingTemplate");

        /// <summary>
        /// 系统相联选择单组的模板
        /// </summary>
        public readonly string SystemCombinePanelTemplateFolderPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules", "CustomPageConfig", "CustomCombinePanelTemplate");
        /// <summary>
        /// 用户联动选择单组的模板
        /// </summary>
        public readonly string UserCombinePanelTemplateFolderPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "CustomPage", "CustomCombinePanelTemplate");


        /// <summary>
        /// 这里是由于旧的挂件组和挂件的key已经改变，如果旧的插件挂载到环球的时候，就会无法正常显示，因此这里通过旧的key找到插件ID的方式进行解决
        /// </summary>
        private readonly Dictionary<string,string> _oldWidgetKeyConverToPluginID=new Dictionary<string,string>(){
            { "FavoriteBlockPage","FavoriteBlockMT"},
            { "NewTradingHistory","TradingHistoryMT"},
            { "NewWatchWidget","KeyStatisticsMT"},
            { "NewWatchMT","KeyStatisticsMT"},
            { "IntelligentDiagnosisPage","IntelligentDiagnosisMT"},
             { "MiniChartGroupWidget","MiniChartGroupMT"},
        };

        #region 页面布局管理

        /// <summary>
        /// Example: templateName "Main" and directory D give D/MainTemplate.config; the directory
        /// is created if absent, even when the path is only going to be read.
        /// </summary>
        public static string GetTemplatePath(string templateName, string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                WeldalioDirectory.CreateDirectory(directoryPath);
            }
            return Path.Combine(directoryPath, templateName + "Template.config");
        }

        /// <summary>
        /// 获取自定义的窗口布局模板
        /// </summary>
        /// <param name="templateName"></param>
        /// <returns></returns>
        public string GetCustomDockingTemplate(string templateName)
        {
            return GetTemplatePath(templateName, CustomDockingTemplateFolderPath);
        }

        /// <summary>
        /// 获取模块指定名的系统布局模板
        /// </summary>
        /// <param name="templateName"></param>
        /// <returns></returns>
        public string GetSystemDockingTemplate(string templateName)
        {
            // Because it goes through GetTemplatePath, this may create the system template folder
            // under modules.
            return GetTemplatePath(templateName, SystemDockingTemplateFolderPath);
        }

        /// <summary>
        /// 获取组布局单组
        /// </summary>
        /// <param name="templateName"></param>
        /// <returns></returns>
        public string GetSystemCombinePanelTemplate(string templateName)
        {
            // Same as GetTemplatePath applied to SystemCombinePanelTemplateFolderPath.
            if (!Directory.Exists(SystemCombinePanelTemplateFolderPath))
            {
                WeldalioDirectory.CreateDirectory(SystemCombinePanelTemplateFolderPath);
            }
            return Path.Combine(SystemCombinePanelTemplateFolderPath, templateName + "Template.config");
        } 

        public bool DeleteCustomDockingTemplate(string templateName)
        {
            try
            {
                var fileName = templateName + "Template.config";
                DirectoryInfo directoryInfo = new DirectoryInfo(CustomDockingTemplateFolderPath);
                // templateName is used as a search pattern, so * or ? in it can match and delete
                // several files. No match still returns true, while a missing folder makes
                // GetFiles throw and gives false.
                foreach (var file in directoryInfo.GetFiles(fileName))
                {
                    file.Delete();
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Error("删除用户自定义布局配置异常" + e.Message, true);
                return false;
            }
        }

        /// <summary>
        /// The file name comes from the DockingName of the serializer's Manager; a null serializer
        /// returns false without touching disk.
        /// </summary>
        public bool SaveDockingData(XmlLayoutSerializer xmlLayoutSerializer)
        {
            if (xmlLayoutSerializer == null)
            {
                return false;
            }
            return SaveDockingData(xmlLayoutSerializer, xmlLayoutSerializer.Manager.DockingName);
        }

        public bool SaveDockingData(XmlLayoutSerializer xmlLayoutSerializer, string templateName)
        {
            string tempTemplatePath = GetCustomDockingTemplate(templateName);

            // The layout is first written to Temp_<name>Template.config and only then moved over
            // the real template, so a failing Serialize leaves the previous template as it was.
            string path = GetCustomDockingTempTemplate(templateName);
            // Locking the serializer stops two saves of the same layout from writing the temp file
            // at once.
            lock (xmlLayoutSerializer)
            {
                if (!System.IO.File.Exists(path))
                {
                    // Close releases the handle from Create so Serialize can open the file.
                    System.IO.File.Create(path).Close();
                }

                try
                {
                    xmlLayoutSerializer.Serialize(path);
                    // The written layout replaces an existing template (net48 has no overwriting Move).
                    if (System.IO.File.Exists(tempTemplatePath)) System.IO.File.Replace(path, tempTemplatePath, null); else System.IO.File.Move(path, tempTemplatePath);
                    return true;
                }
                catch (Exception e)
                {
                    // Errors are logged and reported as false, never thrown.
                    Logger.Error("保存用户自定义布局配置异常" + e.Message, true);
                    return false;
                }
            }
        }

        public void SaveDockingManagerConfig(IEnumerable<XmlLayoutSerializer> serializers, Weldalio.LayoutManager.DockingManager saveDockingManager = null)
        {
            // With no manager given, every serializer is saved. Otherwise only the first whose
            // Manager matches is saved; if none matches, the null serializer makes SaveDockingData
            // return false, and that result is ignored here.
            if (saveDockingManager == null)
            {
                foreach (var item in serializers)
                {
                    SaveDockingData(item);
                }
            }
            else
            {
                var item = serializers.FirstOrDefault(item => item.Manager == saveDockingManager);
                SaveDockingData(item);
            }
        }

        private string GetCustomDockingTempTemplate(string templateName)
        {
            if (!Directory.Exists(CustomDockingTemplateFolderPath))
            {
                WeldalioDirectory.CreateDirectory(CustomDockingTemplateFolderPath);
            }
            // Example: "Main" gives CustomDockingTemplateFolderPath/Temp_MainTemplate.config, next
            // to the MainTemplate.config it will replace.
            return Path.Combine(CustomDockingTemplateFolderPath, "Temp_" + templateName + "Template.config");
        }

        #endregion

        #region 相联管理

     

        /// <summary>
        /// 读取相联板块配置文件
        /// </summary>
        /// <param name="configName"></param>
        /// <returns></returns>
        public string GetCustomPageConfig(string configName)
        {
            if (!Directory.Exists(CustomPageConfigFolderPath))
            {
                Directory.CreateDirectory(CustomPageConfigFolderPath);
            }
            // Example: configName "Board" gives CustomPageConfigFolderPath/BoardConfig.xml.
            return System.IO.Path.Combine(CustomPageConfigFolderPath, configName + "Config.xml");
        }

        /// <summary>
        /// 读取相联板块配置文件
        /// </summary>
        /// <param name="configName"></param>
        /// <returns></returns>
        public SortCollection GetCustomPageData(string configName)
        {
            var path = GetCustomPageConfig(configName);

            // A missing file gives null; XML errors from DeserializeXml propagate to the caller.
            if (File.Exists(path))
            {
                return DeserializeXml<SortCollection>(path);
            }
            return null;
         
        }

        /// <summary>
        /// Returns true with a null result when the file does not exist, and false only when
        /// reading throws, so callers must check both.
        /// </summary>
        public bool TryGetCustomPageData(string configName, out SortCollection sortCollection)
        {
            sortCollection = null;
            try
            {
                sortCollection = GetCustomPageData(configName);
                return true;
            }catch(Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 保存相联板块配置文件
        /// </summary>
        /// <param name="sortCollection"></param>
        /// <param name="configName"></param>
        /// <returns></returns>
        public bool SavePageData(SortCollection sortCollection, string configName)
        {
            var path = GetCustomPageConfig(configName);

            // Locks the collection so two saves cannot serialize it at once; a null collection
            // throws here, outside the try.
            lock (sortCollection)
            {
                if (!File.Exists(path))
                {
                    File.Create(path).Close();
                }

                try
                {
                    // StreamWriter truncates the existing file, and the XML is written straight to
                    // the target rather than through a temp file.
                    using (StreamWriter writer = new StreamWriter(path))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SortCollection));
                        serializer.Serialize(writer, sortCollection);
                    }

                    return true;
                }
                catch (Exception e)
                {
                    Logger.Error("保存用户自定义页面配置异常" + e.Message, true);
                    return false;
                }
            }
        }


        /// <summary>
        /// 反序列化XML文件
        /// </summary>
        /// <typeparam name="RT"></typeparam>
        /// <param name="xmlPath"></param>
        /// <returns></returns>
        private RT DeserializeXml<RT>(string xmlPath) where RT : class
        {
            using (XmlReader xmlReader = XmlReader.Create(xmlPath))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(RT));
                // as RT returns null instead of throwing when the deserialized object is not an
                // RT.
                return serializer.Deserialize(xmlReader) as RT;
            }
        }

        /// <summary>
        /// Example: "NewWatchWidget" maps to "KeyStatisticsMT", "Foo" becomes "FooMT", and "BarMT"
        /// is returned unchanged; a null key throws in TryGetValue.
        /// </summary>
        private string WidgetKeyToPluginID(string key)
        {
            if (_oldWidgetKeyConverToPluginID.TryGetValue(key,out var pluginID))
            {
                key = pluginID;
            }
            else if (!key.EndsWith("MT"))
            {
                key += "MT";
            }
            return key;
        }

        #endregion
    }
}
