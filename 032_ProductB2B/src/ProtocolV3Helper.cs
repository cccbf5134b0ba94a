/*
 * Provides helpers for the V3 watch-list protocol. It RSA-encrypts sensitive values with a public
 * key built on first use, signs request parameters, and converts securities to and from the wire
 * text. Parameters are held in a SortedDictionary, so MakeSign joins key+value pairs in key order,
 * appends the app secret and takes an MD5 hex. The account and phone values are URL-encoded only
 * after signing, so the signature covers their raw values. Securities travel as groups separated
 * by '|', with fields inside a group separated by ','. ParseToSecurities and
 * TransSecuritiesToString are the two directions of that format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Common;

namespace Product.B2B
{
    internal static class ProtocolV3Helper
    {
        /// <summary>
        /// Created on the first RSAEncrypt call and reused after that. It stays null if
        /// construction throws, so the next call tries again.
        /// </summary>
        private static Weldalio.Sdk.RSA RSA;

        private const char CODE_MARK_SEPARATER = ',';

        private const char SECURITY_SEPARATER = '|';

        /// <summary>用黑盒公钥来对敏感参数加密, 返回Base64格式的加密字符串 (加密用ASCII)</summary>
        public static string RSAEncrypt (string plainTxt)
        {
            // If the key cannot be loaded, the error is logged and null is returned instead of an
            // exception, so callers must handle a null result.
            if (RSA == null)
            {
                try
                {
                    RSA = new Weldalio.Sdk.RSA(B2BProduct.PublicKeys.WatchList, true);
                }
                catch (Exception e)
                {
                    Logger.Error($"自选股公钥未配置, 或配置出错:{e}", true);
                    return null;
                }
            }

            // Encoding.ASCII turns any non-ASCII character into '?', so the plaintext is expected
            // to be ASCII.
            var source = Encoding.ASCII.GetBytes(plainTxt);
            return Convert.ToBase64String(RSA.Encode(source));
        }

        public static void AddSignAndUrlEncodeRsaParameters (SortedDictionary<string, string> contentKvs)
        {
            // 计算签名
            var sign = MakeSign(contentKvs);
            // The sign is computed before this entry is written, so it never covers itself, and an
            // existing "sign" key is overwritten.
            contentKvs["sign"] = sign;

            // 这里先不对整个dict进行遍历, 防止都算一次UrlEncode
            UrlEncodeSpecialParameters(contentKvs);
        }
        private static void UrlEncodeSpecialParameters (IDictionary<string, string> contentKvs)
        {
            // ToList takes a snapshot of the matching pairs first, because the loop removes and
            // re-adds entries while it runs.
            foreach (var keyValuePair in contentKvs.Where(con => NeedUrlEncodeSpecialConfig.Contains(con.Key)).ToList())
            {
                contentKvs.Remove(keyValuePair.Key);
                contentKvs.Add(keyValuePair.Key, System.Web.HttpUtility.UrlEncode(keyValuePair.Value));
            }
        }

        /// <summary>
        /// 按照key和value拼接计算进行md5签名生成. 
        /// </summary>
        private static string MakeSign (SortedDictionary<string, string> kvs)
        {
            //按参数名顺序取"参数+参数值"的字符串
            IEnumerable<string> set = kvs.Select(kv => kv.Key + kv.Value);

            //依次拼接,并在该字符串最后加上AppSecret
            StringBuilder signBuilder = new StringBuilder();

            // For example, {a:1, b:x} gives "a1bx" followed by the app secret. There are no
            // separators between pairs, so the result depends on key order, which the
            // SortedDictionary fixes.
            foreach (var kv in set)
            {
                signBuilder.Append(kv);
            }

            signBuilder.Append(ProtocolV3Constants.Appsecret);

            //计算MD5签名
            byte[] res = Encoding.UTF8.GetBytes(signBuilder.ToString());
            using (System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
            {
                byte[] signedRes = md5.ComputeHash(res);
                // The MD5 digest is turned into a hex string by the shared Utility instance.
                return Utility.Instance.ConvertHexToString(signedRes);
            }
        }

        /// <summary>
        /// Splits the text on '|' into groups and each group on ','. A 2-field group gives code and
        /// market. A 4-field group also sets add time and add price, updating those fields if the
        /// new UserSecurity already has them. Any other field count is logged with the whole input
        /// and that group is skipped. Empty or whitespace input returns an empty list. For example,
        /// "A,m1|B,m2,t,p" gives two securities, and the second carries time t and price p.
        /// </summary>
        public static List<UserSecurity> ParseToSecurities (string stocksText)
        {
            var securities = new List<UserSecurity>();

            if (string.IsNullOrWhiteSpace(stocksText))
            {
                return securities;
            }

            var stocks = stocksText.Split(SECURITY_SEPARATER);

            foreach (var stock in stocks)
            {
                var stockPair = stock.Split(CODE_MARK_SEPARATER);
                if (stockPair.Length == 2)
                {
                    // The code comes first and the market second; the market text is converted by
                    // Market's explicit conversion from string.
                    var security = new UserSecurity((Market)stockPair[1], stockPair[0]);
                    securities.Add(security);
                }
                else if (stockPair.Length == 4)
                {
                    var security = new UserSecurity((Market)stockPair[1], stockPair[0]);
                  

                    // Matches on the exact runtime type, so a subclass of UserSecurityAddTime
                    // would not be found here.
                    var existAddTimeFiled = security.UserSecurityFields.FirstOrDefault(i => i.GetType () == typeof (UserSecurityAddTime));
                    if (existAddTimeFiled != null)
                    {
                        existAddTimeFiled.FieldValue = stockPair[2];
                    }
                    else
                    {
                        security.UserSecurityFields.Add(new UserSecurityAddTime { FieldValue = stockPair[2] });
                    }


                    var existAddPriceField = security.UserSecurityFields.FirstOrDefault(i => i.GetType () == typeof (UserSecurityAddPrice));
                    if (existAddPriceField != null)
                    {
                        existAddPriceField.FieldValue = stockPair[3];
                    }
                    else
                    {
                        security.UserSecurityFields.Add(new UserSecurityAddPrice { FieldValue = stockPair[3] });
                    }

                    securities.Add(security);
                }
                else 
                {
                    Logger.Error("ParseToSecurities格式有误: " + stocksText, true);
                }
            }

            return securities;
        }

        /// <summary>
        /// Writes code,market for each security, using Market.OldIdOrNewMarket, and joins the
        /// groups with '|'. When the field-version config is on, add time and then add price
        /// follow, each left empty when missing, so every group has four fields and
        /// ParseToSecurities takes its 4-field branch. Null or empty input gives an empty string.
        /// For example, code A, market m, no fields and field version on give "A,m,,".
        /// </summary>
        public static string TransSecuritiesToString(IEnumerable<UserSecurity> securities)
        {
            if (securities == null || !securities.Any())
            {
                return string.Empty;
            }

            var stocks = securities.Select(s =>
            {
                var code = s.Code;
                var oldMarket = s.Market.OldIdOrNewMarket;

                var strSb = new StringBuilder($"{code}{CODE_MARK_SEPARATER}{oldMarket}");
                if (B2BProduct.Config.IsWatchListV3_FieldVersion)
                {
                    var addtimeField = s.UserSecurityFields.FirstOrDefault(i => i.GetType() == typeof(UserSecurityAddTime));
                    AddValueToStri(strSb, addtimeField);

                    var addPriceField = s.UserSecurityFields.FirstOrDefault(i => i.GetType() == typeof(UserSecurityAddPrice));
                    AddValueToStri(strSb, addPriceField);
                }
                return strSb.ToString();
            });

            // 分组之间以|分隔
            return string.Join(SECURITY_SEPARATER.ToString(), stocks);
        }

        /// <summary>
        /// Always appends exactly one separator, so the field count stays fixed. A value holding
        /// ',' or '|' is logged as a warning but still appended unchanged.
        /// </summary>
        private static StringBuilder AddValueToStri (StringBuilder str,UserSecurityField i)
        {
            if (i != null && !string.IsNullOrWhiteSpace(i.FieldValue))
            {
                var value = i.FieldValue;
                if (value.Contains(CODE_MARK_SEPARATER) || value.Contains(SECURITY_SEPARATER))
                {
                    Logger.Warning("AddValueToStri 数据格式格式存在错误: " + value, true);
                }
                str.Append($"{CODE_MARK_SEPARATER}{i.FieldValue}");
            }
            else
            {
                str.Append(CODE_MARK_SEPARATER);
            }
            return str;
        }

        /// <summary>
        /// All of these error loggers add the V3 transport tag; LogErrorFlag adds the flag message
        /// after the text.
        /// </summary>
        public static void LogError(string message, Exception e)
        {
            Logger.Error($"[自选股-网络传输层-V3]:{message}, Exception:{e}", true);
        }
        public static void LogError(string message)
        {
            Logger.Error("[自选股-网络传输层-V3]:" + message, true);
        }
        public static void LogErrorFlag(string message, string flagMessage)
        {
            LogError(message + ",flagMessage:" + flagMessage);
        }

        private static void LogInfo(string logTxt)
        {
            Logger.Info("[自选股-网络传输层-V3]:" + logTxt, true);
        }

        /// <summary>签名后需要进行url encode的字段</summary>
        private static string[] NeedUrlEncodeSpecialConfig = new[] { "account", "phone" };
    }
}
