namespace Weldalio.Core
{
    /// <summary>
    /// The parameter names of the auth center's requests that AuthCenter builds by hand (the
    /// socket sign-in, the captcha and the SMS code). Where the program's other requests to the
    /// same service name a parameter (035's auth protocols, the public-key URL), that name is
    /// taken; the others are their member's name.
    /// </summary>
    public static class EnumDictionaryKeys
    {
        public const string FuncID = "FuncID";
        public const string account = "account";
        public const string password = "passwd";
        public const string rsa_version = "rsa_version";
        public const string MSDKAppId = "msdkappid";
        public const string Imei = "imei";
        public const string SessionId = "sessionid";
        public const string UserID = "userid";
        public const string QsId = "qsid";
        public const string Version = "version";
        public const string ImeiQsId = "imeiqsid";
        public const string Product = "product";
        public const string MSDKServiceTag = "msdkservicetag";
        public const string DownShiftFlag = "right_down_list";
        public const string captcha_appid = "appid";
        public const string pic_uid = "iuk";
        public const string cvs_len = "phrase";
        public const string verifier_ret = "verifier_ret";
        public const string ticket = "captcha_ticket";
        public const string signature = "captcha_signature";
    }

    /// <summary>
    /// The slider captcha's state: "0" is success.
    /// </summary>
    public static class EnumVerifierRet
    {
        public const string Success = "0";
    }

    public static class EnumUrlNotation
    {
        public const string Ampersand = "&";
    }

    /// <summary>
    /// The client product number the socket passport request sends (MSDKAppId).
    /// </summary>
    public enum EnumClientProductNumber
    {
        WindowsProduct = 0,
    }

    /// <summary>
    /// The log tag the socket passport request sends (MSDKServiceTag).
    /// </summary>
    public enum EnumLogReportTag
    {
        ProduceAuthPassport = 0,
    }
}
