using System;
using System.Net.Http;
using System.Threading;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A GET of one URL (an http_RequestArgs request): the page's text is the reply, an HTTP
    /// error status or a network error the failure. The client for the URL's host is shared
    /// through HttpClinetCore.
    /// </summary>
    internal class HttpRequest : BaseRequest
    {
        private readonly Uri _url;
        private CancellationTokenSource _cancel;

        public HttpRequest(string url, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _url = new Uri(url);
        }

        protected override void DetachHandler()
        {
            ReplyHandler = null;
            FailHandler = null;
        }

        public override async void SendAsync(CancellationToken cancel_token)
        {
            _cancel = CancellationTokenSource.CreateLinkedTokenSource(cancel_token);
            var token = _cancel.Token;
            string text;
            try
            {
                var client = HttpClinetCore.getInstance().MakeClient(new Uri(_url.GetLeftPart(UriPartial.Authority)));
                using (var response = await client.GetAsync(_url, token).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Fail(string.Format("{0} {1}: {2}", (int)response.StatusCode, response.ReasonPhrase, _url));
                        return;
                    }
                    text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                {
                    Fail(ex.Message);
                }
                return;
            }
            if (!token.IsCancellationRequested)
            {
                ReplyHandler?.Invoke(new Quotes.http_ReplyData(text));
            }
        }

        private void Fail(string message)
        {
            FailHandler?.Invoke(new FailData(message));
        }

        public override void Cancel()
        {
            DetachHandler();
            _cancel?.Cancel();
        }
    }
}
