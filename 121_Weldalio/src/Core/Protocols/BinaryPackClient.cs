/*
 * Keeps one TCP connection to a quote server and turns its byte stream into length-framed
 * BinaryPack packets. ConnectAsync opens the socket through ProxyProvider, starts a long-running
 * read loop and, when an AuthToken is set, sends an auth pack. The loop reads a header, then the
 * body the header announces, and routes four-byte bodies to HeartBeatReceived and the rest to data
 * handling. Data packs are either auth replies, which set the session's login result, or parsed
 * responses, which go to a handler bound with BindEvent or to the session. Disconnect, reached
 * from every failure path, closes the socket, clears tcp_client and raises Disconnected under two
 * guard flags.
 */
using Weldalio.Api.Quotes.Protocols.Events;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Proxy;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// [Tcp][二进制打包]客户端
    /// </summary>
    public class BinaryPackClient : IBinaryPackClient
    {
        /// <summary>
        /// Handlers keyed by a push response's PushKey.SharedKey; a bound handler takes the push
        /// instead of Sesseion.NotifyPush. It is a plain Dictionary, written by BindEvent and
        /// Release and read on the reading thread.
        /// </summary>
        private Dictionary<string, ResponsedEventHandler> ResponseHandlers { get; set; } = new Dictionary<string, ResponsedEventHandler>();
        /// <summary>
        /// Set while ConnectAsync runs, so a second call made while the first is awaiting returns
        /// at once with Success instead of opening another socket.
        /// </summary>
        private bool IsConnecting { get; set; }
        /// <summary>
        /// Set by the first Disconnect and never cleared there, so later Disconnect calls return
        /// early; only ForceDisconnect resets it before calling Disconnect.
        /// </summary>
        private bool IsDisconnecting { get; set; }
        /// <summary>
        /// Set after Disconnected has been raised; once true, every Disconnect call, including one
        /// through ForceDisconnect, returns without closing anything or raising the event again.
        /// </summary>
        private bool IsDisconnectedEventTriggered;

        public event DisconnectedEventHandler Disconnected;
        public event PackReceivedEventHandler HeartBeatReceived;
        public event PackReceivedEventHandler DataPackReceived;

        /// <summary>
        /// Guards only the check-and-set of the disconnect flags; closing the socket and raising
        /// the event happen outside the lock.
        /// </summary>
        private object ConnectLock { get; } = new object();
        public IAuthToken AuthToken { get; set; }
        public IDataSession Sesseion { get; set; }
        /// <summary>
        /// Reports false before the first connect, after Disconnect has nulled tcp_client, and
        /// whenever reading Connected throws.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    return tcp_client == null ? false : tcp_client.Connected;
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
        }
        public IPEndPoint CurrentEndPoint { get; private set; }

        internal Task ReadingLoopTask { get; private set; }
        internal TcpClient tcp_client { get; private set; }

        private BinaryPack MakeAuthRequestPack()
        {
            var body_bytes = AuthToken.GetAuthPackBytes(AuthToken);
            var pack = new BinaryPack();
            pack.FillBody(body_bytes);
            return pack;
        }


        /// <summary>
        /// Connect failures are not thrown: each outcome is reported through ErrCode as a
        /// TCPConnectErrorType name, with ErrMessage and, for socket errors, the socket error code.
        /// Every failure path calls ForceDisconnect, which may raise Disconnected.
        /// </summary>
        public async Task<DnsOrConnectInfo> ConnectAsync(string host, int port)
        {
            var connInfo = new DnsOrConnectInfo() { ErrCode = TCPConnectErrorType.Success.ToString() };
            // Already connecting or connected: reports Success without touching the existing
            // socket.
            if (IsConnecting || IsConnected)
            {
                return connInfo;
            }

            try
            {
                IsConnecting = true;
                Logger.Prompt($"【{BenchMarkManager.Current.stopwatch.ElapsedMilliseconds}】Connecting {host}:{port}");
                // Connecting
                tcp_client = await ProxyProvider.Current.CreateTCPConnection(host, port, BinaryPackClientDefines.ConnectTimeout);

                if (tcp_client != null && tcp_client.Connected)
                {
                    // 5242880 is 5 × 1024 × 1024 bytes; TcpClient.SendTimeout takes milliseconds,
                    // so the configured value is scaled by 1000.
                    tcp_client.ReceiveBufferSize = 5242880;
                    tcp_client.SendTimeout = BinaryPackClientDefines.SendTimeout * 1000;

                    Logger.Info($"连接{host}:{port}成功");
                    Logger.ConnectInfoSuccess(host, port);

                    // IPAddress.Parse needs host to be an IP literal; a host name throws
                    // FormatException here, after the socket is open, and ends in the generic
                    // catch as UnKnown.
                    CurrentEndPoint = new IPEndPoint(IPAddress.Parse(host), port);
                    // The read loop starts before the auth pack is sent, so the server's auth
                    // reply is picked up by it.
                    ReadingLoopTask = CreateReadingLoopTask();

                    if (AuthToken != null)
                    {
                        var auth_pack = MakeAuthRequestPack();
                        // The auth reply arrives later through HandleAuthDataPack; this call only
                        // starts the write.
                        SendPackAsync(auth_pack);
                    }
                    return connInfo;

                }
                else
                {
                    Logger.ConnectInfo($"连接{host}:{port}失败", host, port, "连接失败");
                }

                // Reached when the proxy returned null or an unconnected client; ForceDisconnect
                // clears any half-open state before UnConnected is reported.
                ForceDisconnect();
                connInfo.ErrCode = TCPConnectErrorType.UnConnected.ToString();
                connInfo.ErrMessage = $"连接{host}:{port}失败";
                return connInfo;
            }
            catch (ProxyException pEx)
            {
                ForceDisconnect();
                connInfo.ErrCode = TCPConnectErrorType.ProxyTimeOut.ToString();
                connInfo.ErrMessage = pEx.Message;
                return connInfo;
            }
            catch (ArgumentNullException ae)
            {
                ForceDisconnect();
                connInfo.ErrCode = TCPConnectErrorType.ArgumentNull.ToString();
                connInfo.ErrMessage = ae.Message;
                return connInfo;
            }
            catch (ArgumentOutOfRangeException ae)
            {
                ForceDisconnect();
                connInfo.ErrCode = TCPConnectErrorType.ArgumentOutOfRange.ToString();
                connInfo.ErrMessage = ae.Message;
                return connInfo;
            }
            catch (SocketException se)
            {
                ForceDisconnect();
                connInfo.ErrCode = TCPConnectErrorType.SocketException.ToString();
                connInfo.ErrMessage = se.Message;
                connInfo.ConnectErrCode = se.ErrorCode;
                return connInfo;
            }
            catch (ObjectDisposedException oe)
            {
                ForceDisconnect();
                connInfo.ErrCode = TCPConnectErrorType.ObjectDisposedException.ToString();
                connInfo.ErrMessage = oe.Message;
                return connInfo;
            }
            catch (Exception ex)
            {
                ForceDisconnect();
                connInfo.ErrCode = TCPConnectErrorType.UnKnown.ToString();
                connInfo.ErrMessage = ex.Message;
                Logger.Error("Connect Exception.:" + ex.Message + " " + ex.StackTrace);
                return connInfo;
            }
            finally
            {
                // Cleared on every path out of the try, so a failed attempt does not block later
                // ConnectAsync calls.
                IsConnecting = false;
            }
        }
 
        /// <summary>
        /// Clears IsDisconnecting so a disconnect can run again after an earlier one, unless
        /// Disconnected has already been raised.
        /// </summary>
        public void ForceDisconnect()
        {
            IsDisconnecting = false;
            Disconnect();
        }

        /// <summary>
        /// Called from the read loop, failed sends and failed connects, so several threads may race
        /// here; the locked flag check lets only the first through. Close, null-out and event
        /// follow in that order; any exception, including one from a Disconnected handler, is
        /// swallowed and leaves IsDisconnectedEventTriggered false.
        /// </summary>
        public void Disconnect()
        {
            lock (ConnectLock)
            {
                if (IsDisconnectedEventTriggered || IsDisconnecting )
                {
                
                    return;
                }

                IsDisconnecting = true;
            }

            try
            {
                if (tcp_client != null && tcp_client.Connected)
                {
                    if (tcp_client.Client != null && tcp_client.Client.RemoteEndPoint != null)
                    {
                        var orgStr = tcp_client.Client.RemoteEndPoint.ToString();
                        Logger.ConnectInfo("触发 BinaryPackClient.Disconnected 事件 " + orgStr, orgStr, "触发Disconnected");
                    }

                    tcp_client.Close();
                }

                // With tcp_client null, IsConnected reports false and SendPackAsync skips writing.
                tcp_client = null;
                ReadingLoopTask = null;

                // Handlers run synchronously on the calling thread, often the reading thread
                // itself.
                Disconnected?.Invoke(this);       
                
                IsDisconnectedEventTriggered = true;
            }
            catch (System.Exception)
            {
        
            }
        }

        /// <summary>
        /// LongRunning hints the scheduler to give the blocking read loop its own thread rather
        /// than a pool thread.
        /// </summary>
        private Task CreateReadingLoopTask()
        {
            return Task.Factory.StartNew(() => StartReadingLoop(), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Blocks until exactly count bytes are in buffer from offset, looping over partial reads;
        /// returns count, or 0 as soon as Read returns 0 because the stream ended, dropping what
        /// was already read. Example: count 12 with reads of 5 and 7 returns 12; reads of 5 then 0
        /// return 0.
        /// </summary>
        private int ForceReadFullSize(NetworkStream network_stream, byte[] buffer, int offset, int count)
        {
            int read_length = 0;
            while (read_length != count)
            {

                int current_length;
                var new_offest = offset + read_length;
                var new_length = count - read_length;
                current_length = network_stream.Read(buffer, new_offest, new_length);

                if (current_length == 0)
                {
                    return 0;
                }

                read_length += current_length;
            }
            return read_length;
        }

        /// <summary>
        /// Runs on the reading task until the stream ends or a frame is malformed. Per frame it
        /// reads pack.HeadLength header bytes, takes BodyLength from them, resizes the body, reads
        /// it, then dispatches. An exception ends the loop through Disconnect, and the stream is
        /// closed in finally.
        /// </summary>
        private void StartReadingLoop()
        {
            NetworkStream network_stream = null;
            try
            {
                network_stream = tcp_client.GetStream();
                while (true)
                {
                    // A fresh pack and args per frame are needed because large frames and bound
                    // push handlers are processed on pool threads while the loop goes on to the
                    // next frame.
                    BinaryPack pack = new BinaryPack();
                    PackReceivedEventArgs prea = new PackReceivedEventArgs() { ReceivedPack = pack };
                    int head_read_length = ForceReadFullSize(network_stream, buffer: pack.FullBytes, offset: 0, count: pack.HeadLength);
                    // Taken once the header is complete and later copied onto the parsed response
                    // as ReceiveTime.
                    prea.ReceivedTime = DateTime.Now;
                    if (head_read_length == 0)
                    {
                        Disconnect();
                        return;
                    }



                    var body_length = pack.BodyLength;
                    // A zero or negative length cannot frame a body, so the connection is dropped.
                    if (body_length <= 0)
                    {
                        Disconnect();
                        return;
                    }

                    pack.ResizeBody(body_length);

                    var body_read_length = ForceReadFullSize(network_stream,
                        buffer: pack.FullBytes,
                        offset: pack.BodyStartIndex,
                        count: body_length);
                    // A stream that ends mid-body breaks out to the Disconnect after the loop.
                    if (body_read_length <= 0)
                    {
                        break;
                    }

                    // A four-byte body is treated as a heartbeat; every other length goes to data
                    // handling.
                    if (body_length == 4)
                    {
                        HandleHeartBeatReceived(prea);
                    }
                    else
                    {
                        HandleDataReceived(prea);
                    }
                }
                Disconnect();
            }
            catch (Exception ex)
            {
                Disconnect();
                return;
            }
            finally
            {
                if (network_stream != null)
                {
                    network_stream.Close();
                }
            }
        }

        private void HandleHeartBeatReceived(PackReceivedEventArgs prea)
        {
            HeartBeatReceived?.Invoke(prea);
        }

        private void OnDataPackReceived(PackReceivedEventArgs e)
        {
            var pack = e.ReceivedPack as BinaryPack;
            // The value 65 at offset GarvitiaHeadLength marks an auth reply; any other value is
            // parsed as a normal response.
            if (pack.FullBytes[BinaryPack.GarvitiaHeadLength] == 65)
            {
                HandleAuthDataPack(e);
            }
            else
            {
                HandleNormalDataPack(e);
            }


        }

        /// <summary>
        /// Push responses go to the handler bound under their SharedKey, run on a pool thread, or
        /// else to Sesseion.NotifyPush; non-push responses go to Sesseion.NotifyResponse.
        /// Exceptions from parsing propagate to HandleDataPackReceived, which logs them.
        /// </summary>
        private void HandleNormalDataPack(PackReceivedEventArgs e)
        {
            ResponsedEventHandler response_handler;
            var response = Sesseion.ParseResonse(e.ReceivedPack);
            response.ReceiveTime = e.ReceivedTime;

            if (response.IsPushResponse)
            {
                if (ResponseHandlers.TryGetValue(response.PushKey.SharedKey, out response_handler))
                {
                    Task.Run(() =>
                    {
                        if (response_handler != null) response_handler(response);
                    });
                }
                else
                {
                    Sesseion.NotifyPush(response);
                }
            }
            else
            {
                Sesseion.NotifyResponse(response);
            }
        }

        private void HandleAuthDataPack(PackReceivedEventArgs e)
        {

         
            var pack = e.ReceivedPack as BinaryPack;
            if (pack != null)
            {
                // The body is GBK text whose NUL characters become CR/LF before it is split into
                // key/value pairs; the whole dictionary becomes the LoginResult whether or not
                // VerifyCode and S-Name are present.
                var dict = WeldalioHelper.ParseKeyValueString(WeldalioHelper.GbkEncoding.GetString(pack.FullBytes, pack.BodyStartIndex, pack.BodyLength).Replace("\0", "\r\n"), false, new char[] { '\r', '\n' });
                if (dict.TryGetValue("VerifyCode", out string verifyCode) && dict.TryGetValue("S-Name", out string severName))
                {
                    Logger.Info($"【{BenchMarkManager.Current.stopwatch.ElapsedMilliseconds}】认证: VerifyCode:{verifyCode}, SeverName:{severName}");
                }
             
       
                Sesseion.SetLoginResult(new LoginResult(dict));
            }
        }

        /// <summary>
        /// Packs longer than AsyncLimitSize are handled on a pool thread so the read loop is not
        /// held up; smaller ones are handled inline, in arrival order.
        /// </summary>
        private void HandleDataReceived(PackReceivedEventArgs prea)
        {
            var pack = prea.ReceivedPack as BinaryPack;
            if (pack != null && pack.FullBytesLength > BinaryPackClientDefines.AsyncLimitSize)
            {
                Task.Run(() =>
                {
                    HandleDataPackReceived(prea);
                });
            }
            else
            {
                HandleDataPackReceived(prea);
            }

        }

        /// <summary>
        /// Logging and swallowing here keeps one bad pack from ending the read loop or faulting a
        /// pool task.
        /// </summary>
        private void HandleDataPackReceived(PackReceivedEventArgs packArgs)
        {
            try
            {
                OnDataPackReceived(packArgs);
            }
            catch (Exception ex)
            {
                Logger.Error("HandleDataReceived:" + ex.StackTrace + " reason:" + ex.Message);
            }
        }

        /// <summary>
        /// WriteAsync is started and not awaited, so AfterSendDateTime marks when the write was
        /// issued. When not connected nothing is sent and both stamps are still set. The pack must
        /// be an IGarvitiaBinaryPack; a cast or write that throws is logged, triggers Disconnect
        /// and yields default(PackTimeStamps).
        /// </summary>
        public PackTimeStamps SendPackAsync(IBinaryPack pack)
        {
            try
            {
                var timestamps = new PackTimeStamps();
                timestamps.BeforeSendDateTime = DateTime.Now;
                if (!IsConnected)
                {
                    timestamps.AfterSendDateTime = DateTime.Now;
                    return timestamps;
                }
                var bytes = ((IGarvitiaBinaryPack)pack).FullBytes;
                tcp_client.GetStream().WriteAsync(bytes, 0, bytes.Length);
                timestamps.AfterSendDateTime = DateTime.Now;
                return timestamps;
            }
            catch (System.Exception)
            {

                Logger.Error("SendPackAsync Exception. ");
                Disconnect();
            }

            return default(PackTimeStamps);
        }

        /// <summary>
        /// The stamps are taken around the whole call; the inner overload's result, including its
        /// default on failure, is discarded.
        /// </summary>
        public PackTimeStamps SendPackAsync(DataRequest request)
        {
            var timestamps = new PackTimeStamps();
            timestamps.BeforeSendDateTime = DateTime.Now;
            var pack = request.ToBinaryPack();
            SendPackAsync(pack);
            timestamps.AfterSendDateTime = DateTime.Now;

            return timestamps;
        }

        /// <summary>
        /// Replaces any handler already bound to the same key.
        /// </summary>
        public void BindEvent(string type, ResponsedEventHandler handler)
        {
            ResponseHandlers[type] = handler;
        }

        /// <summary>
        /// Clears bound handlers only; the connection and event subscriptions stay as they are.
        /// </summary>
        public void Release()
        {
            ResponseHandlers.Clear();
        }
    }

 
}
