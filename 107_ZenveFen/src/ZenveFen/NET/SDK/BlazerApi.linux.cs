/*
 * Declares P/Invoke bindings to the Linux build of the native blazer library, loaded by the
 * relative path in BlazerLibraryPath. The bindings send requests with a result callback,
 * initialize with a notification callback, register quotation callbacks and push quotation
 * buffers.
 */
using System.Runtime.InteropServices;
using Cef;
using Quotation;

namespace ZenveFen.NET.SDK
{
    public static class BlazerApiLinux
    {
        public const string BlazerTransactionPath = "../transaction/";
        public const string BlazerLibraryPath = "../transaction/lib/blazer_library.so";
        /// <summary>
        /// The managed name cef_request binds to the native blazer_request export. The array goes
        /// across as a pointer to its first element, so len must carry its byte count.
        /// </summary>
        [DllImport(BlazerLibraryPath, EntryPoint = "blazer_request")] internal static extern void cef_request([MarshalAs(UnmanagedType.LPArray)] byte[] str, uint len, BlazerApi.RequestCallback callback);
        [DllImport(BlazerLibraryPath, EntryPoint = "blazer_initialize")] internal static extern void initialize(int startMode, BlazerApi.NotificationCallback notificationCallback);
        [DllImport(BlazerLibraryPath, EntryPoint = "blazer_inject_quotation")] internal static extern void inject_quotation(BlazerApi.QuotationRequestToHost requestToHost, BlazerApi.QuotationSubscription subscription, BlazerApi.QuotationCancelSubscription cancelSubscription);
        [DllImport(BlazerLibraryPath, EntryPoint = "blazer_push_quotation")] internal static extern void push_quotation(int type, uint num, [MarshalAs(UnmanagedType.LPArray)] byte[] buf, uint len);
    }
}
