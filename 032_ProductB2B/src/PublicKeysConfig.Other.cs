/*
 * Holds the keys that product features look up, with base values that subclasses override per
 * product. Keys that are not configured return an empty string and either show a modal MessageBox
 * or log a warning each time they are read. WatchList returns a fixed PEM block, Level2RightsKey
 * returns a test key only in test or debug editions, and the two unified-auth keys are get-only
 * properties with no value set here.
 */
using System.Windows;
using Weldalio.Core.Protocols;

namespace Product.B2B
{
    public class PublicKeysConfig
    {
        public virtual string TcpNofificationCenter
        {
            get
            {
                // Shows a blocking message box on every read, so reading this key on a background
                // thread or in a loop repeats the prompt.
                MessageBox.Show("TcpNofificationCenter公钥未配置");
                return string.Empty;
            }
        }

        public virtual string WatchList
        {
            get
            {
                // Returns a PEM-framed key as a verbatim string, so the indentation inside the
                // literal is part of the returned value.
                return @"  -----BEGIN PUBLIC KEY-----
                                MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCGeks0rQ+7ZoKZiLNelOqYAf5743vsstMEidjkLYbC8B2folb01Br/lthyEQy3ZFIhJM+0b1nvqMTlZfqvOEXygfc9HaHr8WMrDdtfCqKRFQQsi63o0LlrVbvVWOfKAshGmRaztHwmQ7WD+MBI+ZTXO4P/j3QQ0oyrsz1xAX3tdQIDAQAB
                           -----END PUBLIC KEY-----";
            }
        }

        public virtual string UserBehaviorAppKey
        {
            get
            {
                MessageBox.Show("UserBehaviorAppKey公钥未配置");
                return string.Empty;
            }
        }

        public virtual string NewsAccessKey
        {
            get
            {
                // Logs a warning rather than prompting, so an unconfigured news key fails quietly
                // with an empty string.
                Logger.Warning("V3资讯,未配置NewsAccessKey", true);
                return string.Empty;
            }
        }
		
		// 测试公钥, 内外网都可以用，
		protected string TestLevel2RightsKey => @"-----BEGIN PUBLIC KEY-----
MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCd5eIUuS8Mvb5CdtKWrEnyWr+Bt9DHxqAC5l6m/yNz2fdjKTsYzLlmaHDxdZZrKna7A/R8FOrHzU5VCsa8dZOAFzHTysrcgTIPcMM9Ff6Fjw2p1F5YzDwiaVcRMtNRzNi9hjbnHFwhjPGTHWBI+d9D8ZOnXRc6xrQhwm5C7rWm+wIDAQAB
            -----END PUBLIC KEY-----";

        public virtual string Level2RightsKey
        {
            get
            {
                // Test or debug editions get the built-in test key; any other edition logs a
                // warning and gets an empty string unless a subclass overrides this property.
                if (ProductEditionConfig.IsTestEditionOrDebug)
                {
                    return TestLevel2RightsKey;
                }
                Logger.Warning("L2权限查询,未配置生产公钥 Level2RightsKey", true);
                return string.Empty;
            }
        }

        /// <summary>
        /// Has no setter or initializer, so it stays null unless a subclass overrides it; the same
        /// holds for UnifiedAuthRsaKey.
        /// </summary>
        public virtual string UnifiedAuthAesKey { get; }

        public virtual string UnifiedAuthRsaKey { get; }
    }
}
