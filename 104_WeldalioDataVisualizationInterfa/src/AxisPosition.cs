/*
 * Four sides where an axis can sit: left, top, right, bottom.
 */
namespace Weldalio.DataVisualization.Interface
{
    // X、Y轴方向
    public enum AxisPosition
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
