using System.Windows.Input;

namespace Weldalio.Interface
{
    /// <summary>
    /// A wheel turn a grid and its small-window scroll function hand each other: the wheel event
    /// to perform, and whether the grid is in its small (mini) mode.
    /// </summary>
    public class GridMouseWheelArgs : DataGridBaseEventArgs
    {
        public GridMouseWheelArgs(MouseWheelEventArgs castArgs, bool isChecked)
        {
            CastArgs = castArgs;
            IsChecked = isChecked;
        }

        public MouseWheelEventArgs CastArgs { get; }

        public bool IsChecked { get; }
    }
}
