/*
 * Hosts an inner prefab component inside the plug-in frame and relays messages, settings and
 * automation calls between that component and the host. At construction the director's creator
 * builds the inner plugin, its content becomes the frame content, and any current security is
 * pushed into its view model. Outgoing messages go through the Cast methods, which wrap them in
 * argument types; the group and sub-group types carry condition callbacks that pick recipients.
 * Incoming arguments are unwrapped in ReceviceMessage and raised through MessageReceived. MCP data
 * and action calls are forwarded to the inner content's DataContext when it implements the
 * matching interface, and return empty results otherwise.
 */
using Weldalio.Context.Interface.MCP;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using PrefabComponent.Plugin.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
namespace Weldalio.Plugins
{
    class CommonPrefabMTPlugin : MTPluginBase<CommonPrefabMTOptions, CommonPrefabMTGeneralSettings, CommonPrefabMTSecureSettings>, IFrameMenuCreator,
        IPluginMessageCenter, IMcpComponentInstance, IMcpGetDataInterface, Context.IClawContext, IMcpCapabilityProvider
    {
        public override bool isLogicSealMember { get; set; } = true;

        public string ComponentName { get; set; } = "CommonPrefab";

        /// <summary>
        /// Set in CreateSubFrameContextMenu; the change handler reads the chosen group and channel
        /// back from this item.
        /// </summary>
        private PluginGroupSetMenuItem pluginGroupSetMenuItem;

        /// <summary>
        /// Built by the director's creator. It stays null when the director is another type or the
        /// creator returns nothing, so every use below is null-guarded or type-tested.
        /// </summary>
        private IPlugin _prefabPlugin;

        /// <summary>
        /// Lazily filled by ComponentId with a new GUID string.
        /// </summary>
        private string _componentId;

        public CommonPrefabMTPlugin(Plugin.Interface.IPluginDirectorCommon pluginDirector, string pluginGuid = "") : base(pluginDirector, pluginGuid)
        {
            // Only a CommonPrefabMTDirector carries the creator. For any other director there is
            // no inner plugin, and no frame content is assigned here.
            if (pluginDirector is CommonPrefabMTDirector commonPrefabMTDirector)
            {
                // The general settings are handed to the creator, so MTOptions must already be
                // available at this point; this instance is passed for both of the creator's
                // remaining parameters.
                _prefabPlugin = commonPrefabMTDirector._prefabPluginCreator.CreatePlugin(MTOptions.GeneralSettings, this, this);
                _prefabPlugin?.InitPluginComponent();

                // The inner plugin's content becomes what the frame shows; the value is null when
                // no plugin was created.
                MTPluginContent = _prefabPlugin?.PluginContent;

                // The shared current security is pushed only when it is set and not bad. As a
                // result, a new component starts on the security most recently stored there, for
                // example by CastMessageToGroup.
                if (!Core.Security.IsNullOrBad(Sdk.Helpers._Security))
                {
                    // Like the lines above, this dereference is null-guarded, so it runs only
                    // when the creator returned a plugin.
                    if (_prefabPlugin?.PluginContent is FrameworkElement frameworkElement)
                    {
                        // Only view models implementing ISecuritySettable receive the security;
                        // any other DataContext is left untouched.
                        if (frameworkElement.DataContext is Context.ISecuritySettable securitySettable)
                        {
                            securitySettable.Security = Sdk.Helpers._Security;
                        }
                    }
                }


            }
        }
        /// <summary>
        /// This is the fallback settings file TryLoadSettings uses when the system default path
        /// yields nothing. For example, a PluginID of Foo gives
        /// modules\CustomPageConfig\PluginSettings\Foo\Settings.Foo.xml.
        /// </summary>
        public string DefaultSettingsFilePath
        {
            get
            {
                return Path.Combine("modules", "CustomPageConfig", "PluginSettings", Director.PluginID, $"Settings.{Director.PluginID}.xml");
            }
        }

        /// <summary>
        /// Settings are tried from up to three places in order: the stored settings, the system
        /// default path, and then DefaultSettingsFilePath. MTOptions is rebuilt and hooked for
        /// autosave here only on the default branch.
        /// </summary>
        public override Plugin.Settings.PluginSettings TryLoadSettings()
        {
            var settings = GetSettings();
            // Stored text whose secure part mentions PluginID plus SecureSettings was written
            // under plugin-specific type names. Both parts are renamed so they match this class's
            // settings types. For example, with PluginID Foo, every FooGeneralSettings becomes
            // CommonPrefabMTGeneralSettings. The general part is renamed only when the secure tag
            // is found.
            if (settings != null && settings.SecureSettings.Contains($"{Director.PluginID}SecureSettings"))
            {
                string generalSettingsString = settings.GeneralSettings.Replace($"{Director.PluginID}GeneralSettings", "CommonPrefabMTGeneralSettings");
                string secureSettingsString = settings.SecureSettings.Replace($"{Director.PluginID}SecureSettings", "CommonPrefabMTSecureSettings");
                settings = new Plugin.Settings.PluginSettings(generalSettingsString, secureSettingsString);

                // This calls the overload that takes the rewritten PluginSettings; a null result
                // falls through to the defaults below.
                settings = this.TryLoadSettings(settings);
            }
            else
            {
                settings = base.TryLoadSettings();
            }

            // A local handler, so each change to a general setting is saved at once. It is
            // attached only on the default branch below.
            void OnGeneralSettingPropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                SaveSettings();
            }

            // Reached when neither the stored settings nor the base loader produced anything.
            if (settings == null)
            {
                // The system default path is tried first, then the bundled
                // DefaultSettingsFilePath.
                settings = this.DefaultTryLoadSettings(this.SystemDefaultGetSerializeSettingsFilePath());

                if (settings == null)
                {
                    settings = this.DefaultTryLoadSettings(DefaultSettingsFilePath);
                }

                // Only this branch assigns MTOptions inside this method, and it builds the options
                // from whichever default file was found.
                MTOptions = new CommonPrefabMTOptions(settings);
                if (MTOptions.GeneralSettings is INotifyPropertyChanged generalSettings)
                {
                    // Subscribes to the new options' general settings when they raise change
                    // notifications, so every property change calls SaveSettings.
                    generalSettings.PropertyChanged += OnGeneralSettingPropertyChanged;
                }
            }

            return settings;
        }


        public override void CastMessage(PluginMessageArgs args)
        {
        }




        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {

            // Start reaches the inner plugin only when it implements IDataFeedControl; otherwise
            // nothing happens.
            if (_prefabPlugin is IDataFeedControl feedControl)
            {
                (_prefabPlugin as IDataFeedControl)?.StartDataFeed();
            }

        }

        public override void StopDataFeed()
        {
            // This uses the same guard as StartDataFeed, so stop reaches the inner plugin only
            // through IDataFeedControl.
            if (_prefabPlugin is IDataFeedControl feedControl)
            {
                (_prefabPlugin as IDataFeedControl)?.StopDataFeed();
            }
        }
        /// <summary>
        /// 初始化组件标题
        /// </summary>
        protected override void InitTitleBar()
        {
        }

        public void CreateFrameContextMenu(ContextMenu contextMenu)
        {

            //初始化菜单设置
            MTPluginContextMenu = contextMenu;
            // Items are built only while the menu is empty. Calling this again on the same menu
            // only refreshes the group-set item state; the menu reference is stored first either
            // way.
            if (contextMenu.Items.Count == 0)
            {
                InitMTPluginContextMenu(contextMenu);

                //子菜单
                if (IsDockingLayout)
                {
                    // Docking layouts also get the default items for the layout's current display
                    // model.
                    LoadDefaultMenuItem(contextMenu, DockingLayout.DisplayModel);
                }
            }
            // Runs on every call, including when items already exist, so the group item reflects
            // the current settings.
            SetGroupSetMenuItemStatue(contextMenu);
        }
        protected override void OnDateLinkChanged(bool isDateLink)
        {
            // Re-raises the base notification as IsDateLinkChanged; without subscribers it does
            // nothing.
            IsDateLinkChanged?.Invoke(isDateLink);
        }

        public void CreateSubFrameContextMenu(ContextMenu contextMenu)
        {
            // Each call creates a new item seeded from the stored sub group and sub channel. The
            // field keeps only the latest item, and the handler is attached to it.
            pluginGroupSetMenuItem = new PluginGroupSetMenuItem
            {
                MenuItemSettings = new PluginSubTitleBarSettings
                {
                    PluginGroupID = this.MTOptions.GeneralSettings.SubPluginGroupID,
                    ChannelID =this.MTOptions.GeneralSettings.SubChannelID
                }
            };
            pluginGroupSetMenuItem.PluginGroupSettingChanged += GroupSetMenuItem_PluginGroupSettingChanged;

            // The header text comes from the environment's string table under the key
            // PluginSubGroupset.
            pluginGroupSetMenuItem.Header = Director.Environment["PluginSubGroupset"];
            contextMenu.Items.Add(pluginGroupSetMenuItem);
        }
        /// <summary>
        /// Copies the chosen sub group and channel from the menu item into the general settings and
        /// saves them. When the plug-in is docked, it then reports the change.
        /// </summary>
        private void GroupSetMenuItem_PluginGroupSettingChanged(PluginGroupSetMenuItem menuItem)
        {
            this.MTOptions.GeneralSettings.SubPluginGroupID = pluginGroupSetMenuItem.MenuItemSettings.PluginGroupID;

            this.MTOptions.GeneralSettings.SubChannelID = pluginGroupSetMenuItem.MenuItemSettings.ChannelID;

            // Settings are saved before anything is reported, so the new values persist even
            // without a docking layout.
            SaveSettings();
            // Statistics are sent only in a docking layout. The first call's action code and label
            // depend on whether the window is floating or tabbed, and its parameter ends with the
            // group enum's integer value. The last call is sent in both cases.
            if (IsDockingLayout)
            {
                if (DockingLayout.IsFloating)
                {
                    Sdk.WeldalioBratenor.Current.SendActionNew(24988, Sdk.WeldalioBratenor.NoneKey, Sdk.WeldalioBratenor.NoneMouse, "组件库", DockingLayout.Title, $"子组件.分组{(int)menuItem.MenuItemSettings.PluginGroupID}");//行为统计：通代下设置子组件分组。【浮动窗口】参数：组件名、子组件分组；
                }
                else
                {
                    Sdk.WeldalioBratenor.Current.SendActionNew(24989, Sdk.WeldalioBratenor.NoneKey, Sdk.WeldalioBratenor.NoneMouse, "标签页", DockingLayout.Title, $"子组件.分组{(int)menuItem.MenuItemSettings.PluginGroupID}");//行为统计：通代下设置子组件分组。【标签页】参数：组件名、子组件分组；
                }
                Sdk.WeldalioBratenor.Current.SendActionNew(24990, Sdk.WeldalioBratenor.NoneKey, Sdk.WeldalioBratenor.NoneMouse, DockingLayout.Title, $"子组件.分组");//行为统计：设置通代下子组件分组。参数：组件名、子组件分组；
            }

        }
        
        public override void ReceviceMessage(PluginMessageArgs args)
        {
            // A security broadcast is turned into a CastSecurityMessage, so the inner plugin
            // receives security through the same event as other messages.
            if (args is PluginSecurityArgs pluginSecurityArgs)
            {
                MessageReceived?.Invoke(new CastSecurityMessage(pluginSecurityArgs.CastSecurity));
            }
            if (args is GlobalPrefabPluginMessageArgs globalPrefabPluginMessageArgs)
            {
                this.MessageReceived?.Invoke(globalPrefabPluginMessageArgs.PrefabPluginMessage);
            }
            if (args is SameTypePrefabPluginMessageArgs sameTypePrefabPluginMessageArgs)
            {
                this.MessageReceived?.Invoke(sameTypePrefabPluginMessageArgs.PrefabPluginMessage);
            }
            // From a group cast, only date messages are passed on; every other group message is
            // dropped here.
            if (args is GroupPrefabPluginMessageArgs groupPrefabPluginMessageArgs)
            {
                if (groupPrefabPluginMessageArgs.PrefabPluginMessage is CastDateMessage castDateMessage)
                {
                    this.MessageReceived?.Invoke(castDateMessage);
                }

            }

        }


        /// <summary>
        /// A security message also becomes the shared current security and is broadcast as
        /// PluginSecurityArgs with the group condition. Any other message is wrapped in
        /// GroupPrefabPluginMessageArgs, whose ConditionCallBack limits delivery to the same
        /// enabled group.
        /// </summary>
        public void CastMessageToGroup(IPluginMessage message)
        {
            if (message is CastSecurityMessage castSecurityMessage)
            {
                // The shared security is stored before the broadcast, so plugins constructed later
                // pick it up through the check in the constructor.
                Sdk.Helpers._Security = castSecurityMessage.CastSecurity;
                PluginsManagerCenter.CastToAllBusinesses(new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack)
                {
                    CastSecurity = castSecurityMessage.CastSecurity
                });
            }
            else
            {
                PluginsManagerCenter.CastToAllBusinesses(new GroupPrefabPluginMessageArgs(this, message));
            }

        }

        /// <summary>
        /// Unlike the group types, GlobalPrefabPluginMessageArgs assigns no condition of its own.
        /// </summary>
        public void CastGlobalMessage(IPluginMessage message)
        {
            PluginsManagerCenter.CastToAllBusinesses(new GlobalPrefabPluginMessageArgs(this, message));
        }

        public void CastMessageToSameType(IPluginMessage message)
        {
            // Targets the businesses that share this director's PluginID. The wrapper type lets
            // ReceviceMessage tell these messages apart from group casts.
            PluginsManagerCenter.CastToSameTypeBusinesses(Director.PluginID, new SameTypePrefabPluginMessageArgs(this, message));
        }

        /// <summary>
        /// A security message updates the shared security only when IsNeedGloablPass is set. It is
        /// broadcast with this plugin's SubPluginGroupID for the sub-group condition. Other
        /// messages go out as SubGroupPrefabPluginMessageArgs, which compare the sub group when
        /// delivered.
        /// </summary>
        public void CastMessageToSubGroup(IPluginMessage message)
        {
            if (message is CastSecurityMessage castSecurityMessage)
            {
                if (castSecurityMessage.IsNeedGloablPass)
                {
                    Sdk.Helpers._Security = castSecurityMessage.CastSecurity;
                }
                PluginsManagerCenter.CastToAllBusinesses(new PluginSecurityArgs(this, PluginSecurityArgs.ConditionPluginSubCallBack)
                {
                    CastSecurity = castSecurityMessage.CastSecurity,
                    PluginSubGroupID = this.MTOptions.GeneralSettings.SubPluginGroupID
                });
            }
            else
            {
                PluginsManagerCenter.CastToAllBusinesses(new SubGroupPrefabPluginMessageArgs(this, message));
            }

        }

        /// <summary>
        /// The explicit interface versions return the same values as the public GetGroup and
        /// GetSubGroup below: the stored enum cast to int.
        /// </summary>
        int IPluginMessageCenter.GetGroup()
        {
            return (int)MTOptions.GeneralSettings.PluginGroupID;
        }

        int IPluginMessageCenter.GetSubGroup()
        {
            return (int)MTOptions.GeneralSettings.SubPluginGroupID;

        }

        /// <summary>
        /// Raised with each message ReceviceMessage accepts. It is null while nobody has
        /// subscribed, hence the null-conditional invokes.
        /// </summary>
        public event Action<IPluginMessage> MessageReceived;

        public int GetGroup()
        {
            return (int)MTOptions.GeneralSettings.PluginGroupID;

        }
        public int GetSubGroup()
        {
            return (int)MTOptions.GeneralSettings.SubPluginGroupID;

        }
        /// <summary>
        /// Only stores the two values; unlike OnDateLinkChanged, it does not raise
        /// IsDateLinkChanged.
        /// </summary>
        public void SetDateLink(bool isDateLink, Visibility dateVisibility)
        {
            _isDateLink = isDateLink;
            _dateVisibility = dateVisibility;
        }
        public event Action<bool> IsDateLinkChanged;

        #region IMcpGetDataInterface 实现
        
        /// <summary>
        /// 组件唯一标识，用于在多组件场景下区分不同实例
        /// </summary>
        public string ComponentId
        {
            get
            {
                // Generated on the first read and reused afterwards, so the ID is stable for this
                // instance but new on every construction.
                if (_componentId == null)
                {
                    // 自动生成唯一ID
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }

        /// <summary>
        /// 组件是否可见
        /// </summary>
        public bool IsCanVisble
        {
            get
            {
                return IsVisible;
            }
        }

        /// <summary>
        /// 获取插件数据（用于 MCP 服务）
        /// 获取通用组件中的数据
        /// </summary>
        /// <param name="moduleName">模块名称，默认为 "kline"</param>
        /// <param name="includeDataConfig">是否包含数据的范围配置，默认为 false</param>
        /// <param name="includeCurrentData">是否包含当前组件数据，默认为 false</param>
        /// <returns>内部组件返回的数据数组，无法获取时返回空数组</returns>
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            // 通过内部组件获取数据
            if (_prefabPlugin?.PluginContent is FrameworkElement frameworkElement)
            {
                // Delegates to the inner view model when it implements IMcpGetDataInterface. With
                // no inner plugin, non-element content or any other DataContext, the call falls
                // through to an empty array.
                if (frameworkElement.DataContext is IMcpGetDataInterface mcpInterface)
                {
                    return await mcpInterface.GetDataToMcpServiceAsync(moduleName, includeDataConfig, includeCurrentData);
                }
            }
            
            // 返回空数组
            return new JArray();
        }

        public string[] GetMcpTools()
        {
            // A fixed list of three tool names, returned whether or not the inner view model
            // provides actions.
            return new string[] { "getComponentData", "listComponentActions", "componentAction" };
        }

        #endregion

        #region MCP 操作实现（委托给内部子组件）

        /// <summary>
        /// 获取内部子组件的操作提供者
        /// </summary>
        private IMcpActionProvider GetActionProvider()
        {
            // The result is null when there is no inner plugin, when its content is not a
            // FrameworkElement, or when the DataContext does not implement IMcpActionProvider.
            // Every caller below treats null as no support.
            if (_prefabPlugin?.PluginContent is FrameworkElement frameworkElement)
            {
                return frameworkElement.DataContext as IMcpActionProvider;
            }
            return null;
        }

        public List<string> GetSupportedActions()
        {
            var provider = GetActionProvider();
            // With no provider, the result is an empty list rather than null.
            return provider != null ? provider.GetSupportedActions() : new List<string>();
        }

        public ActionSchema GetActionSchema(string action)
        {
            var provider = GetActionProvider();
            // Returns null when there is no provider.
            return provider?.GetActionSchema(action);
        }

        public JObject ExecuteMcpAction(string action, JObject parameters)
        {
            var provider = GetActionProvider();
            if (provider != null)
            {
                // The provider's own JObject is modified in place and returned. It is tagged with
                // the provider's ComponentType and this wrapper's ComponentId, so callers can tell
                // which instance answered.
                var result = provider.ExecuteMcpAction(action, parameters);
                // 附加通用组件的标识信息
                result["componentName"] = provider.ComponentType;
                result["instanceId"] = ComponentId;
                return result;
            }
            // Without a provider, the reply has success false and a fixed message.
            return new JObject
            {
                ["success"] = false,
                ["message"] = "该组件不支持 MCP 操作"
            };
        }

        #endregion
        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            // Returns null, not an empty dictionary, when the inner component offers no actions.
            // Otherwise it returns only a fixed display name and the instance ID.
            var provider = GetActionProvider();
            if (provider == null)
                return null;

            return new Dictionary<string, object>
            {
                ["componentName"] = "通用组件",
                ["ComponentId"] = ComponentId
            };
        }
    }


    /// <summary>
    /// Prefab插件相关生成消息
    /// </summary>
    class PrefabPluginMessageArgs : PluginMessageArgs
    {
        /// <summary>
        /// The base for the prefab message wrappers: it holds the inner message that
        /// ReceviceMessage unwraps.
        /// </summary>
        public PrefabPluginMessageArgs(IPluginBusiness source, IPluginMessage prefabPluginMessage) : base(source)
        {
            PrefabPluginMessage = prefabPluginMessage;
        }






        /// <summary>
        /// 插件消息
        /// </summary>
        public IPluginMessage PrefabPluginMessage { get; }
    }

    /// <summary>
    /// Prefab插件相关生成消息
    /// 与全部组件通信的消息
    /// </summary>
    class GlobalPrefabPluginMessageArgs : PrefabPluginMessageArgs
    {
        public GlobalPrefabPluginMessageArgs(IPluginBusiness source, IPluginMessage prefabPluginMessage) : base(source, prefabPluginMessage)
        {

        }
    }

    /// <summary>
    /// Prefab插件相关生成消息
    /// 与组内的组件通信
    /// </summary>
    class GroupPrefabPluginMessageArgs : PrefabPluginMessageArgs
    {
        public GroupPrefabPluginMessageArgs(IPluginBusiness source, IPluginMessage prefabPluginMessage) : base(source, prefabPluginMessage)
        {
            // Sets the base Condition to the same-group test below.
            Condition = ConditionCallBack;
        }

        /// <summary>
        /// True only when the source and target group IDs are both enabled and equal. For example,
        /// source One with target One gives true, while One with any other group gives false. Null
        /// arguments or other argument types give false.
        /// </summary>
        public static bool ConditionCallBack(PluginMessageArgs args)
        {
            bool result = false;
            if (args != null)
            {
                if (args is GroupPrefabPluginMessageArgs)
                {
                    PluginGroupIDs sourceGroupIDs = (PluginGroupIDs)args.SourceBusiness.PluginGroupID;
                    PluginGroupIDs targetGroupIDs = (PluginGroupIDs)args.TargetBusiness.PluginGroupID;

                    if (sourceGroupIDs.IsEnabled() && targetGroupIDs.IsEnabled() && sourceGroupIDs == targetGroupIDs)
                    {
                        result = true;
                    }
                }

            }
            return result;
        }
    }

    /// <summary>
    /// Prefab插件相关生成消息
    /// 与同名插件通信
    /// </summary>
    class SameTypePrefabPluginMessageArgs : PrefabPluginMessageArgs
    {
        public SameTypePrefabPluginMessageArgs(IPluginBusiness source, IPluginMessage prefabPluginMessage) : base(source, prefabPluginMessage)
        {

        }
    }

    /// <summary>
    /// Prefab插件相关生成消息
    /// 与组内下设的组件通信
    /// </summary>
    class SubGroupPrefabPluginMessageArgs : PrefabPluginMessageArgs
    {
        private CommonPrefabMTPlugin _commonPrefabMTPluginSource;
        public SubGroupPrefabPluginMessageArgs(CommonPrefabMTPlugin source, IPluginMessage prefabPluginMessage) : base(source, prefabPluginMessage)
        {
            // The typed source is kept because the test needs its SubPluginGroupID, which the base
            // source reference does not expose.
            _commonPrefabMTPluginSource = source;
            Condition = ConditionCallBack;
        }

        /// <summary>
        /// The sub group is read from the source's current settings each time the test runs, not
        /// when the message was created.
        /// </summary>
        public static bool ConditionCallBack(PluginMessageArgs args)
        {
            bool result = false;
            if (args is SubGroupPrefabPluginMessageArgs subGroupPrefabPluginMessage)
            {
                // The source's sub group is compared with the target's main group. A plugin whose
                // SubPluginGroupID equals another plugin's PluginGroupID therefore reaches it,
                // provided both are enabled.
                PluginGroupIDs sourceGroupIDs = subGroupPrefabPluginMessage._commonPrefabMTPluginSource.MTOptions.GeneralSettings.SubPluginGroupID;
                PluginGroupIDs targetGroupIDs = (PluginGroupIDs)args.TargetBusiness.PluginGroupID;

                if (sourceGroupIDs.IsEnabled() && targetGroupIDs.IsEnabled() && sourceGroupIDs == targetGroupIDs)
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
