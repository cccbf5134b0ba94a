/*
 * Helpers that read a named child element of a trade XML record as text or as a double. The return
 * value tells whether the value was found and, for numbers, parsed; a failed number becomes 0.
 */
using Weldalio.Core.Protocols;
using System.Xml;

namespace Weldalio.Sdk.TradeData
{
    internal static class TradeHelper
    {
        internal static bool TryGetTextFromNode(XmlNode xmlNode, string childNodeName, ref string destValue)
        {
            // When the child is missing, destValue keeps whatever the caller put in it.
            XmlNode childNode = xmlNode.SelectSingleNode(childNodeName);
            if (childNode != null)
            {
                destValue = childNode.InnerText;
                return true;
            }
            return false;
        }
        internal static bool TryGetDoubleFromNode(XmlNode xmlNode, string childNodeName, ref double number)
        {
            string data = "";
            if (!TryGetTextFromNode(xmlNode, childNodeName, ref data))
            {
                number = 0.0f;
                return false;
            }
            return double.TryParse(data, out number);
        }
    }
}
