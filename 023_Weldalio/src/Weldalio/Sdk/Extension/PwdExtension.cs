/*
 * Decides whether a password still needs MD5 hashing and applies the hash when it does. A string
 * counts as needing hashing unless it is exactly 32 hex digits; the hashed form is the lowercased
 * GetMD5String result. A saved password is Base64-decoded as ASCII, hashed if needed, and
 * Base64-encoded again. Typed input is first compared with the saved password in the user history,
 * and an exact match passes through unchanged.
 */
using System;
using System.Text.RegularExpressions;
using Battlefield.Core;
using Weldalio.Core;
namespace Weldalio.Sdk.Extension
{
    public static class PwdExtension
    {
        /// <summary>
        /// 检查是否需要进行MD5 加密
        /// </summary>
        public static string ConvertSavePasswordToBase64Md5Encry(this string base64Pwd)
        {
            if (string.IsNullOrEmpty(base64Pwd))
            {
                return string.Empty;
            }
            // Convert.FromBase64String throws FormatException on input that is not valid Base64,
            // and nothing here catches it.
            var bytes = Convert.FromBase64String(base64Pwd);
            var value = System.Text.Encoding.ASCII.GetString(bytes);
            if (Weldalio.Sdk.Extension.PwdExtension.IsUserPwd(value))
            {
                value = (value.GetMD5String().ToLower());
                var newBytes = System.Text.Encoding.ASCII.GetBytes(value);
                return Convert.ToBase64String(newBytes);
            }
            else
            {
                return base64Pwd;
            }
        }

        public static string ConvertInPutPasswordToMd5Encry(this string inPutPwd, (string, UserRecordHistory) recordInfo)
        {
            if (string.IsNullOrEmpty(inPutPwd))
            {
                return string.Empty;
            }
            if (inPutPwd.IsPwdNeedMD5Process(recordInfo))
            {
                try
                {
                    // If hashing throws, the raw input is returned unhashed.
                    return (inPutPwd.GetMD5String()).ToLower();
                }
                catch (Exception)
                {
                    return inPutPwd;
                }
            }
            else
            {
                return inPutPwd;
            }
        }

        public static bool IsPwdNeedMD5Process(this string password, (string userName, UserRecordHistory userHistory) recordInfo)
        {
            // A null history or a missing record falls through to the format check alone.
            var record = recordInfo.userHistory?.FindUserhistoryRecord(recordInfo.userName, null);
            if (record != null)
            {
                // Input that exactly equals the record's SavedPassword needs no hashing, whatever
                // its format.
                if (record.SavedPassword.Equals(password))
                {
                    return false;
                }
                else
                {
                    return password.IsUserPwd();
                }
            }
            else
            {
                return password.IsUserPwd();
            }
        }

        public static bool IsUserPwd(this string password)
        {
            // Example: "abc123" fails the pattern, so the method returns true and hashing is still
            // needed. Any 32-character string of 0-9, a-f and A-F returns false and is treated as
            // already hashed.
            string pattern = "^[0-9a-fA-F]{32}$";
            if (System.Text.RegularExpressions.Regex.IsMatch(password, pattern))
            {
                //密码已经是MD5格式，无需处理
                return false;
            }
            return true;
        }
    }
}
