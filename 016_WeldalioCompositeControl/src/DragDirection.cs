/*
 * The edges are bit flags, and each corner is the sum of two edges, for example TopLeft 5 = 1 + 4.
 */
namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 拖动方向
    /// </summary>
    public enum DragDirection
    {
        TopCenter = 1,
        BottomCenter = 2,
        MiddleLeft = 4,
        MiddRight = 8,
        TopLeft = 5,
        TopRight = 9,
        BottomLeft = 6,
        BottomRight = 10,
    }
}
