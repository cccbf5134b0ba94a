/*
 * Collection helpers: add one item or a sequence to a collection without duplicates, returning
 * false when the addition was discarded; drain a ConcurrentBag into a HashSet, so repeated bag
 * items collapse to one; and create an IBulkObservableCollection.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Weldalio.Context.Tools
{
    public interface ICollectionExtension : IWeldalioInterface
    {
        /// <returns>true表示添加成功, false表示添加出错被丢弃了</returns>
        bool TryAddWithoutDuplicates<T>(ICollection<T> dest, IEnumerable<T> source);

        /// <returns>true表示添加成功, false表示添加出错被丢弃了</returns>
        bool TryAddWithoutDuplicates<T>(ICollection<T> dest, T source);

        /// <summary>
        /// 取出所有的元素
        /// </summary>
        HashSet<T> TryTakeAll<T>(ConcurrentBag<T> deques);

        /// <summary>
        /// 生成批量插入的集合
        /// </summary>
        IBulkObservableCollection<T> CreateBulkObservableCollection<T>();

    }
}
