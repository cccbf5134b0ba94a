namespace QSID
{
    /// <summary>
    /// Channel ids (qsid) that the product itself tests for; the current one comes from channel_info.xml
    /// (Weldalio.Sdk.Internals.Qsid.Current).
    /// </summary>
    public static class QSID
    {
        /// <summary>
        /// The package sold through the Microsoft Store (after the default channel's 800).
        /// </summary>
        public const string MicrosoftPackage = "801";
    }
}
