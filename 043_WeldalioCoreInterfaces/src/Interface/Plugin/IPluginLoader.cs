/*
 * Plugin entry point: Run receives the data accessor so the plugin can issue requests and
 * subscriptions.
 */
using Weldalio.Core.Interfaces.Interface.DataAccess;

namespace Weldalio.Core.Interfaces.Interface.Plugin
{
    /// <summary>
    /// 插件加载器的接口
    /// </summary>
    public interface IPluginLoader
    {
        void Run(IDataAccessor dataAccessor);
    }
}
