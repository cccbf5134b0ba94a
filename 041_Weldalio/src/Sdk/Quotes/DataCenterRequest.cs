using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// A request of the old SDK sent through the running DataCenter: the reply is made of the response once
    /// it comes; a call that throws, or a response the request finds bad, is the failure; a cancelled request
    /// answers neither.
    /// </summary>
    internal abstract class DataCenterRequest<TResponse> : BaseRequest
    {
        private CancellationTokenSource _cancel;

        protected DataCenterRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
        }

        /// <summary>Asks the DataCenter.</summary>
        protected abstract Task<TResponse> Fetch();

        /// <summary>The reply data of the response.</summary>
        protected abstract ReplyData MakeReply(TResponse response);

        /// <summary>Why the response is a failure; null when it is a reply.</summary>
        protected virtual string Failure(TResponse response)
        {
            return null;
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
            TResponse response;
            try
            {
                response = await Fetch();
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                {
                    FailHandler?.Invoke(new FailData(ex.Message));
                }
                return;
            }
            if (token.IsCancellationRequested)
            {
                return;
            }
            string failure = Failure(response);
            if (failure != null)
            {
                FailHandler?.Invoke(new FailData(failure));
                return;
            }
            ReplyHandler?.Invoke(MakeReply(response));
        }

        public override void Cancel()
        {
            DetachHandler();
            _cancel?.Cancel();
        }
    }
}
