/*
 * Carries the debug flag and the four host callbacks that BlazerService.Initialize fills in and
 * passes to Blazer.Instance.Initialize in one call.
 */
namespace ZenveFen.NET.SDK
{
    internal struct BlazerInitArgs
    {
        public bool IsDebug { get; set; }

        public Blazer.LibraryRequestToHost LibraryRequestToHost { get; set; }

        public Blazer.QuotationSubscriptionFunc QuotationSubscriptionFunc { get; set; }

        public Blazer.QuotationCancelSubscriptionFunc QuotationCancelSubscriptionFunc { get; set; }

        public Blazer.NotifyToCEFFunc NotifyToCEFFunc { get; set; }
    }
}
