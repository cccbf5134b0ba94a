using System.Xml.Linq;
using Weldalio.Core.Interfaces;

namespace Product.B2B
{
    /// <summary>
    /// The Level-2 account kept between runs (UserRecordStorage writes it encoded under the user's
    /// folder): its name and its saved password, Base64 as the login records keep theirs.
    /// </summary>
    public class Level2UserRecord : IConfigable
    {
        public string Username { get; set; } = string.Empty;

        public string SavedPassword { get; set; } = string.Empty;

        public XElement ExportConfig()
        {
            return new XElement("Level2UserRecord",
                new XAttribute("Username", Username),
                new XAttribute("SavedPassword", SavedPassword));
        }

        public void ImportConfig(XElement xe)
        {
            Username = xe.Attribute("Username")?.Value ?? string.Empty;
            SavedPassword = xe.Attribute("SavedPassword")?.Value ?? string.Empty;
        }
    }
}
