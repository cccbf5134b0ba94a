namespace Weldalio.Interface
{
    /// <summary>
    /// A security grid's two scroll bars as the pages and functions that drive it see them: whether
    /// each shows, whether the horizontal one floats over the rows, whether the left/right keys scroll,
    /// and the bars' range and position (vertical unless said otherwise).
    /// </summary>
    public interface ISecurityGridScrollBar
    {
        bool VerticalScrollbarIsVisible { get; set; }

        bool HorizontalScrollbarIsVisible { get; set; }

        bool IsFloatHorizontalScrollbar { get; set; }

        bool IsLeftRightHotKeyEnable { get; set; }

        void SetScrollbarMaxValue(int max, bool isHorizontalBar = false);

        void SetScrollbarValue(int value, bool isHorizontalBar);

        /// <summary>
        /// Scrolls the columns so that the given one is the first after the frozen columns.
        /// </summary>
        void SetHorizontalOffset(int value);
    }
}
