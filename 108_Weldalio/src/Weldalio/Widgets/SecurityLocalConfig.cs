/*
 * Stores a per-user list of specially followed securities, plus one saved tab state, in an XML
 * file under the users folder of the application directory. A shared instance is created on first
 * access and creates the file if it is missing. After that, each public method loads the whole
 * file, reads or edits it, and saves it again; no copy is kept between calls. An exception in any
 * method except ReadUserConfig deletes the file and reports to the APM center, and only the
 * constructor creates the file again.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using Weldalio.Core;
    using Weldalio.Core.Extension;
    using Weldalio.Core.Protocols;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Apm;
    using Weldalio.UI;

    /// <summary>
    /// 本地配置xml(特别关注配置)
    /// </summary>
    public class SecurityLocalConfig
    {
        /// <summary>
        /// The path is fixed at construction from the current user name, so an existing instance
        /// does not notice a change of user.
        /// </summary>
        private readonly string XmlPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "SpecialAttentionSecuritiesConfig.xml");
        private static SecurityLocalConfig? _SecurityLocal;
        /// <summary>
        /// 每个人的股票配置
        /// </summary>
        public static SecurityLocalConfig SecurityLocal
        {
            get
            {
                // Created on first access and reused after that.
                if (_SecurityLocal == null)
                {
                    _SecurityLocal = new SecurityLocalConfig();
                }

                return _SecurityLocal;
            }
        }

        /// <summary>
        /// 本地特别关注股票集合
        /// </summary>
        public List<Security> LocalSecurityList
        {
            get
            {
                // Each read reloads and reparses the file and returns a new list, so changes made
                // to that list are not saved.
                return this.GetUserAttentionSecurities();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityLocalConfig"/> class.
        /// </summary>
        public SecurityLocalConfig()
        {
            if (File.Exists(this.XmlPath) == true)
            {
                // The returned list is discarded; the call only checks the file and deletes it if
                // it cannot be read.
                this.GetUserAttentionSecurities(); // 当前登录客户的 特别关注
            }
            else
            {
                this.CreateSpecialAttentionXML();
            }
        }

        /// <summary>
        /// 创建本地特别关注XML
        /// </summary>
        private void CreateSpecialAttentionXML()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // The declaration names GB2312 encoding, and the new file holds only an empty
                // SecuritiesConfig root.
                XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "GB2312", string.Empty);
                xmlDoc.AppendChild(xmlDeclaration);
                XmlElement xmlRoot = xmlDoc.CreateElement("SecuritiesConfig");
                xmlDoc.AppendChild(xmlRoot);
                // Save fails if the user's folder does not exist, and that failure ends in the
                // catch below.
                xmlDoc.Save(this.XmlPath);
            }
            catch (Exception e)
            {
                // A failed create removes any partly written file before the error is reported.
                this.IfErrorDeleteFile();
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "SecurityListWidget",
                    Business = "CreateSpecialAttentionXML",
                    Message = "防止文件意外删除",
                }, e);
            }
        }

        /// <summary>
        /// 获取当前用户的关注股票集合
        /// </summary>
        /// <returns></returns>
        private List<Security> GetUserAttentionSecurities()
        {
            List<Security> outSecurityList = new ();
            try
            {
                XmlDocument xmlDoc = new ();
                xmlDoc.Load(this.XmlPath);
                // Finds Security elements at any depth, not only directly under the root.
                XmlNodeList? xmlNodeList = xmlDoc.SelectNodes(@"//Security");
                if (xmlNodeList != null)
                {
                    foreach (XmlNode node in xmlNodeList)
                    {
                        // A Security element that lacks market or code throws here; the entries
                        // read so far are still returned, but the file is deleted.
                        string market = node.Attributes!["market"]!.Value.ToString();
                        string code = node.Attributes!["code"]!.Value.ToString();
                        outSecurityList.Add(new Security(market, code));
                    }
                }
            }
            catch (Exception ex)
            {
                // After this deletion, later reads fail to load the file and return an empty list
                // until a new instance creates the file again.
                this.IfErrorDeleteFile();
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "SecurityListWidget",
                    Business = "GetUserAttentionSecurities",
                    Message = "获取当前用户的关注股票",
                }, ex);
            }

            return outSecurityList;
        }

        /// <summary>
        /// 从特别关注区删除股票
        /// </summary>
        /// <param name="security">贴上转移标记股票</param>
        public void DeleteFromXml(Security security)
        {
            try
            {
                //// 读取xml文件
                XmlDocument xmlDoc = new ();
                xmlDoc.Load(this.XmlPath);

                // 每次查找一支股票进行删除
                XmlNode? xmlNode = xmlDoc.SelectSingleNode(@"//Security[@market='" + security.Market.ToString() + @"' and @code='" + security.Code + @"']");
                if (xmlNode != null)
                {
                    xmlNode.ParentNode!.RemoveChild(xmlNode);
                }

                // The file is saved even when nothing matched, which leaves its content unchanged.
                xmlDoc.Save(this.XmlPath);
            }
            catch (Exception e)
            {
                this.IfErrorDeleteFile();
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "SecurityListWidget",
                    Business = "DeleteFromXml",
                }, e);
            }
        }

        /// <summary>
        /// 把股票添加到特别关注区
        /// </summary>
        /// <param name="security">贴上转移标记股票</param>
        public void WriteToXml(Security security)
        {
            try
            {
                //// 读取xml文件
                XmlDocument xmlDoc = new ();
                xmlDoc.Load(this.XmlPath);
                // If the file has lost its root element, a new SecuritiesConfig element is added
                // before the entry.
                XmlNode? xmlNode = xmlDoc.SelectSingleNode(@"//SecuritiesConfig");
                if (xmlNode == null)
                {
                    XmlElement xmlRoot = xmlDoc.CreateElement("SecuritiesConfig");
                    xmlDoc.AppendChild(xmlRoot);
                    xmlNode = xmlRoot;
                }

                // There is no duplicate check, so adding the same market and code twice stores two
                // elements.
                XmlElement xmlConfig = xmlDoc.CreateElement("Security");
                xmlConfig.SetAttribute("market", security.Market.ToString());
                xmlConfig.SetAttribute("code", security.Code.ToString());
                xmlNode!.AppendChild(xmlConfig);
                xmlDoc.Save(this.XmlPath);
            }
            catch (Exception e)
            {
                // This method also writes the exception messages to Logger before the file is
                // removed.
                Logger.Error("WriteToXml.InnerException => :" + e.InnerException?.Message + "   WriteToXml.Message =>: " + e.Message, true);
                this.IfErrorDeleteFile();
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "SecurityListWidget",
                    Business = "WriteToXml",
                    Message = "把添加到特别关注的写到文件里边去",
                }, e);
            }
        }

        /// <summary>
        /// 如果读取文件时出现异常则删除文件
        /// </summary>
        private void IfErrorDeleteFile()
        {
            try
            {
                // Failures here are only logged and reported; they do not reach the calling
                // method's catch.
                if (File.Exists(this.XmlPath))
                {
                    File.Delete(this.XmlPath);
                }
            }
            catch (Exception e)
            {
                string message = "IfErrorDeleteFile.InnerException => :" + e.InnerException?.Message + "   IfErrorDeleteFile.Message =>: " + e.Message;
                Logger.Error(message, true);

                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                new WidgetStatisticInfo()
                {
                    WidgetName = "SecurityListWidget",
                    Business = "WriteToXml",
                    Message = message,
                }, e);
            }
        }

        /// <summary>
        /// 把最后一个选中的tab写入到配置文件中
        /// </summary>
        /// <param name="leftItemStyle">tab的索引</param>
        public void WriteToXmlUserConfig(string leftItemStyle)
        {
            try
            {
                //// 读取xml文件
                XmlDocument xmlDoc = new ();
                xmlDoc.Load(this.XmlPath);
                XmlNode? xmlNode = xmlDoc.SelectSingleNode(@"//CheckState");
                if (xmlNode == null)
                {
                    XmlElement xmlRoot = xmlDoc.CreateElement("CheckState");
                    xmlRoot.SetAttribute("state", leftItemStyle);
                    // Appended to the document's last child; in a file made by
                    // CreateSpecialAttentionXML, that is the SecuritiesConfig root, which comes
                    // after the declaration.
                    xmlDoc.LastChild?.AppendChild(xmlRoot);
                    xmlNode = xmlRoot;
                }

                // Runs for both existing and new elements; an existing CheckState without a state
                // attribute throws here, and the file is then deleted.
                xmlNode!.Attributes!["state"]!.Value = leftItemStyle;
                xmlDoc.Save(this.XmlPath);
            }
            catch (Exception e)
            {
                this.IfErrorDeleteFile();
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "SecurityListWidget",
                    Business = "WriteToXmlUserConfig",
                    Message = "批量关注",
                }, e);
            }
        }

        /// <summary>
        /// 读取之前配置的key下标
        /// </summary>
        /// <returns>返回key</returns>
        public string? ReadUserConfig()
        {
            try
            {
                //// 读取xml文件
                XmlDocument xmlDoc = new ();
                xmlDoc.Load(this.XmlPath);
                XmlNode? xmlNode = xmlDoc.SelectSingleNode(@"//CheckState");
                // A missing CheckState, or an empty state, yields null, meaning no saved tab.
                string? stateKey = xmlNode?.Attributes!["state"]!.Value.ValueAsString();
                return string.IsNullOrEmpty(stateKey) ? null : stateKey;
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "SecurityListWidget",
                    Business = "ReadUserConfig",
                }, e);
                // Unlike the other methods, a read error keeps the file and returns "0" instead of
                // null.
                return "0";
            }
        }
    }
}
