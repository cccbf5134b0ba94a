/*
 * Keeps string settings in an XML file, one child element per key under a single root (default
 * "Config"), with the value held in a "value" attribute. Callers set Directory and FilePath before
 * first use. CreateXml then creates the folder and, if needed, a file with an empty root, and
 * loads it into xmlDoc, which later calls reuse without reloading. SetValue updates or appends an
 * element and saves. GetValue reads one and adds an empty entry for an unknown key. Both pass
 * failures to DeleteConfigFile, which rebuilds the file only when the loaded document has no root.
 */
using System;
using System.IO;
using System.Xml;
namespace Weldalio.Util
{
    /// <summary>
    /// 配置文件读写基类
    /// </summary>
    public class XmlFileBase
    {
        public XmlDocument xmlDoc;
        public string Directory { get; set; } = string.Empty;
        public string FilePath { get; set; } = string.Empty;
        public string RootNode = "Config";
        /// <summary>
        /// 设置配置文件数据
        /// </summary>
        /// <param name="configuration">配置键</param>
        /// <param name="value">配置值</param>
        public virtual bool SetValue(string configuration, string value)
        {
            // A false result means the file was not saved, because the stored value already
            // matched or because saving failed.
            try
            {
                // After the first load, xmlDoc is reused as is, so changes other processes make to
                // the file are not seen, and Save overwrites them.
                CreateXml();
                XmlNode rootNode = xmlDoc.SelectSingleNode(RootNode);
                // The key is used as an XPath expression relative to the root, so it must be a
                // valid element name.
                XmlNode configNode = rootNode.SelectSingleNode(configuration);
                if (configNode != null)
                {
                    XmlElement configElm = (XmlElement)configNode;
                    // GetAttribute returns an empty string when the attribute is absent, so
                    // setting "" on an element without a value attribute counts as unchanged and
                    // returns false.
                    if (configElm.GetAttribute("value") == value)
                    {
                        return false;
                    }
                    configElm.SetAttribute("value", value);
                }
                else
                {
                    XmlElement configElm = CreateXmlElement(configuration, value);
                    rootNode.AppendChild(configElm);
                }
                xmlDoc.Save(FilePath);
            }
            catch (Exception ee)
            {
                // A loaded document without a root is treated as a corrupt file. The file is
                // deleted and rebuilt with an empty root, which discards every stored setting.
                DeleteConfigFile();
                LogHelper.Quote.LogWarn("filePath异常：" + ee.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取配置文件数据
        /// </summary>
        /// <param name="key">配置键</param>
        /// <returns>配置值</returns>
        public  string GetValue(string key)
        {
            CreateXml();
            string value = string.Empty;
            try
            {
                // If CreateXml left xmlDoc null, or the root is missing, this throws and the catch
                // returns the empty string.
                XmlNode node = xmlDoc.SelectSingleNode(RootNode).SelectSingleNode(key);
                if (node != null)
                {
                    // An element with no value attribute falls through and returns the empty
                    // string without writing anything.
                    XmlAttribute configAttribute = node.Attributes["value"];
                    if (configAttribute != null)
                    {
                        return configAttribute.Value;
                    }
                }
                else if (node == null) //文件中没有设置默认值
                {
                    string _value = string.Empty;
                    // Reading an unknown key writes it to disk at once with an empty value.
                    AddOneConfiguration(key, _value);
                    return _value;
                }
            }
            catch (Exception ee)
            {
                DeleteConfigFile();
                LogHelper.Quote.LogWarn("filePath异常：" + ee.ToString());
            }
            return value;
        }

        /// <summary>
        /// Assumes the root exists; it is only reached from GetValue after the root lookup
        /// succeeded.
        /// </summary>
        private void AddOneConfiguration(string configuration, string value)
        {
            XmlNode rootNode = xmlDoc.SelectSingleNode(RootNode);

            XmlElement configElm = CreateXmlElement(configuration, value);
            rootNode.AppendChild(configElm);
            xmlDoc.Save(FilePath);
        }

        /// <summary>
        /// 创建Xml元素
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        private XmlElement CreateXmlElement(string name, string value)
        {
            XmlElement configElm = xmlDoc.CreateElement(name);
            configElm.SetAttribute("value", value);
            return configElm;
        }

        /// <summary>
        /// 创建Xml
        /// </summary>
        public void CreateXml()
        {
            try
            {
                if (xmlDoc == null)
                {
                    xmlDoc = new XmlDocument();
                    // With Directory left as its empty default, CreateDirectory throws
                    // ArgumentException, and the general catch below resets xmlDoc.
                    if (!System.IO.Directory.Exists(Directory)) //如果不存在就创建目录 
                    {
                        System.IO.Directory.CreateDirectory(Directory);
                    }

                    // The new file holds only the declaration and an empty <Config/> root.
                    if (!System.IO.File.Exists(FilePath))//如果config文件不存在，就创建一个XML文件，并且保存。
                    {
                        XmlDeclaration xmldecl;
                        xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                        xmlDoc.AppendChild(xmldecl);
                        XmlElement root = xmlDoc.CreateElement(RootNode);
                        xmlDoc.AppendChild(root);
                        xmlDoc.Save(FilePath);
                    }
                    xmlDoc.Load(FilePath);
                }
            }
            catch (XmlException ee)
            {
                // The file content could not be parsed. The document is kept so the caller
                // finds the missing root and rebuilds the file.
                LogHelper.Quote.LogWarn("filePath异常：" + ee.ToString());
            }
            catch (Exception ee)
            {
                // Clearing the document makes the next call retry creation and loading from the
                // start.
                xmlDoc = null;
                LogHelper.Quote.LogWarn("filePath异常：" + ee.ToString());
            }
        }

        /// <summary>
        /// 如果xml乱码删除文件
        /// </summary>
        private void DeleteConfigFile()
        {
            // Acts only on a document that exists but has no root; a null document or a valid root
            // leaves the file alone.
            if (xmlDoc == null || xmlDoc.SelectSingleNode(RootNode) != null)
                return;
            try
            {
                xmlDoc.RemoveAll();
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // Clearing xmlDoc sends CreateXml down its creation path, which writes a fresh file
            // with an empty root.
            xmlDoc = null;
            CreateXml();
        }
    }
}
