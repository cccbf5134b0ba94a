/*
 * Runs a loopback HTTP proxy that carries each accepted client connection through a SOCKS5 tunnel,
 * and exposes it as an IWebProxy so HTTP clients send every destination to that local endpoint.
 * The constructor binds and listens. AcceptingCallBack queues the next accept before serving the
 * current connection. For each connection it parses the request header, opens a tunnel through
 * Socks5Proxy, answers CONNECT itself or forwards the plain request, and then relays data both
 * ways. Failures are turned into ProxyException and handled by DealWithException, and
 * StopInternalProxy closes the listener and sets the Stopped flag that later callbacks check.
 */
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;

namespace Weldalio.Core.Proxy
{
    public class Socks5WebProxy : IWebProxy
    {
        /// <summary>
        /// Always what GetProxy returns; it points at the local listener, not at the SOCKS5 server.
        /// </summary>
        private Uri LocalTranferUri;
        Socket ProxyClient;
        ProxyProvider ProxyManager;
        Socks5Proxy socks5;
        CancellationToken token;
        int Stopped;
        public bool IsTransient { get; set; }
        public ICredentials Credentials { get; set; }
        public Uri GetProxy(Uri destination)
        {
            return LocalTranferUri;
        }
        public bool IsBypassed(Uri host)
        {
            return false;
        }

        /// <summary>
        /// Hosts matching this pattern are resolved locally for plain HTTP requests before the
        /// request is forwarded.
        /// </summary>
        Regex regex = new Regex(NetworkManager.Current.Socks5HttpForceResolveDomainRegex);
        
        ConcurrentDictionary<Host, Socket> SocketCached = new ConcurrentDictionary<Host, Socket>();

        public Socks5WebProxy(ProxyProvider proxyManager, int proxyClientPort = 0, CancellationToken token = default)
        {
            // Port 0 asks the operating system for a free port; anything outside 0 to 65535 is
            // rejected.
            if (proxyClientPort < 0 || proxyClientPort > 0xffff)
                throw new ArgumentOutOfRangeException("proxyClientPort");
            
            this.token = token;
            this.ProxyManager = proxyManager;
            socks5 = new Socks5Proxy(ProxyManager);

            ProxyClient = new Socket(SocketType.Stream, ProtocolType.Tcp);
            ProxyClient.Bind(new IPEndPoint(IPAddress.Loopback, proxyClientPort));
            
            if (proxyClientPort == 0)
            {
                proxyClientPort = ((IPEndPoint)ProxyClient.LocalEndPoint).Port;
            }
            LocalTranferUri = new Uri("http://127.0.0.1:" + proxyClientPort);
            ProxyClient.Listen(8);
            ProxyClient.BeginAccept(new AsyncCallback(AcceptingCallBack), default);
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
        }


        public void AcceptingCallBack(IAsyncResult ar)
        {
            // Callbacks still pending when the listener closes return here once Stopped is set.
            if (Stopped == 1)
            {
                return;
            }

            Socket ProxyBrowser = null;
            try
            {
                // If EndAccept fails there is no client to serve, but the listener is still
                // re-armed below.
                ProxyBrowser = ProxyClient.EndAccept(ar);
            }
            catch (Exception)
            {

            }

            try
            {
                // Re-arming before serving lets other clients connect while this one is relayed;
                // if it fails the proxy is stopped, yet the connection already accepted is still
                // handled.
                ProxyClient.BeginAccept(new AsyncCallback(AcceptingCallBack), default);
            }
            catch (Exception)
            {
                StopInternalProxy();
            }

            if (ProxyBrowser != null)
            {
                Socket RemoteProxy = null;
                HttpRequestPack message = null;
                try
                {
                    message = GetClientMessage(ProxyBrowser);
                    // CONNECT asks for a raw tunnel, so the target comes from the request URL
                    // instead of the Host header.
                    bool isHttpsRequest = message.Method.ToUpper() == "CONNECT";
                    Host host = isHttpsRequest ?  HttpContentResolve.ResolveHttpsHost(message.Url.ToString()):HttpContentResolve.ResolveHost(message.Headers["host"]);
                    
                    using CancellationTokenSource CancellationTokenSource = new CancellationTokenSource();
                    CancellationTokenSource.CancelAfter(NetworkManager.Current.HttpSocketExpire);
                    // A caller token replaces the timeout: the HttpSocketExpire limit applies only
                    // when no token was given.
                    CancellationToken tokenComb = token == default(CancellationToken) ? CancellationTokenSource.Token : token;
                    // The registration below closes this tunnel socket when the token fires; both
                    // using declarations are released when the try block ends.
                    RemoteProxy = socks5.TcpTunnel(host,null,0,tokenComb);
               
                    using CancellationTokenRegistration registration = tokenComb.Register(() => { 
                        RemoteProxy.Close(); 
                    });
                
                    if (isHttpsRequest)
                    {
                        // For CONNECT the proxy answers the client itself, echoing its HTTP
                        // version with a 200 status, and sends nothing upstream before relaying.
                        string replyBody = "" + message.HttpVersion + " 200 Connection Established\r\nProxy-Agent: WELDALIO\r\n\r\n";
                        ProxyBrowser.Send(Encoding.UTF8.GetBytes(replyBody));
                    }
                    else
                    {
                        // The Host header becomes ip:port from the first DNS address; when lookup
                        // returns no address the original header is kept.
                        if (regex.IsMatch(host.HostName))
                        {
                            var ip = Dns.GetHostAddresses(host.HostName).FirstOrDefault();
                            if (ip != null)
                            {
                                var newUrl = new IPEndPoint(ip, host.Port);
                                message.Headers["Host"] = newUrl.ToString();
                            }
                        }
                        // The parsed header is re-serialized and sent first, followed by any extra
                        // bytes held in OverRead.
                        RemoteProxy.Send(message.GetHeaderRawBytes());
                        if (message.OverRead != null && message.OverRead.Length != 0)
                        {
                            RemoteProxy.Send(message.OverRead);
                        }
                    }

                    SocketRelay.RelayBiDirectionally(RemoteProxy, ProxyBrowser);
                }
                catch (ProxyException proxyException)
                {
                    DealWithException(ProxyBrowser, RemoteProxy, message, proxyException);
                }
                catch (SocketException socketException)
                {
                     DealWithException(ProxyBrowser, RemoteProxy, message, new ProxyException(ProxyExceptionType.SocketError, socketException.SocketErrorCode.ToString(), socketException));
                }
                catch (Exception exception)
                {
                    DealWithException(ProxyBrowser, RemoteProxy, message, new ProxyException(ProxyExceptionType.Unknow,ProxyExceptionType.Unknow.ToString(), exception));
                }
            }
        }

        // local internal proxy deal with exception
        private void DealWithException(Socket listening, Socket proxy, HttpRequestPack header,ProxyException exception)
        {
            try
            {
                // A status line goes back only while the client is connected and its header was
                // parsed, because the HTTP version comes from that header.
                if (listening.Connected && header != null)
                {
                    var message = header.HttpVersion + " " + exception.Message;
                    listening.Send(Encoding.UTF8.GetBytes(message));
                }
                // Subscribers are notified before both sockets are disposed.
                OnException?.Invoke(exception);
                listening.TryDispose();
                if (proxy != null)
                {
                    proxy.TryDispose();
                }
            }
            catch(Exception ex)
            {
                // If reporting fails, the connection state is logged and both sockets are still
                // disposed.
                Logger.Error(($"【Socks5WebProxy】连接状态：{listening.Connected}，{ex.Message}"), true);
                listening.TryDispose();
                proxy?.TryDispose();
            }
        }
        private event ExceptionHandler OnException;

        private HttpRequestPack GetClientMessage(Socket proxyClientSocket)
        {
            HttpRequestPack resultRequestPack = null;
            try
            {
                resultRequestPack = HttpContentResolve.ResolveHttpRequestHeader(proxyClientSocket);
            }
            catch (Exception exception)
            {
                // ProxyExceptions pass through unchanged; any other parse failure becomes a
                // BadRequest, so callers handle one exception type.
                if (exception is ProxyException)
                {
                    throw exception;
                }
                else
                {
                    throw new ProxyException(ProxyExceptionType.BadRequest,ProxyExceptionType.BadRequest.ToString(), exception);
                }
            }
            return resultRequestPack;
        }
        
        /// <summary>
        /// Rebuilds the URI from the bound port and queues another accept on the existing listener,
        /// on top of the one the constructor already queued.
        /// </summary>
        public void InitClient()
        {
            var client = ProxyClient;
            int localPort = ((IPEndPoint)client.LocalEndPoint).Port;
            LocalTranferUri = new Uri("http://127.0.0.1:" + localPort);
            client.BeginAccept(new AsyncCallback(AcceptingCallBack), default);
        }

        public void StopInternalProxy()
        {
            // The flag makes a second call, including the one from the finalizer, do nothing.
            if (Stopped == 1)
            {
                return;
            }
            
            ProxyClient?.Close();
            Stopped = 1;
        }
        ~Socks5WebProxy()
        {
            StopInternalProxy();
        }
    }
}
