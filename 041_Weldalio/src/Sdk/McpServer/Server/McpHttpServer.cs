/*
 * Hosts an MCP JSON-RPC endpoint over HTTP under the /mcp/ path. Start tries the requested port
 * and then random nearby ports until a listener starts. It then runs a background loop that takes
 * each incoming request and hands it to HandleRequest on its own task. HandleRequest answers CORS
 * preflight, closes sessions on DELETE, and passes POST bodies to McpRequestHandler. Every method
 * except initialize must carry a session id known to SessionManager, and a successful initialize
 * creates a new one.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Sdk.McpServer.Protocol;

namespace Weldalio.Sdk.McpServer.Server
{
    /// <summary>
    /// HTTP server implementing MCP Streamable HTTP transport.
    /// Handles POST (JSON-RPC), DELETE (session close), OPTIONS (CORS).
    /// </summary>
    public class McpHttpServer
    {
        /// <summary>
        /// Replaced on every port attempt in Start. After Start returns, it is the listener that
        /// the loop and Stop use.
        /// </summary>
        private HttpListener? _listener;
        private readonly McpRequestHandler _handler;
        private readonly SessionManager _sessionManager;
        /// <summary>
        /// Created anew on each successful-path Start and cancelled by Stop. Its token ends the
        /// listen loop.
        /// </summary>
        private CancellationTokenSource? _cts;
        private int _port;
        /// <summary>
        /// The total number of ports tried, counting the requested one.
        /// </summary>
        private const int MaxPortRetries = 10;

        /// <summary>
        /// A null naming policy keeps property names as declared or as set by JsonPropertyName.
        /// Null properties are left out, so a response carries either Result or Error, not both.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            AllowTrailingCommas = true,
        };

        /// <summary>
        /// Raised from pool threads as well as the caller's thread, so subscribers must handle
        /// calls from any thread.
        /// </summary>
        public event Action<string>? OnLog;
        public bool IsRunning { get; private set; }
        public int ActualPort => _port;

        public McpHttpServer(McpRequestHandler handler, SessionManager sessionManager)
        {
            _handler = handler;
            _sessionManager = sessionManager;
        }

        public void Start(int port)
        {
            // A second Start while running does nothing, even if a different port is asked for.
            if (IsRunning)
                return;

            _cts = new CancellationTokenSource();
            _listener = new HttpListener();

            // Only an administrator adds the all-hosts prefix. Other users bind to localhost only,
            // because registering the wildcard prefix needs elevation or a prior URL reservation.
            var isAdmin = new System.Security.Principal.WindowsPrincipal(
                System.Security.Principal.WindowsIdentity.GetCurrent())
                .IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);

            // Generate port candidates: requested port first, then 9 random ports
            var random = new Random();
            // The requested port is always tried first.
            var candidates = new System.Collections.Generic.List<int>
            {
                port
            };
            // The fallbacks are nine ports picked at random from the next 100. For example, port
            // 8080 gives nine shuffled ports from 8081 to 8180.
            var fallbacks = Enumerable
                .Range(port + 1, 100)
                .OrderBy(_ => random.Next())
                .Take(MaxPortRetries - 1)
                .ToList();
            candidates.AddRange(fallbacks);

            int actualPort = 0;
            foreach (var p in candidates)
            {
                // A fresh listener per attempt, because a listener that failed to start is closed
                // in the catch blocks and cannot be reused.
                _listener = new HttpListener();
                _listener.Prefixes.Add($"http://localhost:{p}/mcp/");
                if (isAdmin)
                {
                    _listener.Prefixes.Add($"http://+:{p}/mcp/");
                }

                try
                {
                    _listener.Start();
                    actualPort = p;
                    break;
                }
                catch (HttpListenerException ex) when (ex.ErrorCode == 5 || ex.ErrorCode == 183 || ex.ErrorCode == 32)
                {
                    // Three specific listener error codes are logged as a busy port. Any other
                    // failure is logged with its message. In both cases the listener is closed and
                    // the next candidate is tried.
                    OnLog?.Invoke($"Port {p} in use, trying next port...");
                    _listener.Close();
                    _listener = new HttpListener();
                }
                catch (Exception ex)
                {
                    OnLog?.Invoke($"Failed to start on port {p}: {ex.Message}");
                    _listener.Close();
                    _listener = new HttpListener();
                }
            }

            // A port of 0 here means that every candidate failed. The server then stays stopped
            // and no loop is started.
            if (actualPort == 0)
            {
                OnLog?.Invoke($"Failed to start after {MaxPortRetries} port attempts");
                IsRunning = false;
                return;
            }

            _port = actualPort;
            IsRunning = true;
            // The loop runs in the background without being awaited. Start returns as soon as the
            // listener is up.
            Task.Run(() => ListenLoop(_cts.Token));

            if (isAdmin)
            {
                OnLog?.Invoke($"Server started on http://localhost:{_port}/mcp/ (WiFi enabled)");
            }
            else
            {
                OnLog?.Invoke($"Server started on http://localhost:{_port}/mcp/ (WiFi requires admin or netsh)");
            }
        }

        public void Stop()
        {
            if (!IsRunning)
                return;

            // Cancelling first, then stopping the listener, makes the pending GetContextAsync
            // fail. The loop then leaves through its ObjectDisposed or HttpListener exception
            // branch.
            _cts?.Cancel();
            try
            {
                _listener?.Stop();
                _listener?.Close();
            }
            catch { }

            // After this, Start can be called again, and it builds a new token source and
            // listener.
            IsRunning = false;
            OnLog?.Invoke("Server stopped");
        }

        private async Task ListenLoop(CancellationToken ct)
        {
            // The loop ends when cancelled or when the listener is no longer listening.
            while (!ct.IsCancellationRequested && (_listener?.IsListening ?? false))
            {
                try
                {
                    var context = await _listener.GetContextAsync();
                    // Each request runs on its own task and is not awaited, so slow tool calls do
                    // not block accepting the next connection.
                    _ = Task.Run(() => HandleRequest(context));
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (HttpListenerException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // Other errors are logged and the loop keeps accepting requests.
                    OnLog?.Invoke("Listener error: " + ex.Message);
                }
            }
        }

        private async Task HandleRequest(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;

            // The CORS headers are added before any branch, so every response carries them,
            // including error responses.
            response.Headers.Add("Access-Control-Allow-Origin", "*");
            response.Headers.Add("Access-Control-Allow-Methods", "POST, DELETE, OPTIONS");
            response.Headers.Add("Access-Control-Allow-Headers", "Content-Type, Accept, Mcp-Session-Id");

            try
            {
                if (request.HttpMethod == "OPTIONS")
                {
                    // A preflight request gets 204 with the CORS headers and no body.
                    response.StatusCode = 204;
                    response.Close();
                    return;
                }

                if (request.HttpMethod == "DELETE")
                {
                    // A DELETE without a session id still gets 200. An unknown id is also
                    // accepted, since removing it does nothing.
                    var sessionId = request.Headers["Mcp-Session-Id"];
                    if (sessionId != null)
                    {
                        _sessionManager.RemoveSession(sessionId);
                        // Only the first eight characters are logged. Math.Min keeps shorter ids
                        // from throwing.
                        OnLog?.Invoke("Session closed: " + sessionId.Substring(0, Math.Min(8, sessionId.Length)) + "...");
                    }

                    response.StatusCode = 200;
                    response.Close();
                    return;
                }

                if (request.HttpMethod != "POST")
                {
                    // Any method other than OPTIONS, DELETE or POST gets 405.
                    response.StatusCode = 405;
                    response.Close();
                    return;
                }

                using var reader = new System.IO.StreamReader(request.InputStream, Encoding.UTF8);
                var body = await reader.ReadToEndAsync();

                // Malformed JSON throws and ends in the 500 handler below. A body of the literal
                // null gives null and a 400.
                var rpcRequest = JsonSerializer.Deserialize<JsonRpcRequest>(body, JsonOptions);
                if (rpcRequest == null)
                {
                    response.StatusCode = 400;
                    response.Close();
                    return;
                }

                // Validate session (skip for initialize)
                if (rpcRequest.Method != "initialize")
                {
                    // Every method except initialize needs a known Mcp-Session-Id header. A
                    // missing or unknown id gets 400 with JSON-RPC error -32000, echoing the
                    // request id.
                    var sessionId = request.Headers["Mcp-Session-Id"];
                    if (!_sessionManager.ValidateSession(sessionId))
                    {
                        response.StatusCode = 400;
                        var errResp = new JsonRpcResponse
                        {
                            Id = rpcRequest.Id,
                            Error = new JsonRpcError { Code = -32000, Message = "Invalid session" },
                        };
                        var errJson = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(errResp, JsonOptions));
                        response.ContentType = "application/json";
                        await response.OutputStream.WriteAsync(errJson, 0, errJson.Length);
                        response.Close();
                        return;
                    }
                }

                // A null response means the method was a notification. It gets 204 with no body.
                var rpcResponse = await _handler.HandleAsync(rpcRequest);
                if (rpcResponse == null)
                {
                    OnLog?.Invoke(rpcRequest.Method + " (notification)");
                    response.StatusCode = 204;
                    response.Close();
                    return;
                }

                // The session is created only after initialize has produced a response. The header
                // is added before the body is written, because headers cannot change once output
                // starts.
                if (rpcRequest.Method == "initialize")
                {
                    var sessionId = _sessionManager.CreateSession();
                    response.Headers.Add("Mcp-Session-Id", sessionId);
                    // Substring(0, 8) is safe here because a GUID string is always longer than
                    // eight characters.
                    OnLog?.Invoke("New session: " + sessionId.Substring(0, 8) + "...");
                }

                var responseJson = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(rpcResponse, JsonOptions));
                response.ContentType = "application/json";
                response.StatusCode = 200;
                await response.OutputStream.WriteAsync(responseJson, 0, responseJson.Length);
                response.Close();
            }
            catch (Exception ex)
            {
                OnLog?.Invoke("Request error: " + ex.Message);
                try
                {
                    response.StatusCode = 500;
                    response.Close();
                }
                catch { }
            }
        }
    }
}
