/*
 * Holds string keys for controls and the account data a user carries into the online watchlist
 * requests. ControlKeys exposes fixed codes, with the Left_ entries numbered 1001 to 1019.
 * UserInfo stores the account, password, branch ID and public key. The BranchID and PublicKey
 * getters log an error when the value is blank but return it anyway, so callers get the blank
 * value rather than an exception.
 */
using System;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Product.B2B.Defines
{
    public static class ControlKeys
    {
        /// <summary>
        /// These three are get-only properties returning a literal, while the Left_ keys are
        /// readonly fields; callers read both the same way.
        /// </summary>
        public static string HSBK => "94";
        public static string GGPM => "60";
        public static string SelfStock => "06";
        public static readonly string Left_HSQJ = "1001";
        public static readonly string Left_ZJGZ = "1002";
        public static readonly string Left_IWG = "1003";
        public static readonly string Left_GGSD = "1004";
        public static readonly string Left_HGSJ = "1005";
        public static readonly string Left_CJRL = "1006";
        public static readonly string Left_SJZX = "1007";
        public static readonly string Left_DZJY = "1008";
        public static readonly string Left_LHB = "1009";
        public static readonly string Left_YBZX = "1010";
        public static readonly string Left_RDDP = "1011";
        public static readonly string Left_SJQD = "1012";
        public static readonly string Left_GGZJL = "1013";
        public static readonly string Left_WZMM = "1014";
        public static readonly string Left_RZRQ = "1015";
        public static readonly string Left_GZS = "1016";
        public static readonly string Left_YJYG = "1017";
        public static readonly string Left_JJG = "1018";
        public static readonly string Left_CPJG = "1019";
    }


    public class UserInfo
    {
        /// <summary>
        /// Starting at empty rather than null means the getters return "" when never set.
        /// </summary>
        private string _branchId = string.Empty;
        private string _publicKey = string.Empty;

        /// <summary>
        /// OnlineStockManager encrypts this value for requests and also uses it unencrypted as the
        /// key into the response data.
        /// </summary>
        public string Accout;
        public string Password;
        public string BranchID
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_branchId))
                {
                    Logger.Error($"{nameof(BranchID)}为空，请确保工程配置了营业部ID：{nameof(BranchID)}", true);
                }

                return _branchId;
            }
            set
            {
                _branchId = value;
            }
        }

        public string PublicKey
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_publicKey))
                {
                    Logger.Error($"{nameof(Password)}为空，请确保：1.工程正确配置；2.客户端正确解析", true);
                }

                return _publicKey;
            }
            set
            {
                _publicKey = value;
            }
        }

    }
}
