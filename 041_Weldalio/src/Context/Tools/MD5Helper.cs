using System.Security.Cryptography;
using Weldalio.Util;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class Md5Helper : Singleton<Md5Helper>, IMd5Helper
    {
        /// <summary>
        ///     计算数组MD5
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public byte[] MD5Array(byte[] input)
        {
            // The three members forward to Weldalio.Util.MD5CSharp for a byte array, a string and a
            // file path.
            return Weldalio.Util.MD5CSharp.MD5Array(input);
        }

        /// <summary>
        ///     计算字符串的MD5
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public string MDString(string message)
        {
            return Weldalio.Util.MD5CSharp.MDString(message);
        }

        /// <summary>
        ///     计算文件的MD5
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string MDFile(string fileName)
        {
            // Takes a path, so the result depends on the file's contents when the call runs.
            return Weldalio.Util.MD5CSharp.MDFile(fileName);
        }
    }
}
