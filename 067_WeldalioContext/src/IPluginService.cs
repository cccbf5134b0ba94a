/*
 * Creates a custom plugin from an id and an untyped security object.
 */
namespace Weldalio.Context
{
    public interface IPluginService : IContextService
    {
        void CreateCustomPlugin(string pluginId, object security);
    }
}
