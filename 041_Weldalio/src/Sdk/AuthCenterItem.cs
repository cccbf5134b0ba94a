using System.Xml.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One address of the sign-in (auth) center that the product file lists, as 032's B2B auth center
    /// reads it (AuthCenterItemB2B): its <see cref="Url"/> ("tcp://host:port") and the business kinds
    /// (<see cref="Type"/>, comma-separated ywlb numbers; empty for every kind) it serves.
    /// Product.xml holds <c>&lt;AuthCenterItems&gt;&lt;AuthCenterItem Url="..." Type="..."/&gt;</c>
    /// under its Product element (as its component items carry their Type).
    /// </summary>
    public class AuthCenterItem
    {
        public string Url { get; }

        public string Type { get; }

        public AuthCenterItem(XElement element)
        {
            Url = ((string)element?.Attribute("Url") ?? string.Empty).Trim();
            Type = ((string)element?.Attribute("Type") ?? string.Empty).Trim();
        }

        public AuthCenterItem(AuthCenterItem item)
        {
            Url = item.Url;
            Type = item.Type;
        }
    }
}
