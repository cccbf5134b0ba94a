/*
 * Chooses the Windows or Linux native binding at run time through IsWin and exposes one call for
 * each library entry point. It also declares the Cdecl delegate types that the library calls back
 * through. initialize hands over the three quotation callbacks before it calls the library's own
 * initialize with the debug flag and the notification callback.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenveFen.NET.SDK
{
    public static class BlazerApi
    {
        public static bool IsWin { get; set; } = true;

        /// <summary>
        /// Both variants point at the same relative location and differ only in path separator and
        /// file extension.
        /// </summary>
        public static string BlazerLibraryPath
        {
            get
            {
                if (IsWin)
                    return "..\\transaction\\lib\\blazer_library.dll";
                else
                    return @"../transaction/lib/blazer_library.so";
            }
        }

        /// <summary>
        /// Cdecl matches the calling convention the native library uses when it invokes these
        /// function pointers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void QuotationRequestToHost(UInt32 num, IntPtr data, UInt32 len);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate UInt64 QuotationSubscription(IntPtr data, UInt32 len);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void QuotationCancelSubscription(UInt32 len);

        /// <summary>
        /// A positive result signals an error described by message; otherwise data and len hold the
        /// reply.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void RequestCallback(int result, IntPtr message, UInt32 message_len, IntPtr data, UInt32 len);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void NotificationCallback(IntPtr data, UInt32 len);


        internal static void cef_request([MarshalAs(UnmanagedType.LPArray)] byte[] str, UInt32 len, RequestCallback callback)
        {

            if (IsWin)
            {
                BlazerApiWin.cef_request(str, len, callback);
            }
            else
            {
                BlazerApiLinux.cef_request(str, len, callback);
            }


        }

        internal static void initialize(bool debug, QuotationRequestToHost requestToHost,
            QuotationSubscription subscription,
            QuotationCancelSubscription cancelSubscription,
            NotificationCallback notificationCallback)
        {

            if (IsWin)
            {
                BlazerApiWin.inject_quotation(requestToHost, subscription, cancelSubscription);
                // The debug flag crosses the boundary as an int: 1 for true, 0 for false.
                BlazerApiWin.initialize(debug ? 1 : 0, notificationCallback);
            }
            else
            {
                BlazerApiLinux.inject_quotation(requestToHost, subscription, cancelSubscription);
                BlazerApiLinux.initialize(debug ? 1 : 0, notificationCallback);
            }
        }

        /// <summary>
        /// type and num are passed through unchanged. Blazer uses type 0 for replies to host
        /// requests and type 1 for subscription pushes.
        /// </summary>
        internal static void push_quotation(int type, UInt32 num, [MarshalAs(UnmanagedType.LPArray)] byte[] buf, UInt32 len)
        {
            if (IsWin)
            {
                BlazerApiWin.push_quotation(type, num, buf, len);
            }
            else
            {
                BlazerApiLinux.push_quotation(type, num, buf, len);
            }
        }
    }
}
