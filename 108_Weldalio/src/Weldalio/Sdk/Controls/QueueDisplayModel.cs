/*
 * Holds the data behind QueueDisplay: Total volume, three lists of Range spans in volume units,
 * and the DelegateIndex that locates orders in the queue. Initializer.Calculate builds the index
 * and the MainForce spans from an order list, optionally on the thread pool through
 * CalculateAsync. RefreshDetailInfo or Init then installs them into the model, disposing the index
 * it held before. RefreshTrading and RefreshMark look items up in that index to build the Trading
 * and Mark spans. Reset and RefreshDetailInfo wrap their updates in DeferRefresh, so several
 * property changes produce one RefreshRequested, although PropertyChanged still fires for each
 * one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Interface.Reponse;
using System.Linq;
using System.Collections;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.controls.Rank;

namespace Weldalio.Sdk.Controls
{
    public class Range
    {
        public long Start { get; set; }
        public long Offset { get; set; }

        /// <summary>
        /// 按总量和显示宽度换算出起点和宽度，宽度至少为1
        /// </summary>
        public (double, double) GetDisplayRatio(long total, double width)
        {
            // For example, total 1000 and width 200 give a ratio of 0.2. Start 250 Offset 2 then
            // becomes (50, 0.4), and the width is raised to 1 so tiny spans stay visible.
            double ratio = 1d / total * width;
            return (Start * ratio, Math.Max(Offset * ratio, 1d));
        }
    }
    public class QueueDisplayModel: ViewModel, IDisposable
    {
        /// <summary>
        /// The default equality comparer compares List by reference, so changing a list in place
        /// raises nothing. A new list must be assigned to notify the view.
        /// </summary>
        public List<Range> MainForce { get => _mainForce; set => RaiseAndSetIfChanged(ref _mainForce, value); }

        public List<Range> Mark { get => _mark; set => RaiseAndSetIfChanged(ref _mark, value); }

        public List<Range> Trading { get => _trading; set => RaiseAndSetIfChanged(ref _trading, value); }

        public long Total { get => _total; set => RaiseAndSetIfChanged(ref _total, value); }

        /// <summary>
        /// This is null until Reset, RefreshDetailInfo or Init has run.
        /// </summary>
        public DelegateIndex Index => _index;


        #region dispose

        private long _total = 0;

        private DelegateIndex _index;
        private List<Range> _mainForce = new List<Range>();
        private List<Range> _mark = new List<Range>();
        private List<Range> _trading = new List<Range>();
        private bool _disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 释放索引的资源
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                _index?.Dispose();
            }
            _disposed = true;
        }

        #endregion


        /// <summary>
        /// 重置队列数据，清空所有交易信息和标记信息，并重新构建委托索引。
        /// </summary>
        public void Reset()
        {
            using var defer = DeferRefresh();
            reset();
        }
        /// <summary>
        /// 内部reset方法，采用private表示如有需要可以单独使用reset方法。
        /// </summary>
        private void reset()
        {
            _index?.Dispose();
            // The empty list gives an index with no capacity: any Cache call on it throws, and
            // every lookup finds nothing.
            _index = new DelegateIndex(new List<IOrderLevelItem>());
            MainForce = new List<Range>();
            Total = 0;
            Trading = new List<Range>();
            Mark = new List<Range>();
        }

        public void RefreshDetailInfo(Initializer queueDisplayModelInitializer)
        {
            // A null initializer, which Calculate returns for null data, leaves the model
            // unchanged.
            if (queueDisplayModelInitializer == null)
            {
                return;
            }
            using var defer = DeferRefresh();
            // reset installs an empty index first, and Init then disposes it before taking the
            // calculated one.
            reset();
            queueDisplayModelInitializer.Init(this);
        }

        /// <summary>
        /// Each item found in the index adds one span that starts at the record's offset and is as
        /// wide as the record's volume. The method returns true only if at least one span was
        /// added, and with no index it clears Trading and returns false.
        /// </summary>
        public bool RefreshTrading(IEnumerable<EntrustSimpleItem> entrustInfos)
        {
            var trading = new List<Range>();
            if (_index == null)
            {
                Trading = trading;
                return false;
            }
            foreach (var item in entrustInfos)
            {
                var res = EntrustInfoIdentifyExtension.FirstOrDefault(_index, item);
                if (res is { } r && r.Record != null)
                {
                    trading.Add(new Range
                    {
                        Start = r.Offset,
                        Offset = r.Record.Volume
                    });
                }
            }
            Trading = trading;
            return trading.Any();
        }

        public void RefreshMark(IEnumerable<(long wtMount, DateTime wtTime)> markValues)
        {
            var markRegions = new List<Range>();
            foreach (var (wtMount, wtTime) in markValues)
            {
                if(_index == null)
                {
                    continue;
                }
                // The single exact match is used when there is one; otherwise every record of that
                // volume is marked.
                var res = _index.FirstOrDefault(new EntrustSimpleItem
                {
                    WTAmount = wtMount,
                    WTTime = wtTime
                }) is { } s && s.Record != null
                    ? new List<(IOrderLevelItem, long)>(1) { (s.Record, s.Offset) }.AsEnumerable()
                    : _index.FindByVolume(wtMount);
                // prevRegion starts over for each mark, so spans are merged only within one mark's
                // results. Records that touch are joined. For example, volume-100 records at
                // offsets 0, 100 and 400 give the spans Start 0 Offset 200 and Start 400 Offset
                // 100.
                Range prevRegion = null;
                foreach (var (record, offset) in res)
                {
                    var region = new Range { Start = offset, Offset = record.Volume };
                    if (prevRegion is null)
                    {
                        prevRegion = region;
                    }
                    else if (prevRegion.Start + prevRegion.Offset == region.Start)
                    {
                        prevRegion.Offset += region.Offset;
                    }
                    else
                    {
                        markRegions.Add(prevRegion);
                        prevRegion = region;
                    }
                }
                if (prevRegion is { })
                {
                    markRegions.Add(prevRegion);
                }
            }

            Mark = markRegions;
        }

        /// <summary>
        /// 队列数据的初始化器，负责基于委托列表计算大单和总量数据
        /// </summary>
        public class Initializer
        {
            /// <summary>
            /// 委托索引
            /// </summary>
            DelegateIndex Index { get; set; }

            /// <summary>
            /// 总量
            /// </summary>
            long Total { get; set; }
            /// <summary>
            /// 大单数据
            /// </summary>
            List<Range> Bigs { get; set; } = new List<Range>();

            /// <summary>
            /// 使用给定的委托列表计算队列数据
            /// </summary>
            /// <param name="data">委托列表</param>
            /// <returns>初始化器对象</returns>
            public static Initializer Calculate(IList<IOrderLevelItem> data)
            {
                if (data == null)
                {
                    return null;
                }

                // 构建索引
                var index = new DelegateIndex(data);
                // offsetBeg set to -1 means no run of IsBid records is open. For example, volumes
                // 100 bid, 200 bid, 50 not bid, 300 bid give the spans (0, 300) and (350, 300),
                // and Total ends at 650.
                long offsetBeg = -1;
                long total = 0;
                var bigs = new List<Range>(data.Count);
                long offset = 0;
                foreach (var item in data)
                {
                    var currOffset = offset;
                    // Records are cached in list order with the running offset, which is what
                    // DelegateIndex needs to line offsets up with records.
                    index.Cache(item, offset);
                    offset += item.Volume;
                    if (item.IsBid)
                    {
                        if (offsetBeg == -1)
                        {
                            offsetBeg = currOffset;
                        }
                        total += item.Volume;
                    }
                    else if (offsetBeg != -1)
                    {
                        bigs.Add(new Range { Start = offsetBeg, Offset = total });
                        offsetBeg = -1;
                        total = 0;
                    }
                }
                // Closes a run that lasts to the end of the list. A trailing run whose volumes sum
                // to zero is dropped here, while a zero run in the middle of the list would still
                // be added.
                if (offsetBeg != -1 && total > 0)
                {
                    bigs.Add(new Range { Start = offsetBeg, Offset = total });
                }
                return new Initializer
                {
                    Index = index,
                    Bigs = bigs,
                    Total = offset
                };
            }

            /// <summary>
            /// 使用给定的委托列表异步计算队列数据
            /// </summary>
            /// <param name="data">委托列表</param>
            /// <returns>初始化器对象的任务</returns>
            public static Task<Initializer> CalculateAsync(IList<IOrderLevelItem> data)
            {
                // Only the calculation runs on the thread pool. Applying the result to a model is
                // the separate Init step.
                return Task.Run(() => Calculate(data));
            }

            /// <summary>
            /// 初始化队列显示模型
            /// </summary>
            /// <param name="model">要初始化的队列显示模型</param>
            public void Init(QueueDisplayModel model)
            {
                // Init takes ownership of the index and disposes the model's previous one. The
                // model later disposes this index on Reset, on the next Init, or on Dispose.
                model._index?.Dispose();
                model._index = Index; // 设置委托索引
                model.MainForce = Bigs; // 设置大单数据
                model.Total = Total; // 设置总量
            }
        }
    }
}
