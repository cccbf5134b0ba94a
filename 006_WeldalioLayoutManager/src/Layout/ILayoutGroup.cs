namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// A container whose children stand in order, so that one can be put at a place.
    /// </summary>
    public interface ILayoutGroup : ILayoutContainer
    {
        int IndexOfChild(ILayoutElement element);

        /// <summary>
        /// Puts the element at the index; an element that stood in another container leaves it.
        /// </summary>
        void InsertChildAt(int index, ILayoutElement element);
    }
}
