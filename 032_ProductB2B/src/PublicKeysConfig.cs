/*
 * Holds the public keys and access keys the product uses, each as a virtual property that a
 * product subclass overrides with its own value. The base getters for keys with no default either
 * show a message box or log a warning, then return an empty string. One key is built in, and the
 * Level2 rights key falls back to a test key only in test or debug editions.
 */
using System.Windows;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace Product.B2B
{
    public class PublicKeysConfig
    {
        public virtual string TcpNofificationCenter
        {
            get
            {
                // The box is modal and appears on every read until a subclass overrides the
                // property.
                MessageBox.Show("TcpNofificationCenter公钥未配置");
                return string.Empty;
            }
        }

        public virtual string WatchList
        {
            get
            {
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
                Logger.Warning("V3资讯,未配置NewsAccessKey", true);
                return string.Empty;
            }
        }

        protected string TestLevel2RightsKey
        {
            get
            {
                return @"-----BEGIN PUBLIC KEY-----
MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCd5eIUuS8Mvb5CdtKWrEnyWr+Bt9DHxqAC5l6m/yNz2fdjKTsYzLlmaHDxdZZrKna7A/R8FOrHzU5VCsa8dZOAFzHTysrcgTIPcMM9Ff6Fjw2p1F5YzDwiaVcRMtNRzNi9hjbnHFwhjPGTHWBI+d9D8ZOnXRc6xrQhwm5C7rWm+wIDAQAB
            -----END PUBLIC KEY-----";
            }
        }

        public virtual string Level2RightsKey
        {
            get
            {
                // Test and debug editions get the built-in test key; any other edition logs a
                // warning and gets an empty key.
                if (ProductEditionConfig.IsTestEditionOrDebug)
                {
                    return TestLevel2RightsKey;
                }

                Logger.Warning("L2权限查询,未配置生产公钥 Level2RightsKey", true);
                return string.Empty;
            }

        }

        /// <summary>
        /// Getter-only auto-properties with no initializer, so both are null unless a subclass
        /// overrides them.
        /// </summary>
        public virtual string UnifiedAuthAesKey { get; }

        public virtual string UnifiedAuthRsaKey { get; }
    }
}
