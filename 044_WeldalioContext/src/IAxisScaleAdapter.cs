/*
 * Turns a minimum, a maximum and split settings into an axis scale with tick values.
 */
namespace Weldalio.Context
{
    /// <summary>
    /// 计算坐标轴刻度的。一期规定的的算法是：坐标轴最大值和最小值的横坐标都用这个控件的绝对值简单计算.
    /// </summary>
    public interface IAxisScaleAdapter : IWeldalioInterface
    {
        IAxisScaleResult GetAxisScale(double minValue, double maxValue, SplitParam param);
    }
}
