/*
 * Keeps two maps of backup hosts loaded from workspace XML files beside the entry assembly and
 * answers lookups against them. The single Instance is built on first use of the class. Its
 * constructor probes DNS resolution, loads FuturesDNS.xml, starts a background refresh of that
 * file, loads DNSTest.xml, then starts a refresh of that one. A refresh only rewrites the file on
 * disk, so new data reaches the maps at the next construction. GetHostbackups returns replacements
 * for a host, and IsBackupUrl tells whether a URL contains any known backup.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Net;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Util.Model;
using KeraLua;

namespace Weldalio.Util
{
    public class DnsTestManager
    {
        /// <summary>
        /// Root timestamp of the local DNSTest.xml, compared with a download so an unchanged file
        /// is not saved; it stays empty if the file or attribute is missing.
        /// </summary>
        private string _DNSTestTimestamp = String.Empty;
        private string _FuturesDNSTimestamp = String.Empty;
        public ConcurrentDictionary<string, string> DnsMainIp = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Maps a main host to full backup host names for exact-key lookup; DNSTest.xml entries
        /// replace FuturesDNS.xml entries that share a main.
        /// </summary>
        private  Dictionary<string, List<string>> _dnsNodeInfo = new Dictionary<string, List<string>>();
        /// <summary>
        /// Maps a host fragment to replacement fragments: a host containing the key gets one backup
        /// per value, built by text substitution.
        /// </summary>
        private Dictionary<string, List<string>> _dnsCrossNodeInfo = new Dictionary<string, List<string>>();

        public static DnsTestManager Instance = new DnsTestManager();
        private DnsTestManager()
        {
            // Order matters: InitDNSTest runs after InitFuturesDNS so its entries win for a shared
            // main, and each Init sets its timestamp before the matching refresh task compares
            // against it.
            TestDNS();
            InitFuturesDNS();
            UpdateDNSTestXmlAsync();
            InitDNSTest();
            UpdateHostModuleXmlAsync();

        }
        /// <summary>
        /// 测试主站DNS服务器的连通性
        /// </summary>
        private  void TestDNS()
        {
            try
            {             
                // A resolution failure is caught and logged as a warning, so the constructor goes
                // on regardless.
                IPAddress[] ips=Dns.GetHostAddresses("slavedns.example");
				if (ips.Count()>0)
                {
                    var serverInfo = new IPEndPoint(ips[0], 53);
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogWarn("连接主站DNS服务器失败:" + e.ToString());
            }
        }
        /// <summary>
        /// 获取备份主机
        /// </summary>
        /// <param name="MainHost"></param>
        /// <returns></returns>
        public List<string> GetHostbackups(string MainHost)
        {

            // An exact match wins, even with an empty list; ToList hands back a copy, so callers
            // cannot change the stored list.
            if (_dnsNodeInfo.ContainsKey(MainHost))
            {
                return _dnsNodeInfo[MainHost].ToList();
            }
            else
            {
                // Otherwise the first fragment key found in MainHost is swapped for each backup:
                // with key a.example and backups b.example and c.example, q.a.example gives
                // q.b.example and q.c.example.
                foreach (var item in _dnsCrossNodeInfo)
                {
                    if (MainHost.Contains(item.Key))
                    {
                        List<string> result = new List<string>();
                        foreach (var backupnode in item.Value)
                        {
                            // Replace swaps every occurrence of the key in MainHost, not just the
                            // first.
                            result.Add(MainHost.Replace(item.Key, backupnode));
                        }
                        return result;
                    }
                }
            }

            // No match yields an empty list, never null.
            return new List<string>();
        }
        public bool IsBackupUrl(string url)
        {
            // Any backup value from either map that appears as a substring of url counts; each map
            // is enumerated through a copy.
            foreach (var item in new Dictionary<string, List<string>>(_dnsCrossNodeInfo))
            {
                foreach (var backupnode in item.Value)
                {
                    if (url.Contains(backupnode))
                        return true;
                }
            }
            foreach (var item in new Dictionary<string, List<string>>(_dnsNodeInfo))
            {
                foreach (var backupnode in item.Value)
                {
                    if (url.Contains(backupnode))
                        return true;
                }
            }

            return false;
        }

        #region 期货DNS
        private string GetFuturesDNSFilePath()
        {
            // The path is relative to the entry assembly's folder with a backslash separator, so
            // the file sits in a workspace subfolder.
            string exeDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            return Path.Combine(exeDirectory, "workspace\\FuturesDNS.xml");
        }
        private void InitFuturesDNS()
        {
            try
            {
                XmlDocument _dnsDoc = new XmlDocument();
                string path = GetFuturesDNSFilePath();
                // With no file, the maps stay as they were and nothing is logged.
                if (File.Exists(path))
                {
                    _dnsDoc.Load(path);
                    XmlNode root = _dnsDoc.SelectSingleNode("/hosts");
                    if (root != null)
                    {
                        XmlAttribute xmlAttribute = root.Attributes["timestamp"];
                        // A missing attribute leaves the timestamp empty, so any downloaded file
                        // will be saved.
                        _FuturesDNSTimestamp = xmlAttribute?.Value ?? String.Empty;
                    }
                    XmlNodeList dnsNodes = _dnsDoc.SelectNodes("/hosts/host");
                    if (dnsNodes != null)
                    {
                        foreach (XmlNode xmlNode in dnsNodes)
                        {
                            // host elements without a main attribute are skipped.
                            XmlAttribute xmlAttribute = xmlNode.Attributes["main"];
                            if (xmlAttribute != null)
                            {
                                bool isForeignBroker = false;
                                XmlAttribute hostModuleXmlAttribute = xmlNode.Attributes["isHostModule"];
                                if (hostModuleXmlAttribute != null)
                                {
                                    // isHostModule is compared case-insensitively with TRUE. A
                                    // true value sends the children to the substitution map;
                                    // anything else sends them to the exact-name map.
                                    isForeignBroker = hostModuleXmlAttribute.Value.ToUpper().Equals("TRUE");
                                }


                                string nodeName = xmlAttribute.Value;
                                List<string> nodes = new List<string>();
                                List<string> nodes1 = new List<string>();//跨省防BGP
                                // Each child node's InnerXml is taken verbatim as one backup
                                // entry.
                                foreach (XmlNode xmlNode1 in xmlNode.ChildNodes)
                                {
                                    if (isForeignBroker)
                                    {
                                        nodes.Add(xmlNode1.InnerXml);

                                    }
                                    else
                                    {
                                        nodes1.Add(xmlNode1.InnerXml);

                                    }

                                }
                                // Only non-empty lists are stored, so a host whose children all
                                // went to the other list leaves this map untouched.
                                if (nodes.Count > 0)
                                    _dnsCrossNodeInfo[nodeName] = nodes;
                                if (nodes1.Count > 0)
                                    _dnsNodeInfo[nodeName] = nodes1;


                            }
                        }
                    }

                }

            }
            catch (Exception e)
            {
                LogHelper.Quote.LogWarn("加载FuturesDNS.xml异常：" + e.ToString());
            }
        }

        /// <summary>
        /// Runs as async void, so its own catch is the only place failures are handled. The
        /// download has a 4 second timeout, and an empty reply keeps the current file.
        /// </summary>
        private async void UpdateFuturesDNSXmlAsync()
        {
            try
            {
                string exeDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                string path =  Path.Combine(exeDirectory, "workspace\\FuturesDNS.xml");


                string responseText = await HttpHelper.HttpGetStringAsync(String.Format(HttpManager.GetReplaceUrl(UrlType.UrlFileInfoDownloadV2), "FuturesDNS"), timeoutMilliseconds: 4000);
                if (String.IsNullOrEmpty(responseText))
                    return;

                XmlDocument _dnsDoc = new XmlDocument();
                _dnsDoc.LoadXml(responseText);


                XmlNode root = _dnsDoc.SelectSingleNode("/hosts");
                if (root != null)
                {
                    XmlAttribute xmlAttribute = root.Attributes["timestamp"];
                    // A matching timestamp means no save; a missing /hosts root skips this check
                    // and always saves.
                    if (_FuturesDNSTimestamp == xmlAttribute?.Value)
                        return;
                }

                // Only the file is replaced; the in-memory maps keep the data loaded in the
                // constructor.
                _dnsDoc.Save(path);
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogWarn("更新FuturesDNS.xml异常：" + e.ToString());
            }
        }
        private void UpdateDNSTestXmlAsync()
        {
            // Task.Run takes the async void method as an Action, so the task ends at its first
            // await and the constructor does not wait for the download.
            Task.Run(UpdateFuturesDNSXmlAsync);
        }
        #endregion

        #region 香港DNS
        private string GetDNSTestFilePath()
        {
            string exeDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            return Path.Combine(exeDirectory, "workspace\\DNSTest.xml");
        }
        /// <summary>
        /// 初始化香港DNS
        /// </summary>
        private void InitDNSTest()
        {
            try
            {
                XmlDocument _dnsDoc = new XmlDocument();
                string path = GetDNSTestFilePath();
                if (File.Exists(path))
                {
                    _dnsDoc.Load(path);
                    XmlNode root = _dnsDoc.SelectSingleNode("/hosts");
                    if (root != null)
                    {
                        XmlAttribute xmlAttribute = root.Attributes["timestamp"];
                        _DNSTestTimestamp = xmlAttribute?.Value ?? String.Empty;
                    }
                    XmlNodeList dnsNodes = _dnsDoc.SelectNodes("/hosts/host");
                    if (dnsNodes != null)
                    {
                        foreach (XmlNode xmlNode in dnsNodes)
                        {
                            XmlAttribute xmlAttribute = xmlNode.Attributes["main"];
                            if (xmlAttribute != null)
                            {
                                string nodeName = xmlAttribute.Value;
                                List<string> nodes = new List<string>();
                                foreach (XmlNode xmlNode1 in xmlNode.ChildNodes)
                                {
                                    nodes.Add(xmlNode1.InnerXml);
                                }
                                // Unlike the futures loader, every child goes to the exact-name
                                // map, and even an empty list is stored. That makes GetHostbackups
                                // return empty for that main without trying substitution.
                                _dnsNodeInfo[nodeName] = nodes;
                            }
                        }
                    }

                }

            }
            catch (Exception e)
            {
                LogHelper.Quote.LogWarn("加载DNSTest.xml异常：" + e.ToString());
            }
        }

        private async void UpdateDNSTestXmlAsync1()
        {
            try
            {
                string exeDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                string path = Path.Combine(exeDirectory, "workspace\\DNSTest.xml");


                // Uses a fixed download address instead of one built through HttpManager; the rest
                // mirrors the futures refresh but compares against _DNSTestTimestamp.
                string responseText = await HttpHelper.HttpGetStringAsync("https://files.example/DNSTest.xml", timeoutMilliseconds: 4000);
                if (String.IsNullOrEmpty(responseText))
                    return;

                XmlDocument _dnsDoc = new XmlDocument();
                _dnsDoc.LoadXml(responseText);


                XmlNode root = _dnsDoc.SelectSingleNode("/hosts");
                if (root != null)
                {
                    XmlAttribute xmlAttribute = root.Attributes["timestamp"];
                    if (_DNSTestTimestamp == xmlAttribute?.Value)
                        return;
                }

                _dnsDoc.Save(path);
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogWarn("更新DNSTest.xml异常：" + e.ToString());
            }
        }
        private void UpdateHostModuleXmlAsync()
        {
            // Starts the DNSTest.xml refresh without waiting, as UpdateDNSTestXmlAsync does for
            // FuturesDNS.xml.
            Task.Run(UpdateDNSTestXmlAsync1);
        }
        #endregion
    }
}
