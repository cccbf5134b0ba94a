/*
 * Static string helpers: a 16-character lowercase MD5 digest, in-place URL encoding of dictionary
 * values, and Base64 conversion over UTF-8 or a chosen encoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace Product.B2B
{
    /// <summary>
    /// 主要用于做各种编码的工具类：URL，base64
    /// </summary>
    public static class EncodingOrEncryptionUtility
    {
        #region 一些常用的字符处理方法

        /// <summary>
        /// 返回MD5加密16位小写结果
        /// </summary>
        /// <param name="strPlain">要加密的字符串</param>
        /// <returns></returns>
        public static string MD5Encrypt16Lower(string strPlain)
        {
            using MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // MD5 yields 16 bytes; formatting 8 of them from offset 4 gives eight dash-separated
            // hex pairs, which become 16 lowercase hex characters once the dashes are removed.
            // Input bytes come from Encoding.Default, so the result depends on the platform's
            // default encoding.
            string rstStr = BitConverter.ToString(md5.ComputeHash(Encoding.Default.GetBytes(strPlain)), 4, 8);
            rstStr = rstStr.Replace("-", "");
            return rstStr.ToLower();
        }
        public static void UrlEncodeValue(IDictionary<string, string> targetDic)
        {
            // Enumerating a ToList snapshot is required, because changing the dictionary while
            // enumerating it directly throws InvalidOperationException.
            foreach (var item in targetDic.ToList())
            {
                targetDic.Remove(item.Key);
                targetDic.Add(item.Key, HttpUtility.UrlEncode(item.Value));
            }
        }

        #endregion

        #region 有使用到String和Base64之间转换的地方

        public static string ToBase64String(this string originalStr)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(originalStr)); 
        }

        public static string Base64Encode(string source)
        {
            return Base64Encode(Encoding.UTF8, source);
        }

        public static string Base64Encode(Encoding encodeType, string source)
        {
            string encode = string.Empty;
            // GetBytes runs outside the try, so a null source throws; only a failure in
            // ToBase64String falls back to returning the source unchanged.
            byte[] bytes = encodeType.GetBytes(source);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                encode = source;
            }
            return encode;
        }

        public static string Base64Decode(string result)
        {
            return Base64Decode(Encoding.UTF8, result);
        }

        public static string Base64Decode(Encoding encodeType, string result)
        {
            string decode = string.Empty;
            // FromBase64String runs outside the try, so malformed Base64 throws FormatException to
            // the caller; only a GetString failure returns the input unchanged.
            byte[] bytes = Convert.FromBase64String(result);
            try
            {
                decode = encodeType.GetString(bytes);
            }
            catch
            {
                decode = result;
            }
            return decode;
        }
        #endregion
    }
}
