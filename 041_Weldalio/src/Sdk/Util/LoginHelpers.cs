/*
 * Interprets a password expiry value given as a decimal string, answering either whether a saved
 * password may still be used or whether it has expired. Also holds static login flags.
 */
using Weldalio.Sdk.Misc;
using System;

namespace Weldalio.Sdk.Util
{
    public class LoginHelpers
    {
        private LoginHelpers() { }

        #region 密码过期相关

        /// <summary>
        /// 是否密码过期
        /// </summary>
        /// <param name="ExpireTimestamp"></param>
        public static bool IsSavedPassword(String ExpireTimestamp)
        {
            //密码设置不过期
            int timestamp = 0;
            if(string.IsNullOrWhiteSpace(ExpireTimestamp))
                return true;

            if (ExpireTimestamp == "0")
            {
                 return false;
            }
            // Outcomes: blank or unparsable input gives true, and "0" gives false. A parsed value,
            // converted by converter.to_datetime, gives false once the current local time reaches
            // that moment and true before it.
            if (Int32.TryParse(ExpireTimestamp, out timestamp))
            {
                DateTime time = converter.to_datetime(timestamp);
                if (DateTime.Compare(DateTime.Now, time) >= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 密码是否过期
        /// </summary>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        public static bool IsPasswordExpired(String timestamp)
        {
            int timestampValue = 0;
            // Unlike IsSavedPassword, blank input and "0" both give false here. Only a parsable
            // value whose converted time is now or earlier gives true. Values outside the Int32
            // range fail to parse and also give false.
            if(string.IsNullOrWhiteSpace(timestamp))
                   return false;

            if (timestamp == "0")
            {
                return false;
            }
            if (Int32.TryParse(timestamp, out timestampValue))
            {
                DateTime time = converter.to_datetime(timestampValue);
                if (DateTime.Compare(DateTime.Now, time) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取、设置是否修改密码提醒
        /// </summary>
        public static bool ModifyPasswordCue { get; set; } = false;
        
        /// <summary>
        /// 密码过期时间戳
        /// </summary>
        public static string ExpireTimestamp { get; set; } = "";
        #endregion

        /// <summary>
        /// 是否是新登录（之前没有登录）
        /// </summary>
        public static bool IsNewLogin { get; set; } = false;
    }
}
