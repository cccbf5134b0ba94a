/*
 * Settable-property interfaces through which grid items receive a Field, changed or checked flags,
 * or spacing and column count.
 */
using Weldalio.Core;

namespace Weldalio.Widgets.NewFieldGrid
{
    public interface IFieldSettable
    {
        Field field { get; set; }
    }

    public interface IFiledBoardPosionChanged
    {
        bool ischanged { get; set; }
    }

    public interface IDrawingBoardSettable
    {
        int DefaultSpacing { get; set; }
        int ColumnCount { get; set; }
    }

    public interface IHasCheckedSettable
    {
        bool HasChecked { get; set; }
    }

    /// <summary>
    /// Sent alongside a Field by OnFieldBorderClickHandle.
    /// </summary>
    public enum ActionType
    {
        Add,
        Delete
    }
}
