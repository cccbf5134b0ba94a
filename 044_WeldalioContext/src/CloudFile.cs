/*
 * Holds one file's name and text content, both empty by default.
 */
namespace Weldalio.Context
{
    public class CloudFile
    {
        public string FileName { get; set; } = string.Empty;
        public string FileContent { get; set; } = string.Empty;
    }
}
