/*
 * Declares the data-contract settings stored for the block cloud plugin. The general settings hold
 * its group (PluginGroupIDs.One by default), its channel and the selected block cloud type. The
 * secure settings class has no members.
 */
using System.Runtime.Serialization;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    [DataContract]
    [KnownType(typeof(BlockCloudMTGeneralSettings))]
    public class BlockCloudMTGeneralSettings : IPluginGroupSettings
    {
        [DataMember]
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

        [DataMember]
        public ChannelIDs ChannelID { get; set; }

        [DataMember]
        public BlockCloudItemType SelectedBlockCloud { get; set; }
    }

    [DataContract]
    [KnownType(typeof(BlockCloudMTSecureSettings))]
    public class BlockCloudMTSecureSettings
    {

    }
}
