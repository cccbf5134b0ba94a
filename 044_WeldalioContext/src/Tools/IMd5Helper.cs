namespace Weldalio.Context.Tools
{
    /// <summary>
    /// MD5 of bytes, strings and files.
    /// </summary>
    public interface IMd5Helper : IWeldalioInterface
    {
        /// <summary>MD5转换
        /// </summary>
        /// <param name="input">要转换的byte[]</param>
        /// <returns>转换后的byte[]</returns>
        byte[] MD5Array(byte[] input);

        /// <summary>字符串MD5转换
        /// </summary>
        /// <param name="message">要转换的string</param>
        /// <returns>转换后的string</returns>
        string MDString(string message);

        /// <summary>文件MD5转换
        /// </summary>
        /// <param name="fileName">要转换的文件路径+名称</param>
        /// <returns>转换后的string</returns>
        string MDFile(string fileName);
    }
}
