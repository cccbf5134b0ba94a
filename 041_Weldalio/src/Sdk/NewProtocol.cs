using Weldalio.Core.Interfaces.Auth;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The client's login state: the account and password the login box took, and the token the
    /// auth centre handed back. The quotes façade (DataCenter) and the user's lists join this class
    /// once they build.
    /// </summary>
    public static partial class NewProtocol
    {
        /// <summary>The account typed at login (guest for a guest login).</summary>
        public static string UserName { get; set; }

        /// <summary>The password typed at login.</summary>
        public static string Password { get; set; }

        /// <summary>The token of the signed-in user; null until a login succeeds.</summary>
        public static IAuthToken CurrentToken { get; set; }

        /// <summary>When on, each widget APM record is also written to the client log (off unless set).</summary>
        public static bool IsOpenApmLog { get; set; }

        /// <summary>When on, callers use their built-in sample data instead of the network (off unless set).</summary>
        public static bool IsDebugMode { get; set; }
    }
}
