/*
 * Registers the heat map query provider on a data accessor, so later cloud map queries go through
 * CloudMapProvider.
 */
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Plugin;

namespace Weldalio.Provider.HeatMap;

    /// <summary>
    /// 行业数据插件加载器
    /// </summary>
    public class CloudMapLoader : IPluginLoader
    {
        /// <summary>
        /// 执行器
        /// </summary>
        /// <param name="accessor">数据访问器</param>
        public void Run(IDataAccessor accessor)
        {
            // A null accessor is skipped silently, leaving no provider registered.
            if (accessor != null)
                accessor.DataProviders.QueryCloudMapProvider = new CloudMapProvider(accessor);
        }
    }
