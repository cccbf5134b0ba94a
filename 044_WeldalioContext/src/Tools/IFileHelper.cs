/*
 * File helpers: delete, create and copy return success as a bool, XML documents and text can be
 * written, and files can be read back as strings. GenerationFileWatcher returns a
 * FileSystemWatcher for a path and a filter pattern.
 */
using System.IO;
using System.Xml;

namespace Weldalio.Context.Tools
{
    public interface IFileHelper : IWeldalioInterface
    {
        //删除文件
        bool Delete(string Path);

        //创建文件
        bool Create(string fileName);

        //复制文件
        bool Copy(string sourceFilePath, string targetFilePath);

        bool XmlSave(XmlDocument xml, string fileName);

        /// <summary>
        /// 写文件
        /// </summary>
        void WriteAllText(string configFile, string content);

        //读文件
        string ReadFile(string date_path);

        void SaveFile(string date_path, string Message);

        FileSystemWatcher GenerationFileWatcher(string path, string filter);
    }
}
