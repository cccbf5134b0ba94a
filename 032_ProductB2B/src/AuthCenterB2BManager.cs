/*
 * Exposes one lazily created TCP authentication-center manager for the process, built from the
 * product's configured auth-center items. It also holds a settable hook that adds extra request
 * parameters.
 */
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// 通行证管理，认证中心管理器
    /// </summary>
    internal static class AuthCenterB2BManager
    {
        private static IAuthCenterB2BManager _manager;

        /// <summary>
        /// 认证中心管理器
        /// </summary>
        public static IAuthCenterB2BManager Manager
        {
            get
            {
                if (_manager == null)
                {
                    var authItems = AuthCenterItemB2B.ParseToB2B(ProductInfo.Current.AuthCenterItems);
                    _manager = new AuthCenterTcpB2B();

                    // Assigning the list resolves every item's host through DNS right away and
                    // appends the endpoints to the shared speed-test list.
                    _manager.AuthCenterUrlList = authItems;
                }

                return _manager;
            }
        }

        /// <summary>
        /// B2B认证中心的特别管理器
        /// </summary>
        public static IAuthCenterSpecial AuthCenterSpecial { get; set; }
    }
}
