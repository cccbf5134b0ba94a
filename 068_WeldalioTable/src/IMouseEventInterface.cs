using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Weldalio.Table
{
    /// <summary>
    /// The table's hover service: for each cell data type, the handler that shows and closes the
    /// tips of that kind of cell (set once through TableServiceProvider.MouseEventService).
    /// </summary>
    public interface IMouseEventInterface
    {
        Dictionary<Type, IMouseEventHandler> DefaultMouseEventHandler { get; set; }
    }

    /// <summary>
    /// Shows the tip of a hovered cell part and closes it again.
    /// </summary>
    public interface IMouseEventHandler
    {
        /// <summary>Whether the hit part of the cell has a tip.</summary>
        bool IsCanShowTip(HitTestResult posision);

        /// <summary>Whether moving from the previous hit part to this one needs the cell drawn again.</summary>
        bool NeedRedraw(HitTestResult hitPostion, HitTestResult preHitTestResult);

        void ShowCellTip(HitTestResult hitPostion, Panel view, CellDataBase cellDataBase);

        /// <summary>Whether the mouse is over the shown tip (so moving onto it keeps it open).</summary>
        bool IsMouseInToolTip();

        void CloseTip();
    }
}
