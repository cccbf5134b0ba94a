/*
 * Lets many items be appended, prepended or swapped in at once while observers see one refresh
 * instead of one event per item. Each bulk method first checks reentrancy, then edits the inner
 * Items list directly, which raises no events, and finally calls NotifyReset once. A null input
 * returns at once and raises nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 支持批量增删的可观察集合，批量操作后只发出一次重置通知
    /// </summary>
    class BulkObservableCollection<T> : ObservableCollection<T>, IBulkObservableCollection<T>
    {
        public BulkObservableCollection()
        {
        }

        /// <summary>
        /// 在末尾批量追加
        /// </summary>
        public void AddRange(IEnumerable<T> collection)
        {
            if (collection == null)
                return;

            // Throws if this runs from inside a CollectionChanged handler that is still being
            // raised, so the list cannot change mid-notification.
            CheckReentrancy();
            foreach (T item in collection)
                Items.Add(item);
            // An empty sequence still raises one reset.
            NotifyReset();
        }

        /// <summary>
        /// 按原顺序批量插入到头部
        /// </summary>
        public void InsertRangeAtHead(IEnumerable<T> collection)
        {
            if (collection == null)
                return;

            CheckReentrancy();
            // The running index keeps the source order: inserting A,B before existing X gives
            // A,B,X, where inserting each at 0 would give B,A,X.
            int index = 0;
            foreach (T item in collection)
                Items.Insert(index++, item);
            NotifyReset();
        }

        /// <summary>
        /// 清空后批量替换
        /// </summary>
        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null)
                return;

            CheckReentrancy();
            // Clearing Items instead of calling Clear avoids a separate reset event before the new
            // items arrive.
            Items.Clear();
            foreach (T item in collection)
                Items.Add(item);
            NotifyReset();
        }

        /// <summary>
        /// Count and Item[] are the property names ObservableCollection itself reports, and Reset
        /// makes listeners re-read the whole list.
        /// </summary>
        private void NotifyReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
