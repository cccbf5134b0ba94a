namespace Weldalio.Sdk
{
    /// <summary>
    /// Which edition of the product this build is. A test edition (built with the TEST_EDITION
    /// symbol) warns that it is not for release and talks to the brokers' test environment, so its
    /// editions pick their test keys; a debug build (DEBUG) is no test edition, but may use the
    /// built-in test keys where no production key is given.
    /// </summary>
    public static class ProductEditionConfig
    {
        public static bool IsDebug
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }

        public static bool IsTestEdition
        {
            get
            {
#if TEST_EDITION
                return true;
#else
                return false;
#endif
            }
        }

        /// <summary>
        /// A test edition runs against the test environment.
        /// </summary>
        public static bool IsTestEnvironment => IsTestEdition;

        public static bool IsTestEditionOrDebug => IsTestEdition || IsDebug;

        public static bool IsTestEnvironmentOrDebug => IsTestEnvironment || IsDebug;
    }
}
