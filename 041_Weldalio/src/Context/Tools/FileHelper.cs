/*
 * A singleton that puts the file operations of Weldalio.Util.WeldalioFileHelper behind
 * IFileHelper. Delete, create, copy, XML save, text write, read, save and watcher creation each
 * pass their arguments on unchanged, and the class keeps no state between calls.
 */
using Weldalio.Util;
using System.Windows;
using System.Xml;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class FileHelper : Singleton<FileHelper>,IFileHelper
    {
        /// <summary>
        /// Members forward to Weldalio.Util.WeldalioFileHelper; the bool ones report the result to
        /// the caller.
        /// </summary>
        public bool Delete(string Path)
        {
            return Weldalio.Util.WeldalioFileHelper.Delete(Path);
        }

        public bool Create(string fileName)
        {
            return Weldalio.Util.WeldalioFileHelper.Create(fileName);
        }

        public bool Copy(string sourceFilePath, string targetFilePath)
        {
           return Weldalio.Util.WeldalioFileHelper.Copy(sourceFilePath, targetFilePath);

        }

        public bool XmlSave(XmlDocument xml, string fileName)
        {
           return Weldalio.Util.WeldalioFileHelper.XmlSave(xml, fileName);
        }

        /// <summary>
        /// Unlike Delete, Create, Copy and XmlSave, this method returns nothing, so the caller gets
        /// no success flag back.
        /// </summary>
        public void WriteAllText(string configFile, string content)
        {
            Weldalio.Util.WeldalioFileHelper.WriteAllText(configFile, content);
            return;
        }

        public string ReadFile(string date_path)
        {
            return Weldalio.Util.WeldalioFileHelper.ReadFile(date_path);
        }

        /// <summary>
        /// Like WriteAllText, this returns no result to check.
        /// </summary>
        public void SaveFile(string date_path, string Message)
        {
            Weldalio.Util.WeldalioFileHelper.SaveFile(date_path, Message);
        }

        /// <summary>
        /// This class keeps no reference to the returned watcher, so the caller holds it and is
        /// responsible for disposing it.
        /// </summary>
        public System.IO.FileSystemWatcher GenerationFileWatcher(string path, string filter)
        {
            return Weldalio.Util.WeldalioFileHelper.GenerationFileWatcher(path, filter);
        }
    }
}
