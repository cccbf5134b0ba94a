/*
 * Exposes the default spacing and column count as settable integers.
 */
namespace Weldalio.Sdk
{
    public interface IDrawingBoardSettable
    {
        int DefaultSpacing { get; set; }
        int ColumnCount { get; set; }
    }
}
