/*
 * Keeps a table of backup hosts for each domain, read from an XML file beside the entry assembly,
 * and refreshes that file in the background from a downloaded copy. The singleton's constructor
 * first loads the local file into dnslists and then starts Load on the thread pool. Load downloads
 * the XML and overwrites the file unless its sign value equals the one read locally. Downloaded
 * data is not put into dnslists; it only takes effect when LoadLocal runs again, which happens
 * only at construction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using App.Text;

namespace Weldalio.Core
{
    public class DnsTestManager
    {
        /// <summary>
        /// Creating the instance loads the local file synchronously and starts the remote refresh.
        /// </summary>
        public static DnsTestManager Instance = new DnsTestManager();

        /// <summary>
        /// 主要域名对应的ip
        /// </summary>
        public ConcurrentDictionary<string, string> DnsMainIp = new ConcurrentDictionary<string, string>();

        Dictionary<string, List<string>> dnslists = new Dictionary<string, List<string>>();
        /// <summary>
        /// Version marker read from the local file; it stays empty when the file or its node is
        /// absent.
        /// </summary>
        string sign = string.Empty;

        private DnsTestManager()
        {
            // Must run before StartLoad so that sign is set when Load compares it.
            LoadLocal();
            StartLoad();
        }

        private string getFileNameString()
        {
            string assemblystr = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string result = Path.Combine(assemblystr, StringTable.Text361() );
            return result;
        }

        /// <summary>
        /// 获取域名 所对应的备选
        /// </summary>
        public List<string> GetHostbackups(string MainHost)
        {
            if (dnslists.ContainsKey(MainHost))
            {
                // Returns a copy, so callers can change the list without touching the shared
                // table.
                return dnslists[MainHost].ToList();
            }

            // An unknown host gives an empty list, never null.
            return new List<string>();
        }

        private void LoadLocal()
        {
            // Any parse or IO error is swallowed, leaving sign and dnslists with whatever was read
            // before it.
            try
            {
                XmlDocument tmpdoc = new XmlDocument();
                // A null resolver stops the parser from fetching external DTDs or entities.
                tmpdoc.XmlResolver = null;

                string path = getFileNameString();

                if (File.Exists(path))
                {
                    tmpdoc.Load(path);

                    var senode = tmpdoc.SelectSingleNode(StringTable.Text362() );
                    if (senode != null)
                    {
                        var tmpattr = senode.Attributes[StringTable.Text363()];
                        sign = tmpattr.Value;
                    }

                    var nodes = tmpdoc.SelectNodes(StringTable.Text364());

                    if (nodes != null)
                    {
                        foreach (XmlNode node in nodes)
                        {
                            var att = node.Attributes[StringTable.Text365()];
                            if (att != null)
                            {
                                var domain = att.Value;
                                List<string> ips = new List<string>();

                                foreach (XmlNode childnode in node.ChildNodes)
                                {
                                    // Each child node's inner XML becomes one entry, in document
                                    // order; a repeated domain replaces the earlier list.
                                    ips.Add(childnode.InnerXml);
                                }

                                dnslists[domain] = ips;
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        private async Task<string> LoadFromRemote()
        {
            string url = StringTable.CachedString931();
            string result = await Globals.HttpGetStringAsync(url, false);
            return result;
        }

        private void StartLoad()
        {
            // Running on the pool keeps the constructor from waiting on the HTTP request.
            Task.Run(new Action(Load));
        }

        /// <summary>
        /// 逻辑是有网，提取最新的域名库，然后覆盖之前的域名库
        /// </summary>
        private async void Load()
        {
            try
            {
                string path = getFileNameString();
                var result = await  LoadFromRemote();

                if (!string.IsNullOrEmpty(result))
                {
                    XmlDocument tmpdoc = new XmlDocument();
                    tmpdoc.XmlResolver = null;
                    tmpdoc.LoadXml(result);

                    var senode = tmpdoc.SelectSingleNode(StringTable.Text362()  );
                    if (senode != null)
                    {
                        var tmpattr = senode.Attributes[StringTable.Text363() ];
                        // A matching sign means the same version, so the file is left as is; a
                        // document without the sign node is always saved.
                        if (sign == tmpattr.Value)
                        {
                            return;
                        }
                    }

                    // Overwrites the local file only; dnslists keeps its current contents.
                    tmpdoc.Save(path);
                }

            }
            catch (Exception)
            {
            }
        }

    }
}
