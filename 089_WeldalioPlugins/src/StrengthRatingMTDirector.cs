using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using System.Windows.Media;

namespace Weldalio.Plugins {
    public class StrengthRatingMTDirector : PluginDirectorBase {
        IEnvironment _environment;
        public override IEnvironment Environment {
            get {
                // Built on first access and reused for all later reads.
                if (_environment == null) {
                    _environment = new StrengthRatingMTEnvironment();
                }
                return _environment;
            }
        }
        /// <summary>
        /// DisplayIcon is typed as object here, unlike the WeldalioIconConst used by the other
        /// directors.
        /// </summary>
        public override object DisplayIcon {
            get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.StrengthRatingMTPlugin"); }
        }

        public override PluginSize DefaultSize {
            // Default window size of 500 by 300.
            get { return new PluginSize(500, 300); }
        }

        public override string FriendlyName {
            // Translated on every read, so a language switch shows up the next time the name is
            // asked for.
            get { return Weldalio.UI.Theme.Languages.GetCurrentLanguageText("强弱评级"); }
        }

        public override string PluginID {
            get { return "StrengthRatingMT"; }
        }

        public override string CopyrightText {
            get { return PluginHelps.CopyrightText; }
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director) {
            return new StrengthRatingMTPlugin(director);
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid) {
            // Passes the caller's GUID through; the overload above leaves the plugin's default in
            // place.
            return new StrengthRatingMTPlugin(director, pluginGuid);
        }
    }

    /// <summary>
    /// Adds only the PluginName key constant to the base environment.
    /// </summary>
    public class StrengthRatingMTEnvironment : EnvironmentBase {
        /// <summary>插件名字符串</summary>
        public const string PluginName = "PluginName";
    }

    public class StrengthRatingMTGeneralSettings : PropertyChangedViewModel, IPluginGroupSettings {
        /// <summary>广播接收序号</summary>
        PluginGroupIDs _pluginGroupID = PluginGroupIDs.One;
        public PluginGroupIDs PluginGroupID {
            get { return _pluginGroupID; }
            set {
                // An equal value returns early, so no PropertyChanged is raised.
                if (_pluginGroupID == value)
                    return;
                _pluginGroupID = value;
                RaisePropertyChanged(nameof(PluginGroupID));
            }
        }

        /// <summary>广播发送CID</summary>
        ChannelIDs _channelID;
        public ChannelIDs ChannelID {
            get { return _channelID; }
            set {
                // Same guard as above; ChannelID starts at the enum's default value.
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
    public class StrengthRatingMTSecureSettings {
    }

    public class StrengthRatingMTOptions : PluginSettingsObject<StrengthRatingMTGeneralSettings, StrengthRatingMTSecureSettings> {
        /// <summary>
        /// Rebuilds both settings objects from previously serialized plugin settings.
        /// </summary>
        public StrengthRatingMTOptions(PluginSettings serializedSettings) : base(serializedSettings) { }

        public StrengthRatingMTOptions(StrengthRatingMTGeneralSettings generalSettings, StrengthRatingMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings) { }
    }
}
