/*
 * Settings types for the component library plugin. The general settings hold a channel and a
 * plugin group, with the group defaulting to One. The secure settings hold no values. The options
 * object is built either from serialized PluginSettings or from an existing pair of general and
 * secure settings.
 */
using Weldalio.Plugin.Settings;
using System.ComponentModel.DataAnnotations;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    public class ComponentLibraryMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        /// <summary>
        /// Applies when the settings are created new and are not read from storage.
        /// </summary>
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

        public ComponentLibraryMTGeneralSettings()
        {
        }
    }

    public class ComponentLibraryMTSecureSettings
    {
        public ComponentLibraryMTSecureSettings()
        { }
    }

    public class ComponentLibraryMTOptions : PluginSettingsObject<ComponentLibraryMTGeneralSettings, ComponentLibraryMTSecureSettings>
    {
        public ComponentLibraryMTOptions(PluginSettings serializedSettings)
         : base(serializedSettings)
        { }

        public ComponentLibraryMTOptions(ComponentLibraryMTGeneralSettings generalSettings, ComponentLibraryMTSecureSettings secureSettings)
         : base(generalSettings, secureSettings)
        { }
    }
}
