/*
 * Loads InstallResources\InstallConfig.xml from the application's base folder and answers key
 * lookups under weldalio/Install. A shared instance is created on first use of Current. If the
 * file is absent or fails to load, the error is only logged, and every lookup then returns false
 * with an empty value.
 */
using System;
using System.Xml;

namespace CynoLix
{
    public class InstallConfig
    {
        private XmlDocument XmlDoc;
        public InstallConfig()
        {
            this.Init();
        }

        private static InstallConfig _Current;
        /// <summary>
        /// Built on the first read. Later reads return the same instance, and the file is never
        /// reloaded.
        /// </summary>
        public static InstallConfig Current
        {
            get
            {
                if (_Current == null)
                    _Current = new InstallConfig();
                return _Current;
            }
        }

        private void Init()
        {
            try
            {
                // BaseDirectory normally ends with a separator, so plain concatenation forms the
                // full path.
                string installConfigPath = AppDomain.CurrentDomain.BaseDirectory + "InstallResources\\InstallConfig.xml";
                if (System.IO.File.Exists(installConfigPath))
                {
                    this.XmlDoc = new XmlDocument();
                    this.XmlDoc.Load(installConfigPath);
                }
            }
            catch (Exception ex)
            {
                Helps.OutPut("InstallConfig error:" + ex.ToString());
            }
        }

        public bool TryGetValue(string key, out string TargetValue)
        {
            // Set before the try block, so every false return, including one after an exception,
            // leaves an empty string.
            TargetValue = string.Empty;
            try
            {
                // The file was not found when the instance was created.
                if (this.XmlDoc == null)
                {
                    return false;
                }
                // The root must be named weldalio and have an Install child. A missing element
                // makes xmlNode null, so the lookup returns false with an empty value. A present
                // but empty element returns true with "".
                XmlNode xmlNode = this.XmlDoc.SelectSingleNode("weldalio/Install/" + key);
                TargetValue = xmlNode.InnerText;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }

    public sealed class InstallConfigKeys
    {
        public const string AutoStartCheck = "AutoStartCheck";
        public const string LinkName = "LinkName";
        public const string InstallTitle = "InstallTitle";
    }
}
