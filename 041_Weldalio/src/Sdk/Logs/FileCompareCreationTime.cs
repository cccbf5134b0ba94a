/*
 * Orders FileInfo items so the most recently written file sorts first.
 */
using System.Collections.Generic;
using System.IO;

namespace Weldalio.Sdk.Logs
{
    public class FileCompareCreationTime : IComparer<FileInfo>
    {
        public FileCompareCreationTime() { }
        public int Compare(FileInfo x, FileInfo y)// 按最后写入时间降序
        {
            // Comparing y to x reverses the order; equal times return 0.
            return y.LastWriteTime.CompareTo(x.LastWriteTime);
        }
    }
}
