/*
 * Describes a request's parameters and builds the BaseRequest that carries it out, wiring in the
 * reply and fail callbacks.
 */
namespace Weldalio.Sdk
{
    public delegate void InternalReplyHandler(ReplyData data);
    public delegate void InternalFailHandler(FailData data);

    public abstract class RequestArgs : IVerifyable
    {
        public abstract bool IsBad { get; }

        internal abstract BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler);
    }
}
