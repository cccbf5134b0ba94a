/*
 * Loads, saves and converts XML documents and XmlSerializer-bound objects, using a directory plus
 * a file name. The loading methods log errors and return an empty or default result instead of
 * throwing, while WriteXml lets exceptions reach the caller. Each file method creates the
 * directory if it is missing and adds .xml when the name does not contain it.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Flight.Base;

namespace Flight.Util
{
    /// <summary>
    /// Xml文档处理类
    /// </summary>
    public class XmlHelper
    {
        /// <summary>
        /// 加载XmlDocument
        /// </summary>
        /// <param name="sPath">XML文件所在目录</param>
        /// <param name="sFileName">要加载的XML文件名</param>
        /// <returns></returns>
        public static XmlDocument LoadXml(string sPath, string sFileName)
        {
            XmlDocument objXmlDoc = new XmlDocument();
            // With no resolver, DTDs or external entities named in the file are not fetched.
            objXmlDoc.XmlResolver = null;
            // Blank arguments give an empty document without touching the disk.
            if (string.IsNullOrWhiteSpace(sPath) || string.IsNullOrWhiteSpace(sFileName))
            {
                return objXmlDoc;
            }
            try
            {
                if (!Directory.Exists(sPath))
                {
                    Directory.CreateDirectory(sPath);
                }
                // Contains tests anywhere in the name, so "data.xml.bak" is left unchanged, while
                // "data" becomes "data.xml".
                if (!sFileName.Contains(".xml"))
                {
                    sFileName += ".xml";
                }
                sFileName = Path.Combine(sPath, sFileName);
                // A missing file is not an error; the caller gets an empty document.
                if (File.Exists(sFileName))
                    objXmlDoc.Load(sFileName);
            }
            catch (Exception e)
            {
                Logger.LogError(e.ToString());
            }
            return objXmlDoc;
        }
        /// <summary>
        /// 将实体类序列化为xml字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xmlEntity"></param>
        /// <returns></returns>
        public static string XmlSerialize<T>(T xmlEntity) where T : class
        {
            StringWriter sw = new StringWriter();
            try
            {
                // Uses the object's runtime type, so a derived class is written with its own
                // members. A null argument throws inside try and gives an empty string.
                XmlSerializer xz = new XmlSerializer(xmlEntity.GetType());
                xz.Serialize(sw, xmlEntity);
                sw.Close();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
            }
            // StringWriter keeps its text after Close, so this still returns what was written;
            // after a failure it may be empty or partial.
            return sw.ToString();
        }
        /// <summary>
        /// 将xml字符串写入文件
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="sFileName"></param>
        /// <param name="content"></param>
        public static void WriteXml(string sPath, string sFileName, string content)
        {
            if (!Directory.Exists(sPath))
            {
                Directory.CreateDirectory(sPath);
            }
            if (!sFileName.Contains(".xml"))
            {
                sFileName += ".xml";
            }
            sFileName = Path.Combine(sPath, sFileName);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // Parsing before saving means invalid content throws here and no file is written;
            // valid content overwrites any existing file.
            doc.LoadXml(content);
            doc.Save(sFileName);
        }
        /// <summary>
        /// 反序列化xml文件为实体类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sPath"></param>
        /// <param name="sFileName"></param>
        /// <returns></returns>
        public static T XmlDeserialize<T>(string sPath, string sFileName) where T : class
        {
            // null for every reference T; returned when the arguments are blank, the file is
            // missing or reading fails.
            T msg = default(T);
            if (string.IsNullOrWhiteSpace(sPath) || string.IsNullOrWhiteSpace(sFileName))
            {
                return msg;
            }
            try
            {
                if (!Directory.Exists(sPath))
                {
                    Directory.CreateDirectory(sPath);
                }
                if (!sFileName.Contains(".xml"))
                {
                    sFileName += ".xml";
                }
                sFileName = Path.Combine(sPath, sFileName);
                if (File.Exists(sFileName))
                {
                    using (FileStream objFileStream = new FileStream(sFileName, FileMode.Open, FileAccess.Read))
                    using (XmlReader reader = XmlReader.Create(objFileStream, new XmlReaderSettings { XmlResolver = null }))
                    {
                        // Uses the static type T, so the file's root element must match what
                        // XmlSerializer expects for T.
                        XmlSerializer serializer = new XmlSerializer(typeof(T));
                        msg = (T)serializer.Deserialize(reader);
                        objFileStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
            }
            return msg;
        }
    }
}
