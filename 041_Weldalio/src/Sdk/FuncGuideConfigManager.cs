/*
 * Stores string settings in an XML file under the application's "users" folder, one element per
 * key under a "Config" root, with the value held in a "value" attribute. The singleton getter sets
 * the static directory and file paths, builds the instance and calls CreateXml, which creates the
 * folder and a root-only file when they are missing and then loads the file into one shared static
 * XmlDocument. GetValue and SetValue both call CreateXml first, so each access starts from what is
 * on disk. GetValue writes an empty entry for a missing key, and SetValue saves only when the
 * value differs. Failures while loading in the getter or reading in GetValue delete the file and
 * rebuild it empty.
 */
using Weldalio.Util;
using System;
using System.Xml;
using System.IO;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public class FuncGuideConfigManager
    {
        /// <summary>
        /// Root element name, used both when the file is created and as the starting node for every
        /// lookup.
        /// </summary>
        private readonly string RootNode = "Config";

        /// <summary>
        /// Guards only the creation of the instance; GetValue and SetValue use the shared document
        /// without taking this lock.
        /// </summary>
        private static readonly object lockhelper = new object();

        /// <summary>
        /// Set only inside the instance getter, so every other member relies on the instance having
        /// been obtained through it first.
        /// </summary>
        private static string directory = string.Empty;
        private static string filePath = string.Empty;

        private static FuncGuideConfigManager _instance;
        public static FuncGuideConfigManager instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (lockhelper)
                    {
                        if (_instance == null)
                        {
                            directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users");

                            filePath = Path.Combine(directory, "FuncGuideConfig.xml");

                            _instance = new FuncGuideConfigManager();
                            // CreateXml must run before the Load below so that the folder, the
                            // file and the static document all exist.
                            _instance.CreateXml();

                            try
                            {
                                // This load runs outside CreateXml's own catch, so a file that
                                // cannot be parsed reaches the handler below, which deletes it and
                                // leaves an empty root in its place.
                                xmlDoc.Load(filePath);
                            }
                            catch (Exception ex)
                            {
                                _instance.DeleteConfigFile();
                                LogHelper.Quote.LogWarn("FuncGuideConfig.xml异常：" + ex.ToString());
                            }
                        }
                    }
                }
                return _instance;
            }
        }

        public string LastVersion { get; set; } = String.Empty;

        /// <summary>
        /// Shared by every call and created lazily by CreateXml.
        /// </summary>
        private static XmlDocument xmlDoc = null;

        public string GetValue(string key)
        {
            this.CreateXml();

            string value = string.Empty;
            try
            {
                // The key is evaluated as an XPath step under the root, so a key that fails to
                // parse ends up in the catch below.
                XmlNode rootNode = xmlDoc.SelectSingleNode(RootNode);
                XmlNode node = rootNode.SelectSingleNode(key);
                if (node != null)
                {
                    // An element without a "value" attribute falls through and returns the empty
                    // string.
                    XmlAttribute attribute = node.Attributes["value"];
                    if (attribute != null)
                    {
                        return attribute.Value;
                    }
                }
                else if (node == null)
                {
                    // A missing key is saved at once with an empty value, so the next read finds
                    // it; on a fresh file, GetValue("IsShowMouseOrderTips") returns "" and adds
                    // <IsShowMouseOrderTips value="" />.
                    string newValue = string.Empty;
                    this.AddOneConfiguration(key, newValue ?? string.Empty);
                    return newValue ?? string.Empty;
                }
            }
            catch (Exception e)
            {
                // Any failure resets the file to an empty root, and the caller gets the empty
                // string.
                DeleteConfigFile();
                LogHelper.Quote.LogWarn("FuncGuideConfig.xml异常：" + e.ToString());
            }

            return value;
        }

        /// <summary>
        /// Returns false when the stored value already equals the new one or when the save failed;
        /// a failed save leaves the file as it was.
        /// </summary>
        public bool SetValue(string configuration, string value)
        {
            try
            {
                CreateXml();

                XmlNode rootNode = xmlDoc.SelectSingleNode(RootNode);

                XmlNode node = rootNode.SelectSingleNode(configuration);

                if (node != null)
                {
                    XmlElement element = (XmlElement)node;
                    string val = element.GetAttribute("value");
                    // GetAttribute returns "" when the attribute is absent, so setting "" on such
                    // an element counts as no change and nothing is written.
                    if (val == value)
                    {
                        //如果值一样，不进行操作, 不存储
                        return false;
                    }
                    element.SetAttribute("value", value);
                }
                else
                {
                    XmlElement newNode = CreateXmlElement(configuration, value);

                    rootNode.AppendChild(newNode);
                }

                xmlDoc.Save(filePath);
            }
            catch (Exception e)
            {
                // Reloads from disk so the shared document drops any in-memory edit that was not
                // saved.
                CreateXml();
                LogHelper.Quote.LogWarn("FuncGuideConfig.xml异常：" + e.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends without checking for an existing element, so it is only called after a lookup
        /// has found none. It saves immediately.
        /// </summary>
        private void AddOneConfiguration(string configuration, string value)
        {
            XmlNode rootNode = xmlDoc.SelectSingleNode(RootNode);

            rootNode.AppendChild(this.CreateXmlElement(configuration, value));

            xmlDoc.Save(filePath);

        }
        /// <summary>
        /// The name must be a valid XML name, or CreateElement throws.
        /// </summary>
        private XmlElement CreateXmlElement(string name, string value)
        {
            XmlElement element = xmlDoc.CreateElement(name);
            element.SetAttribute("value", value);

            return element;
        }
        /// <summary>
        /// Errors are logged here and not rethrown, so callers carry on with whatever the document
        /// holds after a failed load.
        /// </summary>
        private void CreateXml()
        {
            try
            {
                if (null == xmlDoc)
                {
                    xmlDoc = new System.Xml.XmlDocument();
                    // With no resolver, external resources referenced by the file are not fetched
                    // during Load.
                    xmlDoc.XmlResolver = null;
                }

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                if (!File.Exists(filePath))
                {
                    xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", ""));
                    XmlElement rootNode = xmlDoc.CreateElement(RootNode);
                    xmlDoc.AppendChild(rootNode);
                    xmlDoc.Save(filePath);
                }

                // Always reloads, even right after creating the file, so the in-memory document
                // matches the disk.
                xmlDoc.Load(filePath);
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogWarn("FuncGuideConfig.xml异常：" + e.ToString());
            }
        }

        /// <summary>
        /// Clears the in-memory document, removes the file, then rebuilds an empty root through
        /// CreateXml; if the delete throws, the exception propagates and no rebuild happens.
        /// </summary>
        private void DeleteConfigFile()
        {
            try
            {
                xmlDoc.RemoveAll();
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            CreateXml();
        }
    }
}
