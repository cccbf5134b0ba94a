namespace Product.B2B
{
    /// <summary>
    /// Register values used when no user is logged in; GuestUid is an empty string.
    /// </summary>
    static class PushRegisterConst
    {
        // 未登录状态 uid 设置 “”
        internal const string GuestUid = "";
        // 未登录状态 station_type 设置 “HQ”
        internal const string NormalStationType = "HQ";
        // 未登录状态 app_code 设置 “jalsavan”
        internal const string NormalAppCode = "jalsavan";

    }
    
    /// <summary>
    /// Push registration state, starting at 1.
    /// </summary>
    enum PushRegisterStatus
    {
        Login = 1,
        Logout = 2,
        SafetyLogin = 3,
        SafetyLogout = 4
    } 
}
