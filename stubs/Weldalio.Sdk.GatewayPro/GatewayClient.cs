// Stand-in for GatewayClient of the native gateway SDK (Weldalio.Sdk.GatewayPro), which no machine
// here has. It is a working TCP client: one connection per client,
// a sign-in frame on connect, queries matched to their replies by id, topic pushes handed to the
// subscriber's callback, and a reconnect every few seconds after a lost connection until Disconnect.
// The gateway server is not part of this program. Frames are a little-endian int32 length and a body written by
// BinaryWriter: a kind byte, then its fields (strings as BinaryWriter writes them):
//   1 sign-in  client: client name, version, user id, user name, passport, plugin; server: code, message
//   2 query    client: id, service, method, data;                                server: id, code, data
//   3 subscribe / 4 unsubscribe  client: topic
//   5 push     server: topic, code, data
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Serilog.Events;

namespace Weldalio.Sdk.GatewayPro
{
    public class GatewayClient : IDisposable
    {
        public enum GatewayErrorCode
        {
            GATEWAY_ERROR_SUCCESS = 0,
            GATEWAY_ERROR_UNKNOWN = 1,
        }

        public delegate void ConnectCallback(GatewayErrorCode code, IntPtr message, nint userData);

        public delegate void DisconnectCallback(GatewayErrorCode code, IntPtr reason, nint userData);

        public delegate void ErrorCallback(GatewayErrorCode code, IntPtr message, nint userData);

        public delegate void QueryCallback(GatewayErrorCode code, IntPtr data, long size, nint userData);

        public delegate void PushCallback(GatewayErrorCode code, IntPtr data, long size, nint userData);

        private const byte SignIn = 1, Query_ = 2, Subscribe_ = 3, Unsubscribe_ = 4, Push = 5;
        private const int ReconnectDelayMs = 3000;

        private static long _lastHandle;
        private static string _logFilePath;
        private static LogEventLevel _logLevel = LogEventLevel.Information;
        private static readonly object LogLock = new object();

        private readonly string _clientName;
        private readonly string _version;
        private readonly object _sendLock = new object();
        private readonly ConcurrentDictionary<long, (QueryCallback Callback, nint UserData)> _pending = new();
        private readonly ConcurrentDictionary<string, (PushCallback Callback, nint UserData)> _topics = new();
        private long _lastQueryId;
        private TcpClient _tcp;
        private Stream _stream;
        private string[] _signIn;
        private string _host;
        private ushort _port;
        private volatile bool _wanted;
        private volatile bool _signedIn;
        private (ConnectCallback Callback, nint UserData) _onConnect;
        private (DisconnectCallback Callback, nint UserData) _onDisconnect;
        private (ErrorCallback Callback, nint UserData) _onError;

        public GatewayClient(string clientName, string version)
        {
            _clientName = clientName;
            _version = version;
            Handle = (nint)Interlocked.Increment(ref _lastHandle);
        }

        public nint Handle { get; }

        public static void SetLogFilePath(string path) => _logFilePath = path;

        public static void SetLogLevel(LogEventLevel level) => _logLevel = level;

        public int SetConnectCallback(ConnectCallback callback, nint userData) => Set(ref _onConnect, (callback, userData));

        public int SetDisconnectCallback(DisconnectCallback callback, nint userData) => Set(ref _onDisconnect, (callback, userData));

        public int SetErrorCallback(ErrorCallback callback, nint userData) => Set(ref _onError, (callback, userData));

        private static int Set<T>(ref T field, T value)
        {
            field = value;
            return (int)GatewayErrorCode.GATEWAY_ERROR_SUCCESS;
        }

        /// <summary>
        /// Opens the connection and sends the sign-in; the connect callback reports the server's answer.
        /// Fails at once when the address cannot be reached or the client is already connected.
        /// </summary>
        public int Connect(string userId, string userName, string passport, string pluginName, string host, ushort port)
        {
            if (_wanted)
                return (int)GatewayErrorCode.GATEWAY_ERROR_UNKNOWN;
            _signIn = new[] { _clientName, _version, userId ?? "", userName ?? "", passport ?? "", pluginName ?? "" };
            _host = host;
            _port = port;
            if (!Open())
                return (int)GatewayErrorCode.GATEWAY_ERROR_UNKNOWN;
            _wanted = true;
            return (int)GatewayErrorCode.GATEWAY_ERROR_SUCCESS;
        }

        public void Disconnect()
        {
            _wanted = false;
            Close(GatewayErrorCode.GATEWAY_ERROR_SUCCESS, "disconnect");
        }

        public bool IsConnected() => _signedIn;

        /// <summary>Sends a query; the callback gets the reply, or an error when the connection drops first.</summary>
        public int Query(string serviceName, string method, string requestData, QueryCallback callback, GCHandle userData)
        {
            if (!_signedIn || callback == null)
                return -1;
            long id = Interlocked.Increment(ref _lastQueryId);
            _pending[id] = (callback, GCHandle.ToIntPtr(userData));
            if (Send(Query_, w => { w.Write(id); w.Write(serviceName ?? ""); w.Write(method ?? ""); w.Write(requestData ?? ""); }))
                return 0;
            _pending.TryRemove(id, out _);
            return -1;
        }

        /// <summary>Keeps the callback for the topic's pushes until Unsubscribe.</summary>
        public int Subscribe(string topic, PushCallback callback, nint userData)
        {
            if (!_signedIn || callback == null)
                return -1;
            _topics[topic] = (callback, userData);
            return Send(Subscribe_, w => w.Write(topic)) ? 0 : -1;
        }

        public int Unsubscribe(string topic)
        {
            if (!_topics.TryRemove(topic, out _))
                return -1;
            return Send(Unsubscribe_, w => w.Write(topic)) ? 0 : -1;
        }

        public void Dispose()
        {
            Disconnect();
        }

        private bool Open()
        {
            try
            {
                var tcp = new TcpClient();
                tcp.Connect(_host, _port);
                lock (_sendLock)
                {
                    _tcp = tcp;
                    _stream = tcp.GetStream();
                }
                Send(SignIn, w => { foreach (var s in _signIn) w.Write(s); });
                var stream = _stream;
                Task.Run(() => Read(stream));
                return true;
            }
            catch (Exception ex) when (ex is SocketException || ex is IOException || ex is ArgumentException)
            {
                Log(LogEventLevel.Warning, $"connect {_host}:{_port} failed: {ex.Message}");
                Raise(_onError.Callback, _onError.UserData, GatewayErrorCode.GATEWAY_ERROR_UNKNOWN, ex.Message);
                return false;
            }
        }

        private bool Send(byte kind, Action<BinaryWriter> body)
        {
            var buffer = new MemoryStream();
            using (var writer = new BinaryWriter(buffer, Encoding.UTF8))
            {
                writer.Write(0);
                writer.Write(kind);
                body(writer);
                writer.Flush();
                writer.Seek(0, SeekOrigin.Begin);
                writer.Write((int)buffer.Length - 4);
            }
            byte[] frame = buffer.ToArray();
            lock (_sendLock)
            {
                try
                {
                    if (_stream == null)
                        return false;
                    _stream.Write(frame, 0, frame.Length);
                    return true;
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
                {
                    return false;
                }
            }
        }

        private void Read(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);
            try
            {
                while (true)
                {
                    byte[] body = reader.ReadBytes(reader.ReadInt32());
                    var frame = new BinaryReader(new MemoryStream(body), Encoding.UTF8);
                    switch (frame.ReadByte())
                    {
                        case SignIn:
                            var code = (GatewayErrorCode)frame.ReadInt32();
                            _signedIn = code == GatewayErrorCode.GATEWAY_ERROR_SUCCESS;
                            Raise(_onConnect.Callback, _onConnect.UserData, code, frame.ReadString());
                            break;
                        case Query_:
                            long id = frame.ReadInt64();
                            var replyCode = (GatewayErrorCode)frame.ReadInt32();
                            if (_pending.TryRemove(id, out var query))
                                Deliver(query.Callback, query.UserData, replyCode, frame.ReadString());
                            break;
                        case Push:
                            string topic = frame.ReadString();
                            var pushCode = (GatewayErrorCode)frame.ReadInt32();
                            if (_topics.TryGetValue(topic, out var push))
                                Deliver((c, d, s, u) => push.Callback(c, d, s, u), push.UserData, pushCode, frame.ReadString());
                            break;
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is EndOfStreamException)
            {
                if (stream == _stream)
                    Lost(ex.Message);
            }
        }

        private void Lost(string reason)
        {
            Close(GatewayErrorCode.GATEWAY_ERROR_UNKNOWN, reason);
            Task.Run(async () =>
            {
                while (_wanted)
                {
                    await Task.Delay(ReconnectDelayMs).ConfigureAwait(false);
                    if (_wanted && Open())
                        return;
                }
            });
        }

        /// <summary>Drops the connection, fails the queries still waiting and reports the disconnect.</summary>
        private void Close(GatewayErrorCode code, string reason)
        {
            Stream stream;
            lock (_sendLock)
            {
                stream = _stream;
                _stream = null;
                _tcp?.Close();
                _tcp = null;
            }
            bool wasSignedIn = _signedIn;
            _signedIn = false;
            foreach (var id in _pending.Keys)
            {
                if (_pending.TryRemove(id, out var query))
                    Deliver(query.Callback, query.UserData, GatewayErrorCode.GATEWAY_ERROR_UNKNOWN, "");
            }
            if (stream != null && wasSignedIn)
            {
                Log(LogEventLevel.Information, $"disconnected from {_host}:{_port}: {reason}");
                Raise(_onDisconnect.Callback, _onDisconnect.UserData, code, reason);
            }
        }

        private static void Deliver(QueryCallback callback, nint userData, GatewayErrorCode code, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            IntPtr data = Marshal.AllocHGlobal(bytes.Length + 1);
            try
            {
                Marshal.Copy(bytes, 0, data, bytes.Length);
                Marshal.WriteByte(data, bytes.Length, 0);
                callback(code, data, bytes.Length, userData);
            }
            finally
            {
                Marshal.FreeHGlobal(data);
            }
        }

        private static void Raise(Delegate callback, nint userData, GatewayErrorCode code, string text)
        {
            if (callback == null)
                return;
            byte[] bytes = Encoding.UTF8.GetBytes((text ?? "") + "\0");
            IntPtr utf8 = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                Marshal.Copy(bytes, 0, utf8, bytes.Length);
                callback.DynamicInvoke(code, utf8, userData);
            }
            finally
            {
                Marshal.FreeHGlobal(utf8);
            }
        }

        private static void Log(LogEventLevel level, string text)
        {
            if (string.IsNullOrEmpty(_logFilePath) || level < _logLevel)
                return;
            try
            {
                lock (LogLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_logFilePath)));
                    File.AppendAllText(_logFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {text}{Environment.NewLine}");
                }
            }
            catch (IOException ex)
            {
                System.Diagnostics.Trace.WriteLine("gateway client log: " + ex.Message);
            }
        }
    }
}
