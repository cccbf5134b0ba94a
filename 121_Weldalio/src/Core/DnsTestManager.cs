/*
 * Singleton that, when the type is first used, reads a map of main hosts to backup hosts from
 * workspace\DNSTest.xml beside the entry assembly, then starts a background download of a new copy
 * of that file. The download is written to disk only when its root timestamp differs from the one
 * loaded, and it does not refresh the in-memory map; the shown code calls Load only from the
 * constructor. Every exception in loading or downloading is caught and ignored, which can leave
 * the map empty or partly filled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using DNSResolve;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Core
{
    public class DnsTestManager
    {
        #region singleton

        private DnsTestManager()
        {
            Load();
            DoUpdateDnsXml();
        }

        /// <summary>
        /// The static initializer runs the constructor, so loading and the download start on first
        /// access to the type.
        /// </summary>
        public static DnsTestManager Instance = new DnsTestManager();

        #endregion

        private Dictionary<string, List<string>> HostBackups =
            new Dictionary<string, List<string>>();


        /// <summary>
        /// Stays empty when the file or its attribute is missing; the download compares against
        /// this value.
        /// </summary>
        private string timestamp = string.Empty;


        /// <summary>
        /// Concurrent map that this class exposes but never writes to.
        /// </summary>
        public ConcurrentDictionary<string, string> DnsMainIp = new ConcurrentDictionary<string, string>();

        private string GetPath()
        {
            String assemblyFile = Assembly.GetEntryAssembly().Location;
            string workspace_path = System.IO.Path.GetDirectoryName(assemblyFile);
            String config_filename = System.IO.Path.Combine(workspace_path, "workspace\\DNSTest.xml");
            return config_filename;
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the stored list; an unknown host gives an empty
        /// list.
        /// </summary>
        public List<string> GetHostbackups(string MainHost)
        {
            if (HostBackups.ContainsKey(MainHost))
            {
                return HostBackups[MainHost].ToList();
            }

            return new List<string>();
        }

        private void Load()
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // A null resolver stops the parser from fetching external DTDs or entities.
                xmlDocument.XmlResolver = null;

                string filePath = GetPath();
                if (!System.IO.File.Exists(filePath))
                {
                    return;
                }

                xmlDocument.Load(filePath);

                XmlNode root = xmlDocument.SelectSingleNode("/hosts");

                if (root != null)
                {
                    XmlAttribute timestampAtt = root.Attributes["timestamp"];
                    timestamp = timestampAtt?.Value ?? string.Empty;
                }

                XmlNodeList config_nodes = xmlDocument.SelectNodes("/hosts/host");
                if (config_nodes == null)
                {
                    return;
                }

                foreach (XmlNode record_node in config_nodes)
                {
                    XmlAttribute main = record_node.Attributes["main"];//获取main属性
                    if (main != null)
                    {
                        String main_host = main.Value;//读取main值
                        List<String> backup = new List<string>();
                        // Each child node's inner XML becomes one backup entry, in document order.
                        foreach (XmlNode child in record_node.ChildNodes)
                        { // get backups
                            backup.Add(child.InnerXml);
                        }

                        // Indexer assignment, so a later host element with the same main value
                        // replaces an earlier one.
                        HostBackups[main_host] = backup;
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        private async Task<string> GetDnsXmlReply()
        {
            return await Globals.HttpGetStringAsync("https://www.dnsconfig.example/DNSTest.xml", false);
        }

        private void DoUpdateDnsXml()
        {
            // Fire-and-forget: the constructor returns without waiting for this download.
            Task.Run(async () =>
            {
                try
                {
                    String assemblyFile = Assembly.GetEntryAssembly().Location;
                    string workspace_path = System.IO.Path.GetDirectoryName(assemblyFile);
                    String datacenter_xml = System.IO.Path.Combine(workspace_path, "workspace\\DNSTest.xml");
                    string body = await GetDnsXmlReply();
                    if (!string.IsNullOrEmpty(body))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(body);

                        XmlNode root = doc.SelectSingleNode("/hosts");

                        if (root != null)
                        {
                            XmlAttribute timestampAtt = root.Attributes["timestamp"];

                            // Equal timestamps skip the write; a downloaded file with no root
                            // element is saved regardless. With no local file the stored value is
                            // empty, so a remote file that lacks the attribute (null) is still
                            // saved.
                            if (timestamp == timestampAtt?.Value)
                            {
                                return;
                            }
                        }

                        // Only the file changes; HostBackups keeps the data read at startup.
                        doc.Save(datacenter_xml);
                    }


                }
                catch (Exception)
                {
                }
            });

        }

    }
}
