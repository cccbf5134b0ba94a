/*
 * Public-key config that picks the user-behaviour app key and the watch list public key by
 * environment. The app key prefers one from the passport's server entry and otherwise falls back
 * to a test or production constant. The watch list key uses the base value in test or debug builds
 * and an embedded PEM key in all other builds.
 */
using Weldalio.Core;
using Weldalio.Sdk;

namespace Product.B2B.VirtualTest
{
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
        private readonly string TestUserBehaviorAppKey = "<TEST_USER_BEHAVIOR_APP_KEY>";
        private readonly string ProductiUserBehaviorAppKey = "<USER_BEHAVIOR_APP_KEY>";

        public override string UserBehaviorAppKey
        {
            get
            {
                // A null server entry or a blank AppKey both drop through to the environment
                // fallback.
                if (PassportParser.Current.BratenorServer != null && PassportParser.Current.BratenorServer.AppKey.IsNotNullAndNotWhiteSpace())
                {
                    return PassportParser.Current.BratenorServer.AppKey;
                }
                else if (ProductEditionConfig.IsTestEnvironment)
                {
                    return TestUserBehaviorAppKey;
                }
                else
                {
                    return ProductiUserBehaviorAppKey;
                }
            }
        }
        public override string WatchList
        {
            get
            {
                if (ProductEditionConfig.IsTestEnvironmentOrDebug)
                {
                    return base.WatchList;
                }
                return "  -----BEGIN PUBLIC KEY-----\r\n                                MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDA4tBsbyc4tfncdgGQzHLzzWphzAVnXoboSYfdwhkOZr65rH09pExWNbgWs7kOF3TgNDK+mGEqb6dUgBsT0ZMsP9mAU44ate0MxK07I3HKz/dWEB1QcAhv1mUZig4iTFKpvravUCDfb4EKFu/E1VKbZCuBdck1vymihgLI9ozQlwIDAQAB\r\n                           -----END PUBLIC KEY-----";
            }
        }
    }
}
