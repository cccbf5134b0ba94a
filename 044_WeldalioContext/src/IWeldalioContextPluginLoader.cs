/*
 * Plugin entry point: Run receives the host's IWeldalioContext.
 */
namespace Weldalio.Context
{
    /// <summary>
    /// 宿主向各个插件暴露的上下文环境，所有对主宿主的调用都需要从这里访问
    /// 宿主框架不负责管理插件的生命周期，插件需要自行管理释放等资源
    /// </summary>
    public interface IWeldalioContextPluginLoader
    {
        void Run(IWeldalioContext weldalioContext);
    }
}
