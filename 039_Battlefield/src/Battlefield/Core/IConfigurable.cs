using System.Xml.Linq;

namespace Battlefield.Core
{
    /// <summary>
    /// An object whose settings are saved to and restored from layout configuration: widgets and the
    /// tab controls and items that hold them.
    /// </summary>
    public interface IConfigurable
    {
        XElement ExportConfig();

        XElement ExportDefaultConfig();

        void ImportConfig(XElement root_element);
    }
}
