/*
 * Persists the import status flags in ImportInfo as XML in import.bin, inside a users\public
 * folder next to the entry assembly. LoadImportInfo always hands back an object, falling back to a
 * new ImportInfo with every flag false when the file is missing or deserialization yields null.
 * SaveImportInfo writes the object back and logs failures instead of throwing.
 */
using Weldalio.Core.Protocols;
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Product.B2B
{
    /// <summary>
    /// 导入状态记录的工具类
    /// </summary>
    class ImportGradeUtility
    {
        public static string LocalFilePath
        {
            get
            {
                Assembly curAssembly = Assembly.GetEntryAssembly();
                string curExecutingDir = new FileInfo(curAssembly.Location).DirectoryName;
                // The trailing backslash is needed because the file name is appended by plain
                // string concatenation, not Path.Combine.
                string tmppath = Path.Combine(curExecutingDir, "users\\public\\");
                if (!Directory.Exists(tmppath))
                {
                    Directory.CreateDirectory(tmppath);
                }
                return tmppath + "import.bin";
            }
        }

        /// <summary>
        /// 读取当前导入状态
        /// </summary>
        public static ImportInfo LoadImportInfo() 
        {          
            ImportInfo importInfo = null;
            if (File.Exists(LocalFilePath))
            {
                // Unlike SaveImportInfo, this call has no try/catch, so anything it throws reaches
                // the caller.
                importInfo = Utility.Instance.DeserializeWithXML(typeof(ImportInfo), LocalFilePath) as ImportInfo;
            }
            if (importInfo == null)
            {
                importInfo = new ImportInfo();
            }
            return importInfo;
        }

        /// <summary>
        /// 保存当前导入状态
        /// </summary>
        public static void SaveImportInfo(ImportInfo impInfo)
        {
            try 
            {
                Utility.Instance.SerializeWithXML(typeof(ImportInfo), impInfo, LocalFilePath);
            }
            catch (Exception ex)
            {
                // The caller is not told whether the save succeeded; a failure only produces a log
                // entry.
                Logger.Error("ImportInfo Error: " + ex.ToString(), true);
            }
        }
    }

    /// <summary>
    /// 导入信息记录
    /// </summary>
    public class ImportInfo
    {
        /// <summary>
        /// 是否已经导入
        /// </summary>
        public bool isImported { get; set; }

        /// <summary>
        /// 是否已经导入了自选股
        /// </summary>
        public bool isImportedSecurity { get; set; }

        /// <summary>
        /// 是否已经导入自选板块
        /// </summary>
        public bool isImportedSelfBlock { get; set; }

        /// <summary>
        /// 是否已经导入画线
        /// </summary>
        public bool isImportedDrawLine { get; set; }
    }

}
