using System;
using Weldalio.Core.Interfaces;

namespace Weldalio.Core
{
    /// <summary>
    /// Single shared instance through Current; the constructor is private.
    /// </summary>
    public class ProxyManager : IConfigable
    {
        public string Host { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;

        private ProxyManager()
        {
        }
        public bool IsAvailable
        {
            get
            {
                return true;
            }
        }
        public bool UseIeSettings { get; set; }
        public bool IsEnabled { get; set; }
        public ProxyCategory Category { get; set; }
        public int Port { get; set; }

        public static ProxyManager Current { get; } = new ProxyManager();

        public System.Xml.Linq.XElement ExportConfig()
        {
            var element =  new System.Xml.Linq.XElement("ProxyManager");
            element.SetAttributeValue("IsEnabled", this.IsEnabled ? "true" : "false");
            element.SetAttributeValue("Category", this.Category.ToString());
            element.SetAttributeValue("Host", this.Host);
            element.SetAttributeValue("Port", this.Port);
            element.SetAttributeValue("UserName", this.UserName);
            // The password is written as plain attribute text.
            element.SetAttributeValue("Password", this.Password);
            return element;
        }

        /// <summary>
        /// Every attribute must exist, otherwise Attribute returns null and Value throws; a bad
        /// Category or Port also throws, leaving earlier properties already changed.
        /// </summary>
        public void ImportConfig(System.Xml.Linq.XElement xe)
        {
            this.IsEnabled = xe.Attribute("IsEnabled").Value == "true";
            this.Category = (ProxyCategory)Enum.Parse(typeof(ProxyCategory), xe.Attribute("Category").Value);
            this.Host = xe.Attribute("Host").Value;
            this.Port = Convert.ToInt32(xe.Attribute("Port").Value);
            this.UserName = xe.Attribute("UserName").Value;
            this.Password = xe.Attribute("Password").Value;
        }
    }
}
