/*
 * Exposes drawing-board spacing and column count for an owner to configure.
 */
namespace Weldalio.Sdk
{
    /// <summary>
    /// 初始化绘图板属性
    /// </summary>
    public interface IDrawingBoardSettable
    {
        int DefaultSpacing { get; set; }
        int ColumnCount { get; set; }
    }
}
