/*
 * Collects structured diagnostic lines about named-pipe services, their connections and a few
 * tracked request types, rate-limits them, and writes them to Logger from the thread pool.
 * InitializeService returns a Service that logs each startup milestone once. Creating hands out a
 * Creation scope that reports failure unless Created is called first. Open, Handshake, Read,
 * Written and Close track a Connection per PipeStream, and Begin returns a Request that callers
 * advance from queueing through execution and reply writing to Finish. All shared state is guarded
 * by one lock through Safe. A one-second timer flags slow requests, resets the per-minute limits,
 * starts draining and disarms itself once idle.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ApmReport;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Weldalio.Sdk.ModuleModel;

internal static class PipeLocalDiagnostics
{
    /// <summary>
    /// Holds a Request per async flow; a value set here flows into later awaits and tasks started
    /// from that flow, but not back to the caller.
    /// </summary>
    internal static readonly AsyncLocal<Request> Current = new();
    /// <summary>
    /// The one lock for all static state and for Service, Creation and Request fields; Safe takes
    /// it, and Drain takes it only while dequeuing.
    /// </summary>
    private static readonly object Gate = new();
    /// <summary>
    /// The weak table drops an entry once its PipeStream is collected, so connections need no
    /// explicit removal.
    /// </summary>
    private static readonly ConditionalWeakTable<PipeStream, Connection> Connections = new();
    /// <summary>
    /// Links a pipe to the Service whose Creation produced it, so that Open can attribute the later
    /// connection to that service.
    /// </summary>
    private static readonly ConditionalWeakTable<PipeStream, Service> PipeServices = new();
    private static string productVersion = "unknown";
    /// <summary>
    /// Requests from Begin until Finish or Close removes them, capped at 256.
    /// </summary>
    private static readonly List<Request> Pending = [];
    /// <summary>
    /// Formatted lines waiting for Drain, capped at 256 by Emit.
    /// </summary>
    private static readonly Queue<(bool Error, string Text)> Logs = new();
    /// <summary>
    /// A random identifier per process, used to group lines that come from one run.
    /// </summary>
    private static readonly string Host = Guid.NewGuid().ToString("N");
    /// <summary>
    /// Lines accepted per category in the current minute window, at most 60 each. Category 0 is
    /// lifecycle, 1 is request_end, 2 is other request events, and 3 is omission reports.
    /// </summary>
    private static readonly int[] Counts = new int[4];
    /// <summary>
    /// Dropped lines per category, reported and reset each window. Slot 0 also counts repeated
    /// creation failures, and slot 3 also counts Begin calls refused at the pending cap.
    /// </summary>
    private static readonly long[] Suppressed = new long[4];
    /// <summary>
    /// The timer is created unscheduled; Arm starts it.
    /// </summary>
    private static readonly Timer Checker = new(_ => Check());
    private static long serviceGeneration;
    private static bool moduleReported;
    /// <summary>
    /// A counter for connection numbers, a counter for request_end sampling, the start of the rate
    /// window, and the time of the last close (zero once Open has reported it).
    /// </summary>
    private static long generation, sample, window, lastDisconnect;
    /// <summary>
    /// Set to 1 through Interlocked while a Drain is queued or running, so only one runs at a time.
    /// </summary>
    private static int draining;
    private static bool checkerArmed;

    /// <summary>
    /// One instance per InitializeService call. Each flag lets its milestone log at most once;
    /// ConnectionFailed logs on every call.
    /// </summary>
    internal sealed class Service(long generation, long started, string purpose) : IDisposable
    {
        internal long Generation = generation, Started = started;
        internal string Purpose = purpose;
        private bool initialized, initializationEnded, creationStarted, creationCompleted,
            creationFailed, firstConnection;

        internal void Initialized() => Safe(() =>
        {
            if (initializationEnded) return;
            initializationEnded = true;
            initialized = true;
            Emit(0, false, () =>
                $"event=ipc_initialization_end service={Generation} purpose={Purpose} result=success initialization_ms={Millis(Now - Started)} process_start_ms={ProcessStartAge()} error=none");
        });

        /// <summary>
        /// Every call returns a new Creation, but only the first logs pipe_creation_begin; the
        /// result stays null if Safe swallowed an exception.
        /// </summary>
        internal Creation Creating()
        {
            Creation result = null;
            Safe(() =>
            {
                result = new Creation(this, Now);
                if (creationStarted) return;
                creationStarted = true;
                Emit(0, false, () => $"event=pipe_creation_begin service={Generation} purpose={Purpose} process_start_ms={ProcessStartAge()}");
            });
            return result;
        }

        internal void Created(PipeStream pipe, long started) => Safe(() =>
        {
            // ConditionalWeakTable.Add throws on a duplicate key, so the lookup guards repeated
            // calls for the same pipe.
            if (!PipeServices.TryGetValue(pipe, out _)) PipeServices.Add(pipe, this);
            if (creationCompleted) return;
            creationCompleted = true;
            Emit(0, false, () => $"event=pipe_created service={Generation} purpose={Purpose} result=success creation_ms={Millis(Now - started)} process_start_ms={ProcessStartAge()} accept_state=created_listen_not_independently_observed error=none");
        });

        internal void CreationFailed(long started) => Safe(() =>
        {
            // After the first failure is logged, later failures only raise a counter, and the
            // timer is armed so the window reset can report that count.
            if (creationFailed) { Suppressed[0]++; Arm(); return; }
            creationFailed = true;
            Emit(0, true, () => $"event=ipc_preparation_failed service={Generation} purpose={Purpose} stage=pipe_creation result=failure creation_ms={Millis(Now - started)} process_start_ms={ProcessStartAge()} error=pipe_creation_failed");
        });

        internal void FirstConnection() => Safe(() =>
        {
            if (firstConnection) return;
            firstConnection = true;
            Emit(0, false, () => $"event=ipc_first_connection service={Generation} purpose={Purpose} process_start_ms={ProcessStartAge()}");
        });

        internal void ConnectionFailed() => Safe(() =>
            Emit(0, true, () => $"event=ipc_connection_failed service={Generation} purpose={Purpose} stage=accept_or_session error=connection_failed"));

        /// <summary>
        /// Reports initialization failure only when Initialized was never called and no earlier
        /// Dispose ran, so disposing after success logs nothing.
        /// </summary>
        public void Dispose() => Safe(() =>
        {
            if (initialized || initializationEnded) return;
            initializationEnded = true;
            Emit(0, true, () => $"event=ipc_initialization_end service={Generation} purpose={Purpose} result=failure initialization_ms={Millis(Now - Started)} process_start_ms={ProcessStartAge()} error=initialization_failed");
        });
    }

    /// <summary>
    /// Created must be called before Dispose; otherwise Dispose reports a creation failure timed
    /// from when Creating ran.
    /// </summary>
    internal sealed class Creation(Service service, long started) : IDisposable
    {
        internal Service Service = service;
        internal long Started = started;
        private bool completed;

        internal void Created(PipeStream pipe) => Safe(() => { completed = true; Service.Created(pipe, Started); });
        public void Dispose() => Safe(() => { if (!completed) Service.CreationFailed(Started); });
    }

    internal sealed class Connection
    {
        internal Service Service;
        internal long Generation, LastRead, LastWrite;
        /// <summary>
        /// Set by the first Close only; once set, Begin refuses new requests on this connection.
        /// </summary>
        internal string CloseReason;
        internal bool Handshake;
    }

    internal sealed class Request(
        Connection connection,
        string api,
        string id,
        long received,
        CancellationToken token,
        WeakReference<PipeStream> pipe)
    {
        internal Connection Connection = connection;
        internal string Api = api, Id = id;
        /// <summary>
        /// Timestamps are Stopwatch ticks, and 0 means the step was never reached; Duration turns
        /// that into not_applicable or incomplete.
        /// </summary>
        internal long Received = received, Queued, Started, Executed, WriteStarted, Written;
        /// <summary>
        /// Bit 1 marks the 5 s wait and bit 2 the 30 s wait that Check has already seen.
        /// </summary>
        internal int WaitMask, WriteAttempts, WriteFailures;
        internal string LastWaitStage, Stage = "received", Outcome = "unknown", Error = "none",
            Business = "not_started", CancelSource = "unknown";
        internal bool Dispatcher, CancelSeen, Finished;
        internal bool Detached;
        internal CancellationToken Token = token;
        internal int Depth = -1;
        /// <summary>
        /// Held weakly so that a pending request does not keep the pipe alive.
        /// </summary>
        internal WeakReference<PipeStream> Pipe = pipe;

        internal void Queue(bool dispatcher, int depth = -1) => Safe(() =>
        {
            Queued = Now;
            Dispatcher = dispatcher;
            Depth = depth;
            Stage = "queued";
        });

        internal void Submitting(int depth) => Safe(() => { Queued = Now; Depth = depth; Stage = "queue_submitting"; });
        /// <summary>
        /// Moves to queued only if nothing else changed the stage meanwhile, so a Start that ran
        /// first keeps the stage at executing.
        /// </summary>
        internal void Submitted() => Safe(() => { if (Stage == "queue_submitting") Stage = "queued"; });
        internal void Start() => Safe(() => { Started = Now; Business = "running"; Stage = "executing"; });

        internal void ExecutedResult(bool success = true) => Safe(() =>
        {
            Executed = Now;
            // A cancellation that Fail recorded earlier overrides the success flag.
            if (Error == "operation_cancelled") Business = "cancelled";
            else Business = success ? "success" : "failure";
            Outcome = Business;
            Stage = "execution_ended";
        });

        internal void Fail(Exception ex) => Safe(() =>
        {
            // The first recorded error wins. Execution timing is closed here only when Start ran
            // and ExecutedResult did not; if Start never ran, Business stays not_started.
            if (Error == "none") Error = ex is OperationCanceledException ? "operation_cancelled" : "handler_failed";
            Outcome = ex is OperationCanceledException ? "cancelled" : "failure";
            if (Started != 0 && Executed == 0)
            {
                Executed = Now;
                Business = Outcome;
                Stage = "execution_ended";
            }
        });

        internal void Reject(string code) => Safe(() => { Outcome = "failure"; Error = code; });

        internal void BeginWrite() => Safe(() =>
        {
            WriteAttempts++;
            WriteStarted = Now;
            Written = 0;
            Stage = "reply_writing";
        });

        internal void EndWrite(string result) => Safe(() =>
        {
            if (result == "success") { Written = Now; Stage = "reply_written"; return; }
            WriteFailures++;
            Outcome = result == "cancelled" ? "cancelled" : "failure";
            // Any other result counts as a failure and names the error; for example, the result
            // "timeout" gives "reply_timeout" unless an error was already set.
            if (Error == "none") Error = "reply_" + result;
        });

        internal void Finish() => Safe(() =>
        {
            if (Finished) return;
            Finished = true;
            ObserveCancellation(this);
            Pending.Remove(this);
            // Short-circuiting means sample grows only for fast, clean, successful requests, so
            // every hundredth such request is logged; anything failed, cancelled, at or over 1000
            // ms, or already flagged as waiting is always logged.
            if (Outcome != "success" || CancelSeen || Millis(Now - Received) >= 1000 || WaitMask != 0 || ++sample % 100 == 0)
                Summary(this, "request_end");
        });
    }

    internal static Service InitializeService(string purpose)
    {
        Service result = null;
        Safe(() =>
        {
            // Any purpose outside the three known values is reported as unknown.
            if (purpose != "independent_business" && purpose != "owned_business" && purpose != "owned_control")
                purpose = "unknown";
            result = new Service(++serviceGeneration, Now, purpose);
            var metadata = "";
            // Only the first service logs module metadata; if the reflection fails, those fields
            // stay unknown.
            if (!moduleReported)
            {
                moduleReported = true;
                var build = "unknown";
                var version = "unknown";
                try
                {
                    var module = typeof(PipeServiceHost).Module;
                    build = module.ModuleVersionId.ToString("N");
                    var fileVersion = module.Assembly.GetName().Version;
                    if (fileVersion != null) version = fileVersion.ToString();
                }
                catch
                { }
                metadata = " product_version=" + productVersion + " module_build=" + build +
                    " module_assembly_version=" + version + " diagnostic_format=2";
            }
            Emit(0, false, () => $"event=ipc_initialization_begin service={result.Generation} purpose={result.Purpose} pid={Process.GetCurrentProcess().Id} process_start_ms={ProcessStartAge()} process_start_source=program_start_observation{metadata}");
        });
        return result;
    }

    internal static void SetProductVersion(string value) => Safe(() =>
    {
        // Only values of 64 characters or fewer that parse as a Version are kept, in normalized
        // form; for example, "1.02.3" is stored as "1.2.3".
        if (string.IsNullOrEmpty(value) || value.Length > 64) return;
        if (Version.TryParse(value, out var version)) productVersion = version.ToString();
    });

    private static string ProcessStartAge()
    {
        // Read atomically because another thread may set it; zero means the start was never
        // recorded.
        var stamp = Interlocked.Read(ref LoginIndicators.ProgramStartTimestamp);
        return stamp == 0 ? "unknown" : Millis(Now - stamp).ToString(CultureInfo.InvariantCulture);
    }

    private static string ServiceTag(Service service) => service == null ? "unknown" :
        service.Generation.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// Runs under Gate and starts one-second ticks only if the timer is not already running.
    /// </summary>
    private static void Arm()
    {
        if (checkerArmed) return;
        Checker.Change(1000, 1000);
        checkerArmed = true;
    }

    private static long Now => Stopwatch.GetTimestamp();
    /// <summary>
    /// Converting through double avoids overflow in ticks * 1000; at a frequency of 10,000,000,
    /// 25,000,000 ticks gives 2500 ms.
    /// </summary>
    private static long Millis(long ticks) => (long)(ticks * 1000.0 / Stopwatch.Frequency);

    private static void Safe(Action action)
    {
        // Every exception is swallowed, so diagnostics never throw into pipe code; note that Emit,
        // and with it building the text, runs while the lock is held.
        try { lock (Gate) action(); } catch { }
    }

    private static string Duration(long start, long end) => start == 0 ? "not_applicable" :
        end == 0 ? "incomplete" : Millis(end - start).ToString(CultureInfo.InvariantCulture);
    private static string Age(long stamp) => stamp == 0 ? "none" : Millis(Now - stamp).ToString(CultureInfo.InvariantCulture);

    private static string SafeId(string id)
    {
        // Ids that are empty, longer than 128 characters, or contain a character outside letters,
        // digits and - _ . : are replaced; for example, "req 1" becomes invalid because of its
        // space.
        if (string.IsNullOrEmpty(id) || id.Length > 128) return "invalid";
        foreach (var c in id)
            if ((c < 'a' || c > 'z') && (c < 'A' || c > 'Z') && (c < '0' || c > '9') && c != '-' && c != '_' && c != '.' && c != ':') return "invalid";
        return id;
    }

    internal static void Open(PipeStream pipe) => Safe(() =>
    {
        // Repeated calls for the same pipe are ignored. The service stays null, and is logged as
        // unknown, when the pipe was never registered by Created.
        if (Connections.TryGetValue(pipe, out _)) return;
        var c = new Connection { Generation = ++generation };
        PipeServices.TryGetValue(pipe, out c.Service);
        Connections.Add(pipe, c);
        Emit(0, false, () => $"event=connected connection={c.Generation} service={ServiceTag(c.Service)} recovery={(lastDisconnect == 0 ? "not_applicable" : "connected_after_disconnect")} interruption_ms={Age(lastDisconnect)}");
        // Cleared so the interruption is reported by the first reconnect only.
        lastDisconnect = 0;
    });

    internal static void Handshake(PipeStream pipe) => Safe(() =>
    {
        if (!Connections.TryGetValue(pipe, out var c) || c.Handshake) return;
        c.Handshake = true;
        Emit(0, false, () => $"event=handshake_complete connection={c.Generation} service={ServiceTag(c.Service)}");
    });

    internal static void Read(PipeStream pipe) => Safe(() => { if (Connections.TryGetValue(pipe, out var c)) c.LastRead = Now; });
    internal static void Written(PipeStream pipe) => Safe(() => { if (Connections.TryGetValue(pipe, out var c)) c.LastWrite = Now; });

    internal static void Close(PipeStream pipe, string reason) => Safe(() =>
    {
        // Only the first close reason counts, and later calls return early.
        if (pipe == null || !Connections.TryGetValue(pipe, out var c) || c.CloseReason != null) return;
        c.CloseReason = reason;
        lastDisconnect = Now;
        var count = 0;
        // Walks backwards because matching requests are removed as it goes; each one is summarized
        // as detached, so a later Finish has nothing to remove from Pending.
        for (var i = Pending.Count - 1; i >= 0; i--)
        {
            var r = Pending[i];
            if (!ReferenceEquals(r.Connection, c)) continue;
            count++;
            r.Detached = true;
            if (r.Token.IsCancellationRequested) r.CancelSeen = true;
            r.CancelSource = reason == "service_stop" ? "service_stop" : "connection_closed";
            Summary(r, "connection_closed_business_exit_unconfirmed");
            Pending.RemoveAt(i);
        }
        // Logged as an error only for read or write failures.
        Emit(0, reason == "read_failed" || reason == "write_failed", () => $"event=connection_ended connection={c.Generation} service={ServiceTag(c.Service)} first_reason={reason} tracked_pending={count} last_read_age_ms={Age(c.LastRead)} last_write_age_ms={Age(c.LastWrite)}");
    });

    /// <summary>
    /// Close runs first, so the service_stop reason and the disconnect time are recorded before the
    /// stop line; the connection number is unknown if the pipe is null or was never opened.
    /// </summary>
    internal static void Stop(PipeStream pipe)
    {
        Close(pipe, "service_stop");
        Safe(() => Emit(0, false, () => "event=service_stopped connection=" + (pipe != null && Connections.TryGetValue(pipe, out var c) ? c.Generation.ToString() : "unknown") + " interruption_ms=" + Age(lastDisconnect)));
    }

    internal static Request Begin(PipeStream pipe, string api, string id, CancellationToken token)
    {
        Request result = null;
        Safe(() =>
        {
            // Only these five APIs are tracked, and Begin returns null for any other, at 256
            // pending requests, or when the connection is unknown or closed.
            if (api != "GeneralPreferencesGet" && api != "NavigationGetState" && api != "NavigationFocus" &&
                api != "NavigationApply" && api != "GetCookie") return;
            if (Pending.Count >= 256) { Suppressed[3]++; return; }
            if (!Connections.TryGetValue(pipe, out var c) || c.CloseReason != null) return;
            result = new Request(c, api, SafeId(id), Now, token, new WeakReference<PipeStream>(pipe));
            Pending.Add(result);
            Arm();
        });
        return result;
    }

    private static void ObserveCancellation(Request r)
    {
        // Logs the cancel signal at most once per request and attributes it from the connection's
        // close reason.
        if (!r.Token.IsCancellationRequested || r.CancelSeen) return;
        r.CancelSeen = true;
        if (r.Connection.CloseReason == "service_stop") r.CancelSource = "service_stop";
        else if (r.Connection.CloseReason != null) r.CancelSource = "connection_closed";
        else r.CancelSource = "unknown";
        Summary(r, "cancel_signal");
    }

    private static void Summary(Request r, string evt)
    {
        // request_end counts against category 1 and the other events against category 2; failed
        // outcomes are logged at error level.
        Emit(evt == "request_end" ? 1 : 2, r.Outcome == "failure",
            () => $"event={evt} connection={r.Connection.Generation} service={ServiceTag(r.Connection.Service)} api={r.Api} request_id={r.Id} stage={r.Stage} result={(evt == "connection_closed_business_exit_unconfirmed" ? "connection_closed" : r.Outcome)} business={r.Business} queue_ms={Duration(r.Queued, r.Started)} execute_ms={Duration(r.Started, r.Executed)} reply_write_ms={Duration(r.WriteStarted, r.Written)} write_attempts={r.WriteAttempts} write_failures={r.WriteFailures} elapsed_ms={Millis(Now - r.Received)} total_ms={(r.Finished ? Millis(Now - r.Received).ToString() : "incomplete")} dispatcher={r.Dispatcher} queue_depth={(r.Depth < 0 ? "unknown" : r.Depth.ToString())} cancel_signal={r.CancelSeen} cancel_source={r.CancelSource} detached={r.Detached} error={r.Error}");
    }

    private static void Check() => Safe(() =>
    {
        for (var i = 0; i < Pending.Count; i++)
        {
            var r = Pending[i];
            ObserveCancellation(r);
            var elapsed = Millis(Now - r.Received);
            // For example, 7000 ms elapsed gives bit 1. If no tick falls between 5 s and 30 s,
            // only bit 2 is ever set.
            var bit = elapsed >= 30000 ? 2 : elapsed >= 5000 ? 1 : 0;
            if (bit != 0 && (r.WaitMask & bit) == 0)
            {
                r.WaitMask |= bit;
                // Logs only when the stage differs from the last wait line, so a request stuck in
                // one stage logs at 5 s but not again at 30 s.
                if (r.LastWaitStage != r.Stage)
                {
                    r.LastWaitStage = r.Stage;
                    var connected = false;
                    // The pipe may already be collected or disposed; that counts as not connected,
                    // and the exception is logged directly.
                    try { connected = r.Pipe.TryGetTarget(out var current) && current.IsConnected; }
                    catch (Exception ex) { Logger.Error($"{ex}", true); }
                    Emit(2, false, () => $"event=request_wait connection={r.Connection.Generation} service={ServiceTag(r.Connection.Service)} api={r.Api} request_id={r.Id} stage={r.Stage} elapsed_ms={elapsed} observation_threshold_ms={(bit == 1 ? 5000 : 30000)} client_timeout=unverified started={r.Started != 0} business={r.Business} connected={connected} cancel_signal={r.CancelSeen} cancel_source={r.CancelSource}");
                }
            }
        }
        // window starts at 0, so the first tick resets at once. After that, each reset reports and
        // clears the drop counts for each category.
        if (Millis(Now - window) >= 60000)
        {
            window = Now;
            for (var i = 0; i < Counts.Length; i++)
            {
                var category = i;
                var omitted = Suppressed[i];
                Counts[i] = 0;
                Suppressed[i] = 0;
                if (omitted != 0) Emit(3, false, () => $"event=diagnostics_omitted category={category} count={omitted}");
            }
        }
        // Each Drain writes at most 32 lines, and any rest waits for a later tick.
        if (Logs.Count != 0 && Interlocked.CompareExchange(ref draining, 1, 0) == 0)
            ThreadPool.QueueUserWorkItem(_ => Drain());
        // The timer stops only when nothing is pending, queued or awaiting an omission report; Arm
        // restarts it when needed.
        if (Pending.Count == 0 && Logs.Count == 0 && Suppressed[0] == 0 && Suppressed[1] == 0 && Suppressed[2] == 0 && Suppressed[3] == 0)
        {
            Checker.Change(Timeout.Infinite, Timeout.Infinite);
            checkerArmed = false;
        }
    });

    private static void Emit(int category, bool error, Func<string> text)
    {
        Arm();
        // The text delegate runs only when the line is accepted, so dropped lines cost no
        // formatting.
        if (Counts[category] >= 60 || Logs.Count >= 256) { Suppressed[category]++; return; }
        Counts[category]++;
        Logs.Enqueue((error, $"[PipeDiagnostic] utc={DateTimeOffset.UtcNow:O} host={Host} " + text()));
    }

    private static void Drain()
    {
        try
        {
            for (var i = 0; i < 32; i++)
            {
                (bool, string) item;
                // The lock is held only while dequeuing, so Logger calls do not block code that
                // waits on Gate.
                lock (Gate)
                {
                    if (Logs.Count == 0) return;
                    item = Logs.Dequeue();
                }
                try
                {
                    if (item.Item1) Logger.Error(item.Item2, true);
                    else Logger.Info(item.Item2, true);
                }
                catch (Exception ex) { Logger.Error($"{ex}", true); }
            }
        }
        finally { Interlocked.Exchange(ref draining, 0); }
    }
}
