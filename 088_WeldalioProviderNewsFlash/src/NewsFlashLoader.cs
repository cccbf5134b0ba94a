/*
 * Plugin entry point that, given a non-null accessor, registers the limit-up provider and the news
 * provider on its DataProviders, each built around that same accessor.
 */
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Plugin;

namespace Weldalio.Provider.NewsFlash
{
    public class NewsFlashLoader : IPluginLoader
    {
        public void Run(IDataAccessor accessor)
        {
            if (accessor != null)
            {
                accessor.DataProviders.QueryLimitUpperProvider = new LimitUpperProvider(accessor);
                accessor.DataProviders.QueryNewsProvider = new NewFlashProverder(accessor);
            }
        }
    }
}
