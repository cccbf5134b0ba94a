/*
 * Declares four popup item kinds inside a static holder class.
 */
using Weldalio.UI;

namespace Product.B2B
{
    public static class PopupItems
    {
        public enum PopupItem
        {
            Idea,
            Region,
            Industry,
            Index,
        }
    }
}
