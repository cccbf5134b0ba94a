namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 文件夹帮助
    /// </summary>
    public interface IDirectoryHelper : IWeldalioInterface
    {
        // 创建文件夹
        bool CreateDirectory(string path);

        // 删除文件夹
        bool DeleteDirectory(string dirPath);

        // 复制文件夹
        bool CopyDirectory(string sourceDir, string targetDir);
    }
}
