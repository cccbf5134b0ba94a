/*
 * Holds data for an update package: a list of files, each with a name, a checksum, a source path
 * inside the package and an optional destination path. FileList stays null until it is assigned.
 */
using System.Collections.Generic;

namespace CynoLix
{
    public class UpdateFileData
    {
        public List<FileProperties> FileList { get; set; }
    }

    public class FileProperties
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 目标文件的校验码
        /// </summary>
        public string Md5Value { get; set; }

        /// <summary>
        /// 升级包中的完整路径和文件名
        /// </summary>
        public string SourceFilePath { get; set; }


        /// <summary>
        /// 目标文件的路径，如果为空则执行过去的覆盖模式，如果有值则执行先删除旧文件，再复制新文件的模式
        /// </summary>
        public string DestFilePath { get; set; }
    }
}
