/*
 * Declares string constants on an EnvironmentBase subclass; each constant's value is exactly its
 * own name, so the identifier and the key text match.
 */
namespace Weldalio.Plugins
{
    public class BlockCloudMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";

        public const string JalsavanIndex = "JalsavanIndex";

        public const string IndustryIndex = "IndustryIndex";

        public const string ConceptIndex = "ConceptIndex";

        public const string Tips = "Tips";

        public const string EmptyText = "EmptyText";
    }
}
