/*
 * Supplies this product's keys: a user-behavior app key where a server-provided value takes
 * precedence, a PEM public key text, and a fixed news access key.
 */
using Weldalio.Sdk;

namespace Product.B2B.MelleTor
{
    public class PublicKeyConfigSpecial: PublicKeysConfig
    {
        private readonly string TestUserBehaviorAppKey = "YOUR_TEST_USER_BEHAVIOR_APP_KEY";
        private readonly string ProductiUserBehaviorAppKey = "YOUR_USER_BEHAVIOR_APP_KEY";


        /// <summary>
        /// A non-whitespace AppKey on the passport's BratenorServer wins. Otherwise
        /// ProductEditionConfig.IsTestEnvironment picks the test or the production constant.
        /// </summary>
        public override string UserBehaviorAppKey
        {
            get
            {
                if (PassportParser.Current.BratenorServer != null && PassportParser.Current.BratenorServer.AppKey.IsNotNullAndNotWhiteSpace())
                {
                    return PassportParser.Current.BratenorServer.AppKey;
                }     
                if (ProductEditionConfig.IsTestEnvironment)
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
                // The verbatim string keeps the leading spaces and line breaks inside the PEM text
                // exactly as typed.
                return @"  -----BEGIN PUBLIC KEY-----
                                MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCGeks0rQ+7ZoKZiLNelOqYAf5743vsstMEidjkLYbC8B2folb01Br/lthyEQy3ZFIhJM+0b1nvqMTlZfqvOEXygfc9HaHr8WMrDdtfCqKRFQQsi63o0LlrVbvVWOfKAshGmRaztHwmQ7WD+MBI+ZTXO4P/j3QQ0oyrsz1xAX3tdQIDAQAB
                           -----END PUBLIC KEY-----";

            }
        }

        public override string NewsAccessKey => "YOUR_NEWS_ACCESS_KEY";
    }
}
