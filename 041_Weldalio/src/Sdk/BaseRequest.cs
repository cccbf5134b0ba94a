/*
 * Abstract transport for one request: it keeps the reply and fail callbacks given at construction,
 * which subclasses invoke when a send started by SendAsync completes or fails.
 */
using System.Threading;

namespace Weldalio.Sdk
{
    public abstract class BaseRequest
    {
        public InternalReplyHandler ReplyHandler;
        public InternalFailHandler FailHandler;

        protected abstract void DetachHandler();
        public abstract void SendAsync(CancellationToken cancel_token);
        public abstract void Cancel();

        public BaseRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            this.ReplyHandler = reply_handler;
            this.FailHandler = fail_handler;
        }
    }
}
