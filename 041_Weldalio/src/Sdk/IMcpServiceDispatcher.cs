namespace Weldalio.Sdk
{
    /// <summary>
    /// MCP服务分发接口
    /// </summary>
    public interface IMcpServiceDispatcher
    {

        /// <summary>
        /// 获取IDockView服务
        /// </summary>
        bool TryResolve<T>(out T service) where T : class;
    }
}
