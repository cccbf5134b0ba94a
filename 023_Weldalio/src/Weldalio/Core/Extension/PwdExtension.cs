/*
 * String extensions that turn a password into a lowercase MD5 hex string unless it already looks
 * like one. IsUserPwd is the shared test: a string beginning with 32 or more hex characters counts
 * as hashed, anything else as plain text. ConvertSavePasswordToBase64Md5Encry works on a
 * Base64-wrapped stored value. ConvertInPutPasswordToMd5Encry handles typed input, first asking
 * IsPwdNeedMD5Process whether it equals the user's saved password.
 */
using Weldalio.Util;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Weldalio.Core.Extension
{
    public static class PwdExtension
    {
        /// <summary>
        /// 将保存的Base64密码字符串转换成 MD5 加密字符
        /// </summary>
        /// <param name="base64Pwd">Base64密码串</param>
        /// <returns></returns>
        public static string ConvertSavePasswordToBase64Md5Encry(this string base64Pwd)
        {
            if (string.IsNullOrEmpty(base64Pwd))
                return string.Empty;

            //使用utf-8会出现\c2\a0\c2\a0\c2\a0\c2\a0字符的问题
            //也有可能是用户使用unicode编码极个别字符串转换成了base64编码存储了,
            //但用utf-8加解密存储abc123\a0\a0\a0\a0问题,所以要用ASCII编码格式进行转换
            var pwdArr = Convert.FromBase64String(base64Pwd);
            // Invalid Base64 throws FormatException, which is not caught here. ASCII decoding
            // turns every byte above 127 into '?' before the hex test and hashing.
            string pwdBase64Decode = Encoding.ASCII.GetString(pwdArr);

            //为明文进行MD5编码
            if (pwdBase64Decode.IsUserPwd())
            {
                var md5pwd = MD5CSharp.GetMD5String(pwdBase64Decode).ToLower();
                // The digest is wrapped back in Base64, so the output has the same form as the
                // input. A value that already decodes to a hex digest is returned unchanged.
                return Convert.ToBase64String(Encoding.ASCII.GetBytes(md5pwd));
            }
            else
            {
                return base64Pwd;
            }
        }

        /// <summary>
        /// 登录验签密码输入后进行MD5加密转换
        /// </summary>
        /// <param name="inPutPwd"></param>
        /// <returns></returns>
        public static string ConvertInPutPasswordToMd5Encry(this string inPutPwd, string userName, UserRecordHistory recordHistory)
        {
            if (string.IsNullOrEmpty(inPutPwd))
                return string.Empty;

            string tran;
            // Example: typed "abc123" with no saved record is hashed. A string equal to the saved
            // password, or one already shaped like a digest, is returned unchanged.
            if (inPutPwd.IsPwdNeedMD5Process(userName, recordHistory))
            {

                try
                {
                    tran = MD5CSharp.GetMD5String(inPutPwd).ToLower();
                }
                catch (Exception)
                {
                    // If hashing throws, the raw input is returned instead.
                    tran = inPutPwd;
                }
            }
            else
                return inPutPwd;
            return tran;
        }

        public static bool IsPwdNeedMD5Process(this string password, string userName, UserRecordHistory recordHistory)
        {
            // recordHistory may be null, and a user may have no record; in both cases only the hex
            // test decides.
            var history = recordHistory?.FindUserhistoryRecord(userName);
            if (history != null)
            {
                if (history.SavedPassword.Equals(password))
                {
                    return false;
                }
                else
                    return password.IsUserPwd();
            }
            return password.IsUserPwd();
        }

        public static bool IsUserPwd(this string password)
        {
            //检测是否MD5加密字符串
            var pattern = "^[0-9a-fA-F]{32,}";
            // The pattern is anchored only at the start, so any string with at least 32 leading
            // hex digits, including a longer one, is treated as a digest.
            if (Regex.IsMatch(password, pattern))
            {
                return false;
            }
            return true;
        }
    }
}
