using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Weldalio.Tests.Services
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 and a free port: it records each request and answers it with
    /// <see cref="Reply"/>, so the code under test talks to a real socket instead of a remote server.
    /// </summary>
    internal sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public LocalHttpServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>Base address, ending in '/'.</summary>
        public string Url { get; }

        /// <summary>Status code and body (sent as UTF-8) for a request.</summary>
        public Func<Received, (int Status, string Body)> Reply { get; set; } = r => (200, "{}");

        /// <summary>When set, the response body's bytes (for binary answers); Reply still gives the status.</summary>
        public Func<Received, byte[]> BinaryBody { get; set; }

        public ConcurrentQueue<Received> Requests { get; } = new ConcurrentQueue<Received>();

        /// <summary>Headers added to every response (such as Set-Cookie).</summary>
        public NameValueCollection ResponseHeaders { get; } = new NameValueCollection();

        public Received Last
        {
            get
            {
                Received last = null;
                foreach (var r in Requests) last = r;
                return last;
            }
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                int status;
                string text;
                byte[] raw = null;
                try
                {
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    var received = new Received
                    {
                        Method = context.Request.HttpMethod,
                        Path = context.Request.Url.AbsolutePath,
                        Query = HttpUtility.ParseQueryString(context.Request.Url.Query),
                        Headers = context.Request.Headers,
                        BodyBytes = body.ToArray(),
                    };
                    Requests.Enqueue(received);
                    (status, text) = Reply(received);
                    raw = BinaryBody?.Invoke(received);
                }
                catch (Exception ex)
                {
                    (status, text) = (599, ex.ToString());
                }
                var bytes = raw ?? Encoding.UTF8.GetBytes(text ?? string.Empty);
                context.Response.StatusCode = status;
                context.Response.Headers.Add(ResponseHeaders);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            if (_listener.IsListening) _listener.Close();
        }

        internal sealed class Received
        {
            public string Method { get; set; }
            public string Path { get; set; }
            public NameValueCollection Query { get; set; }
            public NameValueCollection Headers { get; set; }
            public byte[] BodyBytes { get; set; }

            /// <summary>The body read as an url-encoded form in the given encoding (UTF-8 if none).</summary>
            public NameValueCollection Form(Encoding encoding = null)
                => HttpUtility.ParseQueryString((encoding ?? Encoding.UTF8).GetString(BodyBytes), encoding ?? Encoding.UTF8);
        }
    }
}
