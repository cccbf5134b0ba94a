/*
 * Keeps a long-lived TCP connection to a push server chosen from a list. After connecting through
 * ProxyProvider it turns on TCP keep-alive, sends a registration packet and reads framed packets
 * in a chain. Each packet is a header, made of a flag plus a 4-byte big-endian body length,
 * followed by a body of "BS", a 2-character type, optional JSON and "BE". A registration or
 * heartbeat reply restarts the 20-second heartbeat timer; any other body is raised through
 * BodyReplay. Every connect, read or write failure goes to ReConnect, which starts a 5-second
 * timer that retries until a connection succeeds or Logout turns reconnecting off.
 */
namespace Product.B2B {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Weldalio.Core.Proxy;
    using Weldalio.Core.Protocols;
    using System.Timers;
    using System.Net.Sockets;
    using Weldalio.Sdk;
    using System.Threading.Tasks;
    using System.Runtime.InteropServices;

    public class TcpClientToB
    {
        #region connect server
        /// <summary>
        /// Replaced on each connection attempt; Close disposes it and sets it to null.
        /// </summary>
        private TcpClient Client;
        /// <summary>
        /// Null whenever no connection is up. SendData and BeginReadHeader treat null as a lost
        /// connection and call ReConnect.
        /// </summary>
        private NetworkStream networkstream;
        /// <summary>
        /// Its JSON is used for the registration packet and for every heartbeat.
        /// </summary>
        public PushRegister PushRegister { get; } = new PushRegister();
        /// <summary>
        /// While enabled it fires every 5000 ms, since AutoReset defaults to true, and each tick
        /// starts a new connection attempt. Callback_Connected stops it.
        /// </summary>
        private Timer ReConnectTimer { get; } = new Timer(5000);
        /// <summary>
        /// Once started it sends a heartbeat every 20000 ms. ActivationHeartBit restarts it on each
        /// server reply, so the next heartbeat comes 20 s after the latest reply.
        /// </summary>
        private Timer HeartBitTimer { get; } = new Timer(20000);
        /// <summary>
        /// Set to false only by Logout; after that, failures no longer start reconnecting.
        /// </summary>
        private bool NeedReconnect { get; set; } = true;
        private ServerInfoCollection _Server { get; set; }

        //定义事件  
        public event BodyReplyEventHandler BodyReplay;
        /// <summary>Raised when the push connection is up and registered.</summary>
        public event Action Connected;
        /// <summary>Raised when the push connection is lost (once, as reconnecting starts).</summary>
        public event Action Disconnected;
        #endregion

        /// <summary>
        /// Starts at a random server. infolist must not be empty, because the index is taken modulo
        /// its count. For example, with three servers and Next() returning 7, the start index is 1.
        /// </summary>
        public TcpClientToB(List<ServerInfo> infolist) {
            _Server = new ServerInfoCollection(infolist);
            var index = (new Random()).Next() % _Server.Count();
            _Server.SetCurrent(index);
            ReConnectTimer.Elapsed += HandlerReConnect;
            HeartBitTimer.Elapsed += sendHeartBit;
            HeartBitTimer.AutoReset = true;
        }

        /// <summary>
        /// Each tick retries the current server, not the next one.
        /// </summary>
        private void HandlerReConnect(object sender, EventArgs e) {
            StartDoConnect();
        }


        /// <summary>
        /// Builds the 12-byte keep-alive settings for IOControl: three 4-byte values giving switch
        /// on (1), 3000 ms idle before probing and 500 ms between probes.
        /// </summary>
        private byte[] GetKeepAliveData()
        {
            uint dummy = 0;
            var keepAlive = new byte[System.Runtime.InteropServices.Marshal.SizeOf(dummy) * 3];

            //turn keepalive on
            BitConverter.GetBytes((uint)1).CopyTo(keepAlive, 0);
            //amount of time without activity
            BitConverter.GetBytes(3000).CopyTo(keepAlive, System.Runtime.InteropServices.Marshal.SizeOf(dummy));
            //keep-alive interval
            BitConverter.GetBytes(500).CopyTo(keepAlive, System.Runtime.InteropServices.Marshal.SizeOf(dummy) * 2);
            return keepAlive;
        }

        /// <summary>
        /// Starts DoConnect without awaiting it, so the caller returns before the connection is
        /// made. IsNext moves to the next server first.
        /// </summary>
        public void StartDoConnect(bool IsNext = false) {
            DoConnect(IsNext);
        }

        private void ReConnect() {
            //用NeedReconnect变量 表示是否需要重新连接
            if (!NeedReconnect) {
                return;
            }
            // Checking Enabled keeps a single timer running and raises Disconnected once per
            // outage, not once per failed read or retry.
            if (!ReConnectTimer.Enabled) {
                Logger.Info("正在重连 消息推送 服务", true);
                ReConnectTimer.Start();
                Disconnected?.Invoke();
            }
        }


        private async Task DoConnect(bool IsNext = false) {
            if (IsNext) {
                _Server.Next();
            }
            // Any previous stream and client are closed before the new attempt.
            Close();
            try {
                // The port is stored as text. A parse failure or a failed connection ends in
                // ReConnect.
                int tport = int.Parse(_Server.Current().port);
                Client = await ProxyProvider.Current.CreateTCPConnection(_Server.Current().ip, tport, 2000);
                Callback_Connected(Client);
            }
            catch (Exception) {
                ReConnect();
            }
        }
        /// <summary>
        /// A null or unconnected client returns without further action. Otherwise the order
        /// matters: keep-alive is set up, the stream is taken, the registration packet is written
        /// and the first header read is started. Only then is the reconnect timer stopped and
        /// Connected raised.
        /// </summary>
        protected void Callback_Connected(TcpClient tcpclt) {
            try {
                if (tcpclt != null && tcpclt.Connected) {
                    //开启keepalive机制
                    tcpclt.Client.IOControl(IOControlCode.KeepAliveValues, GetKeepAliveData(), null);
                    tcpclt.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                    networkstream = tcpclt.GetStream();
                    var data = makeRegisterPushByte();

                    this.SendData(data);
                    // Starts the read chain; each completed body queues the next header read.
                    BeginReadHeader(NotificationService.PacketHeaderLength);

                    ReConnectTimer.Stop();
                    Connected?.Invoke();
                    return;
                }
            }
            catch (Exception) {
                //断开链接重新注册
                this.ReConnect();
            }
        }

        #region make push byte[]

        /// <summary>
        /// 生成订阅数据包
        /// </summary>
        /// <returns></returns>
        public byte[] makeRegisterPushByte() {
            // Packet layout: a header (PUSH_HEADER_FLAG plus 4-byte big-endian body length)
            // followed by a body ("BS", type RL, PushRegister JSON, "BE").
            var json = this.PushRegister.ToJson();
            var body = makePushBody(NotificationService.PUSH_BODY_TYPE_RL, json);
            var head = makePushHead(body.Length);
            return CombineBytes(head, body);
        }

        /// <summary>
        /// Same layout and RL type as registration, but carrying the logout JSON.
        /// </summary>
        public byte[] makeLogoutPushByte() {
            var json = this.PushRegister.GetLogoutJson();
            var body = makePushBody(NotificationService.PUSH_BODY_TYPE_RL, json);
            var head = makePushHead(body.Length);
            return CombineBytes(head, body);
        }

        /// <summary>
        /// Runs on a timer thread and writes directly to the stream.
        /// </summary>
        private void sendHeartBit(object sender, EventArgs e) {
            var bitdata = this.makeHeartBitPushByte();
            this.SendData(bitdata);
        }

        /// <summary>
        /// 生成心跳数据包
        /// </summary>
        /// <returns></returns>
        public byte[] makeHeartBitPushByte() {
            // A heartbeat is the registration JSON sent under the BT type.
            var json = this.PushRegister.ToJson();
            var body = makePushBody(NotificationService.PUSH_BODY_TYPE_BT, json);
            var head = makePushHead(body.Length);
            return CombineBytes(head, body);
        }
        /// <summary>
        /// 生成消息体
        /// </summary>
        /// <param name="type">报文类型(RL:订阅 RY:成功标志 |BS:报文开始BE：报文结束)</param>
        /// <param name="json">订阅参数，非必填</param>
        /// <returns></returns>
        private byte[] makePushBody(String type, string json) {
            // Strings are encoded with GBK. When json is null or empty, the body is just "BS", the
            // type and "BE".
            var start = WeldalioHelper.GbkEncoding.GetBytes("BS");
            var prot = WeldalioHelper.GbkEncoding.GetBytes(type);
            var end = WeldalioHelper.GbkEncoding.GetBytes("BE");
            if (!String.IsNullOrEmpty(json)) {
                var rl = WeldalioHelper.GbkEncoding.GetBytes(json);
                return CombineBytes(start, prot, rl, end);
            }
            return CombineBytes(start, prot, end);
        }
        /// <summary>
        /// 合并byte串
        /// </summary>
        /// <param name="many_bytes"></param>
        /// <returns></returns>
        private byte[] CombineBytes(params byte[][] many_bytes) {
            // Copies the arrays in order into one buffer. For parts of 2, 2 and 3 bytes the result
            // has 7 bytes, with the parts at offsets 0, 2 and 4.
            var retBytes = new byte[many_bytes.Sum((bytes) => bytes.Length)];
            var offset = 0;
            foreach (var bytes in many_bytes) {
                bytes.CopyTo(retBytes, offset);
                offset += bytes.Length;
            }
            return retBytes;
        }
        /// <summary>
        /// 生成包头，标志位 + 4字节消息体长度
        /// </summary>
        /// <param name="l">消息体的长度</param>
        /// <returns></returns>
        private byte[] makePushHead(int l) {
            // For a 300-byte body the length bytes are 00 00 01 2C, appended after the flag.
            var blen = this.intToBytes(l);
            var flag = WeldalioHelper.GbkEncoding.GetBytes(NotificationService.PUSH_HEADER_FLAG);
            return CombineBytes(flag, blen);
        }
        #endregion
        /// <summary>
        /// Reconnects at once to the given server, closing the current connection.
        /// </summary>
        public void SwitchServer(ServerInfo info) {
            _Server.SetCurrent(info);
            StartDoConnect();

        }

        public ServerInfo GetCurrentServer() {
            return _Server.Current();
        }

        public List<ServerInfo> GetServerInfos() {
            return _Server.GetServerInfos();
        }

        /// <summary>
        /// Reads asynchronously, and DealHeaderData receives the buffer as AsyncState. A null
        /// stream or an exception from BeginRead leads to ReConnect.
        /// </summary>
        public void BeginReadHeader(int length) {
            try {
                if (networkstream == null) {
                    ReConnect();
                    return;
                }

                var result_bytes = new byte[length];

                //从头部开始读取 数据
                networkstream.BeginRead(result_bytes, 0, length, DealHeaderData, result_bytes);
            }
            catch (Exception) {
                ReConnect();
            }
        }

        /// <summary>
        /// Reads the body synchronously on the caller's thread, in chunks of at most 81920 bytes,
        /// until exactly length bytes have arrived. For length 100000, the first read asks for up
        /// to 81920 bytes and, if all arrive, the second asks for the remaining 18080. A read of 0
        /// bytes means the peer closed, and it triggers ReConnect.
        /// </summary>
        public void BeginReadBody(int length) {
            try {
                //按实际收到的数据逐块累积，缓冲区随读取增长
                var result_bytes = new System.IO.MemoryStream();
                var chunk = new byte[Math.Min(length, 81920)];
                //一次读取未必能完全读到所需什么长度，所以这样必须一次次读 直到读取到本次期望长度后才完成本次读取
                var start = 0;
                //记录本次读取到的字符数 未必是期望的长度
                int readsize;
                do {
                    var mAvailable = Math.Min(length - start, chunk.Length);
                    readsize = networkstream.Read(chunk, 0, mAvailable);
                    if (readsize == 0) {
                        ReConnect();
                        return;
                    }
                    result_bytes.Write(chunk, 0, readsize);
                    start += readsize;
                    if (start == length) {
                        DealBodyData(result_bytes.ToArray());
                        return;
                    }
                } while (start <= length);

                // Logs the counts and throws so the catch reconnects.
                Logger.Error($"{ nameof(BeginReadBody) } Read Body Error LENGTH:{ length } READ_SIZE:{ readsize } BODY_LENGTH:{ start }", true);
                throw new Exception();
            }
            catch (Exception) {
                ReConnect();
            }
        }

        //本来是首先要调用AsyncCallback 委托委托后台切换线程 接收并处理数据，然后再读取，但此方法的调用导致processmessage方法逻辑下移，导致数据无法使用，目前暂时先不使用异步
        protected void DealData(IAsyncResult result) {
            var result_bytes = new List<byte> { };
            result_bytes.AddRange((byte[])result.AsyncState);
            Encoding.UTF8.GetString(result_bytes.ToArray(), 0, result_bytes.Count);
        }

        /// <summary>
        /// Completes the header read started by BeginReadHeader and picks the next step from the
        /// header.
        /// </summary>
        protected void DealHeaderData(IAsyncResult result) {
            int readsize;
            try {
                var buffer = (byte[])result.AsyncState;
                // EndRead may return fewer bytes than the header needs. The loop fills the rest
                // synchronously and stops early only if the stream returns 0.
                readsize = networkstream.EndRead(result);
                //包头可能分多次到达，读满期望长度
                while (readsize > 0 && readsize < buffer.Length) {
                    var n = networkstream.Read(buffer, readsize, buffer.Length - readsize);
                    if (n == 0) {
                        break;
                    }
                    readsize += n;
                }
            }
            catch (Exception) {
                ReConnect();
                return;
            }
            // Anything other than a complete header of exactly PacketHeaderLength bytes, including
            // an early end of stream, is treated as a broken connection.
            var result_bytes = new List<byte>();
            result_bytes.AddRange((byte[])result.AsyncState);

            //没有结果 或者未能读取到期望的长度 认为链接有了错误
            if (!result.IsCompleted
                || readsize != NotificationService.PacketHeaderLength
                || result_bytes.Count != NotificationService.PacketHeaderLength) {
                ReConnect();
                return;
            }
            //包头分为两部分：标志位 + 消息体长度
            var headFlag = new List<byte>();
            var headSize = new List<byte>();
            var i = 0;
            // The first PacketFlagLength bytes are the flag; the rest, up to PacketHeaderLength,
            // are the body length.
            foreach (var item in result_bytes) {
                if (i < NotificationService.PacketFlagLength) {
                    headFlag.Add(item);
                }
                else if (i < NotificationService.PacketHeaderLength) {
                    headSize.Add(item);
                }
                i++;
            }

            //包头信息不匹配
            if (Encoding.UTF8.GetString(headFlag.ToArray(), 0, headFlag.Count)
                != NotificationService.PUSH_HEADER_FLAG) {
                // A wrong flag discards these bytes and reads the next header from the current
                // stream position.
                BeginReadHeader(NotificationService.PacketHeaderLength);
                return;
            }

            // Big-endian, as written by intToBytes; a length with the top bit set comes out
            // negative and leads to a fresh header read.
            var bodylength = bytesToInt(headSize.ToArray());
            if (bodylength > 0) {
                BeginReadBody(bodylength);
            }
            else if (bodylength == 0) {
                // A zero-length body is treated as a broken connection.
                ReConnect();
            }
            else {
                //长度异常
                BeginReadHeader(NotificationService.PacketHeaderLength);
            }
        }

        private void RegistSucceed() {
            Logger.Prompt("消息推送服务注册成功.", true);
        }

        /// <summary>
        /// Expects "BS", a 2-character type, a payload and "BE"; bodies shorter than 6 bytes are
        /// skipped. A wrong start or end tag is only logged, and the body is still dispatched by
        /// its type.
        /// </summary>
        private void DealBodyData(byte[] bodydata) {
            try {
                if (bodydata.Length < 6) {
                    //消息体内容有问题，直接读取下一个消息
                    BeginReadHeader(NotificationService.PacketHeaderLength);
                    return;
                }
                string bodystart = Encoding.UTF8.GetString(bodydata, 0, 2);
                string bodyend = Encoding.UTF8.GetString(bodydata, bodydata.Length - 2, 2);
                if (bodystart != NotificationService.PUSH_BODY_START || bodyend != NotificationService.PUSH_BODY_END) {
                    //消息体格式有问题，记录警告
                    Logger.Warning("Push tag error", true);
                }
                // Bytes 2 and 3 hold the type.
                var bodytype = Encoding.UTF8.GetString(bodydata, 2, 2);
                //服务器端回复消息 成功订阅服务
                if (bodytype == NotificationService.PUSH_BODY_TYPE_RY) {
                    // A confirmed registration also starts the heartbeat timer, so heartbeats
                    // begin only after the server replies.
                    RegistSucceed();
                    ActivationHeartBit();
                }
                // 服务器端返回的 心跳报文
                else if (bodytype == NotificationService.PUSH_BODY_TYPE_BT) {
                    //服务器的反馈，一次心跳
                    ActivationHeartBit();
                }
                else {
                    // Receivers get the whole body, tags and type included.
                    BodyReplay?.Invoke(this, new ReplyEventArgs() { data = bodydata });
                }
                // The next header read is queued in every case, including after an exception, so
                // the chain keeps running.
                BeginReadHeader(NotificationService.PacketHeaderLength);
            }
            catch (Exception ex) {
                Logger.Error("DealBodyData Error: " + ex.ToString(), true);
                BeginReadHeader(NotificationService.PacketHeaderLength);
            }

        }

        //激活心跳包，如果已经在激活状态，就重启计时器
        private void ActivationHeartBit() {
            // Stop then Start resets the interval, so the next heartbeat is sent a full 20 seconds
            // after this call.
            if (HeartBitTimer.Enabled) {
                HeartBitTimer.Stop();
            }
            HeartBitTimer.Start();

        }

        /// <summary>
        /// Writes synchronously. A null stream or a failed write triggers ReConnect instead of
        /// throwing to the caller.
        /// </summary>
        public void SendData(byte[] data) {
            try {
                if (networkstream == null) {
                    ReConnect();
                    return;
                }
                networkstream.Write(data, 0, data.Length);
            }
            catch (Exception) {
                ReConnect();
            }
        }
        /// <summary>
        /// Both are set to null so later reads and writes see no connection.
        /// </summary>
        public void Close() {
            //清理网络连接并初始化

            if (networkstream != null) {
                networkstream.Close();
                networkstream = null;
            }
            if (Client != null) {
                Client.Close();
                Client = null;
            }
        }

        /// <summary>
        /// Reconnecting and both timers are turned off first, so a failed logout write, or the
        /// Close that follows, does not start a new connection.
        /// </summary>
        public void Logout() {
            NeedReconnect = false;
            ReConnectTimer.Enabled = false;
            HeartBitTimer.Enabled = false;
            var data = makeLogoutPushByte();
            this.SendData(data);
            Close();
        }

        #region ByteToInt
        /// <summary>
        /// Big-endian: the most significant byte comes first.
        /// </summary>
        public byte[] intToBytes(int value) {
            var src = new byte[4];
            src[0] = (byte)((value >> 24) & 0xFF);
            src[1] = (byte)((value >> 16) & 0xFF);
            src[2] = (byte)((value >> 8) & 0xFF);
            src[3] = (byte)(value & 0xFF);
            return src;
        }

        /// <summary>
        /// Reverses intToBytes. It needs at least 4 bytes and reads only the first four.
        /// </summary>
        public int bytesToInt(byte[] src) {
            int value;
            value = (int)(((src[3] & 0xFF))
                    | ((src[2] & 0xFF) << 8)
                    | ((src[1] & 0xFF) << 16)
                    | ((src[0] & 0xFF) << 24));
            return value;
        }
        #endregion
    }
}
