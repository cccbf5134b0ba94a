/*
 * Keeps the ten entries with the longest durations, each carrying an attached object, in a
 * SortedSet ordered by duration. Enqueue adds freely until the set holds ten. After that, a new
 * entry gets in only if it beats the current shortest, which is then evicted. Callers can remove
 * or peek at the longest, remove the shortest, enumerate in either order or clear. A running
 * counter gives each entry an id that breaks ties, so equal durations can sit side by side.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 数据统计类. 统计用户间隔时间, 使用最大二叉搜索树(SortedSet)保存数据, 封装优先队列功能.
    /// </summary>
    public class DataStatistics
    {
        /// <summary>
        /// Entries are ordered by Duration and then Id. Data takes no part in ordering, so Remove
        /// finds an entry through those two fields alone.
        /// </summary>
        private readonly System.Collections.Generic.SortedSet<(TimeSpan Duration, int Id, object Data)> _set;
        /// <summary>
        /// Incremented on every Enqueue call, whether or not the entry is kept, so ids grow in call
        /// order.
        /// </summary>
        private int _idCounter;
        private const int MaxSize = 10;

        public DataStatistics()
        {
            _set = new SortedSet<(TimeSpan, int, object)>(System.Collections.Generic.Comparer<(TimeSpan, int, object)>.Create((a, b) =>
            {
                int result = a.Item1.CompareTo(b.Item1);
                // Later enqueues get larger ids, so among equal durations the earliest is Min and
                // the latest is Max.
                if (result == 0)
                    return a.Item2.CompareTo(b.Item2); // 用Id仅比较，避免相等时会丢数据的情况
                return result;

            }));
        }

        /// <summary>
        /// 计数器
        /// </summary>
        public int Count => _set.Count;

        /// <summary>
        /// 入队
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Enqueue(TimeSpan duration, object data)
        {
            int id = _idCounter++;
            var item = (duration, id, data);
            if (_set.Count < MaxSize)
            {
                _set.Add(item);
                return true;
            }
            // 超过最大长度时进行处理
            (TimeSpan Duration, int, object)min = _set.Min;
            // Only a strictly longer duration replaces the shortest. With a full set whose minimum
            // is 2 s, enqueuing 2 s returns false and changes nothing, while 3 s evicts the 2 s
            // entry and returns true.
            if (duration > min.Duration)
            {
                _set.Remove(min);
                _set.Add(item);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 出队方法, 从最大处出队
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool TryDequeueMax(out TimeSpan duration, out object data)
        {
            // On an empty set both outs get defaults (TimeSpan.Zero and null) and the method
            // returns false; TryDequeueMin and TryPeekMax follow the same rule.
            if (_set.Count == 0)
            {
                duration = default;
                data = null;
                return false;
            }
            (TimeSpan Duration, int, object)max = _set.Max;
            // Max is the longest duration, and the most recently enqueued among equal ones.
            _set.Remove(max);
            duration = max.Duration;
            data = max.Item3;
            return true;
        }

        /// <summary>
        /// 出队方法, 从最小处出队
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool TryDequeueMin(out TimeSpan duration, out object data)
        {
            if (_set.Count == 0)
            {
                duration = default;
                data = null;
                return false;
            }
            (TimeSpan Duration, int, object)min = _set.Min;
            _set.Remove(min);
            duration = min.Duration;
            data = min.Item3;
            return true;
        }

        /// <summary>
        /// 获取方法, 获取最大处
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool TryPeekMax(out TimeSpan duration, out object data)
        {
            if (_set.Count == 0)
            {
                duration = default;
                data = null;
                return false;
            }
            (TimeSpan Duration, int, object)max = _set.Max;
            // Unlike TryDequeueMax, the entry stays in the set.
            duration = max.Duration;
            data = max.Item3;
            return true;
        }

        /// <summary>
        /// 按值升序（时长）取出所有元素
        /// </summary>
        /// <returns></returns>
        public IEnumerable<(TimeSpan Duration, object Data)> ToAscending()
        {
            // SortedSet 默认从小到大，保留重复元素
            foreach (var item in _set)
                yield return (item.Duration, item.Data);
        }

        /// <summary>
        /// 按值降序（时长）取出所有元素
        /// </summary>
        /// <returns></returns>
        public IEnumerable<(TimeSpan Duration, object Data)> ToDescending()
        {
            // 反向遍历
            foreach (var item in _set.Reverse())
                yield return (item.Duration, item.Data);
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            // Entries are removed but _idCounter is not reset, so ids keep rising after a clear.
            _set.Clear();
        }
    }
}
