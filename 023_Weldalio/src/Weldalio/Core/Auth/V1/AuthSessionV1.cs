using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Weldalio.Core.Interfaces.Auth;
using Syleren.Identity.Client.Application.Contracts.Dto;

namespace Weldalio.Core.Auth.V1
{
    /// <summary>
    /// The login session that the auth center's GetAuthInfo answer gives (user id, session id and
    /// its expiry), which the passport request then names. The answer has the form the passport's
    /// has: a ret element (code, msg) and an item whose passport attribute holds '|'-separated
    /// key=value pairs. The keys are the ones the program's other requests pair with these values
    /// (userid, sessionid, expires, token for the third-party sign), with account and avatar.
    /// </summary>
    public class AuthSessionV1 : IAuthSession
    {
        /// <summary>
        /// Instances come from the Load factories or from subclasses.
        /// </summary>
        protected AuthSessionV1() { }

        public bool IsBad => ErrorCode < 0;
        public string UserID { get; set; }
        public string Account { get; set; }
        public string Expires { get; set; }
        public string ThirdSign { get; set; }
        public string SessionID { get; set; }
        public string RsaVersion { get; set; }
        public string UserAvatarUrl { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string InputUserName { get; set; }
        public string InputPassword { get; set; }

        /// <summary>
        /// The way the account signed in; a passport renewal signs in the same way.
        /// </summary>
        public AuthRequestType AuthRequestType { get; set; }

        protected XElement imported_xe { get; set; }

        public static AuthSessionV1 LoadFromAuthCenterResponse(string authCenterResponse)
        {
            var session = new AuthSessionV1();
            var xe = XElement.Parse(authCenterResponse);
            session.imported_xe = xe;
            session.ImportConfig(xe);
            return session;
        }

        /// <summary>
        /// A session the platform has already opened: nothing is asked of the auth center.
        /// </summary>
        public static AuthSessionV1 LoadFromPlatformAuth(string userID, string account, string sessionID, string expires, string thirdSign)
        {
            return new AuthSessionV1 { UserID = userID, Account = account, SessionID = sessionID, Expires = expires, ThirdSign = thirdSign };
        }

        /// <summary>
        /// The session that the SMS verification page hands back, under the same keys.
        /// </summary>
        public static AuthSessionV1 LoadSmsVerificationResponse(IDictionary<string, object> values)
        {
            var session = new AuthSessionV1();
            session.ImportValues(key => values.TryGetValue(key, out var value) ? value?.ToString() : null);
            return session;
        }

        /// <summary>
        /// A negative code stops the import: the session is bad and holds no ids.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            var ret = xe.Element("ret");
            ErrorMessage = ret.Attribute("msg").Value;
            if (int.TryParse(ret.Attribute("code").Value, out var code))
            {
                ErrorCode = code;
                if (ErrorCode < 0)
                {
                    return;
                }
            }

            var pairs = new Dictionary<string, string>();
            foreach (var item in (xe.Element("item")?.Attribute("passport")?.Value ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equal = item.IndexOf('=');
                if (equal > 0)
                {
                    pairs[item.Substring(0, equal)] = item.Substring(equal + 1);
                }
            }
            ImportValues(key => pairs.TryGetValue(key, out var value) ? value : null);
        }

        private void ImportValues(Func<string, string> value)
        {
            UserID = value("userid");
            Account = value("account") ?? UserID;
            SessionID = value("sessionid");
            Expires = value("expires");
            ThirdSign = value("token");
            UserAvatarUrl = value("avatar") ?? string.Empty;
        }

        public XElement ExportConfig()
        {
            return new XElement("AuthSessionV1", imported_xe);
        }
    }
}
