/*
 * Supplies alternate addresses and URLs for hosts from two sources: a host-to-address list read
 * from an XML file beside the entry assembly, and a native resolver library reached through
 * P/Invoke. The single instance loads the file in its constructor, so GetIPAddress reflects the
 * file as it was when Instance was first created. RequsetSDKHost asks the native library for a
 * host configuration for a user, and GetSDKOverrideURL maps http or https URLs through that
 * library.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using Weldalio.Infrastructure.HttpClients.DNSResolver;

namespace Weldalio.Util;


public class DnsManager
{

    [DllImport("JalsavanDomainResolver.dll", CharSet = CharSet.Ansi)]
    public static extern void SetHostOverrideEnabledState(HostOverrideEnabledState hostOverrideEnabledState);
    [DllImport("JalsavanDomainResolver.dll", CharSet = CharSet.Ansi)]
    public static extern AcquireHostConfigurationResult AcquireHostConfiguration(IntPtr appId, IntPtr appVersion, IntPtr userId);
    [DllImport("JalsavanDomainResolver.dll", CharSet = CharSet.Ansi)]
    public static extern IntPtr GetOverrideURL(IntPtr originalURL);
    [DllImport("JalsavanDomainResolver.dll", CharSet = CharSet.Ansi)]
    public static extern void FreeReturnedData(IntPtr data);

    /// <summary>
    /// Maps a main host name to its addresses. Only LoadFuturesDNS fills it, and every list it
    /// keeps has at least one entry.
    /// </summary>
    private Dictionary<string, List<string>> _hostIpAddress = new Dictionary<string, List<string>>();


    public static DnsManager Instance = new DnsManager();
    private DnsManager()
    {
        LoadFuturesDNS();
    }
    string GetFuturesDNSPath()
    {
        var AppPath = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location);
        if(AppPath == null)
        {
            throw new Exception("Error GetFuturesDNSPath:GetDirectoryName is Null,Please Check User's Directory");
        }
        // Resolves to workspace\FuturesDNS.xml under the entry assembly's folder. A missing file
        // leaves the map empty.
        var futuresDNSPath = Path.Combine(AppPath, "workspace\\FuturesDNS.xml");
        return futuresDNSPath;
    }
    void LoadFuturesDNS()
    {
        try
        {
            _hostIpAddress.Clear();
            var doc = new XmlDocument();
            var futuresDNSPath = GetFuturesDNSPath();
            if (File.Exists(futuresDNSPath))
            {
                doc.Load(futuresDNSPath);
                var nodeRoot = doc.SelectSingleNode("/hosts");
                string timestamp = "";
                if (nodeRoot != null)
                {
                    timestamp = nodeRoot.Attributes?["timestamp"]?.Value;
                }

                // Expects host elements under a hosts root, each with a main attribute. The inner
                // XML of each child node is taken as one address, so it must hold plain text.
                var nodeLst = doc.SelectNodes("/hosts/host");
                if (nodeLst != null)
                {
                    foreach (XmlNode node in nodeLst)
                    {
                        if (node == null) continue;
                        var mainHostAttr = node.Attributes?["main"];
                        // Hosts without a main attribute, and hosts with no child nodes, are
                        // skipped. A repeated main name keeps the last element's list.
                        if (mainHostAttr == null) continue;
                        var mainHost = mainHostAttr.Value;
                        var ipaddress = new List<string>();
                        foreach (XmlNode item in node.ChildNodes)
                        {
                            ipaddress.Add(item.InnerXml);
                        }
                        if(ipaddress.Count > 0)
                        {
                            _hostIpAddress[mainHost] = ipaddress;
                        }

                    }
                }
                
            }
        }
        catch (Exception ex)
        {
            // Load or parse errors are only logged, so hosts read before the failure stay in the
            // map.
            LogHelper.Quote.LogError("Load FuturesDNS.xml Error：" + ex.ToString());
        }
    }
    public List<string> GetIPAddress(string MainHost)
    {
        try
        {
            // Both the map and the returned list are copies, so callers may change the result
            // without touching stored data. An unknown host gives an empty list, never null.
            var dict = new Dictionary<string, List<string>>(_hostIpAddress);
            if (dict.ContainsKey(MainHost))
            {
                return dict[MainHost].ToList();
            }
        }
        catch (Exception ex)
        {
            LogHelper.Quote.LogError(ex.ToString());  
        }
        return new List<string>();
    }

    public void RequsetSDKHost(string userid)
    {
        var result = AcquireHostConfiguration(IntPtrExtension.StrToIntptr("YOUR_APP_ID"), IntPtrExtension.StrToIntptr(ApplicationHelper.GetExeVersion()), IntPtrExtension.StrToIntptr(userid));
        // A null or empty user id marks the request in the log as made before login.
        var Logbefore = string.IsNullOrEmpty(userid) ?  "登陆前" : "";
        LogHelper.Quote.LogInfo($"{Logbefore}域名平台请求备用域名结果：{result},入参：{"YOUR_APP_ID"},{ApplicationHelper.GetExeVersion()},{userid}");
    }
    public string GetSDKOverrideURL(string url)
    {
        try
        {
            // Only absolute http or https URLs go to the native library; anything else comes back
            // unchanged.
            if (!url.StartsWith("http://") && !url.StartsWith("https://")) return url;
            var newUrl = GetOverrideURL(IntPtrExtension.StrToIntptr(url));
            var newStr = IntPtrExtension.IntptrToStr(newUrl);
            // The native result is converted to a managed string first and then handed back to the
            // library to free, so newUrl must not be used after this line.
            FreeReturnedData(newUrl);
            if (url != newStr)
            {
                LogHelper.Quote.LogInfo("域名平台替换："+url + "替换为" + newStr);
            }
            return newStr;
        }
        catch(Exception ex) {
            LogHelper.Quote.LogInfo("域名平台替换：ex"+ex.ToString());
            // Any failure, including a null url, returns the url that was passed in.
            return url;
        }
    }
}
