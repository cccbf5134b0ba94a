/*
 * Holds one process-wide Level-2 sign-in state and fetches auth passports for it. A caller can
 * pass an existing user id and session id. These are stored and then posted to the auth centre as
 * a GBK-encoded, key-sorted query. Or a caller can pass an account and password to
 * AuthCenter.AuthB2CAsync, which on success stores the user id, session id and expiry from the
 * returned token. Empty ids, a bad token part and any exception inside the session request all
 * yield null rather than a passport.
 */
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Operations;
using Weldalio.Core.Protocols;
using System.Threading.Tasks;

namespace Product.B2B
{
    class Level2UserInfo
    {
        private static Level2UserInfo _instanse;
        public static Level2UserInfo Instanse
        {
            get
            {
                // The first null check skips the lock once the instance exists. The second check,
                // inside the lock, stops two threads that both saw null from each building an
                // instance.
                if (_instanse == null)
                {
                    lock (_sync)
                    {
                        if (_instanse == null)
                            _instanse = new Level2UserInfo();
                    }
                }
                return _instanse;
            }
        }


        public L2LoginTypes L2LoginTypes { get; set; }

        public string Level2UserName { get; set; }
        public string Level2UserPassword { get; set; }
        public string Level2UserId { get; set; }
        public string Level2SessionId { get; set; }
        /// <summary>
        /// The account path fills this from the token; the session path leaves any earlier value
        /// untouched.
        /// </summary>
        public string Level2Expires { get; set; }

        /// <summary>
        /// Static initialisers run in textual order, so _sync is created after _instanse's field
        /// but before any call to the getter, which is what the lock needs.
        /// </summary>
        /// <summary>The login mode the Level-2 sign-in asks for: the product's (Utility.GetRequestType).</summary>
        public static Syleren.Identity.Client.Application.Contracts.Dto.AuthRequestType GetRequestType()
        {
            return Utility.Instance.GetRequestType();
        }

        static object _sync { get; } = new object();

        /// <summary>
        /// One HttpClient shared by every call, so connections are reused rather than opened per
        /// request.
        /// </summary>
        static System.Net.Http.HttpClient PassportClient { get; } = new System.Net.Http.HttpClient();

        public async Task<AuthPassportV1> RequestL2PassportBySessionAsync(string userId, string sessionId)
        {
            // Both ids must be non-empty. They are stored on the instance before the request, so
            // they stay set even when the request later returns null.
            if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(sessionId))
            {
                this.Level2UserId = userId;
                this.Level2SessionId = sessionId;
                return await GetB2CPassportBySessionAsync(userId, sessionId);
            }
            else
            {
                return null;
            }
        }

        public async Task<IAuthPassport> RequestL2PassportByAccountAsync(string username, string password)
        {
            AuthTokenV1 atV1 = await AuthCenter.AuthB2CAsync(new AuthLoginTokenV1 { Account = username, AccountToken = password, LoginMode = Utility.Instance.GetRequestType() });
            // A null token, or a bad public key, info block or passport, rejects the whole login
            // before any stored id is changed.
            if (atV1 == null || atV1.AuthPublicKey.IsBad || atV1.Info.IsBad || atV1.AuthPassport.IsBad)
                return null;

            this.Level2UserId = atV1.Info.UserID;
            this.Level2SessionId = atV1.Info.SessionID;
            this.Level2Expires = atV1.Info.Expires;
            return atV1.AuthPassport;
        }

        public async Task<AuthPassportV1> GetB2CPassportBySessionAsync(string userId, string sessionId)
        {
            string rsp_string = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(sessionId))
                {
                    Logger.Error("GetB2CPassportBySessionAsync UserId Or SessionId Empty", true);
                    return null;
                }

                // SortedDictionary orders the pairs by key, so the query's field order follows the
                // keys' sort order, not the order written here. The sdsn field is sent with an
                // empty value.
                string query = Weldalio.Core.Protocols.WeldalioHelper.MakeQueryString(new System.Collections.Generic.SortedDictionary<string, string>
                {
                    { "reqtype", "verify" },
                    { "product", "S01" },
                    { "imei", AuthCenter.GetImeiForAuth() },
                    { "userid", userId },
                    { "sessionid", sessionId },
                    { "qsid", Qsid.Current },
                    { "version", HealthReport.GetExeVersion() },
                    { "sdsn", "" },
                    { "securities", "示例客户端" },
                    { "nohqlist", "0" },
                    { "newwgflag", "3" },
                });
                // Request and reply both go through WeldalioHelper's GBK encoding, so the
                // non-ASCII securities value and the reply text are converted the same way in both
                // directions.
                var b = Weldalio.Core.Protocols.WeldalioHelper.GbkEncoding.GetBytes(query);

                var response = await PassportClient.PostAsync("auth.example", AuthCenter.AuthCenterUrl, b);

                var request_bytes = await response.Content.ReadAsByteArrayAsync();
                rsp_string = Weldalio.Core.Protocols.WeldalioHelper.GbkEncoding.GetString(request_bytes);

                return AuthPassportV1.LoadFromAuthCenterResponse(rsp_string);
            }
            catch (System.Exception ex)
            {
                // rsp_string is still empty when the failure happens before the reply is decoded.
                // A logged length of 0 therefore points to the build, send or read step.
                Logger.Error("GetAuthPassportAsync:" + ex.Message + " Stack:" + ex.StackTrace + " ---rsp_length:" + rsp_string.Length, true);
                return null;
            }
        }
    }
}
