/*
 * Passes a message string to a query tool's check-setting method.
 */
namespace Weldalio.Sdk
{
    /// <summary>
    /// 查询工具接口
    /// </summary>
    public interface IStrategyItemInterface
    {
        void set_query_check(string msg);
    }
}
