namespace Weldalio.Sdk.ContentSecurity
{
    /// <summary>
    /// Result of a content review. Fail means the text was rejected; Error means the check itself
    /// failed.
    /// </summary>
    public enum ContentSecurityResult
    {
        /// <summary>
        /// Only Success lets the content through.
        /// </summary>
        Success = 0,
        Fail = 1,
        Error = 2
    }
}
