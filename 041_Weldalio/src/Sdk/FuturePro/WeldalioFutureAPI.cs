using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Weldalio.Sdk.FuturePro
{
    public class WeldalioFutureAPI
    {
        private UdpClient udpClient;
        private Thread recevieThread;
        private IPEndPoint CacheIP;
        public IPEndPoint _ipEndPoint = null;
        /// <summary>
        /// Raised on the receive thread, so handlers that touch WPF objects must marshal to the
        /// dispatcher.
        /// </summary>
        public event DelegateReceiveFlightMsg OnReceiveFlightMsg;

        public int QuoteClinetPort = 11000;
        /// <summary>
        /// Used both as the first port tried for binding and as the default send port.
        /// </summary>
        public int DefautlPort = 11000;

        private static WeldalioFutureAPI _instance = null;
        private static object objlock = new object();

        /// <summary>
        /// The first access binds the socket and starts the thread. The lock keeps concurrent first
        /// calls from creating two instances.
        /// </summary>
        public static WeldalioFutureAPI Provider
        {
            get
            {
                lock (objlock)
                {
                    if (_instance == null)
                    {
                        _instance = new WeldalioFutureAPI();
                    }
                }
                return _instance;
            }
        }

        public WeldalioFutureAPI()
        {
            InitUdpClient();
        }

        private void InitUdpClient()
        {
            QuoteClinetPort = GetPortNoUse(DefautlPort);
            udpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, QuoteClinetPort));//端口收到端口指定的情况需要传QuoteClinetPort

            //忽略ICMP异常
            const uint IOC_IN = 0x80000000;
            const uint IOC_VENDOR = 0x18000000;
            // Without this, on Windows a send to a loopback port with no listener makes the next
            // Receive throw a connection-reset SocketException.
            uint SIO_UDP_CONNRESET = IOC_IN | IOC_VENDOR | 12;
            udpClient.Client.IOControl((int)SIO_UDP_CONNRESET, new Byte[] { Convert.ToByte(false) }, null);

            recevieThread = new Thread(new ThreadStart(ReceiveMsg));
            // Background thread, so it does not keep the process alive.
            recevieThread.IsBackground = true;
            recevieThread.Start();
        }

        private void ReceiveMsg()
        {
            while (true)
            {
                try
                {
                    // Blocks until a datagram arrives and writes the sender's endpoint into
                    // CacheIP.
                    Byte[] buffer = udpClient.Receive(ref CacheIP);
                    // Datagrams from non-loopback senders, or sent by this client to itself, are ignored.
                    if (CacheIP == null || !IPAddress.IsLoopback(CacheIP.Address) || CacheIP.Port == QuoteClinetPort)
                        continue;
                    string str = Encoding.UTF8.GetString(buffer);
                    // "5||abc" gives type 5 and payload "abc". Text after a second "||" is
                    // discarded, and text without "||" is ignored.
                    string[] strs = Regex.Split(str, @"\|\|", RegexOptions.None);//以||分隔
                    if (strs.Length > 1)
                    {
                        // Later sends go to whichever local port replied last, for example 52000.
                        // This update happens before the type is parsed, so it applies even when
                        // parsing throws.
                        RemoteipEndPoint.Port = CacheIP.Port;
                        MsgType msgType = (MsgType)Convert.ToInt32(strs[0]);
                        Debugger.Log(0, "", $"future 行情收到:{str}");
                        string msg = strs[1];

                        // isNeedBroadcast accepts every message, so all parsed messages reach
                        // subscribers.
                        if (isNeedBroadcast(msgType, msg))
                            OnReceiveFlightMsg?.Invoke(msgType, msg);
                    }
                }
                catch (Exception e)
                {
                    // Errors, for example when a message type is not a number, are logged and
                    // receiving continues.
                    Debugger.Log(0, "", $"future 行情接收异常:{e.Message}");
                }
            }
        }

        /// <summary>
        /// 远程端点信息,默认端口拼接
        /// </summary>
        public IPEndPoint RemoteipEndPoint
        {
            // Outside code can set the target but cannot read it.
            private get
            {
                if (_ipEndPoint == null)
                {
                    _ipEndPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), DefautlPort);//127.0.0.1表示本机IP地址
                }
                return _ipEndPoint;
            }
            set
            {
                _ipEndPoint = value;
            }
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public int SendAsync(MsgType msgType,string msg)
        {
            //组装发送数据包
            string message = ((int)msgType).ToString() + "||" + msg;
            // Type 3 with payload "X" is sent as the UTF-8 bytes of "3||X". The send is not
            // awaited, and 0 is returned every time.
            Byte[] buffer = Encoding.UTF8.GetBytes(message);

            Debugger.Log(0, "", $"future 行情发送:{message}");
            //发送端点
            udpClient.SendAsync(buffer, buffer.Length, RemoteipEndPoint);
            return 0;
        }

        #region 获取可用端口
        /// <summary>
        /// Takes one snapshot of TCP and UDP listeners, then steps up from BeginPort. For example,
        /// if 11000 and 11001 are listed, it returns 11002. If every port below 60000 is listed, it
        /// returns 60000 without checking it.
        /// </summary>
        private int GetPortNoUse(int BeginPort)
        {
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] ipsTCP = ipGlobalProperties.GetActiveTcpListeners();//获取所有tcp端口
            IPEndPoint[] ipsUDP = ipGlobalProperties.GetActiveUdpListeners();//获取所有UDP端口
            IPEndPoint[] ipsEnd = ipsTCP.Concat(ipsUDP).ToArray();
            while (BeginPort < 60000)
            {
                bool IsUsered = false;
                foreach (IPEndPoint ipEndPoint in ipsEnd)
                {
                    if (ipEndPoint.Port == BeginPort)
                    {
                        IsUsered = true;
                        BeginPort += 1;//添加一个端口
                        break;
                    }
                }
                if (IsUsered == false)
                    return BeginPort;
            }
            return BeginPort;
        }
        #endregion

        /// <summary>
        /// Returns true for every message type and payload.
        /// </summary>
        private bool isNeedBroadcast(MsgType msgType,string message)
        {
            return true;
        }
    }
}
