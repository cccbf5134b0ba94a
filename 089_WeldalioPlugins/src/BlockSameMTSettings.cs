/*
 * Holds the persisted settings of the BlockSameMT plugin. These are a general-settings view model
 * whose properties raise change notifications, an empty secure-settings class, and an options type
 * pairing the two, built either from serialized PluginSettings or from existing instances.
 */
using System;
using System.Windows;

using Weldalio.Sdk;

using Weldalio.Widgets;
using Weldalio.Plugin.Settings;
using Weldalio.Plugin.Interface;
using Weldalio.Util;

using System.Xml.Serialization;


using Weldalio.Sdk.ModuleModel;
using PrefabComponent.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class BlockSameMTGeneralSettings : PropertyChangedViewModel, IPluginGroupSettings
    {
        #region Public 属性

        /// <summary>
        /// New settings start in plugin group One.
        /// </summary>
        private PluginGroupIDs _pluginGroupID = PluginGroupIDs.One;
        public PluginGroupIDs PluginGroupID
        {
            get
            {
                return _pluginGroupID;
            }
            set
            {
                var targetObj = this;
                // Each setter returns early on an equal value, so PropertyChanged fires only on a
                // real change.
                if (_pluginGroupID == value)
                    return;
                _pluginGroupID = value;
                targetObj.OnPropertyChanged(nameof(PluginGroupID));
            }
        }

        /// <summary>
        /// There is no initializer, so the channel starts at the enum's default (zero) value.
        /// </summary>
        private ChannelIDs _channelID;
        public ChannelIDs ChannelID
        {
            get
            {
                return _channelID;
            }

            set
            {
                var targetObj = this;
                if (_channelID == value)
                    return;
                _channelID = value;
                targetObj.OnPropertyChanged(nameof(ChannelID));
            }
        }

        /// <summary>
        /// The grid style also starts at the enum's default value.
        /// </summary>
        private GridStyleType _modelType;
        public GridStyleType ModelType
        {
            get
            {
                return _modelType;
            }
            set
            {
                var targetObj = this;
                if (_modelType == value)
                    return;
                _modelType = value;
                targetObj.OnPropertyChanged(nameof(ModelType));
            }
        }

        private FontSizeModelType _fontSizeType = FontSizeModelType.Normal;
        public FontSizeModelType FontSizeType
        {
            get
            {
                return _fontSizeType;
            }
            set
            {
                var targetObj = this;
                if (_fontSizeType == value)
                    return;
                _fontSizeType = value;
                targetObj.OnPropertyChanged(nameof(FontSizeType));
            }
        }

        /// <summary>
        /// The default layout is "TwoLeftOneRight". String.Equals compares ordinally and treats two
        /// nulls as equal, so only a different case or text raises a notification.
        /// </summary>
        private string _currentSelectLayout="TwoLeftOneRight";
        public string CurrentSelectLayout
        {
            get { return this._currentSelectLayout; }
            set
            {
                var targetObj = this;
                if (String.Equals(_currentSelectLayout,value))
                return;
                _currentSelectLayout = value;
                targetObj.OnPropertyChanged(nameof(CurrentSelectLayout));
            }
        }
        #endregion
    }
    /// <summary>
    /// Carries no fields; it exists to fill the secure-settings type parameter.
    /// </summary>
    public class BlockSameMTSecureSettings
    {

    }
    public class BlockSameMTOptions : PluginSettingsObject<BlockSameMTGeneralSettings, BlockSameMTSecureSettings>
    {
        /// <summary>
        /// Rebuilds the general and secure settings from their serialized form.
        /// </summary>
        public BlockSameMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {

        }
        /// <summary>
        /// Wraps settings objects that already exist, without serializing them.
        /// </summary>
        public BlockSameMTOptions(BlockSameMTGeneralSettings generalSettings, BlockSameMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {

        }
    }

}
