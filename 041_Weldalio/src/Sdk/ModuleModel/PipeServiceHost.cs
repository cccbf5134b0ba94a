using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel.LumiPrimary;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The process's local IPC endpoint: one named pipe (its name from the start-up settings) that a
    /// companion process connects to. Every message is a frame: a 4-byte little-endian length, then
    /// that many bytes of UTF-8 JSON, at most 1 MiB. Notifications go out as
    /// <c>{"type":..., "name":..., "data":...}</c>; a client that goes away is replaced by the next one.
    /// </summary>
    public sealed class PipeServiceHost : IDisposable
    {
        public const int MaxFrameBytes = 1 * 1024 * 1024;

        public static PipeServiceHost Instance { get; } = new PipeServiceHost();

        /// <summary>
        /// Raised by components that report to the companion when they are shown or hidden.
        /// </summary>
        public static Action<Weldalio.Context.Interface.MCP.IMcpCapabilityProvider, bool> OnComponentVisibilityChanged;

        /// <summary>
        /// Raised after a client connects or disconnects.
        /// </summary>
        public event Action OnConnectionChanged;

        private readonly SemaphoreSlim _writeGate = new SemaphoreSlim(1, 1);
        private NamedPipeServerStream _listening;
        private NamedPipeServerStream _pipe;

        /// <summary>
        /// Raised after a client connects (the main widget resends its full context then).
        /// </summary>
        public static Action OnClientConnected;

        public string PipeName { get; private set; } = "";

        /// <summary>
        /// Whether the companion's panel (the claw) is shown in the main window.
        /// </summary>
        public bool ClawVisible { get; set; }

        public bool IsStarted { get; private set; }

        public bool IsConnected => _pipe?.IsConnected == true;

        /// <summary>
        /// The managing shell's navigation state (generation, revision), as its last NavigationState
        /// notification gave it; null until one has come.
        /// </summary>
        public NavigationState NavigationState { get; private set; }

        /// <summary>
        /// Starts serving on <paramref name="pipeName"/> on a background thread of its own (waiting for
        /// a client blocks); a second start, or an empty name, does nothing.
        /// </summary>
        public void Start(string pipeName)
        {
            if (IsStarted || string.IsNullOrEmpty(pipeName))
            {
                return;
            }
            PipeName = pipeName;
            IsStarted = true;
            new Thread(() => Serve(pipeName)) { IsBackground = true, Name = "PipeServiceHost" }.Start();
        }

        // Serves until stopped or started again on another name (a start after Dispose has its own thread).
        private void Serve(string pipeName)
        {
            while (IsStarted && PipeName == pipeName)
            {
                var pipe = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                _listening = pipe;
                try
                {
                    pipe.WaitForConnection();
                    _pipe = pipe;
                    OnConnectionChanged?.Invoke();
                    OnClientConnected?.Invoke();
                    // Reads until the client closes the pipe or sends a frame that breaks the limit.
                    string frame;
                    while ((frame = ReadFrame(pipe)) != null)
                    {
                        Receive(frame, pipe);
                    }
                }
                catch (Exception e)
                {
                    if (IsStarted)
                    {
                        Logger.Error($"PipeServiceHost {PipeName}: {e.Message}");
                    }
                }
                finally
                {
                    bool wasConnected = ReferenceEquals(Interlocked.CompareExchange(ref _pipe, null, pipe), pipe);
                    pipe.Dispose();
                    if (wasConnected)
                    {
                        OnConnectionChanged?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Sends a notification to the connected client. A string <paramref name="data"/> is taken as
        /// JSON already serialized. Returns false when no client is connected or the write fails.
        /// </summary>
        public async Task<bool> SendMessageAsync(string type, string name, object data, CancellationToken ct = default)
        {
            var pipe = _pipe;
            if (pipe == null || !pipe.IsConnected)
            {
                return false;
            }
            try
            {
                object payload = data is string json ? JsonDocument.Parse(json).RootElement : data;
                await WriteFrameAsync(pipe, JsonSerializer.Serialize(new { type, name, data = payload }), ct);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error($"PipeServiceHost send {type}/{name}: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Sends a command to the companion: a notification named by the command, with its arguments
        /// as data (none: null).
        /// </summary>
        public Task<bool> SendCommandAsync(string type, string command, object data = null)
        {
            return SendMessageAsync(type, command, data);
        }

        /// <summary>
        /// Tells the companion the tools the program offers now (an McpToolContext notification): the
        /// global ones, the shown page's, the shown chart's components, and the version, which rises with
        /// each change; false without a client or when the write fails.
        /// </summary>
        public Task<bool> SendMcpToolContextAsync(string[] globalTools, string[] pageTools, System.Collections.Generic.Dictionary<string, object> components, int version)
        {
            return SendMessageAsync("notify", "McpToolContext", new { version, globalTools, pageTools, components });
        }

        /// <summary>
        /// Tells the shell the page now shown (cause "visit", or "replay" after a restore) on the
        /// navigation state it last gave, as a NavigationSnapshot notification; false without a state,
        /// without a client or when the write fails.
        /// </summary>
        public Task<bool> CommitNavigationTargetAsync(NativeTarget target, string cause, string requestId)
        {
            var state = NavigationState;
            if (state == null)
            {
                return Task.FromResult(false);
            }
            var snapshot = new NativeSnapshot { Generation = state.Generation, Revision = state.Revision, Cause = cause, RequestId = requestId, Target = target };
            return SendMessageAsync("notify", "NavigationSnapshot", snapshot);
        }

        /// <summary>
        /// A frame from the client, in the notifications' form {"type", "name", "data"}: a
        /// NavigationState one (the name of the state it carries) replaces the kept state.
        /// A call, {"type": "request", "requestId", "api", "parameters"} or {"type": "McpCall",
        /// "requestId", "toolName", "parameters"} (the call governor's two kinds), goes to
        /// <see cref="PipeServiceCallGovernor"/>, which answers on the pipe it came by. Other frames,
        /// and frames that are no such JSON, change nothing.
        /// </summary>
        internal void Receive(string frame, NamedPipeServerStream pipe = null)
        {
            try
            {
                using (var document = JsonDocument.Parse(frame))
                {
                    var root = document.RootElement;
                    var type = root.ValueKind == JsonValueKind.Object && root.TryGetProperty("type", out var typeValue) && typeValue.ValueKind == JsonValueKind.String
                        ? typeValue.GetString() : null;
                    if (pipe != null && (type == "request" || type == "McpCall"))
                    {
                        var requestId = root.TryGetProperty("requestId", out var id) && id.ValueKind == JsonValueKind.String ? id.GetString() : null;
                        var parameters = root.TryGetProperty("parameters", out var p) ? p.Clone() : default;
                        var callee = root.TryGetProperty(type == "request" ? "api" : "toolName", out var n) && n.ValueKind == JsonValueKind.String ? n.GetString() : "";
                        _ = type == "request"
                            ? PipeServiceCallGovernor.Instance.ExecuteOrQueueRequestAsync(pipe, requestId, callee, parameters, CancellationToken.None)
                            : PipeServiceCallGovernor.Instance.ExecuteOrQueueMcpCallAsync(pipe, requestId, callee, parameters, CancellationToken.None);
                        return;
                    }
                    if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("name", out var name) && name.ValueKind == JsonValueKind.String
                        && name.GetString() == nameof(NavigationState) && root.TryGetProperty("data", out var data) && data.ValueKind == JsonValueKind.Object)
                    {
                        NavigationState = JsonSerializer.Deserialize<NavigationState>(data.GetRawText());
                    }
                }
            }
            catch (JsonException e)
            {
                Logger.Error($"PipeServiceHost {PipeName}: unreadable frame: {e.Message}");
            }
        }

        /// <summary>
        /// Writes one frame; writes from several threads do not interleave.
        /// </summary>
        public async Task WriteFrameAsync(PipeStream pipe, string json, CancellationToken ct = default)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            if (body.Length > MaxFrameBytes)
            {
                throw new InvalidDataException($"frame of {body.Length} bytes exceeds the {MaxFrameBytes}-byte limit");
            }
            byte[] frame = new byte[4 + body.Length];
            BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
            body.CopyTo(frame, 4);
            await _writeGate.WaitAsync(ct);
            try
            {
                await pipe.WriteAsync(frame, 0, frame.Length, ct);
                await pipe.FlushAsync(ct);
            }
            finally
            {
                _writeGate.Release();
            }
        }

        /// <summary>
        /// Writes one frame of a request's reply, its diagnostics (none: a plain write) told of the
        /// write's start and its end: "success", "cancelled" or "failed" (a failure is thrown on).
        /// </summary>
        internal async Task WriteFrameAsync(PipeStream pipe, string json, PipeLocalDiagnostics.Request diagnostic, CancellationToken ct)
        {
            diagnostic?.BeginWrite();
            try
            {
                await WriteFrameAsync(pipe, json, ct);
                diagnostic?.EndWrite("success");
            }
            catch (OperationCanceledException)
            {
                diagnostic?.EndWrite("cancelled");
                throw;
            }
            catch
            {
                diagnostic?.EndWrite("failed");
                throw;
            }
        }

        /// <summary>
        /// Reads one frame's JSON; null at the end of the stream or for a length out of range.
        /// </summary>
        public static string ReadFrame(Stream stream)
        {
            byte[] header = ReadExact(stream, 4);
            if (header == null)
            {
                return null;
            }
            int length = BitConverter.ToInt32(header, 0);
            if (length < 0 || length > MaxFrameBytes)
            {
                return null;
            }
            byte[] body = ReadExact(stream, length);
            return body == null ? null : Encoding.UTF8.GetString(body);
        }

        private static byte[] ReadExact(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }

        public void Dispose()
        {
            IsStarted = false;
            _listening?.Dispose();
        }
    }
}
