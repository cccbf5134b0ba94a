using System.Xml;
using Weldalio.Core;

namespace Weldalio.Sdk.TradeProtocol.Protocols
{
    /// <summary>
    /// The XML requests the terminal sends the trade client: a request element holding the command
    /// and its parameters, the form of the K-line points request (request/cmd, request/param/qsid and
    /// zjzh, which the client's replies echo). The security goes as market and stockcode, the names the
    /// client's own requests use. The page notification's command name is
    /// "page_changed" (after INotifyPageChanged).
    /// </summary>
    public sealed class ProtocolData
    {
        public const string PageChangedCommand = "page_changed";

        public static ProtocolData Instance { get; } = new ProtocolData();

        private ProtocolData()
        {
        }

        /// <summary>
        /// Asks for the buy/sell points of the security's trend on one day; flag is the command
        /// (get_mulday_bst for a day of the multi-day trend, get_history_bst for a past day's trend).
        /// </summary>
        public XmlDocument CreateNotifyTrendProtocol(Security code, string date, string flag)
        {
            return CreateRequest(flag,
                ("market", code?.Market.ParentOldId.ToString() ?? string.Empty),
                ("stockcode", code?.Code.ToString() ?? string.Empty),
                ("date", date ?? string.Empty),
                ("zjzh", TradePointManager.instance.CANDLEZJZH ?? string.Empty),
                ("qsid", TradePointManager.instance.CANDLEQSID ?? string.Empty));
        }

        /// <summary>
        /// Tells the trade client which page and security the terminal shows.
        /// </summary>
        public XmlDocument CreateNotifyPageProtocol(string pageName, Security code, string name)
        {
            return CreateRequest(PageChangedCommand,
                ("pagename", pageName ?? string.Empty),
                ("market", code?.Market.ParentOldId.ToString() ?? string.Empty),
                ("stockcode", code?.Code.ToString() ?? string.Empty),
                ("stockname", name ?? string.Empty));
        }

        private static XmlDocument CreateRequest(string command, params (string name, string value)[] parameters)
        {
            var doc = new XmlDocument();
            var request = doc.CreateElement("request");
            doc.AppendChild(request);
            var cmd = doc.CreateElement("cmd");
            cmd.InnerText = command ?? string.Empty;
            request.AppendChild(cmd);
            var param = doc.CreateElement("param");
            request.AppendChild(param);
            foreach (var (name, value) in parameters)
            {
                var node = doc.CreateElement(name);
                node.InnerText = value;
                param.AppendChild(node);
            }
            return doc;
        }
    }
}
