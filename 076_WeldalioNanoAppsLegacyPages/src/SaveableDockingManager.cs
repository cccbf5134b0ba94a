/*
 * Loads and persists a docking layout per docking name: Init tries the per-user config file, then
 * SystemConfigPath, then a layout built in code, deleting a user file that fails to deserialize.
 * After a user edit on a visible manager, a save is scheduled through
 * RefreshWithoutLagging.ExecuteLatest and run on the UI dispatcher, and closing the main window
 * saves as well. Saving serializes into a Temp_ file beside the config, then replaces or moves it
 * onto the config path. PluginDockingManager hooks the serializer callback so each restored model
 * gets a plugin widget or a placeholder, or is cancelled.
 */
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Layout;
using Weldalio.LayoutManager.Layout.Serialization;
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Util;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Core;
using System.Linq;

namespace Weldalio.NanoApps.LegacyPages
{
    public class SaveableDockingManager : DockingManager
    {
        /// <summary>
        /// Fallback layout file; when it is unset or missing, File.Exists is false and the
        /// code-built layout is used.
        /// </summary>
        public string SystemConfigPath { get; set; }
        #region IO管理
        private bool _isEdditing = false;
        private string _configPath;
        /// <summary>
        /// Setting the path also derives the temp path in the same directory, e.g.
        /// "MainTemplate.config" gives "Temp_MainTemplate.config"; FileInfo rejects a null or empty
        /// value.
        /// </summary>
        public string ConfigPath
        {
            get => _configPath;
            set
            {
                _configPath = value;
                var info = new FileInfo(_configPath);
                string tempPath = "Temp_" + info.Name;
                _tempConfigPath = Path.Combine(info.DirectoryName, tempPath);
            }
        }
        private string _tempConfigPath;
        private readonly XmlLayoutSerializer _serializer;

        /// <summary>
        /// Re-raises the serializer's callback so subclasses can supply content for each restored
        /// model.
        /// </summary>
        public event EventHandler<LayoutSerializationCallbackEventArgs> LayoutSerializationCallback;
        public event EventHandler LayoutEditting;
        /// <summary>
        /// Hides the base event of the same name; the base event is hooked in the private
        /// constructor to drive saving.
        /// </summary>
        public event EventHandler LayoutEditted;
        #endregion

        public SaveableDockingManager(string dockingName)
            : this()
        {
            this.DockingName = dockingName;
            ConfigPath = DefaultConfigPath(dockingName);
            // The main window must already exist when the manager is constructed.
            Application.Current.MainWindow.Closed += MainWindow_Closed;
            Loaded += (s, e) =>
            {
                // Remove-then-add keeps one subscription however often the control is reloaded,
                // and Unloaded drops it so an unloaded manager does not save on close.
                Application.Current.MainWindow.Closed -= MainWindow_Closed;
                Application.Current.MainWindow.Closed += MainWindow_Closed;
            };
            Unloaded += (s, e) => Application.Current.MainWindow.Closed -= MainWindow_Closed;
        }

        public void LoadeDefaultLayouter(Func<LayoutPanel> defaultLayoutHandler)
        {
            // A system file that fails to load is not deleted, only skipped in favour of the code
            // layout.
            if (File.Exists(SystemConfigPath))
            {
                try
                {
                    this.LoadedSerializedData(SystemConfigPath);
                }
                catch (Exception)
                {
                    this.LoadedCodeData(defaultLayoutHandler.Invoke());
                }
            }
            else
            {
                this.LoadedCodeData(defaultLayoutHandler.Invoke());
            }
        }
        /// <summary>
        /// 初始化,加载布局
        /// </summary>
        /// <param name="defaultLayoutHandler"></param>
        public void Init(Func<LayoutPanel> defaultLayoutHandler)
        {
            
            if (File.Exists(ConfigPath))
            {
                try
                {
                    this.LoadedSerializedData(ConfigPath);
                }
                catch (Exception)
                {
                    // A user file that fails to load is deleted, so later starts go straight to
                    // the fallbacks.
                    this.DeleteConfig();
                    LoadeDefaultLayouter(defaultLayoutHandler);
                }
            }
            else
            {
                LoadeDefaultLayouter(defaultLayoutHandler);
            }
        }

        /// <summary>
        /// 关闭所有窗体元素
        /// 应放在关闭窗体的方法里
        /// </summary>
        public void CloseAllElement()
        {
            // Copied to a list first so closing items does not disturb the enumeration of the
            // layout tree.
            var contents = GetLayoutContentFromRootPanel<LayoutContent>().ToList();
            foreach (var content in contents)
            {
                content.Close();
            }
        }

        /// <summary>
        /// 加载代码中的布局数据
        /// </summary>
        /// <param name="layoutPanel">要加载的布局控件</param>
        public void LoadedCodeData(LayoutPanel layoutPanel)
        {
            // Replaces the whole root panel; nothing is written to disk until the next edit or
            // main window close.
            this.Layout.RootPanel = layoutPanel;
        }

        /// <summary>
        /// 删除config文件
        /// </summary>
        public bool DeleteConfig()
        {
            try
            {
                if (File.Exists(ConfigPath))
                    File.Delete(ConfigPath);
                // Also true when there was no file to delete.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("删除用户自定义布局配置异常" + ex.Message, true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(SaveableDockingManager),
                    Business = nameof(DeleteConfig)
                }, ex);
                return false;
            }
        }
        
        /// <summary>
        /// Uses the default path for the name, not any ConfigPath later assigned to an instance.
        /// </summary>
        public static bool DeleteConfig(String dockingName)
        {
            return WeldalioFileHelper.Delete(DefaultConfigPath(dockingName));
        }

        private SaveableDockingManager()
        {
            // The public constructor chains here, so these options and the serializer exist before
            // Init loads a layout.
            IsVirtualizingAnchorable = true;
            IsVirtualizingDocument = true;
            AllowMixedOrientation = true;
            AutoWindowSizeWhenOpened = true;
            AutoHide = true;

            _serializer = new XmlLayoutSerializer(this);

            // "base." selects the DockingManager event, not the LayoutEditted declared on this
            // class.
            base.LayoutEditted += DockingManagerWrapping_LayoutEditted;
            _serializer.LayoutSerializationCallback += Serializer_LayoutSerializationCallback;
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            SaveSerializedData();
        }

        private void DockingManagerWrapping_LayoutEditted(object sender, EventArgs e)
        {
            // Edits made while the manager is not visible are ignored and not saved.
            if (sender is DockingManager && IsVisible)
            {
                _isEdditing = true;

                // LayoutEditting fires at once; LayoutEditted only when the scheduled callback
                // runs.
                LayoutEditting?.Invoke(sender, e);

                RefreshWithoutLagging.ExecuteLatest<DockingManager>((DockingManager senderDockingManager) =>
                {
                    _isEdditing = false;
                    LayoutEditted?.Invoke(sender, e);

                    //防止其他线程(如TaskCenter)触发，造成跨线程无法保存
                    this.Dispatcher.Invoke(() => { this.SaveSerializedData(); });
                }, this, 2500);
            }
        }

        private void Serializer_LayoutSerializationCallback(object sender, LayoutSerializationCallbackEventArgs e)
        {
            LayoutSerializationCallback?.Invoke(sender, e);
        }

        private void LoadedSerializedData(string path)
        {
            _serializer.Deserialize(path);
        }

        public void LoadedSystemPage()
        {
            LoadedSerializedData(SystemConfigPath);
        }

        protected bool SaveSerializedData()
        {
            if (!File.Exists(_tempConfigPath))
                File.Create(_tempConfigPath).Close();
            try
            {
                // Locking on the serializer keeps two concurrent saves from writing the temp file
                // at the same time.
                lock (_serializer)
                {
                    _serializer.Serialize(_tempConfigPath);
                }
                // An existing config is swapped for the finished temp file with no backup; on
                // first save the temp file is renamed instead, so a failed serialize leaves the
                // old config untouched.
                if (File.Exists(ConfigPath)) File.Replace(_tempConfigPath, ConfigPath, null); else File.Move(_tempConfigPath, ConfigPath);
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported to APM rather than thrown; callers get false.
                Logger.Error("保存用户自定义布局配置异常" + ex.Message, true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(SaveableDockingManager),
                    Business = nameof(SaveSerializedData)
                }, ex);
                return false;
            }
        }

        private static string DefaultConfigPath(string dockingName)
        {
            //保存配置文件的路径
            var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "CustomPage", "CustomDockingTemplate");
            // Creates the directory as a side effect, so the static DeleteConfig creates it too.
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            // E.g. dockingName "Main" gives users\<current
            // user>\CustomPage\CustomDockingTemplate\MainTemplate.config under the application
            // base directory.
            var path = dockingName + "Template.config";
            return Path.Combine(dir, path);
        }
    }

    public class PluginDockingManager : SaveableDockingManager
    {
        /// <summary>
        /// Security passed to plugin widgets created while a layout is deserialized.
        /// </summary>
        private Security _initSecurity;
        public PluginDockingManager(string dockingName)
            : base(dockingName)
        {
            // Subscribed in the constructor so it is in place before Init deserializes any layout.
            LayoutSerializationCallback += AutoCreatedDockingManager_LayoutSerializationCallback;
        }
        public void Init(Func<LayoutPanel> defaultLayoutHandler,Weldalio.Core.Security security)
        {
            // Must be set before the base Init runs, because the serialization callback reads it.
            _initSecurity = security;
            this.Init(defaultLayoutHandler);
        }
        private void AutoCreatedDockingManager_LayoutSerializationCallback(object sender, LayoutSerializationCallbackEventArgs e)
        {
            // Blank models get no content and are not cancelled.
            if (e.Model.IsBlank)
            {
                return;
            }

            var result = Plugins.PluginHelps.CreateCustomWidget(e.Model.ContentId, e.Model, _initSecurity);
            if (result != null)
            {
                e.Content = result;
            }
            else if (Plugin.Interface.PluginInfoFactory.GetPlugin(e.Model.ContentId) == null)
            {
                // With no widget and no registered plugin for this ContentId, restoring this model
                // is cancelled.
                e.Cancel = true;
            }
            else
            {
                // The plugin exists but produced no widget, so an empty content from the creating
                // center fills the slot.
                var wall = LayoutCenterFactory.Instance.GetSingletonCenter<ICreatingCenter>();
                var content = wall.CreateEmptyContent(e.Model);
                e.Content = content;
            }
        }
    }
}
