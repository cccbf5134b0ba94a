using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Text;
using CefSharp;
using CefSharp.Callback;
using Xunit;

namespace Weldalio.Tests.OutsideLibraries
{
    /// <summary>
    /// Pages served by the host through a custom scheme (CustomSchemeHandler): the request and its
    /// posted body go to the host callback, and its reply is streamed back in chunks.
    /// </summary>
    public class WebIntegrationTests
    {
        private static readonly Assembly Sdk = typeof(Weldalio.Sdk.WebIntegration.WebBrowserName).Assembly;

        private sealed class Request : IRequest, IPostData
        {
            public string Url { get; set; }
            public string Method => "POST";
            public TransitionType TransitionType => default;
            public ResourceType ResourceType => default;
            public UrlRequestFlags Flags => default;
            public IPostData PostData => Elements.Count > 0 ? this : null;
            public IList<IPostDataElement> Elements { get; } = new List<IPostDataElement>();
            public string GetHeaderByName(string name) => null;
        }

        private sealed class Body : IPostDataElement
        {
            public byte[] Bytes { get; set; }
        }

        private sealed class Callbacks : ICallback, IResourceReadCallback
        {
            public string Calls = "";
            public void Continue() => Calls += "continue;";
            public void Cancel() => Calls += "cancel;";
            public void Continue(int bytesRead) => Calls += "read " + bytesRead + ";";
        }

        private sealed class Response : IResponse
        {
            public int StatusCode { get; set; }
            public string StatusText { get; set; }
            public string MimeType { get; set; }
            public string Charset { get; set; }
            public CefErrorCode ErrorCode { get; set; }
            public NameValueCollection Headers { get; set; } = new NameValueCollection();
        }

        private static object Invoke(object target, string name, object[] args)
            => target.GetType().GetMethod(name).Invoke(target, args);

        [Fact]
        public void HostCallbackServesThePostedRequest()
        {
            string seen = null;
            Func<string, int, string, string> host = (url, browser, post) => { seen = url + "|" + browser + "|" + post; return "<p>行情</p>"; };
            object handler = Activator.CreateInstance(Sdk.GetType("Weldalio.Sdk.WebIntegration.CustomSchemeHandler"), host, 7);
            var request = new Request { Url = "weldalio://quote/page" };
            request.Elements.Add(new Body { Bytes = Encoding.UTF8.GetBytes("code=600000") });
            var callbacks = new Callbacks();

            var open = new object[] { request, false, callbacks };
            Assert.True((bool)Invoke(handler, "Open", open));
            Assert.True((bool)open[1]);
            Assert.Equal("weldalio://quote/page|7|code=600000", seen);

            var response = new Response();
            var headers = new object[] { response, 0L, "x" };
            Invoke(handler, "GetResponseHeaders", headers);
            int length = Encoding.UTF8.GetByteCount("<p>行情</p>");
            Assert.Equal((200, "text/html", (long)length, (string)null), (response.StatusCode, response.MimeType, (long)headers[1], (string)headers[2]));
            Assert.Equal("*", response.Headers["Access-Control-Allow-Origin"]);

            var page = new MemoryStream(new byte[5]);
            var read = new object[] { page, 0, callbacks };
            Assert.True((bool)Invoke(handler, "Read", read));
            Assert.Equal(5, (int)read[1]);
            var rest = new MemoryStream(new byte[64]);
            read = new object[] { rest, 0, callbacks };
            Assert.True((bool)Invoke(handler, "Read", read));
            Assert.Equal(length - 5, (int)read[1]);
            Assert.False((bool)Invoke(handler, "Read", new object[] { new MemoryStream(new byte[64]), 0, callbacks }));
            Assert.Equal("continue;read 5;read " + (length - 5) + ";", callbacks.Calls);
        }

        [Fact]
        public void RequestWithoutPostDataAndAShortReplyIsNotHandled()
        {
            Func<string, int, string, string> host = (url, browser, post) => post.Length == 0 ? "x" : "";
            object handler = Activator.CreateInstance(Sdk.GetType("Weldalio.Sdk.WebIntegration.CustomSchemeHandler"), host, 1);
            var callbacks = new Callbacks();

            Assert.False((bool)Invoke(handler, "Open", new object[] { new Request { Url = "weldalio://x" }, false, callbacks }));
            Assert.Equal("cancel;", callbacks.Calls);
        }
    }
}
