using System.Collections.Generic;
using System.Collections.Specialized;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 可以定制批量插入的动态集合
    /// </summary>
    public interface IBulkObservableCollection<T> : IReadOnlyCollection<T>, INotifyCollectionChanged, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// 批量在头挌插入
        /// </summary>
        void InsertRangeAtHead(IEnumerable<T> collection);

        /// <summary>
        /// 批量添加
        /// </summary>
        void AddRange(IEnumerable<T> collection);

        /// <summary>
        /// 批量取代
        /// </summary>
        void ReplaceRange(IEnumerable<T> collection);

        /// <summary>
        /// 清空
        /// </summary>
        void Clear();
    }
}
