/*
 * Loads the watch-assist user settings from XML: a default template chosen by the account's level
 * is merged with the user's own file when one exists. Load runs on a background task and fills
 * fields by reflection through ImportConfig or ImportMergedConfig. Save writes a given element to
 * the user file for the same level. Both hold _locker around their file access, as does the
 * settings property.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Config;

namespace Weldalio.Sdk
{
    public class WatchAssistsUserConfig : IConfig<XElement>
    {
        private WatchAssistsConfig _watchAssistConfig;
        /// <summary>
        /// Guards the settings reference and the file reads and writes, so that Load on its
        /// background task and Save do not overlap.
        /// </summary>
        private readonly object _locker = new object();

        /// <summary>
        /// A shared instance; the public constructor still allows separate instances.
        /// </summary>
        public static WatchAssistsUserConfig Instance { get; private set; } = new WatchAssistsUserConfig();

        public WatchAssistsUserConfig() { }
        public WatchAssistsConfig WatchAssistsConfig
        {
            get
            {
                lock (_locker)
                {
                    return _watchAssistConfig;
                }
            }
            set
            {
                lock (_locker)
                {
                    _watchAssistConfig = value;
                }
            }
        }

        public XElement ExportConfig()
        {
            throw new NotImplementedException();
        }

        public void ImportConfig(XElement xe)
        {
            // Walks every field of this class, static ones included, and creates an empty object
            // of each field's type. Only objects implementing IConfig<XElement> are kept, and each
            // is filled from the child element named after the field's type, not the field's name;
            // for example, a field of type WatchAssistsConfig would read <WatchAssistsConfig>. A
            // field without a matching element keeps its value. Adding a field whose type lacks a
            // parameterless constructor makes CreateInstance throw.
            var fis = typeof(WatchAssistsUserConfig).GetRuntimeFields();
            foreach (var fi in fis)
            {
                var fieldType = fi.FieldType;
                var fieldValue = Activator.CreateInstance(fieldType);
                if (fieldValue is IConfig<XElement> config)
                {
                    var fieldName = fieldType.Name;
                    var element = xe.Element(fieldName);
                    if (element != null)
                    {
                        config.ImportConfig(element);
                        // Sets the field directly, not through the locked property; Load calls
                        // this while already holding _locker.
                        fi.SetValue(this, config);
                    }
                }
            }
        }
        /// <summary>
        /// The write has finished when this returns, but the caller cannot see its errors. Any
        /// failure is only logged here.
        /// </summary>
        public void Save(XElement xe)
        {
            try
            {
                lock (_locker)
                {
                    // The level picks the same file name that Load reads, so settings saved at one
                    // level are not seen at the other.
                    if (NewProtocol.CurrentToken.AuthPassport.IsLevel2())
                    {
                        // The users folder is not created here; if it is missing, the write throws
                        // into the catch below.
                        File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "WatchAssistUserConfig.xml"), xe.ToString(), Encoding.UTF8);
                    }
                    else
                    {
                        File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "WatchAssistUserLevelOneConfig.xml"), xe.ToString(), Encoding.UTF8);
                    }
                }

            }
            catch (Exception e)
            {
                Logger.Error($"用户设置保存失败{e.Message}", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "WatchAssistsUserConfig", Business = "Save", Message = "用户设置保存失败" }, e);
                Logger.Error($"{e.StackTrace}", true);
            }
        }

        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            var fis = typeof(WatchAssistsUserConfig).GetRuntimeFields();
            foreach (var fi in fis)
            {
                var fieldType = fi.FieldType;
                var fieldValue = Activator.CreateInstance(fieldType);
                if (fieldValue is IConfig<XElement> config)
                {
                    var fieldName = fieldType.Name;
                    var element1 = xe_default.Element(fieldName);
                    var element2 = xe_user.Element(fieldName);
                    if (element1 != null)
                    {
                        // Only the template element must exist; the user element is passed on even
                        // when null, leaving the merge to the field's own type.
                        config.ImportMergedConfig(element1, element2);
                        fi.SetValue(this, config);
                    }
                }
            }
        }

        public bool IsLoaded { get; set; }

        public async Task Load(bool falg = true)
        {
            // Set before the work starts, so it is already true during loading and stays true if
            // loading fails.
            IsLoaded = true;
            await Task.Run(() =>
            {
                try
                {
                    // The lock is held through both file reads and the import, so a Save waits
                    // until the fields are filled.
                    lock (_locker)
                    {
                        XElement userXe; string userPath;
                        XElement xeTemplate;
                        if (NewProtocol.CurrentToken.AuthPassport.IsLevel2())
                        {
                            xeTemplate = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules", "WatchAssist", "DefaultLevelTwoConfig.xml"));
                            userPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "WatchAssistUserConfig.xml");
                        }
                        else
                        {
                            xeTemplate = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules", "WatchAssist", "DefaultLevelOneConfig.xml"));
                            userPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "WatchAssistUserLevelOneConfig.xml");
                        }
                        // Passing false ignores any user file and loads the template alone.
                        if (File.Exists(userPath) && falg) //闪电精灵第一次加载没有用户文件，这时只读配置文件
                        {
                            try
                            {
                                userXe = XElement.Load(userPath);
                                ImportMergedConfig(xeTemplate, userXe);
                            }
                            catch
                            {
                                // A user file that cannot be parsed or merged is set aside, and
                                // the template is imported on its own; the file on disk is left
                                // unchanged.
                                ImportConfig(xeTemplate);
                            }
                        }
                        else
                        {
                            ImportConfig(xeTemplate);
                        }
                    }

                }
                catch (Exception e)
                {
                    // Reached when the level check, the template read or the template import
                    // fails; fields not yet set keep their earlier values.
                    Logger.Error($"短线精灵读取数据失败{e.Message}", true);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "WatchAssistsUserConfig", Business = "Load", Message = "短线精灵读取数据失败" }, e);
                    Logger.Error($"{e.StackTrace}", true);
                }
            });
        }
    }
}
