/*
 * Plugin entry point that registers a new Telsatix data provider, built on the given accessor, in
 * that accessor's data providers; a null accessor is ignored.
 */
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Plugin;

namespace Weldalio.Provider.TelsatixCommon
{
    public class TelsatixProvider : IPluginLoader
    {
        public void Run(IDataAccessor accessor)
        {
            if (accessor != null)
            {
                accessor.DataProviders.TelsatixDataProvider = new TelsatixDataProvider(accessor);
            }
        }
    }
}
