/*
 * Lets parents and their child components share one chart_family value.
 */
namespace Weldalio.Sdk
{
    /// <summary>
    /// 需要自己实现SetChartFamily的，实现这个接口可以方便上下级之间设置
    /// </summary>
    public interface IChartFamilySettable
    {
        chart_family family { get; set; }
    }
}
