/*
 * Contract for a source that raises OnPush with raw bytes.
 */
namespace ZenveFen.NET.SDK
{
    interface IQuotationSubscription
    {
        event PushEvent OnPush;
        public delegate void PushEvent(byte[] buf);
    }
}
