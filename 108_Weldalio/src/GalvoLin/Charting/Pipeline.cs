/*
 * Defines the per-request context that pipeline stages pass along while a chart's data is fetched
 * and plotted, and the abstract stage type. A stage receives a ChartContext and the next delegate.
 * It can queue replot work with OnReplot, which a consumer later drains by access type through
 * DeQueue, and it can mark the run canceled. IsCanceled combines that local flag with the
 * request's CancellationToken.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GalvoLin.Charting
{
    public class PipelineAccess
    {
        public PipelineAccess(Delegate operation, object[] @params)
        {
            Operation = operation;
            Params = @params;
        }

        /// <summary>
        /// Invocation is late-bound, so parameters whose count or types do not match Operation
        /// throw when this runs, not at compile time.
        /// </summary>
        public void Invoke()
        {
            Operation.DynamicInvoke(Params);
        }

        public Delegate Operation { get; }
        public object[] Params { get; }
    }

    public class ChartContext
    {
        /// <summary>
        /// Only CancelProcess sets this, and it always sets true, so once set it stays set for this
        /// context.
        /// </summary>
        private bool _is_canceled;

        private object _locker = new object();

        public IDictionary<object, object> Items { get; } = new Dictionary<object, object>();

        /// <summary>
        /// Pending operations grouped by access type. Adding and draining both take _locker.
        /// </summary>
        private Dictionary<AccessType, List<PipelineAccess>> AccessibleQueue = new Dictionary<AccessType, List<PipelineAccess>>();

        public ChartContext(SeriesReplyData data, ChartPack chart, CancellationToken token, bool isRequestResponse, int uiThreadId)
        {
            Chart = chart;
            UiThread = uiThreadId;
            Data = data;
            Token = token;
            IsRequestResponse = isRequestResponse;
        }

        private int UiThread { get; set; }

        public void OnReplot(Delegate @delegate, params object[] @params)
        {
            lock (_locker)
            {
                // The list for a type is created on first use, so repeated calls append in the
                // order they are made.
                if (!AccessibleQueue.TryGetValue(AccessType.OnReplot, out List<PipelineAccess> value))
                {
                    value = new List<PipelineAccess>();
                    AccessibleQueue.Add(AccessType.OnReplot, value);
                }
                value.Add(new PipelineAccess(@delegate, @params));
            }
        }

        public List<PipelineAccess> DeQueue(AccessType type)
        {
            lock (_locker)
            {
                // Draining removes the whole list, so each queued operation is handed out once.
                // When nothing is queued a new empty list is returned, never null.
                if (AccessibleQueue.TryGetValue(type, out var value))
                {
                    AccessibleQueue.Remove(type);
                    return value;
                }
                return new List<PipelineAccess>();
            }
        }

        public async Task RedirectToPipline(Pipeline pipline, PipelineDelegate @delegate)
        {
            await Chart.PipTigger(pipline, this, @delegate);
        }

        public ChartPack Chart { get; }

        public bool IsUi => Thread.CurrentThread.ManagedThreadId == UiThread;

        public bool IsRequestResponse { get; set; }

        public bool IsCanceled
        {
            get
            {
                // Either CancelProcess or the token can trip this. Every true read writes a log
                // prompt, and any exception from building or writing that prompt is swallowed, so
                // logging cannot make the check throw.
                var canceled = _is_canceled || Token.IsCancellationRequested;
                if (canceled)
                {
                    try { Logger.Prompt($"【{nameof(IsCanceled)}】:{Security.ToString()}被取消"); } catch { }
                }
                return canceled;
            }
            private set { _is_canceled = value; }
        }

        public Security Security
        {
            get
            {
                // Finds the ZT series on the chart and reads the security stored in its reply's
                // ExtraData. If any step fails, the result is Security.BadSecurity instead of
                // null.
                var seriesPack = Chart.FindById(ChartFields.ZT.Id);
                if (seriesPack != null
                    && Data.TryGetDataFromAggrate<SeriesReplyData>(seriesPack, out var replyData)
                    && replyData.ExtraData.TryGetValue(Weldalio.Core.QuoteFields.security_name, out var value)
                    && value is Security security)
                {
                    return security;
                }
                return Security.BadSecurity;
            }
        }

        public void CancelProcess() => IsCanceled = true;

        public RequestResult RequestResult { get; set; }

        private CancellationToken Token { get; set; }

        public SeriesReplyData Data { get; }
    }

    public class PackBase
    {
        public PackBase()
        {
        }
    }

    public abstract class Pipeline
    {
        public ChartPack Chart { get; set; }

        protected Pipeline()
        {
        }

        public abstract Task PipeAsync(ChartContext context, PipelineDelegate next);

        public abstract void Clear();
    }

    public static class PipelineExtensions
    {
        /// <summary>
        /// The context is marked canceled before the next stage is still called, so that stage runs
        /// with IsCanceled already true.
        /// </summary>
        public static async Task CancelBackOrder(this PipelineDelegate next, ChartContext c)
        {
            c.CancelProcess();
            await next.Invoke(c);
        }
    }
}
