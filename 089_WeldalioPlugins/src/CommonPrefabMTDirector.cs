using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 公共预组件插件工厂
    /// </summary>
    internal class CommonPrefabMTDirector : PluginDirectorBase
    {
#pragma warning disable CS8618 // 在退出构造函数时，不可为 null 的字段必须包含非 null 值。请考虑声明为可以为 null。
        IEnvironment _environment;
#pragma warning restore CS8618 // 在退出构造函数时，不可为 null 的字段必须包含非 null 值。请考虑声明为可以为 null。

        /// <summary>
        /// Each descriptive property reads through this creator on every access; the constructor
        /// does not check it, so a null creator fails on the first such read.
        /// </summary>
        internal PrefabComponent.Plugin.Interface.IPluginCreator _prefabPluginCreator;

        internal CommonPrefabMTDirector(PrefabComponent.Plugin.Interface.IPluginCreator prefabPluginCreator)
        {
            _prefabPluginCreator = prefabPluginCreator;
        }

        /// <summary>
        /// Created on first access and cached in _environment, so later reads return the same
        /// instance.
        /// </summary>
        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                {
                    _environment = new CommonPrefabMTEnvironment();
                }
                return _environment;
            }
        }

        public override object DisplayIcon
        {
            get
            {
                return _prefabPluginCreator.DisplayIcon;
            }
        }

        public override PluginSize DefaultSize
        {
            get
            {
                // A fresh PluginSize is built on every read, so size changes on the creator show
                // up here.
                return new PluginSize(_prefabPluginCreator.DefaultSize.Width, _prefabPluginCreator.DefaultSize.Height);
            }
        }

        public override string FriendlyName
        {
            get
            {
                return _prefabPluginCreator.FriendlyName;
            }
        }

        public override string PluginID
        {
            get
            {
                return _prefabPluginCreator.PluginID;
            }
        }

        public override string CopyrightText
        {
            get
            {
                return _prefabPluginCreator.CopyrightText;
            }
        }

        /// <summary>
        /// Creates a plugin with an empty GUID and, unlike the overload below, does not set
        /// IsPopDelEnabled.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new CommonPrefabMTPlugin(director, string.Empty);
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            // The object initializer copies the creator's IsPopDelEnabled after the constructor
            // has run.
            return new CommonPrefabMTPlugin(director, pluginGuid) { IsPopDelEnabled = _prefabPluginCreator.IsPopDelEnabled };
        }
    }
}
