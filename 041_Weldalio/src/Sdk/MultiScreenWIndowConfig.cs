/*
 * Stores per-window settings in the XML file
 * users\<user>\MultiScreen\<folder>\MultiScreenWindowConfig.xml, under the application base
 * directory. Assigning ConfigDirectoryName sets the path and loads or creates the document, so it
 * must come before any other call. The document holds a TitleBar tree of nested Node elements
 * keyed by an index attribute, where one child per level carries is-selected="True", and a
 * CommonNode of elements named by key that hold string values. Each change is saved at once. The
 * title methods reset the file to an empty skeleton on any exception; GetValue and SetValue log
 * the error and rethrow.
 */
using Weldalio.Sdk.MultiScreen;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Weldalio.Sdk
{
    public class MultiScreenWindowConfig: IMSConfig
    {
        #region 成员变量
        private string _configPath;
        #endregion

        #region 属性
        public string ConfigPath { get { return _configPath; } }
        #endregion

        #region 成员变量
        private XmlDocument xmlDoc;
        private string _configDirectoryName;
        #endregion

        #region 构造函数
        public MultiScreenWindowConfig()
        {
        }
        #endregion

        #region 公有方法
        /// <summary>
        /// 获取当前选择的标题
        /// </summary>
        /// <returns>Title</returns>
        public string GetSelectedTitle(params object[] names)
        {
            // With no names it returns the index of the selected top-level node. With names
            // ("2","5") it queries
            // TitleBar/Node[@index='2']/Node[@index='5']/Node[@is-selected='True'] and returns
            // that node's index. It returns "" when nothing is selected, null when the selected
            // node has no index attribute, and "0" after an exception.
            try
            {
                // If the file has been deleted since loading, the skeleton is rebuilt, so the
                // query below runs on an empty tree and returns "".
                if (!File.Exists(_configPath))
                {
                    InitSettingsConfig();
                }
                var isTrueStr = "TitleBar" + String.Format("/Node[@is-selected='{0}']", (Boolean.TrueString));
                if (names != null && names.Any())
                {
                    var firstParam = names[0];
                    isTrueStr = "TitleBar/Node" + string.Format("[@index='{0}']", firstParam);
                    for (int index = 1; index < names.Length; index++)
                    {
                        var param = names[index];
                        String partSelectStr = String.Format("/Node[@index='{0}']", param);
                        isTrueStr += (partSelectStr);
                    }

                    isTrueStr += ("/Node[@is-selected='" + Boolean.TrueString + "']");
                }
                var result = string.Empty;
                var xmlNode = xmlDoc.DocumentElement.SelectSingleNode(isTrueStr);
                if (xmlNode != null)
                {
                    result = xmlNode.Attributes["index"]?.Value;
                }

                return result;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $@"MultiScreenWindowConfig.GetSelectedTitle", ex.ToString());
                InitSettingsConfig();
                return "0";
            }
        }

        /// <summary>
        /// 设置当前选择的标题
        /// </summary>
        /// <param name="names"></param>
        public void SetSelectedTitle(params object[] names)
        {
            // Example with names (1,3,7): the first pass makes sure Node 1 and its child Node 3
            // exist. The second pass clears the selected child of Node 3 and marks Node 7 as
            // selected, creating Node 7 if needed. With a single name the parent is TitleBar
            // itself.
            try
            {
                if (names == null || !names.Any())
                {
                    return;
                }

                foreach (var item in names)
                {
                    // Names that are not integers pass this check, but any negative integer aborts
                    // the whole call before anything changes.
                    if (int.TryParse(item.ToString(), out var index) && index < 0)
                    {
                        return;
                    }
                }

                //--------填充节点-----------

                var xmlNode = xmlDoc.DocumentElement.SelectSingleNode("TitleBar");
                // Recreates TitleBar if the loaded file lacks it.
                if (xmlNode == null)
                {
                    xmlNode = xmlDoc.CreateElement("TitleBar");
                    xmlDoc.DocumentElement.AppendChild(xmlNode);
                }
                var nodePath = "TitleBar";
                // Starts at 1 and reads names[index - 1], so it walks every name except the last;
                // those are the ancestors of the node being selected.
                for (int index = 1; index < names.Length; index++)
                {
                    var obj = names[index - 1];
                    var part1 = string.Format("/Node[@index='{0}']", obj);
                    nodePath += part1;
                    var newNode = xmlDoc.DocumentElement.SelectSingleNode(nodePath);
                    if (newNode == null)
                    {
                        var child = xmlDoc.CreateElement("Node");
                        child.SetAttribute("index", obj.ToString());
                        // Ancestor nodes created here get only an index attribute and no
                        // is-selected flag.
                        xmlNode.AppendChild(child);
                        newNode = child;
                    }

                    xmlNode = newNode;
                }

                //--------更新节点选中属性-----------
                var isTrueStr = "TitleBar";
                var selectCurrentStr = "TitleBar";
                for (int index = 0; index < names.Length; index++)
                {
                    var obj = names[index];
                    var part1 = String.Format("/Node[@index='{0}']", obj);
                    var part2 = "/Node";
                    selectCurrentStr += (part1);
                    // The last step differs: isTrueStr ends in a wildcard Node to find whichever
                    // sibling is selected now, while selectCurrentStr names the exact target.
                    isTrueStr += index == names.Length - 1 ? part2 : part1;
                }

                isTrueStr += ("[@is-selected='" + Boolean.TrueString + "']");

                Dictionary<string, string> attributes = new Dictionary<string, string>();
                // These attributes are used only when the target node does not exist yet and must
                // be created.
                var fiexName = names[names.Length - 1].ToString();
                attributes.Add("index", fiexName);
                attributes.Add("is-selected", Boolean.TrueString);
                //之前选中节点属性置为false
                var lastIsTrueXmlNode = xmlDoc.DocumentElement.SelectSingleNode(isTrueStr);
                // Only the first selected sibling is matched, so at most one node per call is
                // reset to False.
                if (lastIsTrueXmlNode != null)
                {
                    var xmlElement = lastIsTrueXmlNode as XmlElement;
                    if (xmlElement != null)
                    {
                        xmlElement.SetAttribute("is-selected", Boolean.FalseString);
                    }
                }
                //当前选中节点属性置为true，不存在则创建

                var nowXmlNode = xmlDoc.DocumentElement.SelectSingleNode(selectCurrentStr);
                // The old flag is cleared before the new one is set, so reselecting the node that
                // is already selected leaves it True.
                var currentElement = nowXmlNode as XmlElement;
                if (currentElement != null)
                {
                    currentElement.SetAttribute("is-selected", Boolean.TrueString);
                }
                else
                {
                    var nowXmlElement = xmlDoc.CreateElement("Node");
                    foreach (var kvp in attributes)
                    {
                        nowXmlElement.SetAttribute(kvp.Key, kvp.Value);
                    }

                    // xmlNode is the deepest ancestor reached by the first loop, which becomes the
                    // parent of a newly created target.
                    if (xmlNode != null)
                    {
                        xmlNode.AppendChild(nowXmlElement);
                    }
                }

                xmlDoc.Save(_configPath);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $@"MultiScreenWindowConfig.SetSelectedTitle", ex.ToString());
                InitSettingsConfig();
            }
        }

        /// <summary>
        /// 获取当前选择的标题附带的Data信息
        /// </summary>
        public string GetSelectedTitleData(params object[] names)
        {
            // Needs at least two names and reads extra-data from the selected child two levels
            // down. Fewer names throw inside the try, which resets the file and returns null; no
            // selected node gives "".
            try
            {
                var result = string.Empty;

                var isTrueStr = "TitleBar/Node" + string.Format("[@index='{0}']", names[0]) +
                                string.Format("/Node[@index='{0}']", names[1]) + String.Format("/Node[@is-selected='{0}']", Boolean.TrueString);

                var xmlNode = xmlDoc.DocumentElement.SelectSingleNode(isTrueStr);
                if (xmlNode != null)
                {
                    result = xmlNode.Attributes["extra-data"]?.Value;
                }

                return result;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $@"MultiScreenWindowConfig.GetSelectedTitleData", ex.ToString());
                InitSettingsConfig();
                return null;
            }
        }

        /// <summary>
        /// 设置当前选择的标题附带Data信息
        /// </summary>
        public void SetSelectedTitleWithData(string data, params object[] names)
        {
            // Null or empty data skips everything, including the selection. The data is written on
            // the node at exactly names[0]/names[1]/names[2], so at least three names are needed.
            // With fewer, the exception comes after SetSelectedTitle has saved, and the catch then
            // resets the whole file.
            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    return;
                }

                SetSelectedTitle(names);
                var selectCurrentStr = "TitleBar/Node" + string.Format("[@index='{0}']", names[0]) +
                                       string.Format("/Node[@index='{0}']", names[1]) + string.Format("/Node[@index='{0}']", names[2]);

                var nowXmlNode = xmlDoc.DocumentElement.SelectSingleNode(selectCurrentStr) as XmlElement;

                if (nowXmlNode != null)
                {
                    nowXmlNode.SetAttribute("extra-data", data);
                    xmlDoc.Save(_configPath);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $@"MultiScreenWindowConfig.SetSelectedTitleWithData", ex.ToString());
                InitSettingsConfig();
            }
        }

        /// <summary>
        /// 存储通用信息
        /// </summary>
        public void SetValue(string key, string SetValue)
        {
            // The key becomes an element name and is also used as an XPath query, so it must be a
            // valid XML name. Otherwise CreateElement or SelectSingleNode throws, and the error is
            // logged and rethrown.
            try
            {
                var commonNode = xmlDoc.DocumentElement.SelectSingleNode("CommonNode");
                if (commonNode == null)
                {
                    commonNode = xmlDoc.CreateElement("CommonNode");
                    xmlDoc.DocumentElement.AppendChild(commonNode);
                }

                var keyNode = commonNode.SelectSingleNode(key);
                if (keyNode == null)
                {
                    XmlElement keyVlaueEle = xmlDoc.CreateElement(key);
                    keyVlaueEle.InnerText = SetValue;
                    commonNode.AppendChild(keyVlaueEle);
                }
                else
                {
                    keyNode.InnerText = SetValue;
                }

                xmlDoc.Save(_configPath);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $@"MultiScreenWindowConfig.SetValue", ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// 取通用信息
        /// </summary>
        public String GetValue(string key, string defaultValue = "true")
        {
            // Returns defaultValue ("true" unless given) when CommonNode or the key element is
            // missing. An element that exists but is empty returns "".
            try
            {
                var result = defaultValue;

                var commonNode = xmlDoc.DocumentElement.SelectSingleNode("CommonNode");
                if (commonNode == null)
                {
                    return result;
                }

                var keyNode = commonNode.SelectSingleNode(key);
                if (keyNode == null)
                {
                    return result;
                }

                return keyNode.InnerText;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $@"MultiScreenWindowConfig.GetValue", ex.ToString());
                throw ex;
            }
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// Deletes any existing file and writes a skeleton: an XML declaration, then a
        /// MultiScreenWindow root holding an empty TitleBar and an empty CommonNode. All earlier
        /// settings in the file are lost. The save-then-load round trip leaves xmlDoc matching the
        /// file on disk.
        /// </summary>
        private void InitSettingsConfig()
        {
            if (File.Exists(_configPath))
            {
                File.Delete(_configPath);
            }

            xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.AppendChild(xmldecl);
            XmlElement xmlNode = xmlDoc.CreateElement("MultiScreenWindow");
            xmlDoc.AppendChild(xmlNode);
            XmlElement titleNode = xmlDoc.CreateElement("TitleBar");
            xmlDoc.DocumentElement.AppendChild(titleNode);

            var commonNode = xmlDoc.CreateElement("CommonNode");
            xmlDoc.DocumentElement.AppendChild(commonNode);

            xmlDoc.Save(_configPath);
            xmlDoc.Load(_configPath);
        }

        public string ConfigDirectoryName
        {
            get
            {
                return _configDirectoryName;
            }
            set
            {
                _configDirectoryName = value;
                var windowFladirectory = Helpers.GetCurUserName();
                var directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    "users\\" + windowFladirectory + "\\MultiScreen\\" + _configDirectoryName);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                _configPath = Path.Combine(directory, "MultiScreenWindowConfig.xml");
                if (!File.Exists(_configPath))
                {
                    InitSettingsConfig();
                }
                else
                {
                    LoadDocument();
                }
            }
        }

        /// <summary>
        /// 加载配置文件
        /// </summary>
        private void LoadDocument()
        {
            // A file that cannot be read or parsed is logged and replaced by a fresh skeleton,
            // dropping its contents.
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.Load(_configPath);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $@"MultiScreenWindowConfig.LoadDocument", ex.ToString());
                InitSettingsConfig();
            }
        }

        #endregion
    }
}
