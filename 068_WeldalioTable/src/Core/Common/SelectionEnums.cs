using System;

namespace Weldalio.Table.Core.Common
{
    /// <summary>
    /// What a table lets the user select; Multiple and Range combine with the unit.
    /// </summary>
    [Flags]
    public enum SelectionMode
    {
        None = 0,
        Cell = 1,
        Row = 2,
        Column = 4,
        Multiple = 8,
        Range = 16,
    }

    /// <summary>
    /// Why a selection changed.
    /// </summary>
    public enum SelectionTriggerReason
    {
        User,
        UserClick,
        Program,
        Programmatic,
        System,
    }

    public enum SelectionChangeType
    {
        Add,
        Remove,
        Replace,
        Clear,
        Toggle,
        Range,
        ModeChanged,
    }
}
