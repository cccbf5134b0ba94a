using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// A positionable group with ordered children. An element has one container: added to a
    /// group, it leaves the container it stood in; removed, it has none. Children are found by
    /// reference.
    /// </summary>
    public abstract class LayoutGroup<T> : LayoutPositionableGroup, ILayoutGroup where T : class, ILayoutElement
    {
        protected LayoutGroup()
        {
            var children = new ChildCollection();
            children.CollectionChanged += OnChildrenChanged;
            Children = children;
        }

        public ObservableCollection<T> Children { get; }

        public int ChildrenCount => Children.Count;

        IEnumerable<ILayoutElement> ILayoutContainer.Children => Children;

        public int IndexOfChild(ILayoutElement element)
        {
            for (var i = 0; i < Children.Count; i++)
            {
                if (ReferenceEquals(Children[i], element))
                    return i;
            }
            return -1;
        }

        public void InsertChildAt(int index, ILayoutElement element)
        {
            Children.Insert(index, (T)element);
        }

        public void RemoveChild(ILayoutElement element)
        {
            var index = IndexOfChild(element);
            if (index >= 0)
                Children.RemoveAt(index);
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (T item in e.OldItems)
                {
                    var element = (LayoutElement)(object)item;
                    if (element.Parent == this && IndexOfChild(item) < 0)
                        element.Parent = null;
                }
            }
            if (e.NewItems != null)
            {
                foreach (T item in e.NewItems)
                {
                    var element = (LayoutElement)(object)item;
                    var previous = element.Parent;
                    if (previous != null && previous != this)
                        previous.RemoveChild(item);
                    element.Parent = this;
                }
            }
            RaiseLayoutUpdated();
        }

        /// <summary>
        /// Clear removes the children one by one, so that each is told it left.
        /// </summary>
        private sealed class ChildCollection : ObservableCollection<T>
        {
            protected override void ClearItems()
            {
                while (Count > 0)
                    RemoveAt(Count - 1);
            }
        }
    }
}
