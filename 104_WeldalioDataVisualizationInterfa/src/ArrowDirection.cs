/*
 * Two arrow directions, up and down, for arrow drawing.
 */
namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 箭头方向
    /// </summary>
    public enum ArrowDirection
    {
        Up,
        Down
    }
}
