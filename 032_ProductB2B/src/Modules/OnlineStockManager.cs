/*
 * Talks to the online watchlist service over HTTP GET: it logs in with the encrypted account to
 * get a token, reads the user's list, and uploads a full replacement list. Each request builds a
 * key-sorted dictionary and signs it with an MD5 of the concatenated keys and values. The
 * signature is added as "sign", everything is sent as a query string, and the reply is parsed as
 * JSON. The token and encrypted account live on the instance and are filled in lazily by Query or
 * Upload when the token is blank, while lastVersion is static and shared by every instance.
 * Initialize must run first to supply the base URL and UserInfo.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Newtonsoft.Json.Linq;
using Product.B2B.Center;
using Product.B2B.Defines;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;


namespace Product.B2B.Modules
{
    internal class OnlineStockManager : IStockManager
    {
        private UserInfo UserInfo { get; set; }
        /// <summary>
        /// One client per manager, reused for all of its requests.
        /// </summary>
        HttpClient http_client = new HttpClient();

        //token
        private string token { get; set; }
        //加密后的账号
        private string encrypt_user_name { get; set; }

        private string serverTime { get; set; }

        private string BaseUrl { get; set; }

        public void Initialize(string _baseUrl, UserInfo userInfo)
        {
            this.BaseUrl = _baseUrl;
            this.UserInfo = userInfo;
        }
        private static string lastVersion { get; set; } = "-1";

        /// <summary>
        /// Joins each key, separator, value and item separator in dictionary order (key order for
        /// the SortedDictionary callers), drops one trailing item separator, then hashes the UTF-8
        /// bytes with MD5. With the defaults, {"a":"1","b":"2"} becomes "a1b2" before hashing; with
        /// "=" and "&amp;" it becomes "a=1&amp;b=2".
        /// </summary>
        internal string MakeSignString(IDictionary<string, string> kvs, string KVSpearator = "", string itemSpearator = "")
        {
            String res = String.Empty;
            foreach (var kv in kvs)
            {
                res += kv.Key + KVSpearator + kv.Value + itemSpearator;
            }

            if (itemSpearator.Length > 0 && res[res.Length - 1] == itemSpearator[0])
                res = res.Remove(res.Length - 1);

            byte[] bytes = Encoding.UTF8.GetBytes(res);
            var md5 = new MD5CryptoServiceProvider();
            var hash_bytes = md5.ComputeHash(bytes);
            return Utility.Instance.ConvertHexToString(hash_bytes);
        }

        private string EncryprtParam(string param)
        {
            // The value is encoded as GBK, encrypted with the user's PublicKey, then passed
            // through GarvitiaBase64Encode.
            var b = WeldalioHelper.GbkEncoding.GetBytes(param);
            var encodeData = Utility.Instance.EncryptPEM(b, UserInfo.PublicKey, false);
            return WeldalioHelper.GarvitiaBase64Encode(encodeData);
        }

        public async Task<bool> LoginAndGetToken()
        {
            try
            {
                // Stored on the instance because Query and Upload send the same encrypted account
                // without logging in again.
                encrypt_user_name = this.EncryprtParam(this.UserInfo.Accout);

                SortedDictionary<string, string> kvs = new SortedDictionary<string, string>()
                {
                     { "imids", encrypt_user_name },
                };

                JObject obj = await DoHTTPRequest($"{BaseUrl}/yhzxg/users/loginGroup", kvs);
                // A reply without code "0" leaves the token blank, so the method returns false; a
                // missing field throws and is caught below.
                if (obj != null && obj["code"].ToString() == "0")
                {
                    this.token = obj["data"]["token"].ToString();
                    serverTime = obj["data"]["systime"].ToString();
                }
                else
                {
                    Logger.Error($"在线自选股{nameof(LoginAndGetToken)}请求 {BaseUrl}/yhzxg/users/loginGroup 失败", true);
                }
                return string.IsNullOrWhiteSpace(this.token) == false;
            }
            catch (Exception ex)
            {
                Logger.Error("在线自选股" + nameof(LoginAndGetToken) + "触发异常:" + ex.ToString(), true);
                return false;
            }
        }

        public async Task<SelfStockStamp> Query()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.token)) 
                    if (await LoginAndGetToken() == false)
                        return new SelfStockStamp();

                // Being sorted, these entries enumerate as imids, saleids, systime, token, and
                // that is the order the sign covers.
                SortedDictionary<string, string> kvs = new SortedDictionary<string, string>()
                {
                    { "imids", $"{this.encrypt_user_name}" },    // 用户账号
                    { "saleids", EncryprtParam(this.UserInfo.BranchID) },  // 营业部ID（加密）
                    {"token",$"{this.token}" },
                    { "systime",GetTimeStamp(System.DateTime.Now)}
                };

                JObject obj = await DoHTTPRequest($"{BaseUrl}/yhzxg/users/info", kvs);
                if (obj == null || obj["code"].ToString() != "0")
                {
                    Logger.Error("OnlineStockManager.DoHTTPRequest() 无返回/返回失败信息", true);
                    return new SelfStockStamp();
                }

                var stamp = new SelfStockStamp();
                // The data object is keyed by the plain account string, not the encrypted one.
                var d = obj["data"][UserInfo.Accout];

                // The encoded comma "%2C" is replaced by ';' before the string is handed to
                // ParseSecuritiesB2B.
                var codes_n_mkts = d["codes"].ToString().Replace("%2C", ";");
                var hascode = d["hashcode"]?.ToString() ?? "-1";
                stamp.ParseSecuritiesB2B(codes_n_mkts, hascode);

                // Kept across instances and sent back on Upload so the service can tell whether
                // the list changed since the last pull. It is "-1" when the response has no
                // hashcode, and before any pull.
                lastVersion = d["hashcode"]?.ToString() ?? "-1";

                return stamp;
            }
            catch (Exception ex)
            {
                Logger.Error("OnlineStockManager.Query()查询异常:" + ex.ToString(), true);
                return new SelfStockStamp();
            }
        }

        /// <summary>
        /// Counts milliseconds from 1970-01-01 00:00 using the given time as is, so with
        /// DateTime.Now the count follows the local clock; one second past that start yields
        /// "1000".
        /// </summary>
        public string GetTimeStamp(DateTime time)
        {
            TimeSpan ts = time - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return Convert.ToInt64(ts.TotalMilliseconds).ToString();
        }

        public async Task<bool> Upload(IEnumerable<Security> new_full_selfstocks)
        {
            if (string.IsNullOrWhiteSpace(this.token))
                if (await LoginAndGetToken() == false)
                    return false;

            String codes_mkts = String.Empty;
            if (new_full_selfstocks != null)
            {
                // Codes and markets are joined separately and paired by position, and a market
                // with null Info becomes an empty slot to keep them aligned. Codes A, B with
                // markets X, Y give "A|B,X|Y", which becomes "A%7CB,X%7CY"; a null list gives an
                // empty string.
                String code_dels = String.Join("|", new_full_selfstocks.Select((security) => { return security.Code; }));
                String market_dels = String.Join("|", new_full_selfstocks.Select((security) => { return security.Market.Info == null ? "" : security.Market.ToString(); }));
                codes_mkts = String.Format("{0},{1}", code_dels, market_dels);
            }
            codes_mkts = codes_mkts.Replace("|", "%7C");
            SortedDictionary<string, string> kvs = new SortedDictionary<string, string>()
            {
                { "imids", this.encrypt_user_name },    // 用户账号
                { "branch", EncryprtParam(this.UserInfo.BranchID) },  // 营业部ID（加密）
                { "stocks", EncryprtParam(codes_mkts) }, // 股票代码
                { "hashcode", EncryprtParam(lastVersion)},//lastVersion上次拉取时，服务器返回的hashcode,自选股服务器检查自选股有无变化。
                { "token" ,token},
                { "systime" ,GetTimeStamp(System.DateTime.Now)}
            };
            try
            {
                await DoHTTPRequest($"{BaseUrl}/yhzxg/users/upload", kvs);
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Signs before adding "sign", so the signature never covers itself; the key is written
        /// into the caller's dictionary.
        /// </summary>
        public async Task<JObject> DoHTTPRequest(string url, IDictionary<string, string> kvs)
        {
            try
            {
                String sign = this.MakeSignString(kvs);
                kvs["sign"] = sign;
                string queryString = Utility.Instance.MakeQueryString(kvs);
                string baseURL = $"{url}?{queryString}";

                var response = await http_client.GetAsync(baseURL);
                var responsePayload = await response.Content.ReadAsByteArrayAsync();

                // The body is decoded as UTF-8, and any failure in sending or parsing returns
                // null, so callers must check for null.
                return JObject.Parse(Encoding.UTF8.GetString(responsePayload));
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
