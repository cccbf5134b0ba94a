/*
 * Keeps a per-user XML list of specially watched securities, plus a saved side-panel state, behind
 * one lazily created shared instance. The document is loaded from disk once per instance, or built
 * and saved empty when the file is absent. Reads parse it into a cached list. Writes edit the
 * in-memory document, save it, drop the cached list and raise AttentionChanged with the added and
 * removed securities. Every method that touches the document takes the same static lock, and in
 * most catch blocks the file on disk is deleted while the in-memory document is kept.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using Weldalio.Sdk.Apm;
using Weldalio.Core.Protocols;
using Weldalio.Core.Extension;

namespace Weldalio.Sdk
{
    public class SecurityLocalConfig
    {
        private static SecurityLocalConfig _SecurityLocal;
        /// <summary>
        /// Created on first read without locking; XmlPath, and with it the user name, is fixed at
        /// that moment, so later reads keep using the first user's file.
        /// </summary>
        public static SecurityLocalConfig SecurityLocal
        {
            get
            {
                if (_SecurityLocal == null)
                    _SecurityLocal = new SecurityLocalConfig();
                return _SecurityLocal;
            }

        }

        /// <summary>
        /// Resolves to &lt;base directory&gt;/users/&lt;current user
        /// name&gt;/SpecialAttentionSecuritiesConfig.xml, evaluated once when the instance is
        /// constructed.
        /// </summary>
        readonly string XmlPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "SpecialAttentionSecuritiesConfig.xml");
        private XmlDocument _localDocument;
        private XmlDocument LocalDocument
        {
            get
            {
                // The field is assigned before Load runs, so a malformed file leaves an empty
                // document with no root here; the exception reaches the calling method's catch,
                // and WriteToXml later rebuilds the root in that empty document.
                if (_localDocument == null)
                {
                    _localDocument = new XmlDocument();
                    if (File.Exists(XmlPath))
                    {
                        _localDocument.Load(XmlPath);
                    }
                    else
                    {
                        _localDocument = CreateSpecialAttentionXML();
                    }
                }
                return _localDocument;
            }
        }
        private List<Security> _localSecurityList;
        public List<Security> LocalSecurityList
        {
            get
            {
                // Cached until a write or delete sets the field back to null; the next read then
                // parses LocalDocument again.
                if (_localSecurityList == null)
                {
                    _localSecurityList = GetUserAttentionSecurities();
                }
                return _localSecurityList;
            }
        }

        /// <summary>
        /// Raised as (added, removed) from inside the lock, so handlers run while _lock is held.
        /// </summary>
        public event AttentionChangedEvent AttentionChanged;

        private XmlDocument CreateSpecialAttentionXML()
        {
            lock (_lock)
            {
                var doc = new XmlDocument();
                try
                {
                    // Builds a declaration followed by an empty SecuritiesConfig root and saves it
                    // at once; if saving fails, the document is still returned and used in memory.
                    var declaration = doc.CreateXmlDeclaration("1.0", "GB2312", "");
                    doc.AppendChild(declaration);
                    var securitiesConfigNode = doc.CreateElement("SecuritiesConfig");
                    doc.AppendChild(securitiesConfigNode);
                    doc.Save(XmlPath);
                }
                catch (Exception ex)
                {
                    IfErrorDeleteFile();//防止文件意外删除
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "SecurityListWidget", Business = nameof(CreateSpecialAttentionXML), Message = "防止文件意外删除" }, ex);
                }
                return doc;
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance; a C# lock is reentrant on one thread, so
        /// locked methods can reach CreateSpecialAttentionXML and IfErrorDeleteFile, which lock it
        /// again, without blocking.
        /// </summary>
        static object _lock = new object();
        /// <summary>
        /// 获取本地配置的关注的股票信息
        /// </summary>
        /// <returns></returns>
        private List<Security> GetUserAttentionSecurities()
        {
            lock (_lock)
            {
                var securityList = new List<Security>();
                try
                {
                    // Reads every Security element in document order; one missing market or code
                    // throws, the catch deletes the file, and the list keeps only the elements
                    // read before it.
                    var nodeList = LocalDocument.SelectNodes("//Security");
                    foreach (XmlNode node in nodeList)
                    {
                        var market = node.Attributes["market"].Value.ToString();
                        var code = node.Attributes["code"].Value.ToString();
                        securityList.Add(new Security(market, code));
                    }
                }
                catch (Exception ex)
                {
                    IfErrorDeleteFile();//防止文件意外删除
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "SecurityListWidget", Business = nameof(GetUserAttentionSecurities), Message = "获取当前用户的关注股票" }, ex);
                }
                return securityList;
            }
        }

        public void DeleteFromXml(Security security)
        {
            DeleteFromXml(new List<Security>() { security });
        }

        public void DeleteFromXml(IEnumerable<Security> securities)
        {
            lock (_lock)
            {
                try
                {
                    // Holds only inputs that matched an element, so the event reports what was
                    // actually removed.
                    var removeList = new List<Security>();
                    foreach (var security in securities)
                    {
                        // Matching uses the market and the code; only the first match per input
                        // is removed.
                        var code = security.Code?.ToString();
                        var market = security.Market?.ToString();
                        XmlNode node = null;
                        foreach (XmlNode candidate in LocalDocument.SelectNodes("//Security"))
                        {
                            // An element missing an attribute yields null there and matches only
                            // an input whose value is also null.
                            if (candidate.Attributes?["market"]?.Value == market && candidate.Attributes?["code"]?.Value == code)
                            {
                                node = candidate;
                                break;
                            }
                        }
                        if (node != null)
                        {
                            removeList.Add(security);
                            node.ParentNode.RemoveChild(node);
                        }
                    }
                    // Saved and reported even when nothing matched, in which case removeList is
                    // empty.
                    LocalDocument.Save(XmlPath);
                    _localSecurityList = null;
                    AttentionChanged?.Invoke(new List<Security>(), removeList);
                }
                catch (Exception ex)
                {
                    IfErrorDeleteFile();//防止文件意外删除
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "SecurityListWidget", Business = nameof(DeleteFromXml) }, ex);
                }
            }
        }

        public void WriteToXml(Security security)
        {
            WriteToXml(new List<Security>() { security });
        }
        public void WriteToXml(IEnumerable<Security> securities)
        {
            lock (_lock)
            {
                try
                {
                    // The root can be missing after a failed Load left an empty document; the new
                    // SecuritiesConfig then becomes the root.
                    var securityNode = LocalDocument.SelectSingleNode("//SecuritiesConfig");
                    if (securityNode == null)
                    {
                        var config = LocalDocument.CreateElement("SecuritiesConfig");
                        LocalDocument.AppendChild(config);
                        securityNode = config;
                    }

                    // Existing elements are not checked, so writing a listed security appends a
                    // second element, and DeleteFromXml removes one element per input.
                    foreach (var security in securities)
                    {
                        XmlElement securityElement = LocalDocument.CreateElement("Security");
                        securityElement.SetAttribute("market", security.Market.ToString());
                        securityElement.SetAttribute("code", security.Code.ToString());
                        securityNode.AppendChild(securityElement);
                    }
                    // Cleared before saving, so even if Save throws, the next list read parses the
                    // updated in-memory document.
                    _localSecurityList = null;
                    LocalDocument.Save(XmlPath);
                    AttentionChanged?.Invoke(securities, new List<Security>());
                }
                catch (Exception ex)
                {
                    Logger.Error($"WriteToXml.InnerException => :{ex.InnerException?.Message}   WriteToXml.Message =>: {ex.Message}", true);
                    IfErrorDeleteFile(); //防止文件意外删除
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "SecurityListWidget", Business = nameof(WriteToXml), Message = "把添加到特别关注的写到文件里边去" }, ex);
                }
            }
        }
        /// <summary>
        /// 出错时候删除文件
        /// </summary>
        private void IfErrorDeleteFile()
        {
            lock (_lock)
            {
                try
                {
                    // Only the file goes; the cached document and list stay in memory, and a later
                    // successful save writes them back to XmlPath.
                    if (File.Exists(XmlPath))
                        File.Delete(XmlPath);
                }
                catch (Exception ex)
                {
                    var errorMessage = $"IfErrorDeleteFile.InnerException => :{ex.InnerException?.Message}   IfErrorDeleteFile.Message =>: {ex.Message}";
                    Logger.Error(errorMessage, true);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "SecurityListWidget", Business = nameof(WriteToXml), Message = errorMessage }, ex);
                }
            }
        }

        /// <summary>
        /// 把用户的切换selecttradectrl状态写到文件中，以便下次登陆使用
        /// </summary>
        /// <param name="leftItemStyle">左边侧栏状态</param>
        public void WriteToXmlUserConfig(string leftItemStyle)
        {
            lock (_lock)
            {
                try
                {
                    // Reuses the first CheckState element anywhere; a new one goes under
                    // LastChild, which in a document built by CreateSpecialAttentionXML is the
                    // SecuritiesConfig root.
                    var node = LocalDocument.SelectSingleNode("//CheckState");
                    if (node == null)
                    {
                        XmlElement userStyle = LocalDocument.CreateElement("CheckState");

                        userStyle.SetAttribute("state", leftItemStyle);

                        // With no children in the document, LastChild is null and the new element
                        // stays detached, so its state is not saved.
                        LocalDocument.LastChild?.AppendChild(userStyle);
                        node = userStyle;
                    }
                    //反复修改此状态
                    node.Attributes["state"].Value = leftItemStyle;
                    LocalDocument.Save(XmlPath);
                }
                catch (Exception ex)
                {
                    IfErrorDeleteFile();//防止文件意外删除
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "SecurityListWidget", Business = nameof(WriteToXmlUserConfig), Message = "批量关注" }, ex);
                }
            }
        }

        /// <summary>
        /// 读取该用户的配置
        /// </summary>
        /// <returns></returns>
        public string ReadUserConfig()
        {
            lock (_lock)
            {
                try
                {
                    var node = LocalDocument.SelectSingleNode("//CheckState");
                    // A missing node or empty state gives null; a CheckState without a state
                    // attribute throws, and the catch returns "0".
                    var state = node?.Attributes["state"].Value.ValueAsString();
                    return string.IsNullOrEmpty(state) ? null : state;
                }
                catch (Exception ex)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "SecurityListWidget", Business = nameof(ReadUserConfig) }, ex);
                    return "0";
                }
            }
        }
    }
}
