/*
 * Adds a bulk replace to ObservableCollection that rewrites the inner list directly and raises one
 * Reset plus Count and indexer notifications, instead of one event per item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Weldalio.Plugins
{
    public sealed class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public void ReplaceRange(IEnumerable<T> items)
        {
            if (items == null)
                throw new ArgumentNullException(nameof(items));

            IList<T> newItems = items as IList<T> ?? items.ToList();
            // A sequence of the same length with equal items is a no-op, so rebinding unchanged
            // data raises nothing.
            if (Items.Count == newItems.Count && Items.SequenceEqual(newItems, EqualityComparer<T>.Default))
                return;

            CheckReentrancy();
            Items.Clear();
            foreach (var item in newItems)
                Items.Add(item);

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
