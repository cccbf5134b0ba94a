using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins {
    public class StockSelectorMTDirector : PluginDirectorBase {
        IEnvironment _environment;
        public override IEnvironment Environment {
            get {
                // Created on first access and reused afterwards, so every caller sees the same
                // environment instance.
                if (_environment == null) {
                    _environment = new StockSelectorMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID {
            get { return "AIGCStockSelectorMT"; }
        }

        public override string FriendlyName {
            // The display name is looked up in the environment with this key string exactly as
            // written.
            get { return Environment[" StockSelectorMTEnvironment"]; }
        }

        public override object DisplayIcon {
            get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.StockSelect"); }
        }

        public override PluginSize DefaultSize {
            // Default window size of 800 by 500.
            get { return new PluginSize(800, 500); }
        }

        public override string CopyrightText {
            get { return PluginHelps.CopyrightText; }
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director) {
            return new StockSelectorMTPlugin(director);
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid) {
            // Passes the caller's GUID through to the plugin; the other overload lets the plugin
            // use its own default.
            return new StockSelectorMTPlugin(director, pluginGuid);
        }
    }

    public class StockSelectorMTGeneralSettings : PropertyChangedViewModel, IPluginGroupSettings {
        /// <summary>广播接收序号</summary>
        PluginGroupIDs _pluginGroupID = PluginGroupIDs.One;
        public PluginGroupIDs PluginGroupID {
            get { return _pluginGroupID; }
            set {
                // Returning early on an equal value keeps repeated assignments from raising
                // PropertyChanged.
                if (_pluginGroupID == value)
                    return;
                _pluginGroupID = value;
                RaisePropertyChanged(nameof(PluginGroupID));
            }
        }

        /// <summary>广播发送CID</summary>
        ChannelIDs _channelID;
        /// <summary>
        /// Starts at the enum's default value, since the field has no initializer.
        /// </summary>
        public ChannelIDs ChannelID {
            get { return _channelID; }
            set {
                if (_channelID == value)
                    return;
                _channelID = value;
                RaisePropertyChanged(nameof(ChannelID));
            }
        }
    }

    /// <summary>
    /// Has no members; it only fills the secure settings slot of the options type.
    /// </summary>
    public class StockSelectorMTSecureSettings {
    }

    public class StockSelectorMTOptions : PluginSettingsObject<StockSelectorMTGeneralSettings, StockSelectorMTSecureSettings> {
        /// <summary>
        /// Rebuilds both settings objects from previously serialized plugin settings.
        /// </summary>
        public StockSelectorMTOptions(PluginSettings serializedSettings) : base(serializedSettings) { }

        public StockSelectorMTOptions(StockSelectorMTGeneralSettings generalSettings, StockSelectorMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings) { }
    }
}
