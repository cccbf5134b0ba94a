/*
 * Exposes an XML file path, visible and checked flags, and an XML document update.
 */
using System.Windows;

namespace Weldalio.Sdk
{
    public interface ITrendOverIndicator
    {
        string XmlFilePath { get; }
        bool OverIndicatorVisible { get; set; }
        bool OverIndicatorChecked { get; set; }
        void UpdateXmlDocument();
    }
}
