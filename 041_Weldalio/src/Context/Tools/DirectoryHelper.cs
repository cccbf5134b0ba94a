using Weldalio.Util;
using System.Windows;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class DirectoryHelper : Singleton<DirectoryHelper>, IDirectoryHelper
    {
        /// <summary>
        /// Each member forwards to Weldalio.Util.WeldalioDirectory and reports the result as a bool.
        /// </summary>
        public bool CreateDirectory(string path)
        {
            return Weldalio.Util.WeldalioDirectory.CreateDirectory(path);
        }

        public bool DeleteDirectory(string dirPath)
        {
            return Weldalio.Util.WeldalioDirectory.DeleteDirectory(dirPath);
        }

        /// <summary>
        /// The source is the first argument and the target the second.
        /// </summary>
        public bool CopyDirectory(string sourceDir, string targetDir)
        {
           return  Weldalio.Util.WeldalioDirectory.CopyDirectory(sourceDir, targetDir);
        }
    }
}
