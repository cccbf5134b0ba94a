/*
 * Declares the Windows bindings to the same four native exports with the same signatures, loaded
 * from a .dll path written with backslashes.
 */
using System.Runtime.InteropServices;
using Cef;
using Quotation;

namespace ZenveFen.NET.SDK
{
    public static class BlazerApiWin
    {
        public const string BlazerTransactionPath = @"..\transaction\";
        public const string BlazerLibraryPath = @"..\transaction\lib\blazer_library.dll";
        [DllImport(BlazerLibraryPath, EntryPoint = "blazer_request")] internal static extern void cef_request([MarshalAs(UnmanagedType.LPArray)] byte[] str, uint len, BlazerApi.RequestCallback callback);
        [DllImport(BlazerLibraryPath, EntryPoint = "blazer_initialize")] internal static extern void initialize(int startMode, BlazerApi.NotificationCallback notificationCallback);
        /// <summary>
        /// The three delegates reach native code as function pointers, so callers must keep the
        /// delegate objects referenced for as long as native code may call them.
        /// </summary>
        [DllImport(BlazerLibraryPath, EntryPoint = "blazer_inject_quotation")] internal static extern void inject_quotation(BlazerApi.QuotationRequestToHost requestToHost, BlazerApi.QuotationSubscription subscription, BlazerApi.QuotationCancelSubscription cancelSubscription);
        [DllImport(BlazerLibraryPath, EntryPoint = "blazer_push_quotation")] internal static extern void push_quotation(int type, uint num, [MarshalAs(UnmanagedType.LPArray)] byte[] buf, uint len);
    }
}
