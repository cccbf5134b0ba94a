namespace Weldalio.Sdk
{
    /// <summary>
    /// One file kept in the user's cloud storage: its name and its text content, or its bytes for
    /// the files (drawn lines) that travel Base64-encoded.
    /// </summary>
    public class CloudFile
    {
        public string FileName { get; set; } = string.Empty;

        public string FileContent { get; set; } = string.Empty;

        public byte[] FileByteContent { get; set; }
    }
}
