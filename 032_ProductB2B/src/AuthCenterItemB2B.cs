using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace Product.B2B
{
    public class AuthCenterItemB2B : AuthCenterItem
    {
        /// <summary>
        /// Stays null until ParseTcpHost succeeds, so an item with a non-tcp or malformed Url has
        /// no host and yields no endpoints.
        /// </summary>
        public Host Host { get; private set; }

        /// <summary>
        /// 该地址支持的业务类别。没有则支持所有业务类别
        /// </summary>
        private List<int> AuthYwlbs;

        public AuthCenterItemB2B(XElement element) : base(element)
        {

        }

        public AuthCenterItemB2B(AuthCenterItem item) : base(item)
        {

        }

        /// <summary>
        /// 初始化b2b的认证协议
        /// </summary>
        private void InitB2BAuthItem()
        {
            string[] strSpe = Regex.Split(Url, "://");
            if (strSpe.Length != 2)
            {
                return;
            }
            string protocol = strSpe[0];
            string ipAndPort = strSpe[1];

            if (protocol.Equals("tcp", System.StringComparison.CurrentCultureIgnoreCase))
            {
                ParseTcpHost(ipAndPort);
            }

            if (Type.IsNotNullAndNotWhiteSpace())
            {
                var ywlbs = new List<int>();
                // Ids that fail int.TryParse are dropped, so Type "1,3,x" gives [1,3]. A Type with
                // no valid id yields an empty list, which supports no business type, unlike a null
                // list.
                foreach (var ywlb in Type.Split(','))
                {
                    if (int.TryParse(ywlb, out var iywlb))
                    {
                        ywlbs.Add(iywlb);
                    }
                }

                AuthYwlbs = ywlbs;
            }
        }

        /// <summary>
        /// 是否支持业务类别的判断
        /// </summary>
        /// <param name="ywlb"></param>
        /// <returns></returns>
        public bool IsSupportYwlb(int ywlb)
        {
            // A null list means Type was empty or the Url was rejected before Type was read, and
            // then every business type is accepted.
            if (AuthYwlbs == null)
            {
                return true;
            }

            return AuthYwlbs.Contains(ywlb);
        }

        private void ParseTcpHost(string IpAndPort)
        {
            try
            {
                string strIp = "";
                string strPort = "";
                // In the bracketed form, the text between [ and ] is the host and the text after
                // the next colon is the port, so "[::1]:7708" gives "::1" and 7708. Without
                // brackets the text must contain exactly one colon. Otherwise the port stays
                // empty, Convert.ToInt32 throws, and the error is rethrown wrapped in the message
                // below.
                int indexBeg = IpAndPort.IndexOf("[");
                int indexEnd = IpAndPort.IndexOf("]");
                if (indexBeg == -1 && indexEnd == -1)
                {
                    string[] ar = IpAndPort.Split(':');
                    if (ar.Length == 2)
                    {
                        strIp = ar[0];
                        strPort = ar[1];
                    }
                }
                else
                {
                    strIp = IpAndPort.Substring(indexBeg + 1, indexEnd - indexBeg - 1);
                    string strP = IpAndPort.Substring(indexEnd + 1);
                    strPort = strP.Substring(strP.IndexOf(":") + 1);
                }

                Host = new Host(strIp, Convert.ToInt32(strPort));
            }
            catch (Exception er)
            {
                throw new Exception("ParseTcpHost 认证中心地址配置异常 " + er.ToString());
            }
        }

        public static List<AuthCenterItemB2B> ParseToB2B(List<AuthCenterItem> authItems)
        {
            var result = new List<AuthCenterItemB2B>();
            foreach (var authitem in authItems)
            {
                var tmpItem = new AuthCenterItemB2B(authitem);
                // InitB2BAuthItem must run before an item is used, because Host and the
                // business-type list are filled only there.
                tmpItem.InitB2BAuthItem();

                result.Add(tmpItem);
            }

            return result;
        }

        public static List<B2BAuthEndPoint> GetHostIPEndPoints(AuthCenterItemB2B authItem)
        {
            var result = new List<B2BAuthEndPoint>();
            // Returns null when there is no host or when resolution throws, which is logged as a
            // warning. Returns an empty list when DNS gives no addresses. Each address gets the
            // same port and a reference back to this item.
            try
            {
                var host = authItem.Host;
                if (host == null)
                {
                    return null;
                }

                var ips = Dns.GetHostAddresses(host.HostName);
                int port = host.Port;
                foreach (var ip in ips)
                {
                    var item = new IPEndPoint(ip, port);
                    result.Add(new B2BAuthEndPoint(item, authItem));
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.Warning("GetHostIPEndPoints 域名解析失败 " + ex.ToString());
            }

            return null;
        }
    }
}
