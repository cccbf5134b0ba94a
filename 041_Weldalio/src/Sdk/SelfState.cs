namespace Weldalio.Sdk
{
    /// <summary>
    /// Upload progress of the self-selected list. Default means no upload is in progress.
    /// </summary>
    public enum SelfState
    {
        Default = 0,
        Uploading = 1,
        Uploaded = 2,
        /// <summary>The upload failed; the edit stays queued for the next one.</summary>
        Failure = 3,
    }
}
