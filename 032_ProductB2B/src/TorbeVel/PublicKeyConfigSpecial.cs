/*
 * Supplies this edition's PEM public keys and access keys. The watch-list and level-2 rights keys
 * switch between a test value and a production value on ProductEditionConfig.IsTestEnvironment.
 * The other keys are fixed strings that do not depend on the environment.
 */
using Weldalio.Sdk;

namespace Product.B2B.TorbeVel
{
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
        public override string TcpNofificationCenter => "-----BEGIN PUBLIC KEY-----\r\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCU1GfIfd6EC5So8Y0gy8hOBXL2av7HZiyBd7aGHy0EIqYVxrIQgjuG0wGy8DbZqN+xYKI5Ja9VjioToyJ8Ch6CxJeQ2VKX8+Km4FYfBM8xeSBbAy6ulP4srbMWwgI6V9hU35O7plW8xpIMPz+YFZTXKRiMA88Az9j6BVVZS2o0ywIDAQAB\r\n-----END PUBLIC KEY-----";
        public override string NewsAccessKey => "YOUR_NEWS_ACCESS_KEY";

        /// <summary>
        /// Private, so only the WatchList getter reads it, and only outside the test environment.
        /// </summary>
        private string ProductionWatchList =>
                   "  -----BEGIN PUBLIC KEY-----\r\n                    MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCaCQAEEcweUmwFXTwt8br/NX4cH3rOtYQG/FccHhOk1UMYw3Y1r+E3lpRIcJLBaz2t8GohcRaK5253/PiA6hPfMEz5QYIy3+W9zI0jtJMQrC4CfWHo8l/yhQvo0SdMW4lv65CM3t6WZafU2XwOTvraWowY8lf9rSMde9C55130UwIDAQAB\r\n                -----END PUBLIC KEY-----";
        public override string WatchList
        {
            get
            {
                // In the test environment the base class's key is used unchanged, so only the
                // production value is replaced here.
                if (ProductEditionConfig.IsTestEnvironment)
                {
                    return base.WatchList;
                }
                else
                {
                    return ProductionWatchList;
                }
            }

        }
        /// <summary>
        /// Protected, so a further subclass can supply a different production key while keeping the
        /// getter's test/production switch.
        /// </summary>
        protected string ProductionLevel2RightsKey => "-----BEGIN PUBLIC KEY-----\r\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC2BaC0aRo756stnxSPTmbgN+KSWFzV87JVMGTt3FRxlzjleRMfbFMniKSYiBwkooUqDB6sG2WPPyZIUtkRd3cXj3zhJ3COXlLZSnVTMP7AwcgTKrUTKSjh0JOLcFj/eMl/KSkOg4wrsTtcEswg9iGxt9yvNuEuN7f3Pp6lGtuOUwIDAQAB\r\n-----END PUBLIC KEY-----";
        public override string Level2RightsKey
        {
            get
            {
                // The test environment uses TestLevel2RightsKey from the base class, and
                // production uses the key defined above.
                if (ProductEditionConfig.IsTestEnvironment)
                {
                    return TestLevel2RightsKey;
                }
                else
                {
                    return ProductionLevel2RightsKey;
                }
            }
        }
        public override string UnifiedAuthAesKey => "YOUR_UNIFIED_AUTH_AES_KEY";
        /// <summary>
        /// Like NewsAccessKey and UnifiedAuthAesKey, this value is fixed and is the same in test
        /// and production.
        /// </summary>
        public override string UnifiedAuthRsaKey => "-----BEGIN PUBLIC KEY-----\r\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDl46PAfm042toWvsRRm+PBdWfrWhZ47W7eyGPaqdHNa/lIXN91rThXvVfOlwgFdFH4IJ6BxdBXwD5t/wDkyGFVhiYN2NEjqbvFhRTTI13Q4ztSjvBdEy92zA5kzktz/gIZS9lD29uJnmkPoWC/hwnqj4yKam/8kywtOw2PVmbWTwIDAQAB\r\n-----END PUBLIC KEY-----";
    }
}
