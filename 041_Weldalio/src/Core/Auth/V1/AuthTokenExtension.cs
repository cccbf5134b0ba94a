/*
 * Extension helpers that answer permission questions on an auth passport by passing fixed index
 * pairs to HasPermission, check that a token is complete, and read V1-only data from passports and
 * sessions. Each V1 reader casts with as and falls back to a default when the object is not the V1
 * type, so callers get null, an empty list, an empty string or Login instead of an exception.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Auth;
using Syleren.Identity.Client.Application.Contracts.Dto;

namespace Weldalio.Core.Auth.V1
{
    public static class AuthTokenExtension
    {
        public static readonly int USAVIP_MAIN = 88;
        /// <summary>
        /// Second argument paired with the main indexes in IsLevel2, IsLevel2ExHS, IsHongkongLevel2
        /// and IsUSARealtimeVip.
        /// </summary>
        public static readonly int SUBINDEX_FIRST = 1;

        // 港股Level2权限主序号
        public static readonly int HONGKONG_LEVEL2_MAIN = 1;

        //AI起跌权限
        public static readonly int LEVEL2_AIBOTTOM = 0x8;
        public static readonly int LEVEL2_AIPERMISSION = 0x1C;

        //主力资金权限
        public static readonly int LEVEL2_MAINCAPITAL = 0x8;
        public static readonly int LEVEL2_MAINCAPITALPERMISSION = 0x1F;

        //主力雷达权限
        public static readonly int LEVEL2_MAGICWAVE = 0x8;
        public static readonly int LEVEL2_MAGICWAVEPERMISSION = 0xC;

        public static readonly int LEVEL2_MAIN = 36;		//  Decimal 36 = Binary 100 100 = 0x24
        public static readonly int LEVEL2_HS = 51;		//  Decimal 51 = Binary 110 011 = 0x33

        /// <summary>
        /// CmePermission
        /// </summary>
        public static readonly int CME_PERMISSSION = 122;

        /// <summary>
        /// CmeAuth
        /// </summary>
        public static readonly int CME_AUTH = 3;

        /// <summary>
        /// CbotAuth
        /// </summary>
        public static readonly int CBOT_AUTH = 4;

        /// <summary>
        /// ComexAuth
        /// </summary>
        public static readonly int COMEX_AUTH = 5;

        /// <summary>
        /// NymexAuth
        /// </summary>
        public static readonly int NYMEX_AUTH = 6;

        /// <summary>
        /// Passes only the LEVEL2_MAIN pair; IsLevel2ExHS adds the LEVEL2_HS pair on top of it.
        /// </summary>
        public static bool IsLevel2(this IAuthPassport passportToken)
        {
            // 港股也需要满足level2权限条件
            return passportToken.HasPermission(LEVEL2_MAIN, SUBINDEX_FIRST);
        }

        /// <summary>
        /// True only when the token, its Info, AuthPassport and AuthPublicKey are all non-null and
        /// none of the three parts reports IsBad; a null token gives false, because an extension
        /// method can be called on null.
        /// </summary>
        internal static bool IsTokenOk(this IAuthToken token)
        {
            if (token != null && token.Info != null && token.AuthPassport != null && token.AuthPublicKey != null
                && !token.AuthPublicKey.IsBad && !token.Info.IsBad && !token.AuthPassport.IsBad)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both pairs must hold; &amp;&amp; skips the LEVEL2_MAIN check when the LEVEL2_HS check
        /// fails.
        /// </summary>
        public static bool IsLevel2ExHS(this IAuthPassport passportToken)
        {
            return passportToken.HasPermission(LEVEL2_HS, SUBINDEX_FIRST) && passportToken.HasPermission(LEVEL2_MAIN, SUBINDEX_FIRST);
        }

        public static bool IsHongkongLevel2(this IAuthPassport passportToken)
        { 
            return passportToken.HasPermission(HONGKONG_LEVEL2_MAIN, SUBINDEX_FIRST);
        }

        /// <summary>
        /// The AI, main-capital and magic-wave checks all pass 0x8 first; only the second value
        /// (0x1C, 0x1F, 0xC) tells them apart.
        /// </summary>
        public static bool IsAITopBottom(this IAuthPassport passportToken)
        {
            return passportToken.HasPermission(LEVEL2_AIBOTTOM, LEVEL2_AIPERMISSION);
        }

        public static bool IsMagicWave(this IAuthPassport passportToken)
        {
            return passportToken.HasPermission(LEVEL2_MAGICWAVE, LEVEL2_MAGICWAVEPERMISSION);
        }

        public static bool IsMainCapital(this IAuthPassport passportToken)
        {
            return passportToken.HasPermission(LEVEL2_MAINCAPITAL, LEVEL2_MAINCAPITALPERMISSION);
        }

        public static bool IsUSARealtimeVip(this IAuthPassport passportToken)
        {
            return passportToken.HasPermission(USAVIP_MAIN, SUBINDEX_FIRST);
        }

        /// <summary>
        /// Returns the V1 passport's DelayMarketList as it is, which may itself be null; any other
        /// passport type gives null, so callers must check.
        /// </summary>
        public static List<string> GetDelayMarketList(this IAuthPassport passport)
        {
            var passportv1 = passport as AuthPassportV1;
            if (passportv1 != null)
            {
                return passportv1.DelayMarketList;
            }
            return null;
        }

        /// <summary>
        /// Non-V1 sessions are treated as a plain login.
        /// </summary>
        internal static AuthRequestType GetAuthRequestType(this IAuthSession sessionToken)
        {
            var sessionV1 = sessionToken as AuthSessionV1;
            if (sessionV1 != null) return sessionV1.AuthRequestType;
            return AuthRequestType.Login;
        }

        /// <summary>
        /// Only GroupV2 and GroupV3 on a V1 passport return its stored lists; every other case
        /// returns a new empty list.
        /// </summary>
        public static List<DataServerGroup> GetServerGroups(this IAuthPassport authPassport, GroupType groupType)
        {
            var authPassportV1 = authPassport as AuthPassportV1;
            if(authPassportV1!=null)
            {
                if (groupType == GroupType.GroupV2) return authPassportV1.ServerGroupsV2;
                if (groupType == GroupType.GroupV3) return authPassportV1.ServerGroupsV3;
            }
            return new List<DataServerGroup>();
        }

        /// <summary>
        /// Non-V1 sessions give an empty string.
        /// </summary>
        internal static string GetUserAvatarUrl(this IAuthSession sessionToken)
        {
            var sessionV1 = sessionToken as AuthSessionV1;
            if (sessionV1 != null) return sessionV1.UserAvatarUrl;
            return string.Empty;
        }

        /// <summary>
        /// 检查CME全权限
        /// </summary>
        public static bool IsCMERealtime(this IAuthPassport passportToken)
        {
            // The CME, CBOT, COMEX and NYMEX checks share CME_PERMISSSION (122) as the first
            // argument and differ only by the second, 3 to 6.
            return passportToken.HasPermission(CME_PERMISSSION, CME_AUTH);
        }

        /// <summary>
        /// 检查CBOT全权限
        /// </summary>
        public static bool IsCBOTRealtime(this IAuthPassport passportToken)
        {
            return passportToken.HasPermission(CME_PERMISSSION, CBOT_AUTH);
        }

        /// <summary>
        /// 检查COMEX全权限
        /// </summary>
        public static bool IsCOMEXRealtime(this IAuthPassport passportToken)
        {
            return passportToken.HasPermission(CME_PERMISSSION, COMEX_AUTH);
        }

        /// <summary>
        /// 检查NYMEX全权限
        /// </summary>
        public static bool IsNYMEXRealtime(this IAuthPassport passportToken)
        {
            return passportToken.HasPermission(CME_PERMISSSION, NYMEX_AUTH);
        }
    }
}
