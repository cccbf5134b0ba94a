/*
 * Keeps the login session against the server at baseUri, which AdRequester.HandleWebApiUrl may
 * replace. UserLogin posts a gzipped, base64 passport and stores the raw response in AccessToken,
 * whose setter parses it into _token. MakeAuthRequest builds a client from that token.
 * GetPermission, UsingPermission and Logout use that client, and after a 401 they log in again and
 * retry once. UserLogin must succeed first, or MakeAuthRequest throws NoAccessToken. After Stop,
 * every network method returns at once.
 */
using Weldalio.Core.Auth.V1;
using Weldalio.Util;
using Jalsavan.Sdk;
using Weldalio.Sdk;
using Newtonsoft.Json;
using System;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using OperationException = Weldalio.Common.OperationException;
using OperationExceptionType = Weldalio.Common.OperationExceptionType;
namespace Weldalio.Common
{
    /// <summary>
    /// The message is the enum name, and the catch blocks compare ex.Message with type.ToString()
    /// to tell the types apart.
    /// </summary>
    public class OperationException : Exception
    {
        public OperationException(OperationExceptionType type) : base(type.ToString())
        {
        }
    }

    public partial class OperationWeb : Singleton<OperationWeb>
    {
        /// <summary>
        /// For example, token_type "bearer" and access_token "abc" give the header value "bearer
        /// abc".
        /// </summary>
        private const string auth_format = "{0} {1}";

        public Access _token;

        /// <summary>
        /// Pipeline: UTF-8 bytes, then gzip, then base64. An empty string gives empty bytes,
        /// Compress returns them unchanged, and the result is "".
        /// </summary>
        public string CtorUserPassport(string json_string)
        {
            return Convert.ToBase64String(GzipUtil.Compress(Encoding.UTF8.GetBytes(json_string)));
        }

        /// <summary>
        /// Debug mode always reports "Default". Otherwise it returns the profile's group, or an
        /// empty string when no profile or group was parsed.
        /// </summary>
        public string GetCurrentUserGroup()
        {
            if (NewProtocol.IsDebugMode)
            {
                return "Default";
            }
            if (_token != null && _token.profile != null && _token.profile.user_group != null)
            {
                return _token.profile.user_group;
            }
            return string.Empty;
        }
        /// <summary>
        /// One-way switch: Status starts true and is set false only here.
        /// </summary>
        public void Stop()
        {
            Status = false;
        }
        private string web_url_format
        {
            get
            {
                return baseUri + "/api/{0}";
            }
        }

        /// <summary>
        /// Sticky flag: JudgeToken can set it to true, and it is never reset.
        /// </summary>
        public bool is_bad { get; private set; }

        /// <summary>
        /// Recomputed on each read from the current token; it holds exactly the conditions
        /// MakeAuthRequest rejects.
        /// </summary>
        public bool current_is_bad
        {
            get
            {
                return
                    string.IsNullOrEmpty(AccessToken) ||
                    _token == null ||
                    string.IsNullOrEmpty(_token.token_type) ||
                    string.IsNullOrEmpty(_token.access_token);
            }
        }
        public void JudgeToken( )
        {
            if (current_is_bad)
            {
                is_bad = true;
            }
        }

        public string MapToJson(Weldalio.Core.Interfaces.Auth.IAuthPassport passport)
        {
            return JsonHelper.SerializeObjectByModel(passport.PassportValueDictionary);
        }

        /// <summary>
        /// Does nothing once stopped; debug mode stores a fixed sample token. A failed post is
        /// swallowed and leaves responseData null. AccessToken is still assigned, so a failure
        /// replaces any earlier token and current_is_bad turns true.
        /// </summary>
        public async Task UserLogin( )
        {
            if (!Status)
                return;
            if (NewProtocol.IsDebugMode)
            {
                AccessToken = @"{""access_token"":""bearer"",""token_type"":""bearer"",""profile"":{""user_group"":""Default"",""sum_days"":50,""name"":""demo_user""},""motto"":{""content"":""要在别人贪婪的时候恐惧，而在别人恐惧的时候,而在别人恐惧的时候"",""person"":""巴菲特""}}";

                return;
            }
            string sourceStr = MapToJson(NewProtocol.CurrentToken.AuthPassport);
            string poststrs = CtorUserPassport(sourceStr);
            string responseData = null;
            try
            {
                // The body is the base64 passport, sent with a form content type.
                responseData = await HttpHelper.HttpPostStringAsync(string.Format(web_url_format, "User"), poststrs, "application/x-www-form-urlencoded");
            }
            catch (Exception ex)
            {
            }
            try
            {
                AccessToken = responseData;
                // LoginTime is set only on the first good login. Later re-logins after a 401 keep
                // it, so Logout measures from the first one.
                if (LoginTime == DateTime.MinValue && !current_is_bad)
                {
                    LoginTime = NewProtocol.DataCenter.ServerTimeV2;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The client is created before the checks. A missing raw token throws NoAccessToken, and
        /// an unparsed token or an empty type or value throws AccessTokenUnvalid. The default
        /// headers are cleared before Authorization is added, so only this header remains.
        /// </summary>
        public HttpClient MakeAuthRequest()
        {
            HttpClient client = HttpClientCore.getInstance().MakeClient(new Uri(baseUri));
            if (string.IsNullOrEmpty(AccessToken))
            {
                throw new OperationException(OperationExceptionType.NoAccessToken);
            }

            if (_token == null)
            {
                throw new OperationException(OperationExceptionType.AccessTokenUnvalid);
            }

            if (string.IsNullOrEmpty(_token.token_type) || string.IsNullOrEmpty(_token.access_token))
            {
                throw new OperationException(OperationExceptionType.AccessTokenUnvalid);
            }

            var auth = string.Format(auth_format, _token.token_type, _token.access_token);
            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.Add("Authorization", auth);
            return client;
        }

        /// <summary>
        /// residue_degree starts at 1, so the loop runs at most twice: 1→0 on the first pass, 0→-1
        /// on the second. A 401 logs in again and takes the second pass. An OperationException also
        /// retries, except that in debug mode NoAccessToken returns null. Any other exception
        /// returns null.
        /// </summary>
        public async Task<UserAppAccess> GetPermission(string appAlias, CancellationToken cancellationToken)
        {
            if (!Status)
                return null;
            var residue_degree = 1;
            while (residue_degree >= 0)
            {
                residue_degree--;
                try
                {
                    var path_format = "AppAccess?appAlias={0}";
                    string path = string.Format(path_format, appAlias);
                    var requestUri = string.Format(web_url_format, path);
                    HttpResponseMessage response = await MakeAuthRequest().GetAsync(requestUri, cancellationToken);
                    // AbortByUser is caught below like any OperationException, so on the first
                    // pass it leads to a retry.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new OperationException(OperationExceptionType.AbortByUser);
                    }
                    if (response == null)
                    {
                        throw new OperationException(OperationExceptionType.NetWorkError);
                    }
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        response.Dispose();
                        await UserLogin();
                        continue;
                    }
                    var result = await response.Content.ReadAsStringAsync();
                    response.Dispose();
                    // A plain substring test, so it matches only that exact spelling with no space
                    // after the colon.
                    if (result.Contains("\"is_success\":false"))
                    {
                        return null;
                    }
                    var access = JsonHelper.DeserializeObjectByString<UserAppAccess>(result, false);
                    return access;
                }
                catch (OperationException ex)
                {
                    if (NewProtocol.IsDebugMode)
                    {
                        if (ex.Message.Equals(OperationExceptionType.NoAccessToken.ToString()))
                        {
                            return null;
                        }
                    }
                    continue;
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Same address as GetPermission but sent as PATCH, and it does not check cancellation
        /// after sending. NoAccessToken returns null in every mode, while other OperationExceptions
        /// retry once.
        /// </summary>
        public async Task<UserAppAccess> UsingPermission(string appAlias, CancellationToken cancellationToken)
        {
            if (!Status)
                return null;
            var residue_degree = 1;
            while (residue_degree >= 0)
            {
                residue_degree--;
                try
                {
                    var path_format = "AppAccess?appAlias={0}";
                    string path = string.Format(path_format, appAlias);
                    var requestUri = string.Format(web_url_format, path);
                    HttpResponseMessage response = await MakeAuthRequest().SendAsync(new HttpRequestMessage
                    {
                        Method = new HttpMethod("PATCH"),
                        RequestUri = new Uri(requestUri)
                    }, cancellationToken);
                    if (response == null)
                    {
                        throw new OperationException(OperationExceptionType.NetWorkError);
                    }
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        response.Dispose();
                        await UserLogin();
                        continue;
                    }
                    var result = await response.Content.ReadAsStringAsync();
                    response.Dispose();
                    if (result.Contains("\"is_success\":false"))
                    {
                        return null;
                    }
                    var access = JsonHelper.DeserializeObjectByString<UserAppAccess>(result, false);
                    return access;
                }
                catch (OperationException ex)
                {
                    if (ex.Message.Equals(OperationExceptionType.NoAccessToken.ToString()))
                    {
                        return null;
                    }
                    continue;
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Sends PATCH User/{hours since first login}, up to twice like the permission calls. A
        /// login at 09:00 with server time 10:30 gives "User/1.5", and before any login it sends
        /// "User/0". Failures end the method without a result.
        /// </summary>
        public async Task Logout()
        {
            if (!Status)
                return;
            var residue_degree = 1;
            while (residue_degree >= 0)
            {
                residue_degree--;
                try
                {
                    var path_format = "User/{0}";
                    var diff_hours = 0.0;
                    if (LoginTime != DateTime.MinValue)
                    {
                        diff_hours = (NewProtocol.DataCenter.ServerTimeV2 - LoginTime).TotalHours;
                    }
                    string path = string.Format(path_format, diff_hours);
                    var requestUri = string.Format(web_url_format, path);
                    HttpResponseMessage response = await MakeAuthRequest().SendAsync(new HttpRequestMessage
                    {
                        Method = new HttpMethod("PATCH"),
                        RequestUri = new Uri(requestUri)
                    });
                    if (response == null)
                    {
                        throw new OperationException(OperationExceptionType.NetWorkError);
                    }
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        response.Dispose();
                        await UserLogin();
                        continue;
                    }
                    var result = await response.Content.ReadAsStringAsync();
                    response.Dispose();
                    var access = JsonHelper.DeserializeObjectByString<UserAppAccess>(result, false);
                }
                catch (OperationException ex)
                {
                    return;
                }
                catch (AggregateException ex)
                {
                    // Handle returns only if every inner exception is an
                    // OperationCanceledException. Otherwise it throws a new AggregateException of
                    // the remaining ones out of Logout, because the catch below does not cover
                    // throws from inside this block.
                    ex.Handle(it =>
                    {
                        return it is OperationCanceledException;
                    });
                    return;
                }
                catch (Exception ex)
                {
                    return;
                }
                // A completed pass ends the loop; only the 401 path reaches the second pass,
                // through continue.
                break;
            }
        }//退出用户登录状态
        /// <summary>
        /// The setter stores the raw string and re-parses _token under the same lock, so a reader
        /// of AccessToken sees the string that matches the last parse.
        /// </summary>
        public string AccessToken
        {
            get
            {
                lock (_locker)
                {
                    return accessToken;
                }
            }
            set
            {
                lock (_locker)
                {
                    accessToken = value;
                    _token = JsonHelper.DeserializeObjectByString<Access>(accessToken, false);
                }
            }
        }
        public bool Status { get; private set; } = true;
        /// <summary>
        /// DateTime.MinValue means no good login yet; UserLogin and Logout both test for it.
        /// </summary>
        private DateTime LoginTime { get; set; } = DateTime.MinValue;
        private string accessToken = string.Empty;
        private readonly object _locker = new object( );
        /// <summary>
        /// Static default address, shared by all instances. AdRequester.HandleWebApiUrl overwrites
        /// it when it finds a host.
        /// </summary>
        public static string baseUri = "http://basic.broker.example/";
    }
}
