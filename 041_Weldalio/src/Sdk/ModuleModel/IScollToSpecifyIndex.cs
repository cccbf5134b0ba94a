using System.Threading.Tasks;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Reports the first visible row when the grid scrolls vertically.
    /// </summary>
    public delegate void ScrollValueChanged(int value);

    /// <summary>
    /// Reports the horizontal offset when an option grid scrolls sideways.
    /// </summary>
    public delegate void OptionHorScrollMoved(double value);

    /// <summary>
    /// A grid whose scrolling other grids follow: the option page links its call, put and strike
    /// grids through these members so that they scroll together.
    /// </summary>
    public interface IScollToSpecifyIndex
    {
        event ScrollValueChanged VScrollValueChanged;

        event OptionHorScrollMoved OptionHScrollMoved;

        Task SetScrollToSpecifyIndex(int value);

        void OptionMoveHScroll(double value);

        void MoveHScrollToEnd(bool moveToLeft);
    }
}
