/*
 * Defines the session layer's codes: response errors with readable descriptions, connect failure
 * kinds, push and request outcomes, and session events. An aliased member shares one integer with
 * another member, so a switch cannot list both as cases and ToString may print either name.
 */
using System.ComponentModel;

namespace CSharpGMS.Business.Session.Enum {
    /// <summary>
    /// The numbers are set explicitly and leave gaps (1, 6, 9 to 13, 15), and casting such an
    /// integer gives an unnamed value. The Description text can only be read by reflection on the
    /// field.
    /// </summary>
    internal enum GmeResponseError {
        [Description("OK")]
            OK = 0,
        [Description("Unknow error")]
            UNKNOW = 2,
        [Description("The request parameters are incorrect. " +
                     "Use this code for explicit caller parameter errors.")]
        INVALID_ARGUMENT = 3,                                        
        [Description("The operation may return this status even after completion, particularly for modification operations")]
        DEADLINE_EXCEEDED = 4,                                       
        [Description("The resource is inaccessible.")]
            NOT_FOUND = 5,
        [Description("Authentication passed, but the caller lacks permission to access " +
                     "or operate on the resource.")]
        PERMISSION_DENIED = 7,
        [Description("The user's resources are exhausted")]
        RESOURCE_EXHAUSTED = 8,                              
        [Description("The service is currently unavailable, such as during pauses or initialization, usually temporary")]
        UNAVAILABLE = 14,                                    
        [Description("Not authenticated or IP not in whitelist.")]
        UNAUTHENTICATED = 16,
    }

    public enum GmsConnectErrorType {
        NoError,
        NoAuthInfo,
        NoSiteInfo,
        InvalidProxy,
        AllSitesInvalid,
        AuthFailed,
        AuthExpired,
        OverMaxConnect,
        LocalNetworkError,
        UnkonwError,
        // The quotes slot clients' names (023, 121); the two spellings of
        // the connect timeout are one value.
        ClientVersionNotSupported,
        ConnectTimeOut,
        ConnectTimeout = ConnectTimeOut,
        /// <summary>
        /// An alias does not shift later values: ConnectTimeOut and ConnectTimeout are both 11, so
        /// ConnectCanceled is 12, TryTSSTimeOut 13 and DnsParseFailed 14.
        /// </summary>
        ConnectCanceled,
        TryTSSTimeOut,
        DnsParseFailed
    }

    public enum GmsPushResult {
        OK,
        TimeOut,
        Failed
    }

    public enum GmsRequestResult {
        OK,
        TimeOut,
        SessionError
    }

    public enum SessoionEvent {
        Ready,
        ConnectFailed,
        /// <summary>
        /// Break through UnkonwError continue at 2 to 5, so adding the aliases below changes none
        /// of these values.
        /// </summary>
        Break,
        KickedOut,
        Logouted,
        UnkonwError,
        // The quotes slot clients' names (023, 121) for the connect results: the core's Ready
        // and ConnectFailed.
        Success = Ready,
        Failed = ConnectFailed
    }
}
