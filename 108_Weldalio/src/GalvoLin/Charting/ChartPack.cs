using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GalvoLin.Abstractions;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace GalvoLin.Charting
{
    /// <summary>
    /// One stage of a chart's reply pipeline; calls next to pass the context on.
    /// </summary>
    public delegate Task PipelineDelegate(ChartContext context);

    /// <summary>
    /// The stages at which a chart runs the actions its pipelines queue on a context.
    /// </summary>
    public enum AccessType
    {
        OnReplot,
    }

    /// <summary>
    /// How a chart's request ended.
    /// </summary>
    public enum RequestResult
    {
        Success,
        Failed,
    }

    /// <summary>
    /// A series pack that asks for its data.
    /// </summary>
    public interface ISeriesRequestable
    {
        Task<SeriesReplyData> DoRequest(CancellationToken token);
    }

    public delegate void SeriesPushHandler(SeriesPackBase pack, DataPushJob pushJob, DataResponse dataResponse);

    /// <summary>
    /// A series pack whose data is kept current by pushes.
    /// </summary>
    public interface ISeriesSubscribeable
    {
        event SeriesPushHandler OnPushed;

        List<DataPushJob> DoSubscribe();

        void RegisterPushEvent(params DataPushJob[] pushJobs);

        void DisposeSubscribe();

        Task<SeriesReplyData> OnPushCache(DataPushJob pushJob, DataResponse rsp);
    }

    /// <summary>
    /// A pack's reply as one point per x.
    /// </summary>
    public class SingleReplyData<T> : SeriesReplyData<T, double>
    {
        public SingleReplyData()
        {
        }

        public SingleReplyData(Dictionary<T, double> data)
            : base(data)
        {
        }

        /// <summary>
        /// Sets one point (a push's latest value) under the write lock.
        /// </summary>
        public void UpdateData(T key, double value)
        {
            SyncRoot.EnterWriteLock();
            try { Data[key] = value; }
            finally { SyncRoot.ExitWriteLock(); }
        }

        public override SeriesReplyData Clone()
        {
            SyncRoot.EnterReadLock();
            SingleReplyData<T> clone;
            try { clone = new SingleReplyData<T>(new Dictionary<T, double>(Data)); }
            finally { SyncRoot.ExitReadLock(); }
            return CopyData(clone);
        }
    }

    /// <summary>
    /// A pack's reply as several fields per x.
    /// </summary>
    public class MultiReplyData<T> : SeriesReplyData<T, Dictionary<Weldalio.Core.QuoteField, double>>
    {
        public MultiReplyData()
        {
        }

        public MultiReplyData(Dictionary<T, Dictionary<Weldalio.Core.QuoteField, double>> data)
            : base(data)
        {
        }

        public override SeriesReplyData Clone()
        {
            SyncRoot.EnterReadLock();
            MultiReplyData<T> clone;
            try { clone = new MultiReplyData<T>(new Dictionary<T, Dictionary<Weldalio.Core.QuoteField, double>>(Data)); }
            finally { SyncRoot.ExitReadLock(); }
            return CopyData(clone);
        }
    }

    /// <summary>
    /// The replies of all of a chart's packs to one request, in the order of the packs.
    /// </summary>
    public class AggrateReplyData : SeriesReplyData
    {
        /// <summary>
        /// One pack's reply.
        /// </summary>
        public class Entry
        {
            public Entry(SeriesPackBase key, SeriesReplyData value)
            {
                Key = key;
                Value = value;
            }

            public SeriesPackBase Key { get; }

            public SeriesReplyData Value { get; set; }
        }

        /// <summary>
        /// The packs' replies, also found by pack.
        /// </summary>
        public class EntryCollection : System.Collections.ObjectModel.Collection<Entry>
        {
            public bool ContainsKey(SeriesPackBase pack) => this.Any(it => ReferenceEquals(it.Key, pack));

            public SeriesReplyData this[SeriesPackBase pack]
            {
                get => this.FirstOrDefault(it => ReferenceEquals(it.Key, pack))?.Value ?? throw new KeyNotFoundException();
                set
                {
                    var entry = this.FirstOrDefault(it => ReferenceEquals(it.Key, pack));
                    if (entry != null)
                        entry.Value = value;
                    else
                        Add(new Entry(pack, value));
                }
            }
        }

        public EntryCollection TotalData { get; } = new EntryCollection();

        public override SeriesReplyData Clone()
        {
            var clone = new AggrateReplyData();
            foreach (var item in TotalData)
                clone.TotalData[item.Key] = item.Value?.Clone();
            return CopyData(clone);
        }
    }

    public static class ChartContextExtension
    {
        /// <summary>
        /// Queues a typed action for the replot stage (a lambda with untyped parameters).
        /// </summary>
        public static void OnReplot<T1>(this ChartContext context, Action<T1> action, T1 p1) => context.OnReplot((Delegate)action, p1);

        public static void OnReplot<T1, T2>(this ChartContext context, Action<T1, T2> action, T1 p1, T2 p2) => context.OnReplot((Delegate)action, p1, p2);

        public static void OnReplot<T1, T2, T3>(this ChartContext context, Action<T1, T2, T3> action, T1 p1, T2 p2, T3 p3) => context.OnReplot((Delegate)action, p1, p2, p3);
    }

    /// <summary>
    /// A chart of series packs: asks its packs for data (ISeriesRequestable), keeps it current
    /// (ISeriesSubscribeable), passes each reply through its pipelines, hands it to the packs
    /// and draws their series against its axes.
    /// </summary>
    public class ChartPack : Chart
    {
        /// <summary>
        /// The chart's components.
        /// </summary>
        public ChartAssembly _chartAssembly;

        private readonly List<SeriesPackBase> _packs = new List<SeriesPackBase>();

        private readonly List<Pipeline> _pipelines = new List<Pipeline>();

        private readonly Grid _layers = new Grid();

        private CancellationTokenSource _cts = new CancellationTokenSource();

        private ChartTemplate _chartTemplate;

        public ChartPack()
        {
            ChartVisual = new ChartVisual();
            _chartAssembly = ChartVisual.ChartAssembly;
            DrawingCanvas = new ChartDrawingCanvas(ChartVisual);
            InteractionCanvas = new InteractionCanvas(ChartVisual);
            _layers.Children.Add(DrawingCanvas);
            _layers.Children.Add(InteractionCanvas);
            Content = _layers;
            SizeChanged += (s, e) => OnResize?.Invoke(s, e);
        }

        public ChartVisual ChartVisual { get; }

        public override IChartComponentizable Components => _chartAssembly;

        public ChartDrawingCanvas DrawingCanvas { get; }

        public InteractionCanvas InteractionCanvas { get; }

        /// <summary>
        /// Reports each series' value under the mouse.
        /// </summary>
        public IIntersectable Intersection => InteractionCanvas;

        /// <summary>
        /// Whether the chart follows the mouse (crosshair, tip, intersections).
        /// </summary>
        public bool EnableInteraction
        {
            get => InteractionCanvas.IsHitTestVisible;
            set
            {
                InteractionCanvas.IsHitTestVisible = value;
                InteractionCanvas.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// Paints the chart's background with a theme brush.
        /// </summary>
        public void SetBackgroundKey(string brushKey) => SetResourceReference(BackgroundProperty, brushKey);

        public IReadOnlyList<SeriesPackBase> SeriesPacks => _packs;

        /// <summary>
        /// The layout the chart is shown in; the old one lets go of the chart.
        /// </summary>
        public ChartTemplate ChartTemplate
        {
            get => _chartTemplate;
            set
            {
                if (ReferenceEquals(_chartTemplate, value))
                    return;
                _chartTemplate?.Separate();
                _chartTemplate = value;
            }
        }

        /// <summary>
        /// Raised when the feed starts, with the packs to start (the handler requests them).
        /// </summary>
        public event Action<ChartPack, IEnumerable<SeriesPackBase>> OnStartup;

        public event Action<ChartPack, IEnumerable<SeriesPackBase>> OnShutDown;

        public event Action<ChartPack, string> OnMarketChanged;

        public event RoutedEventHandler OnResize;

        public void AddXAxis(AxisVisual axis) => _chartAssembly.AddAxisX(axis);

        public void AddYAxis(AxisVisual axis) => _chartAssembly.AddAxisY(axis);

        public void AddSeriesPack(SeriesPackBase pack)
        {
            if (_packs.Contains(pack))
                return;
            _packs.Add(pack);
            foreach (var series in pack.SeriesVisuals)
                _chartAssembly.AddSeries(series);
        }

        public void RemoveSeriesPack(SeriesPackBase pack)
        {
            if (!_packs.Remove(pack))
                return;
            (pack as ISeriesSubscribeable)?.DisposeSubscribe();
            foreach (var series in pack.SeriesVisuals)
                _chartAssembly.RemoveSeries(series);
        }

        public void AddResponsePipline(Pipeline pipeline)
        {
            pipeline.Chart = this;
            _pipelines.Add(pipeline);
        }

        /// <summary>
        /// Takes a pipeline out of the response chain (a chart that switches between two views).
        /// </summary>
        public void RemovePiplineFromResponse(Pipeline pipeline)
        {
            _pipelines.Remove(pipeline);
        }

        public SeriesPackBase FindById(int id) => _packs.FirstOrDefault(it => it.Id == id);

        /// <summary>
        /// The packs with a series mapped to the axis.
        /// </summary>
        public List<SeriesPackBase> GetAssociateSeries(AxisVisual axis)
        {
            var series = _chartAssembly.GetSeriesOf(axis);
            return _packs.Where(p => p.SeriesVisuals.Any(series.Contains)).ToList();
        }

        public SeriesPackBase GetOneAssociateSeries(AxisVisual axis) => GetAssociateSeries(axis).FirstOrDefault();

        public DiscreteAxis GetAssociateX(SeriesVisual series) => _chartAssembly.FindXById(series.Id) as DiscreteAxis;

        public ContinuousAxis GetAssociateY(SeriesVisual series) => _chartAssembly.FindYById(series.Id) as ContinuousAxis;

        public override void StartDataFeed()
        {
            if (_cts.IsCancellationRequested)
                _cts = new CancellationTokenSource();
            OnStartup?.Invoke(this, _packs.ToList());
        }

        /// <summary>
        /// Cancels the requests under way and drops the packs' subscriptions.
        /// </summary>
        public override void StopDataFeed()
        {
            _cts.Cancel();
            foreach (var pack in _packs.OfType<ISeriesSubscribeable>())
            {
                pack.OnPushed -= Pack_OnPushed;
                pack.DisposeSubscribe();
            }
            OnShutDown?.Invoke(this, _packs.ToList());
        }

        public void RestartDataFeed()
        {
            StopDataFeed();
            StartDataFeed();
        }

        public override void MarketChanged(string market) => OnMarketChanged?.Invoke(this, market);

        /// <summary>
        /// Requests the packs' data together, passes the replies through the pipelines, hands
        /// each pack its reply and redraws; then subscribes the packs that take pushes.
        /// </summary>
        public async Task StartAsync(IEnumerable<SeriesPackBase> packs)
        {
            var token = _cts.Token;
            var list = packs.ToList();
            var replies = await Task.WhenAll(list.Select(p => RequestAsync(p, token)));
            var aggrate = new AggrateReplyData { Success = true };
            for (int i = 0; i < list.Count; i++)
            {
                list[i].CacheData = replies[i];
                aggrate.TotalData[list[i]] = replies[i];
            }
            if (token.IsCancellationRequested)
                return;
            await ProcessAsync(aggrate, token, true);
            foreach (var pack in list.OfType<ISeriesSubscribeable>())
            {
                if (token.IsCancellationRequested)
                    break;
                pack.OnPushed -= Pack_OnPushed;
                pack.OnPushed += Pack_OnPushed;
                pack.RegisterPushEvent(pack.DoSubscribe().ToArray());
            }
        }

        private static async Task<SeriesReplyData> RequestAsync(SeriesPackBase pack, CancellationToken token)
        {
            try
            {
                return pack is ISeriesRequestable requestable ? await requestable.DoRequest(token) ?? pack.BadReplyData : pack.BadReplyData;
            }
            catch (Exception ex)
            {
                Logger.Error($"ChartPack request: {ex.Message}");
                return pack.BadReplyData;
            }
        }

        private async void Pack_OnPushed(SeriesPackBase pack, DataPushJob pushJob, DataResponse dataResponse)
        {
            if (!(pack is ISeriesSubscribeable subscribeable))
                return;
            var reply = await subscribeable.OnPushCache(pushJob, dataResponse);
            if (reply.IsBad())
                return;
            pack.CacheData = reply;
            var aggrate = new AggrateReplyData { Success = true };
            aggrate.TotalData[pack] = reply;
            await ProcessAsync(aggrate, _cts.Token, false);
        }

        private async Task ProcessAsync(SeriesReplyData data, CancellationToken token, bool isRequestResponse)
        {
            int uiThread = Dispatcher.Thread.ManagedThreadId;
            var context = new ChartContext(data, this, token, isRequestResponse, uiThread);
            PipelineDelegate next = ApplyAsync;
            for (int i = _pipelines.Count - 1; i >= 0; i--)
            {
                var pipeline = _pipelines[i];
                var inner = next;
                next = c => PipTigger(pipeline, c, inner);
            }
            await next(context);
        }

        /// <summary>
        /// The last stage: the packs take their replies, the queued replot actions run and the
        /// chart redraws (on the UI thread). A cancelled or failed context draws nothing.
        /// </summary>
        private async Task ApplyAsync(ChartContext context)
        {
            if (context.IsCanceled || context.RequestResult == RequestResult.Failed)
                return;
            if (context.Data is AggrateReplyData aggrate)
            {
                foreach (var item in aggrate.TotalData)
                    await item.Key.OnDataGot(context, item.Value);
            }
            void Replot()
            {
                foreach (var access in context.DeQueue(AccessType.OnReplot))
                    access.Invoke();
                this.Replot();
            }
            if (context.IsUi)
                Replot();
            else
                await Dispatcher.InvokeAsync(Replot);
        }

        public async Task PipTigger(Pipeline pipeline, ChartContext context, PipelineDelegate next)
        {
            await pipeline.PipeAsync(context, next);
        }

        /// <summary>
        /// Empties the chart (before it follows another security): each pack drops its cached
        /// reply and takes its empty one, and the chart redraws.
        /// </summary>
        public async Task ClearData()
        {
            var aggrate = new AggrateReplyData { Success = true };
            foreach (var pack in _packs.ToList())
            {
                pack.ClearCache();
                aggrate.TotalData[pack] = pack.BadReplyData;
            }
            await ApplyAsync(new ChartContext(aggrate, this, CancellationToken.None, true, Dispatcher.Thread.ManagedThreadId));
        }

        /// <summary>
        /// Redraws the chart from its series' current data.
        /// </summary>
        public void Replot() => DrawingCanvas.Replot();

        /// <summary>
        /// Places the chart again in its current size (after its axes' fonts or offsets change).
        /// </summary>
        public void ResizePlot()
        {
            DrawingCanvas.InvalidateMeasure();
            DrawingCanvas.Replot();
        }
    }
}
