/*
 * Finds an order by volume and time in a list of IOrderLevelItem and returns it with its offset,
 * the summed volume of every entry before it in the list. DelegateSearcher scans the list directly
 * and adds up offsets as it goes. DelegateIndex instead needs each record passed to Cache in list
 * order with a precomputed offset, and it groups positions of equal volume into chains of
 * contiguous segments so a lookup only visits matching entries. Both filter candidates by time
 * using SearchWindow. DelegateIndex rents its offset array from the shared ArrayPool and gives it
 * back on Dispose.
 */
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Sdk.controls.Rank;
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 委托检索索引常量
    /// </summary>
    public class DelegateSearchIndexConst
    {

        /// <summary>
        /// 不关心委托时间
        /// <para>可以用于查询将返回成交量相同的第一个委托</para>
        /// 
        /// </summary>
        public static DateTime MatchAny { get => DateTime.MinValue; }
        /// <summary>
        ///  默认检索时间窗口(s)
        /// </summary>
        public const int DEFAULTWINDOW = 5;

        /// <summary>
        /// 默认检索时间窗口
        /// </summary>
        public static readonly TimeSpan DefaultWindowTimeSpan = TimeSpan.FromSeconds(DEFAULTWINDOW);
    }

    /// <summary>
    /// 仅基于线性搜索的委托索引（适合 n 很小）
    /// </summary>
    internal class DelegateSearcher : IDelegateIndex
    {
        private readonly IList<IOrderLevelItem> _orders;

        /// <summary>
        /// 查询委托数据时的时间窗口
        /// </summary>
        public TimeSpan SearchWindow { private get; set; } = DelegateSearchIndexConst.DefaultWindowTimeSpan;

        public DelegateSearcher(IList<IOrderLevelItem> orders)
        {
            _orders = orders ?? throw new ArgumentNullException(nameof(orders));
        }

        /// <summary>
        /// Walks the list from the front and keeps offset as the sum of volumes of all earlier
        /// entries, whether or not they matched. For example, with volumes 100, 200, 100, a search
        /// for 100 where the first entry fails IsTimeMatch returns the third entry with offset 300.
        /// </summary>
        public (IOrderLevelItem Record, long Offset)? FirstOrDefault(long volume, DateTime from)
        {
            long offset = 0;
            for (int i = 0; i < _orders.Count; i++)
            {
                var rec = _orders[i];
                if (volume == rec.Volume)
                {
                    // The cast truncates the window to whole seconds, so a window of 2.5 s is
                    // passed as 2.
                    if (rec.IsTimeMatch(from, (int)SearchWindow.TotalSeconds))
                        return (rec, offset);
                }
                // The volume is added only after the check, so a returned offset never includes
                // the record's own volume.
                offset += rec.Volume;
            }
            return null;
        }
    }


    /// <summary>
    /// 委托检索索引，使用了数据结构重新构建 <see cref="IOrderLevelItem.Volume"/> 查询规则
    /// </summary>
    public class DelegateIndex : IDisposable, IDelegateIndex
    {
        /// <summary>
        /// 索引段，记录同一 volume 在全局数组中连续出现的一段下标。
        /// </summary>
        private sealed class Segment
        {
            public int Start;   // 在全局数组中的起始下标
            public int Count;   // 该段连续附加的条数
            public Segment Next;// 指向同一 volume 的下一个独立段
        }

        /// <summary>
        /// 原始订单
        /// </summary>
        private readonly IList<IOrderLevelItem> _records;

        /// <summary>
        /// 每条记录在原始序列里的“真实成交量偏移”
        /// </summary>
        private readonly long[] _offsets;

        /// <summary>
        /// 已缓存的条数
        /// </summary>
        private int _count;

        /// <summary>
        /// 描述全局连续数组的回收对象
        /// </summary>
        private readonly ArrayPool<long> _longPool;

        /// <summary>
        /// 调用 Dispose 后会返回 true
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// 按 volume 存储，每个 key 对应一个 Segment 链。
        /// first 指向链表头，last 指向链表尾。
        /// </summary>
        private readonly Dictionary<long, (Segment first, Segment last)> _volumes = new Dictionary<long, (Segment first, Segment last)>();

        /// <summary>
        /// 查询委托数据时的时间窗口
        /// </summary>
        public TimeSpan SearchWindow { private get; set; } = DelegateSearchIndexConst.DefaultWindowTimeSpan;

        /// <summary>
        /// 构造函数
        /// <para>使用委托数组构造委托检索器</para>
        /// </summary>
        /// <param name="orders">参与检索的委托数组</param>
        public DelegateIndex(IList<IOrderLevelItem> orders)
        {
            _records = orders ?? throw new ArgumentNullException(nameof(orders));

            _longPool = ArrayPool<long>.Shared;

            // Rent may return an array longer than orders.Count. Only the slots below _count are
            // written, and capacity is checked against _records.Count rather than the array
            // length.
            _offsets = _longPool.Rent(orders.Count);

            _count = 0;
        }


        /// <summary>
        /// 将给定的委托添加到委托检索器中
        /// </summary>
        /// <param name="record">委托数据</param>
        /// <param name="offset">偏移数据</param>
        /// <exception cref="InvalidOperationException">检索器已满时抛出异常</exception>
        public void Cache(IOrderLevelItem record, long offset)
        {
            // The slot pos must correspond to _records[pos], because lookups read records from the
            // list by that index. Callers must therefore cache records in list order.
            if (_count >= _records.Count)
                throw new InvalidOperationException("全局数组已满");

            // 将数据放进全局数组
            int pos = _count;
            _offsets[pos] = offset;

            long volume = record.Volume;
            if (_volumes.TryGetValue(volume, out var kv))
            {
                var (first, last) = kv; // 获取该 volume 的链和尾段

                // A record extends the tail segment only when it sits right after it. For example,
                // volumes 100, 100, 200, 100 at positions 0 to 3 give volume 100 two segments,
                // Start 0 Count 2 and Start 3 Count 1.
                if (last.Start + last.Count == pos)
                {
                    // 扩展当前尾段
                    last.Count++;
                }
                else
                {
                    // 开启一个新段，让新段成为 last
                    var newSeg = new Segment { Start = pos, Count = 1, Next = null };
                    last.Next = newSeg;
                    // The tuple is stored by value, so the dictionary entry has to be rewritten to
                    // move the tail. Growing an existing tail needs no rewrite, because Segment is
                    // a class and last.Count++ changes the shared object.
                    _volumes[volume] = (first, newSeg); // 重建 tuple
                }
            }
            else
            {
                var seg = new Segment { Start = pos, Count = 1, Next = null };
                _volumes[volume] = (seg, seg); // 新建链
            }

            ++_count;
        }

        /// <summary>
        /// 根据给定的成交量先检索当前索引，然后返回对应委托数据
        /// </summary>
        /// <param name="volume">要检索的成交量</param>
        /// <returns>符合要求的委托数据</returns>
        public IEnumerable<(IOrderLevelItem, long)> FindByVolume(long volume)
        {
            // This is a lazy iterator: the dictionary lookup happens on the first MoveNext, not at
            // the call. Results come out in list position order, because segments are chained in
            // the order they were created.
            if (!_volumes.TryGetValue(volume, out var entry))
                yield break;

            var node = entry.first;
            while (node != null)
            {
                for (int i = 0; i < node.Count; i++)
                {
                    yield return (_records[node.Start + i], _offsets[node.Start + i]);
                }
                node = node.Next;
            }
        }


        /// <summary>
        /// 根据给定的成交量和起始时间，从索引器中查询下标. 
        /// 采用二分搜索. 复杂度为 O(logN + k)
        /// </summary>
        /// <param name="volume">要搜索的成交量</param>
        /// <param name="from">搜索的起始时间</param>
        /// <returns>
        /// 如果找到，则返回包含委托和对应偏移量的元组；
        /// 否则返回 null
        /// </returns>
        public (IOrderLevelItem Record, long Offset)? FirstOrDefault(long volume, DateTime from)
        {
            if (!_volumes.TryGetValue(volume, out var entry))
                return null;

            // Accepted times run from `from` to from plus SearchWindow, both ends inclusive; MatchAny accepts any time.
            var time = from == DelegateSearchIndexConst.MatchAny ? DateTime.MaxValue : from + SearchWindow;
            // Each segment is searched on its own, and the binary search assumes records within a
            // segment are in ascending Time order. The segments are tried head to tail, and the
            // first one whose earliest record at or after from also lies within the window wins.
            for (Segment node = entry.first; node != null; node = node.Next)
            {
                int start = node.Start;
                int cnt = node.Count;
                if (cnt <= 0)
                    continue;

                // 二分查找第一个满足 >= from 的下标
                int lo = 0, hi = cnt - 1, pos = -1;
                while (lo <= hi)
                {
                    // For example, a segment with times 9:00, 9:01, 9:02, 9:03, 9:04 and from 9:02
                    // goes mid 2 (match, hi 1), mid 0 (lo 1), mid 1 (lo 2), and stops with pos 2.
                    // With MatchAny every time is at or after from, so pos is 0.
                    int mid = (lo + hi) >> 1;
                    if (_records[start + mid].Time >= from)
                    {
                        pos = mid;
                        hi = mid - 1;
                    }
                    else
                    {
                        lo = mid + 1;
                    }
                }

                if (pos >= 0)
                {
                    int idx = start + pos;
                    var rec = _records[idx];
                    // If the earliest candidate in this segment is already past the window, every
                    // later one in it is too, so the loop moves on to the next segment.
                    if (rec.Time <= time)
                        return (rec, _offsets[idx]);
                }
            }

            // 若所有段都不满足，则返回 null 值
            return null;
        }

        /// <summary>
        /// 获取已缓存的委托数据的数量。
        /// </summary>
        /// <value>
        /// 已缓存的委托数据的数量。
        /// </value>
        public int Count => _count;


        #region Dispose

        /// <summary>
        /// 释放占用的内存
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放占用的内存
        /// </summary>
        /// <param name="disposing">指定是否要清理资源</param>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                // After the array is handed back and the dictionary is cleared, FirstOrDefault
                // returns null and FindByVolume yields nothing for every volume.
                _longPool.Return(_offsets);

                _volumes.Clear();
            }
            _disposed = true;
        }

        #endregion
    }
}
