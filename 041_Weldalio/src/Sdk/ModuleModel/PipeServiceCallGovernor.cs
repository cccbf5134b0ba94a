/*
 * Throttles calls that arrive over named pipes. Normally each request or tool call runs at once on
 * the caller's task. When in-flight plus queued calls reach 50, a protection mode sends new calls
 * into a bounded channel that one background worker drains. The worker starts at most one call per
 * 50 ms and keeps no more than 16 running, and answers with queue_timeout when the queue is full
 * or a call waited over 10 s. Counters changed through Interlocked and re-read under _modeLock
 * decide when the mode starts and ends. Both paths end in ExecuteCallCoreAsync, which dispatches
 * by kind and writes reply frames.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Pipes;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.ModuleModel;

internal sealed class PipeServiceCallGovernor
{
    /// <summary>
    /// Holds everything needed to run one call away from its caller: the pipe to answer on, the
    /// connection token, the serialized payload, and the enqueue time the worker uses to expire it.
    /// The direct path also builds one so both paths share ExecuteCallCoreAsync.
    /// </summary>
    private sealed class QueuedCall
    {
        public PipeLocalDiagnostics.Request? Diagnostic { get; init; }
        public string Kind { get; init; } = "";
        public string RequestId { get; init; }
        public string ApiOrToolName { get; init; } = "";
        public string RawJson { get; init; } = "";
        public DateTime EnqueuedAtUtc { get; init; }
        public NamedPipeServerStream Pipe { get; init; }
        public CancellationToken ConnectionToken { get; init; }
    }

    /// <summary>
    /// These two values form a hysteresis. Protection starts when inflight plus queued reaches 50
    /// and ends only once the combined count drops below 20 with no worker-started call running, so
    /// the mode does not flip back and forth at one boundary.
    /// </summary>
    private const int EnterProtectionThreshold = 50;
    private const int ExitProtectionThreshold = 20;
    /// <summary>
    /// This value bounds both the channel and the _queuedCallCount check in ExecuteOrEnqueueAsync.
    /// ProtectedMaxConcurrency caps how many worker-started calls run at once.
    /// </summary>
    private const int ProtectedQueueCapacity = 100;
    private const int ProtectedMaxConcurrency = 16;
    /// <summary>
    /// With one dequeue per 50 ms, the worker starts at most 20 calls per second, so a full queue
    /// of 100 takes about 5 s to drain at best.
    /// </summary>
    private const int DequeueIntervalMs = 50;
    /// <summary>
    /// Limits both how long a writer retries a full channel and how old a call may be when the
    /// worker dequeues it.
    /// </summary>
    private const int MaxQueueWaitMs = 10000;
    private const int RetryAfterMs = 500;
    private static readonly TimeSpan McpCallTimeout = TimeSpan.FromSeconds(20);

    /// <summary>
    /// Lazy builds the only instance on first access to Instance; the constructor is private.
    /// </summary>
    private static readonly Lazy<PipeServiceCallGovernor> _instance = new(() => new PipeServiceCallGovernor());

    public static PipeServiceCallGovernor Instance => _instance.Value;

    /// <summary>
    /// _modeLock guards changes to _isProtectionMode and _workerRunning. The counters change
    /// through Interlocked and are re-read inside the lock when deciding on exit.
    /// </summary>
    private readonly object _modeLock = new();
    /// <summary>
    /// _inflightCallCount counts direct-path calls. _queuedCallCount counts a call from enqueue
    /// until it is expired or finishes running, so it includes worker-started calls.
    /// _protectedInflightCount counts only worker-started calls still running.
    /// </summary>
    private int _inflightCallCount;
    private int _protectedInflightCount;
    private int _queuedCallCount;
    private bool _isProtectionMode;
    private readonly System.Threading.Channels.Channel<QueuedCall> _queue;
    private bool _workerRunning;
    /// <summary>
    /// This flag is the only stop condition of the worker loop.
    /// </summary>
    private volatile bool _disposed;

    private PipeServiceCallGovernor()
    {
        // FullMode Wait makes TryWrite return false when 100 items are buffered, instead of
        // dropping one. SingleReader matches the one worker, while many pipe connections write
        // concurrently.
        _queue = System.Threading.Channels.Channel.CreateBounded<QueuedCall>(
            new System.Threading.Channels.BoundedChannelOptions(ProtectedQueueCapacity)
            {
                FullMode = System.Threading.Channels.BoundedChannelFullMode.Wait,
                SingleReader = true,
                SingleWriter = false
            });
    }

    public async Task ExecuteOrQueueRequestAsync(
        NamedPipeServerStream pipe,
        string requestId,
        string api,
        JsonElement parameters,
        CancellationToken ct,
        PipeLocalDiagnostics.Request? diagnostic = null)
    {
        // Serializing into a string gives the call its own copy of the parameters, which
        // ExecuteRequestCoreAsync parses back. A queued call therefore does not depend on the
        // caller's JsonElement.
        var rawJson = JsonSerializer.Serialize(new { requestId, api, parameters });
        await ExecuteOrQueueAsync(pipe, "request", requestId, api, rawJson, ct, diagnostic);
    }

    public async Task ExecuteOrQueueMcpCallAsync(
        NamedPipeServerStream pipe,
        string? requestId,
        string toolName,
        JsonElement parameters,
        CancellationToken ct)
    {
        // requestId may be null here, and the serialized JSON then carries null.
        var rawJson = JsonSerializer.Serialize(new { requestId, toolName, parameters });
        await ExecuteOrQueueAsync(pipe, "McpCall", requestId, toolName, rawJson, ct);
    }

    private async Task ExecuteOrQueueAsync(
        NamedPipeServerStream pipe,
        string kind,
        string? requestId,
        string apiOrToolName,
        string rawJson,
        CancellationToken ct,
        PipeLocalDiagnostics.Request? diagnostic = null)
    {
        bool isProtectionMode;
        lock (_modeLock)
        {
            // The mode is decided from a snapshot. For example, 40 inflight and 10 queued give 50,
            // which sends this call down the queued path even though the flag is still false.
            isProtectionMode = _isProtectionMode || (_inflightCallCount + _queuedCallCount) >= EnterProtectionThreshold;
        }

        // Outside protection, the call runs on the caller's task with no concurrency cap.
        if (!isProtectionMode)
        {
            await ExecuteDirectAsync(kind, requestId, apiOrToolName, rawJson, pipe, ct, diagnostic);
            return;
        }

        await ExecuteOrEnqueueAsync(pipe, kind, requestId, apiOrToolName, rawJson, ct, diagnostic);
    }

    private async Task ExecuteDirectAsync(
        string kind,
        string? requestId,
        string apiOrToolName,
        string rawJson,
        NamedPipeServerStream pipe,
        CancellationToken ct,
        PipeLocalDiagnostics.Request? diagnostic = null)
    {
        // Counting before the work starts lets concurrent arrivals see this call when they check
        // the entry threshold.
        IncrementInflight();
        try
        {
            // 按协议类型解析并执行
            var call = new QueuedCall
            {
                Diagnostic = diagnostic,
                Kind = kind,
                RequestId = requestId,
                ApiOrToolName = apiOrToolName,
                RawJson = rawJson,
                EnqueuedAtUtc = DateTime.UtcNow,
                Pipe = pipe,
                ConnectionToken = ct
            };

            await ExecuteCallCoreAsync(call, ct);
        }
        finally
        {
            // The finally block releases the counter even when execution throws, and gives a
            // finishing direct call a chance to end protection.
            DecrementInflight();
            CheckExitProtectionMode();
        }
    }

    private async Task ExecuteOrEnqueueAsync(
        NamedPipeServerStream pipe,
        string kind,
        string? requestId,
        string apiOrToolName,
        string rawJson,
        CancellationToken ct,
        PipeLocalDiagnostics.Request? diagnostic = null)
    {
        // Only the call that flips the flag starts the worker, and StartWorker's own
        // _workerRunning check also prevents a second worker.
        bool wasNotInProtection = false;
        lock (_modeLock)
        {
            if (!_isProtectionMode)
            {
                _isProtectionMode = true;
                wasNotInProtection = true;
                Logger.Info($"[CallGovernor] Enter protection mode, inflight={_inflightCallCount}, queued={_queuedCallCount}", true);
            }
        }

        if (wasNotInProtection)
        {
            StartWorker();
        }

        // A slot is reserved before writing. For example, with 100 already counted, the 101st call
        // sees 101, gives the slot back and gets queue_timeout without touching the channel.
        // Running worker-started calls stay counted, so this limit covers both buffered and
        // running protected calls.
        var queuedCount = Interlocked.Increment(ref _queuedCallCount);
        if (queuedCount > ProtectedQueueCapacity)
        {
            Interlocked.Decrement(ref _queuedCallCount);
            await SendQueueTimeoutResponseAsync(pipe, kind, requestId, apiOrToolName, ct, diagnostic);
            Logger.Warning($"[CallGovernor] Queue full: {apiOrToolName}, requestId={requestId}", true);
            return;
        }

        var call = new QueuedCall
        {
            Diagnostic = diagnostic,
            Kind = kind,
            RequestId = requestId,
            ApiOrToolName = apiOrToolName,
            RawJson = rawJson,
            EnqueuedAtUtc = DateTime.UtcNow,
            Pipe = pipe,
            ConnectionToken = ct
        };

        // Submitting is reported with a count that already includes this call.
        diagnostic?.Submitting(Volatile.Read(ref _queuedCallCount));
        // If the channel is full, the writer falls back to polling for up to MaxQueueWaitMs before
        // rejecting the call.
        if (!_queue.Writer.TryWrite(call))
        {
            if (!await TryEnqueueWithWaitAsync(_queue, call, ct))
            {
                // The reserved slot is released and the caller is answered with queue_timeout.
                Interlocked.Decrement(ref _queuedCallCount);
                await SendQueueTimeoutResponseAsync(pipe, kind, requestId, apiOrToolName, ct, diagnostic);
                Logger.Warning($"[CallGovernor] Enqueue timeout: {apiOrToolName}, requestId={requestId}", true);
            }
        }
        else
        {
            diagnostic?.Submitted();
        }
    }

    /// <summary>
    /// Polls TryWrite every 10 ms so the wait is bounded by MaxQueueWaitMs. Cancellation of ct
    /// throws from ThrowIfCancellationRequested or from Task.Delay.
    /// </summary>
    private static async Task<bool> TryEnqueueWithWaitAsync(
        System.Threading.Channels.Channel<QueuedCall> queue,
        QueuedCall call,
        CancellationToken ct)
    {
        var startTime = DateTime.UtcNow;
        while ((DateTime.UtcNow - startTime).TotalMilliseconds < MaxQueueWaitMs)
        {
            ct.ThrowIfCancellationRequested();
            if (queue.Writer.TryWrite(call))
            {
                return true;
            }
            await Task.Delay(10, ct);
        }
        return false;
    }

    /// <summary>
    /// Claims _workerRunning under the lock so concurrent callers start only one worker. The
    /// finally block clears it, so a later protection entry can start a new worker if the loop ever
    /// ends.
    /// </summary>
    private void StartWorker()
    {
        lock (_modeLock)
        {
            if (_workerRunning)
                return;
            _workerRunning = true;
        }

        Task.Run(async () =>
        {
            try
            {
                await RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Logger.Error($"[CallGovernor] Worker error: {ex.Message}", true);
            }
            finally
            {
                lock (_modeLock)
                {
                    _workerRunning = false;
                }
            }
        });
    }

    /// <summary>
    /// Each pass does one of three things: waits 5 ms while 16 worker-started calls run, expires or
    /// starts one dequeued call and then pauses 50 ms, or sleeps 10 ms on an empty channel. The
    /// loop keeps polling after protection ends, until _disposed is set.
    /// </summary>
    private async Task RunWorkerAsync()
    {
        while (!_disposed)
        {
            // The cap is checked before reading, so no call leaves the channel while no execution
            // slot is free.
            if (_protectedInflightCount >= ProtectedMaxConcurrency)
            {
                await Task.Delay(5);
                if (_disposed) break;
                continue;
            }

            if (_queue.Reader.TryRead(out var call))
            {
                // Age is measured from enqueue time. For example, a call enqueued 10.2 s ago
                // exceeds 10000 ms and is answered with queue_timeout instead of running.
                var waitDuration = DateTime.UtcNow - call.EnqueuedAtUtc;
                if (waitDuration.TotalMilliseconds > MaxQueueWaitMs)
                {
                    Interlocked.Decrement(ref _queuedCallCount);
                    // The reply is not awaited and uses CancellationToken.None, so the write does
                    // not delay the worker and a canceled connection token does not stop the
                    // reply.
                    _ = SendQueueTimeoutResponseAsync(call.Pipe, call.Kind, call.RequestId, call.ApiOrToolName, CancellationToken.None, call.Diagnostic);
                    Logger.Warning($"[CallGovernor] Queue wait timeout: {call.ApiOrToolName}, " +
                        $"requestId={call.RequestId}, waited={(long)waitDuration.TotalMilliseconds}ms", true);
                    CheckExitProtectionMode();
                    await Task.Delay(DequeueIntervalMs);
                    continue;
                }

                // Incremented before the fire-and-forget start so the next pass's cap check
                // already counts this call.
                Interlocked.Increment(ref _protectedInflightCount);
                _ = ExecuteCallWithTrackingAsync(call);
                await Task.Delay(DequeueIntervalMs);
            }
            else
            {
                await Task.Delay(10);
            }
        }
    }

    /// <summary>
    /// Releases both the concurrency slot and the queue reservation in finally, whether the call
    /// succeeded or threw, and then rechecks for exit.
    /// </summary>
    private async Task ExecuteCallWithTrackingAsync(QueuedCall call)
    {
        try
        {
            await ExecuteCallCoreAsync(call, call.ConnectionToken);
        }
        finally
        {
            Interlocked.Decrement(ref _protectedInflightCount);
            Interlocked.Decrement(ref _queuedCallCount);
            CheckExitProtectionMode();
        }
    }

    /// <summary>
    /// Any kind other than these two is dropped without a reply.
    /// </summary>
    private async Task ExecuteCallCoreAsync(QueuedCall call, CancellationToken ct)
    {
        if (call.Kind == "request")
        {
            await ExecuteRequestCoreAsync(call.Pipe, call.RawJson, call.RequestId!, call.ApiOrToolName, ct, call.Diagnostic);
        }
        else if (call.Kind == "McpCall")
        {
            await ExecuteMcpCallCoreAsync(call.Pipe, call.RawJson, call.RequestId, call.ApiOrToolName, ct);
        }
    }

    private async Task ExecuteRequestCoreAsync(NamedPipeServerStream pipe, string rawJson, string requestId, string api, CancellationToken ct,
        PipeLocalDiagnostics.Request? diagnostic)
    {
        // Current is set to this call's diagnostic for the length of the dispatch and restored in
        // finally, so the worker or the caller's context is not left holding it.
        var previousDiagnostic = PipeLocalDiagnostics.Current.Value;
        PipeLocalDiagnostics.Current.Value = diagnostic;
        try
        {
            using var doc = JsonDocument.Parse(rawJson);
            var root = doc.RootElement;
            JsonElement parameters = default;
            // A missing parameters property leaves default, whose ValueKind is Undefined.
            if (root.TryGetProperty("parameters", out var p))
            {
                parameters = p;
            }

            diagnostic?.Start();
            var result = await PipeServiceSdkAdapter.DispatchAsync(api, parameters);
            // Success is judged by diagnostic.Error still being none after dispatch.
            diagnostic?.ExecutedResult(diagnostic.Error == "none");
            // AllowNamedFloatingPointLiterals writes NaN and Infinity in the result as strings
            // instead of throwing.
            var responseJson = JsonSerializer.Serialize(new { type = "response", requestId = requestId, data = result },
                new JsonSerializerOptions
                {
                    NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
                });
            var responseBytes = System.Text.Encoding.UTF8.GetByteCount(responseJson);
            // 1 * 1024 * 1024 is 1,048,576 UTF-8 bytes. A larger response is replaced by a short
            // response_too_large error under the same requestId.
            if (responseBytes > 1 * 1024 * 1024)
            {
                var errResp = JsonSerializer.Serialize(new
                {
                    type = "response",
                    requestId = requestId,
                    data = new { success = false, error = "response_too_large", message = "response exceeds frame limit" }
                }, new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals });
                await PipeServiceHost.Instance.WriteFrameAsync(pipe, errResp, diagnostic, ct);
                return;
            }
            await PipeServiceHost.Instance.WriteFrameAsync(pipe, responseJson, diagnostic, ct);
        }
        catch (Exception ex)
        {
            diagnostic?.Fail(ex);
            Logger.Error("[CallGovernor] Request execute error: request_failed", true);
            // Without a requestId no error reply is sent. Write failures are swallowed so the
            // catch block cannot throw.
            if (requestId != null)
            {
                var errJson = JsonSerializer.Serialize(new
                {
                    type = "response",
                    requestId = requestId,
                    data = new { success = false, error = ex.Message }
                }, new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals });
                try { await PipeServiceHost.Instance.WriteFrameAsync(pipe, errJson, diagnostic, ct); } catch { }
            }
        }
        finally
        {
            PipeLocalDiagnostics.Current.Value = previousDiagnostic;
            diagnostic?.Finish();
        }
    }

    private async Task ExecuteMcpCallCoreAsync(NamedPipeServerStream pipe, string rawJson, string? requestId, string toolName, CancellationToken ct)
    {
        try
        {
            using var doc = JsonDocument.Parse(rawJson);
            var root = doc.RootElement;
            JsonElement parameters = default;
            if (root.TryGetProperty("parameters", out var p))
            {
                parameters = p;
            }

            Newtonsoft.Json.Linq.JObject paramObj;
            // Null or missing parameters become an empty JObject. Any other value is reparsed with
            // Newtonsoft, and a non-object value makes JObject.Parse throw into the catch below.
            if (parameters.ValueKind == JsonValueKind.Null || parameters.ValueKind == JsonValueKind.Undefined)
            {
                paramObj = new Newtonsoft.Json.Linq.JObject();
            }
            else
            {
                paramObj = Newtonsoft.Json.Linq.JObject.Parse(parameters.GetRawText());
            }

            var engine = Weldalio.Util.Singleton<Weldalio.Sdk.MCP.ToosEngine.AgentFunctionToolEngine>.GetInstance();
            // A null requestId gets a fresh 32-digit GUID string only for the engine; the reply
            // still carries null.
            var execTask = engine.ExecuteToolAsync(toolName, paramObj, requestId ?? Guid.NewGuid().ToString("N"), isExternal: true);
            // The delay also completes, as canceled, when ct fires, and WhenAny then returns it,
            // so a dropped connection is handled like a timeout. The tool task keeps running and
            // its result is discarded.
            var timeoutTask = Task.Delay(McpCallTimeout, ct);
            if (await Task.WhenAny(execTask, timeoutTask).ConfigureAwait(false) == timeoutTask)
            {
                if (requestId != null)
                {
                    var timeoutErrJson = Newtonsoft.Json.JsonConvert.SerializeObject(new
                    {
                        type = "McpCallResult",
                        requestId = requestId,
                        data = new { success = false, toolName = toolName, error = "mcp_call_timeout", message = $"mcp call timeout after {McpCallTimeout.TotalSeconds}s" }
                    });
                    try { await PipeServiceHost.Instance.WriteFrameAsync(pipe, timeoutErrJson, ct); } catch { }
                }
                return;
            }

            var result = await execTask.ConfigureAwait(false);

            // success defaults to false when the result lacks it, and message and error default to
            // empty strings.
            var responseData = new Dictionary<string, object>
            {
                ["type"] = "McpCallResult",
                ["requestId"] = requestId,
                ["data"] = new Dictionary<string, object>
                {
                    ["success"] = result["success"]?.ToObject<bool>() ?? false,
                    ["toolName"] = toolName,
                    ["message"] = result["message"]?.ToString() ?? "",
                    ["error"] = result["error"]?.ToString() ?? ""
                }
            };

            // When the result has no data property, the whole result object is embedded as data. A
            // data value that is JSON null adds no data key.
            var resultData = result?["data"] ?? result;
            if (resultData != null && resultData.Type != Newtonsoft.Json.Linq.JTokenType.Null)
            {
                ((Dictionary<string, object>)responseData["data"])["data"] = resultData.ToObject<object>();
            }

            var responseJson = Newtonsoft.Json.JsonConvert.SerializeObject(responseData);
            var responseBytes = System.Text.Encoding.UTF8.GetByteCount(responseJson);
            // The same 1,048,576-byte limit applies to tool replies.
            if (responseBytes > 1 * 1024 * 1024)
            {
                var errResp = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    type = "McpCallResult",
                    requestId = requestId,
                    data = new { success = false, toolName = toolName, error = "response_too_large", message = "response exceeds frame limit" }
                });
                await PipeServiceHost.Instance.WriteFrameAsync(pipe, errResp, ct);
                return;
            }
            await PipeServiceHost.Instance.WriteFrameAsync(pipe, responseJson, ct);
        }
        catch (Exception ex)
        {
            Logger.Error($"[CallGovernor] McpCall execute error: tool={toolName}, msg={ex.Message}", true);
            // Error replies need a requestId. The serialize-and-write step is wrapped so nothing
            // escapes the catch block.
            if (requestId != null)
            {
                try
                {
                    var errJson = Newtonsoft.Json.JsonConvert.SerializeObject(new
                    {
                        type = "McpCallResult",
                        requestId = requestId,
                        data = new { success = false, toolName = toolName, error = ex.Message }
                    });
                    await PipeServiceHost.Instance.WriteFrameAsync(pipe, errJson, ct);
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// Reports Reject, writes the reply and then Finish on the diagnostic. Requests are serialized
    /// with System.Text.Json and tool calls with Newtonsoft, matching their normal replies. A write
    /// failure propagates after Finish runs.
    /// </summary>
    private async Task SendQueueTimeoutResponseAsync(
        NamedPipeServerStream pipe,
        string kind,
        string? requestId,
        string apiOrToolName,
        CancellationToken ct,
        PipeLocalDiagnostics.Request? diagnostic = null)
    {
        diagnostic?.Reject("queue_timeout");
        try
        {
            // The limits string reports the entry threshold, queue capacity, dequeue interval and
            // wait limit to the client.
            var limits = $"session:protect threshold:{EnterProtectionThreshold} queue:{ProtectedQueueCapacity} interval:{DequeueIntervalMs}ms wait:{MaxQueueWaitMs}ms";

            string responseJson;
            if (kind == "request")
            {
                responseJson = JsonSerializer.Serialize(new
                {
                    type = "response",
                    requestId = requestId,
                    data = new
                    {
                        success = false,
                        error = "queue_timeout",
                        message = $"session call queue timeout: waited more than {MaxQueueWaitMs}ms",
                        retry_after_ms = RetryAfterMs,
                        limits = limits
                    }
                }, new JsonSerializerOptions
                {
                    NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
                });
            }
            else
            {
                responseJson = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    type = "McpCallResult",
                    requestId = requestId,
                    data = new
                    {
                        success = false,
                        toolName = apiOrToolName,
                        error = "queue_timeout",
                        message = $"session call queue timeout: waited more than {MaxQueueWaitMs}ms",
                        retry_after_ms = RetryAfterMs,
                        limits
                    }
                });
            }

            await PipeServiceHost.Instance.WriteFrameAsync(pipe, responseJson, diagnostic, ct);
        }
        finally
        {
            diagnostic?.Finish();
        }
    }

    private void IncrementInflight()
    {
        Interlocked.Increment(ref _inflightCallCount);
    }

    private void DecrementInflight()
    {
        Interlocked.Decrement(ref _inflightCallCount);
    }

    /// <summary>
    /// An unlocked check runs first, then the counts are re-read under _modeLock so two finishing
    /// calls cannot act on stale totals. For example, 5 inflight, 3 queued and 0 protected give 8,
    /// below 20, so protection ends. One queued call still running as protected keeps protection
    /// on, because protectedInflight must be 0.
    /// </summary>
    private void CheckExitProtectionMode()
    {
        if (!_isProtectionMode) return;

        var inflight = Volatile.Read(ref _inflightCallCount);
        var queued = Volatile.Read(ref _queuedCallCount);
        var protectedInflight = Volatile.Read(ref _protectedInflightCount);
        var total = inflight + queued + protectedInflight;

        if (total < ExitProtectionThreshold && protectedInflight == 0)
        {
            lock (_modeLock)
            {
                inflight = Volatile.Read(ref _inflightCallCount);
                queued = Volatile.Read(ref _queuedCallCount);
                protectedInflight = Volatile.Read(ref _protectedInflightCount);
                total = inflight + queued + protectedInflight;

                if (_isProtectionMode && total < ExitProtectionThreshold && protectedInflight == 0)
                {
                    _isProtectionMode = false;
                    Logger.Info($"[CallGovernor] Exit protection mode, inflight={inflight}, queued={queued}, protectedInflight={protectedInflight}", true);
                }
            }
        }
    }

    /// <summary>
    /// Reads the fields without taking _modeLock, so the four values are not one atomic snapshot.
    /// </summary>
    public (int inflightCount, int queuedCount, int protectedInflightCount, bool isProtectionMode) GetStatus()
    {
        return (_inflightCallCount, _queuedCallCount, _protectedInflightCount, _isProtectionMode);
    }
}
