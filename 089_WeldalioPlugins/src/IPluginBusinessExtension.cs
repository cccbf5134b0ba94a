/*
 * Extension methods that give plugins a default XML settings lifecycle: building the per-user or
 * system default file path, and loading, saving and deleting the file. The path comes from the
 * director's PluginID and, when it is set, the PluginGuid, so each plugin instance can keep its
 * own file. Load, save and delete catch every exception and report it to the APM statistic center
 * with the operation name and the plugin's settings path. The caller gets null or false instead of
 * an exception.
 */
namespace Weldalio.Plugins
{
    using Weldalio.Plugin.Interface;
    using Weldalio.Plugin.Settings;
    using Weldalio.Plugin.XMLSerialize;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Apm;

    using System;
    using System.IO;

    public static class IPluginBusinessExtension
    {
        /// <summary>
        /// 获取SerializeSettings序列化磁盘位置
        /// </summary>
        /// <returns></returns>
        public static string DefaultGetSerializeSettingsFilePath(this IPluginBusiness pluginBusines)
        {
            // A null or empty PluginGuid gives the shared file name: PluginID Foo yields
            // Settings.Foo.xml, and the same plugin with guid g1 yields Settings.Foo.g1.xml.
            var serializeFileName = string.IsNullOrEmpty(pluginBusines.PluginGuid) ?
                string.Format("Settings.{0}.xml", pluginBusines.Director.PluginID) :
                string.Format("Settings.{0}.{1}.xml", pluginBusines.Director.PluginID, pluginBusines.PluginGuid);
            // The path is relative, under users/<current user>/PluginSettings/<PluginID>, so each
            // user keeps separate settings.
            return Path.Combine("users", Helpers.GetCurUserName(), "PluginSettings",
                pluginBusines.Director.PluginID, serializeFileName);
        }

        public static string SystemDefaultGetSerializeSettingsFilePath(this IPluginBusiness pluginBusines)
        {
            var serializeFileName = string.IsNullOrEmpty(pluginBusines.PluginGuid) ?
                string.Format("Settings.{0}.xml", pluginBusines.Director.PluginID) :
                string.Format("Settings.{0}.{1}.xml", pluginBusines.Director.PluginID, pluginBusines.PluginGuid);
            // Uses the same file name as the user path but sits under modules/CustomPageConfig.
            // MTPluginBase.GetSettingPath falls back to it when no user file exists.
            return Path.Combine("modules", "CustomPageConfig", "PluginSettings",
                pluginBusines.Director.PluginID, serializeFileName);

        }

        /// <summary>
        /// 尝试加载配置文件
        /// </summary>
        /// <returns>加载配置情况</returns>
        public static PluginSettings DefaultTryLoadSettings(this IPluginBusiness pluginBusines, string pluginSettingFilePath)
        {
            // Stays null when the file is missing or deserialization throws, so callers must
            // accept a null result.
            PluginSettings settings = null;
            try
            {
                if (File.Exists(pluginSettingFilePath))
                {
                    settings = SerializationHelper.DeserializeXML<SerializedPluginSettings>(pluginSettingFilePath).ToSetting();
                }
            }
            catch (Exception e)
            {
                // The logged message is the plugin's own PluginSettingFilePath, not the
                // pluginSettingFilePath argument that was loaded.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = pluginBusines.Director.PluginID, Business = "DefaultTryLoadSettings", Message = pluginBusines.PluginSettingFilePath }, e);
            }
            return settings;
        }

        /// <summary>
        /// 从磁盘中持久化已序列化数据
        /// </summary>
        public static void DefaultSaveSettings(this IPluginBusiness pluginBusines,PluginSettings settings)
        {
            try
            {
                if (settings == null)
                {
                    // A null settings object writes nothing and leaves any existing file in place.
                    return;
                }
                var file = new FileInfo(pluginBusines.PluginSettingFilePath);
                // The per-plugin folder is created on the first save so that serialization does
                // not hit a missing directory.
                if (!Directory.Exists(file.Directory.FullName))
                {
                    Directory.CreateDirectory(file.Directory.FullName);
                }
                SerializationHelper.SerializeXML(new SerializedPluginSettings(settings), pluginBusines.PluginSettingFilePath);
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = pluginBusines.Director.PluginID, Business = "DefaultSaveSettings", Message = pluginBusines.PluginSettingFilePath }, e);
            }
        }

        /// <summary>
        /// 删除配置文件
        /// </summary>
        /// <returns></returns>
        public static bool DefaultDeleteSettings(this IPluginBusiness pluginBusines)
        {
            try
            {
                var path = pluginBusines.PluginSettingFilePath;
                // Returns true only when a file existed and was deleted. A missing file and a
                // caught exception both give false.
                if (File.Exists(path))
                {
                    File.Delete(path);
                    return true;
                }
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = pluginBusines.Director.PluginID, Business = "DefaultDeleteSettings", Message = pluginBusines.PluginSettingFilePath }, e);
            }
            return false;
        }
    }
}
