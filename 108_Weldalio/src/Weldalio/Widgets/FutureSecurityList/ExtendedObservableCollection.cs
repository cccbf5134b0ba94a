/*
 * Observable collection whose ReplaceAll swaps the entire contents in one step, writing the inner
 * Items list directly so listeners receive one Reset notification rather than one event per item.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Weldalio.Widgets.FutureSecurityList
{
    public class ExtendedObservableCollection<T> : ObservableCollection<T>
    {
        public ExtendedObservableCollection()
        {
        }

        public ExtendedObservableCollection(IEnumerable<T> list) : base(list)
        {
        }

        public void ReplaceAll(IEnumerable<T> list)
        {
            CheckReentrancy();
            this.Items.Clear();
            if (list != null)
            {
                foreach (var item in list) this.Items.Add(item);
            }
            // A null list leaves the collection empty; the Count and indexer changes are still
            // announced before the Reset.
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
