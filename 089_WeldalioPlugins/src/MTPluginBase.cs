/*
 * Abstract base for docked plugin widgets. It builds a dock panel with a title bar on top and the
 * plugin's content filling the rest. Typed options are loaded lazily from the settings files and
 * saved back whenever the general settings raise PropertyChanged. The title bar's context menu is
 * filled on its first open with subclass items plus group, pop-out and remove entries, and its
 * item states are refreshed on every open. Layout events save or delete settings and report user
 * actions, and a visibility change starts the header-name lookup and notifies the pipe service
 * host.
 */
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using PrefabComponent.Base;
using PrefabComponent.Interfaces;
using Weldalio.LayoutManager.Interface;
using Weldalio.LayoutManager.Model;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.Plugin.XMLSerialize;
using PrefabComponent.UI;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.Plugins
{
    /// <summary>
    /// TOptions must have a public constructor that takes a PluginSettings, because it is found by
    /// reflection when settings load.
    /// </summary>
    public abstract class MTPluginBase<TOptions, TGeneralSettings, TSecureSettings>
        : Widget, ICustomBusiness, IDockingWidget, IPluginBusiness, IWeekEventLanguage, INewThemeColorChangedInterface, IPluginBaseInfo
        where TOptions : PluginSettingsObject<TGeneralSettings, TSecureSettings>
        where TGeneralSettings : IPluginGroupSettings, new()
        where TSecureSettings : new()
    {
        private UIElement _mTPluginContent;
        private ILayoutContent _dockingLayout;
        private TOptions _mTOptions;     
        protected MenuItem _popMenuItem;
        protected MenuItem _deleteMenuItem;
        /// <summary>
        /// Root layout. With LastChildFill set, the content, which is added last and docked Bottom,
        /// fills all space below the title bar.
        /// </summary>
        private readonly DockPanel mainDockPanel = new DockPanel()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            LastChildFill = true,
        };
        protected PluginGroupSetMenuItem _groupSettingMenuItem;

        public bool IsPopDelEnabled { get; set; } = true;
        /// <summary>
        /// Holds the pop-out and remove items so that SetGroupSetMenuItemStatue can disable them.
        /// LoadDefaultMenuItem appends to it on every call.
        /// </summary>
        protected List<MenuItem> _dockingToolMenus = new List<MenuItem>();

        /// <summary>
        /// Copied into the group menu item when that item is built, so a later change does not
        /// reach an existing menu. The same holds for _dateVisibility.
        /// </summary>
        protected bool _isDateLink;
        public virtual int PluginCost => 1;
        /// <summary>
        /// 广播消息
        /// </summary>
        public abstract void CastMessage(PluginMessageArgs args);
        /// <summary>
        /// 接收广播消息
        /// </summary>
        public abstract void ReceviceMessage(PluginMessageArgs args);

        protected PluginGroupSetMenuItem _groupSetMenuItem { get; set;}

        public virtual PluginTitleBar MTPluginTitleBar { get; protected set; }

        public virtual System.Windows.Controls.ContextMenu MTPluginContextMenu { get; protected set; }


        /// <summary>
        /// 组件配置
        /// </summary>
        public virtual PluginCastCapabilitys CastCapabilitys { get => PluginCastCapabilitys.CastPluginSettings; }
       
        /// <summary>
        /// 组件配置
        /// </summary>
        public TOptions MTOptions
        {
            get
            {
                // The first read loads settings from disk. TryLoadSettings assigns the field
                // through this property, so later reads return the cached options.
                if (_mTOptions == null)
                {
                    TryLoadSettings();
                }
                return _mTOptions;
            }
            set
            {
                _mTOptions = value;
            }
        }

        public UIElement MTPluginContent
        {
            get { return _mTPluginContent; }
            set
            {
                // The previous content is removed before the new one is added, so the panel never
                // holds two content elements.
                if (_mTPluginContent != null)
                {
                    if (this.mainDockPanel.Children.Contains(_mTPluginContent))
                    {
                        this.mainDockPanel.Children.Remove(_mTPluginContent);
                    }
                }
                _mTPluginContent = value;
                // The title bar is added only once, docked Top, ahead of the content, so the
                // content stays the last child and fills the remaining space.
                if (MTPluginTitleBar !=null && !this.mainDockPanel.Children.Contains(MTPluginTitleBar))
                {
                    Weldalio.UI.Controls.DockPanelExtension.AddChild(this.mainDockPanel, MTPluginTitleBar, Dock.Top);
                }
                Weldalio.UI.Controls.DockPanelExtension.AddChild(this.mainDockPanel, value, Dock.Bottom);
            }
        }
        public ILayoutContent DockingLayout
        {
            get => _dockingLayout;
            set
            {
                _dockingLayout = value;
                // The value must not be null, because the header is set on it at once.
                // LayoutContentChanged then lets subclasses react to the new layout.
                _dockingLayout.SetHeaderText(Director.FriendlyName);
                LayoutContentChanged();
            }
        }

        public int PluginGroupID
        {
            // Reading this value, or ChannelID, can trigger the lazy settings load through
            // MTOptions.
            get => (int)MTOptions.GeneralSettings.PluginGroupID;
        }

        public int ChannelID
        {
            get => (int)MTOptions.GeneralSettings.ChannelID;
        }
        private string _pluginGuid = string.Empty;

        public string PluginGuid
        {
            get => _pluginGuid;
            set
            {
                _pluginGuid = value;
                // The guid reaches the layout only if a layout already exists. The DockingLayout
                // setter does not copy it, so a layout assigned after the guid does not get it
                // from either setter.
                if (IsDockingLayout)
                {
                    this.DockingLayout.PluginGuid = _pluginGuid;
                }
            }
        }
        public IPluginDirectorCommon Director { get; set; }
        public bool IsDockingLayout
        {
            get => DockingLayout != null;
        }
        public string PluginSettingFilePath
        {
            get
            {
                // The path depends on PluginGuid, so it changes if the guid is set after options
                // were loaded.
                return this.DefaultGetSerializeSettingsFilePath();
            }
        }
        protected Visibility _dateVisibility = Visibility.Collapsed;

        protected MTPluginBase(IPluginDirectorCommon pluginDirector)
        {
            Director = pluginDirector;            
            this.Name = Director.PluginID;
            InitDefautLayout();
            this.IsVisibleChanged += MTPluginBase_IsVisibleChanged;
        }


        /// <summary>
        /// The guid is stored before any layout exists. A null or empty guid leaves the shared,
        /// global settings file in use.
        /// </summary>
        protected MTPluginBase(IPluginDirectorCommon pluginDirector, string pluginGuid)
        {
            if (!string.IsNullOrEmpty(pluginGuid))
            {
                PluginGuid = pluginGuid;
            }
            Director = pluginDirector;
            this.Name = Director.PluginID;
            InitDefautLayout();
            this.IsVisibleChanged += MTPluginBase_IsVisibleChanged;
        }

        public void InitDefautLayout()
        {
            //整个预制组件以百分之100填满控件
            InitTitleBar();
            // Wrapping the panel in a UserControl lets the default font configuration apply to
            // everything inside it.
            var userControl = new UserControl { Content = this.mainDockPanel };
            userControl.SetDefaultFontConfig();
            this.Child = userControl;
        }

        protected virtual void InitTitleBar()
        {
            MTPluginTitleBar = new PluginTitleBar();
            this.MTPluginTitleBar.TitleLabel.SetText(this.Director.FriendlyName);
            MTPluginContextMenu = new ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            this.MTPluginTitleBar.PluginMenu = this.MTPluginContextMenu;
        }

        protected virtual void MTPluginContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            // Items are built only while the menu is still empty, so the subclass items and the
            // default items are added once per menu.
            if (contextMenu.Items.Count == 0)       //加载动作过后再加载菜单
            {
                this.InitMTPluginContextMenu(contextMenu);
                if (IsDockingLayout)
                {
                    LoadDefaultMenuItem(contextMenu, DockingLayout.DisplayModel);
                }
            }
            SetGroupSetMenuItemStatue(contextMenu); // 每次打开菜单时根据是否是弹出态来设置 设置分组菜单是否显示

        }

        public void LoadDefaultMenuItem(ContextMenu contextMenu,DisplayModel DisplayModel)
        {
            // A separator is added only when subclass items already exist, to keep them apart from
            // the default entries.
            if (contextMenu.Items.Count > 0)
            {
                contextMenu.Items.Add(new Separator());
            }
            // Each header joins a localized string from the director's environment with the
            // friendly name.
            this._popMenuItem = new MenuItem() { Header = Director.Environment["PluginPopup"] + " " + Director.FriendlyName };
            this._deleteMenuItem = new MenuItem() { Header = Director.Environment["PluginRemove"] + " " + Director.FriendlyName };

            this._popMenuItem.Click += this.PopMenuItem_Click;
            this._deleteMenuItem.Click += this.DeleteMenuItem_Click;

            //组菜单
            this._groupSettingMenuItem = new PluginGroupSetMenuItem() { Tag =this, Header = Director.Environment["PluginGroupset"], MenuItemSettings = this.MTOptions.GeneralSettings };
            _groupSettingMenuItem.PluginGroupSettingChanged += GroupSetMenuItem_PluginGroupSettingChanged;
            this._groupSettingMenuItem.IsDateLink = _isDateLink;
            this._groupSettingMenuItem.LinkDateVisible = _dateVisibility;
            this._groupSettingMenuItem.IsDateLinkChanged += OnDateLinkChanged;

            contextMenu.Items.Add(this._groupSettingMenuItem);
            contextMenu.Items.Add(this._popMenuItem);
            contextMenu.Items.Add(this._deleteMenuItem);
            _dockingToolMenus.Add(_popMenuItem);
            _dockingToolMenus.Add(_deleteMenuItem);
            // In Default display mode, the pop-out and remove items are shown but disabled.
            if (DisplayModel == DisplayModel.Default)
            {

                _popMenuItem.IsEnabled = false;
                _deleteMenuItem.IsEnabled = false;
            }     
        }

        protected virtual void OnDateLinkChanged(bool isDateLink)
        {
            
        }

        private void GroupSetMenuItem_PluginGroupSettingChanged(PluginGroupSetMenuItem menuItem)
        {
            // The group change is saved first and reported only when a layout exists. The first
            // action code and label differ between a floating and a docked layout.
            this.SaveSettings();
            if (this.IsDockingLayout)
            {
                if (this.DockingLayout.IsFloating)
                {
                    WeldalioBratenor.Current.SendActionNew(24988, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, new[] { "组件库", this.DockingLayout.Title, $"分组{(int)menuItem.MenuItemSettings.PluginGroupID}" }); //(弹出)分组切换
                }
                else
                {
                    WeldalioBratenor.Current.SendActionNew(24989, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, new[] { "标签页", this.DockingLayout.Title, $"分组{(int)menuItem.MenuItemSettings.PluginGroupID}" }); //分组切换
                }
                WeldalioBratenor.Current.SendActionNew(24990, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, new[] { DockingLayout.Title, "分组" });      //组件分组

                // The client context manager also receives a user-action text carrying the new
                // group number.
                WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush($"分组切换到{(int)menuItem.MenuItemSettings.PluginGroupID}", this);
            }
        }

        private void PopMenuItem_Click(object sender, RoutedEventArgs e)
        {
            (this as IDockingWidget)?.DockingLayout?.Float();
        }

        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            (this as IDockingWidget)?.DockingLayout?.Close();
        }

        private void MTPluginBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // The header-name lookup runs on becoming visible only for plugins whose
                // capabilities lack CastSecurity. The task is started without awaiting, so the
                // handler returns before the header is updated.
                if(!CastCapabilitys.HasFlag(PluginCastCapabilitys.CastSecurity))
                    (this as IDockingWidget).DefaultGetNameAsync();
            }
            if (this is IMcpCapabilityProvider provider)
            {
                // Plugins that provide MCP capabilities report both showing and hiding to the pipe
                // service host.
                PipeServiceHost.OnComponentVisibilityChanged?.Invoke(provider, (bool)e.NewValue);
            }
        }

        protected void SetGroupSetMenuItemStatue(ContextMenu contextMenu)
        {
            //弹出组件视窗，不允许删除
            if (!IsPopDelEnabled && IsDockingLayout && DockingLayout.IsDefault)
            {
                // When pop and delete are turned off and the layout is the default one, every
                // pop-out and remove item collected so far is disabled.
                foreach (var item in _dockingToolMenus)
                {
                    item.IsEnabled = false;
                }
            }

            // Without a layout, group-item visibility and separators are left as they are.
            if (!this.IsDockingLayout)
            {
                return;
            }
            var hasSetMenu = false;
            for (int i = 0; i < contextMenu.Items.Count; i++)
            {
                var iter = contextMenu.Items[i];
                if(iter is PluginGroupSetMenuItem checkPluginGroupSetMenuItem)
                {
                    //DataCenterLinkHelper 设置为不能被透传 则组菜单中的东西就为不显示
                    checkPluginGroupSetMenuItem.Visibility = ((DockingLayoutMarks)DockingLayout.LayoutFlag).HasFlag(DockingLayoutMarks.DisableCastSecurity) ? Visibility.Collapsed : Visibility.Visible;
                }
                // hasSetMenu turns true at the first visible MenuItem. Separators before it stay
                // unchanged, a separator that is the last item is collapsed, and any other
                // separator after it is made visible.
                if(iter is MenuItem item && item.Visibility == Visibility.Visible)
                {
                    hasSetMenu = true;
                }
                else if(iter is Separator seperator && hasSetMenu)
                {
                    if (i == contextMenu.Items.Count - 1)
                    {
                        seperator.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        seperator.Visibility = !hasSetMenu ? Visibility.Collapsed : Visibility.Visible;
                    }
                }
            }
        }

        public virtual bool DeleteSettings()
        {
            return IPluginBusinessExtension.DefaultDeleteSettings(this);
        }

        public virtual void SaveSettings()
        {
            // The options are converted to their serialized form and written to
            // PluginSettingFilePath. That is the user path even when the settings were read from
            // the system default.
            IPluginBusinessExtension.DefaultSaveSettings(this, this.MTOptions.GetSerializedSettings());
        }

        protected PluginSettings GetSettings()
        {
            // GetSettingPath picks the user file, or the system default when only the default
            // exists.
            var filePath = this.GetSettingPath();
            return this.DefaultTryLoadSettings(filePath);
        }

        protected PluginSettings TryLoadSettings(PluginSettings settings)
        {
            // Settings may be null when no file was read, and the null is passed to the TOptions
            // constructor as it is.
            var constructor = typeof(TOptions).GetConstructor(new Type[] { typeof(PluginSettings) });
            this.MTOptions = constructor?.Invoke(new object[] { settings }) as TOptions;
            // Settings load so subscribe to changes to save settings
            if (this.MTOptions.GeneralSettings is INotifyPropertyChanged notifyPropertyChanged)
            {
                // From then on, every change to a general setting writes the whole options object
                // to disk.
                notifyPropertyChanged.PropertyChanged += (sender, args) => this.SaveSettings();
            }
            return settings;
        }

        /// <summary>
        /// 尝试加载配置文件
        /// </summary>
        /// <returns>加载配置情况</returns>
        public virtual PluginSettings TryLoadSettings()
        {
            var settings = GetSettings();
            // Works like the overload above, but the settings are read from disk through
            // GetSettings first.
            this.MTOptions = typeof(TOptions).GetConstructor(new Type[] { typeof(PluginSettings) })?.Invoke(new object[] { settings }) as TOptions;
            // Settings load so subscribe to changes to save settings
            if (this.MTOptions.GeneralSettings is INotifyPropertyChanged notifyPropertyChanged)
            {
                notifyPropertyChanged.PropertyChanged += (sender, args) => this.SaveSettings();
            }
            return settings;
        }

        private string GetSettingPath()
        {
            var filePath = PluginSettingFilePath;
            // Suppose there is no user file yet but a system default exists under
            // modules/CustomPageConfig: the default is loaded. If neither file exists, the user
            // path is returned and loading yields null settings.
            if (!File.Exists(filePath))
            {
                //检查默认配置是否有
                var defPath = this.SystemDefaultGetSerializeSettingsFilePath();
                if (File.Exists(defPath))
                {
                    filePath = defPath;
                }
            }
            return filePath;
        }


        /// <summary>
        /// 组件停靠时触发
        /// </summary>
        public virtual void Dropped()
        {
            // Docking saves settings, so the user file exists from the moment the plugin is
            // placed.
            SaveSettings();
            WeldalioBratenor.Current.SendActionNew(24945, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, new[] { "组件库", this.DockingLayout.Title, "插入" }); //插入
        }
        /// <summary>
        /// 组件弹出时触发
        /// </summary>
        public virtual void Floatted()
        {
            // Floating only reports the action. Nothing is saved here.
            WeldalioBratenor.Current.SendActionNew(24945, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, new[] { "组件库", this.DockingLayout.Title, "弹出" }); //弹出
        }
        /// <summary>
        /// 组件关闭时清除持久化内容,子类可作自定义删除操作
        /// </summary>
        public virtual void Closed()
        {
            if (!string.IsNullOrEmpty(PluginGuid))
            {//GUID为空表示全局组件
                DeleteSettings();
            }
            // Removal from PluginsManagerCenter happens whether or not a per-instance settings
            // file was deleted above.
            PluginsManagerCenter.RemoveIPluginBusiness(this);
            WeldalioBratenor.Current.SendActionNew(24945, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, new[] { "组件库", this.DockingLayout.Title, "移除" }); //移除
        }


        public virtual void LayoutContentChanged()
        {
        }
        /// <summary>
        /// Implemented explicitly to expose the WPF IsVisible value, which DefaultGetNameAsync
        /// checks before requesting quotes.
        /// </summary>
        bool ICustomBusiness.IsVisible => this.IsVisible;

        /// <summary>
        /// 为该插件设置上下文菜单
        ///     很危险，不是什么情况都要重写MTPluginContextMenu_Opened
        /// </summary>
        public virtual void InitMTPluginContextMenu(System.Windows.Controls.ContextMenu contextMenu)
        {
        }

        public virtual bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            // The view model gets the language change first, then the title bar refreshes its
            // bindings. The method returns true in every case.
            if (DataContext is ILanguageChangedInterface vm)
            {
                vm.LanguageChanged(sender, e);
            }
            
            if(this.MTPluginTitleBar is IPluginTitleBar title)
            {
                title.UpdateTarget();
            }
            return true;
        }

        /// <summary>
        /// HandleThemeColorChanged 事件处理
        /// </summary>
        public virtual void HandleThemeColorChanged()
        {
            // A widget hosted in the main window returns at once. Widgets in any other window pass
            // the theme change on to every visual child that implements the interface.
            if(Window.GetWindow(this) == Application.Current.MainWindow)
            {
                return;
            }
            var toHandles = this.FindVisualChildren<INewThemeColorChangedInterface>();
            if (toHandles != null)
            {
                foreach (var child in toHandles)
                {
                    child.HandleThemeColorChanged();
                }
            }
        }
    }
}
