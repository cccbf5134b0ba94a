/*
 * Keeps a map from a main host name to its backup hosts, read from an XML file beside the entry
 * assembly, and refreshes that file in the background from a configured URL. The private
 * constructor runs when the static Instance is created. It loads the local file first and then
 * starts the download, so GetHostbackups answers from the local copy straight away. A download
 * replaces the local file only when its root guid differs from the loaded one. In the shown code
 * the file is read only by LoadConfig.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Weldalio.Core
{
    public class DnsTestManager
    {
        public static DnsTestManager Instance = new DnsTestManager();
        public ConcurrentDictionary<string, string> DnsMainIp = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Filled only inside LoadConfig; when a host name repeats, the last list read wins.
        /// </summary>
        Dictionary<string, List<string>> d_dns = new Dictionary<string, List<string>>();
        /// <summary>
        /// Root guid of the local file, which UpdateHosts compares against to skip saving an
        /// unchanged download.
        /// </summary>
        string guid = string.Empty;

        private DnsTestManager()
        {
            LoadConfig();
            BeginQueryService();
        }


        string GetXmlFile()
        {
            string location = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string path = System.IO.Path.Combine(location, ConfigKeys.DnsConfigFileName());
            return path;
        }

        /// <summary>
        /// Returns a fresh list built by ToList, so callers can change it without touching d_dns.
        /// An unknown host gives an empty list, never null.
        /// </summary>
        public List<string> GetHostbackups(string MainHost)
        {
            if (d_dns.ContainsKey(MainHost))
            {
                return d_dns[MainHost].ToList();
            }
            return new List<string>();
        }

        void LoadConfig()
        {
            try
            {
                XmlDocument target = new XmlDocument();
                string path = GetXmlFile();
                // With no local file, d_dns stays empty and guid keeps its initial value.
                if (File.Exists(path))
                {
                    target.Load(path);
                    XmlNode xmlNode = target.SelectSingleNode(ConfigKeys.DnsConfigRootPath());
                    if (xmlNode != null)
                    {
                        XmlAttribute xmlAttribute = xmlNode.Attributes[ConfigKeys.DnsConfigGuidAttribute()];
                        this.guid = xmlAttribute.Value;
                    }
                    XmlNodeList xmlNodeList = target.SelectNodes(ConfigKeys.DnsHostNodesPath());
                    if (xmlNodeList != null)
                    {
                        foreach (XmlNode xmlNode2 in xmlNodeList)
                        {
                            XmlAttribute xmlAttribute2 = xmlNode2.Attributes[ConfigKeys.DnsHostNameAttribute()];
                            if (xmlAttribute2 != null)
                            {
                                string value = xmlAttribute2.Value;
                                List<string> list = new List<string>();
                                foreach (XmlNode xmlNode3 in xmlNode2.ChildNodes)
                                {
                                    // Each child's inner XML is taken as a host string unchanged,
                                    // in document order.
                                    list.Add(xmlNode3.InnerXml);
                                }
                                this.d_dns[value] = list;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        async Task<string> GetNewDnsFileData()
        {
            string text = ConfigKeys.DnsConfigUrl();
            return await Globals.HttpGetStringAsync(text);
        }

        private void BeginQueryService()
        {
            // Task.Run starts UpdateHosts on the thread pool, so the constructor returns without
            // waiting for the download.
            Task.Run(new Action(UpdateHosts));
        }

        private async void UpdateHosts()
        {
            try
            {
                string location = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                string path = System.IO.Path.Combine(location, ConfigKeys.DnsConfigFileName());
                string text = await GetNewDnsFileData();
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
                XmlDocument target = new XmlDocument();
                // Leaves external resources such as DTDs unresolved while parsing the downloaded
                // text.
                target.XmlResolver = null;
                target.LoadXml(text);
                XmlNode xmlNode = target.SelectSingleNode(ConfigKeys.DnsConfigRootPath());
                if (xmlNode != null)
                {
                    XmlAttribute xmlAttribute = xmlNode.Attributes[ConfigKeys.DnsConfigGuidAttribute()];
                    // An equal guid means the local file already holds this version, so nothing is
                    // written.
                    if (this.guid == xmlAttribute.Value)
                    {
                        return;
                    }
                }
                // Overwrites the local file. d_dns keeps its current contents because LoadConfig
                // runs only in the constructor.
                target.Save(path);
            }
            catch (Exception)
            {
            }
        }
    }
}
