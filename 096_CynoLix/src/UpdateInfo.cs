/*
 * Parses an update reply string into public fields. If the XML is malformed, an element is
 * missing, or a bool or number cannot be parsed, the error is logged and both IsUpdate and
 * ForceUpdate become false, so the reply reads as no update. String fields read before the failure
 * keep their values.
 */
using System;
using System.Xml.Linq;
using System.Globalization;

namespace CynoLix
{
    /// <summary>
    /// An update reply. It expects a root whose WeldalioUpdate child holds all seven elements read
    /// below.
    /// </summary>
    public class UpdateInfo
    {
        public bool IsUpdate;
        public bool ForceUpdate;
        public string UpdateUrl = string.Empty;
        public string UpdateDescription = string.Empty;

        public double UpdateSize;
        public string MD5Value = string.Empty;
        public string TargetVersion = string.Empty;
        /// <summary>
        /// The constructor never sets this field, so it stays empty unless a caller assigns it.
        /// </summary>
        public string HistoryReplyXml= string.Empty;
        public UpdateInfo(string replyxml)
        {
            try
            {
                XElement updateinfo = XElement.Parse(replyxml);
                this.UpdateUrl = updateinfo.Element("WeldalioUpdate").Element("UpdateUrl").Value;
                this.UpdateDescription = updateinfo.Element("WeldalioUpdate").Element("UpdateDescription").Value;
                string isUpdate = updateinfo.Element("WeldalioUpdate").Element("IsUpdate").Value;
                string forceUpdate = updateinfo.Element("WeldalioUpdate").Element("ForceUpdate").Value;
                string updateSize = updateinfo.Element("WeldalioUpdate").Element("UpdateSize").Value;
                this.MD5Value = updateinfo.Element("WeldalioUpdate").Element("MD5Value").Value;
                this.TargetVersion= updateinfo.Element("WeldalioUpdate").Element("TargetVersion").Value;

                // bool.Parse accepts only "true" or "false", in any letter case and with
                // surrounding whitespace. A value such as "1" or "yes" throws and goes to the
                // catch block.
                this.IsUpdate = bool.Parse(isUpdate);
                this.ForceUpdate = bool.Parse(forceUpdate);
                // With the invariant culture, "12.5" always parses as 12.5, whatever the machine's
                // number format.
                this.UpdateSize = double.Parse(updateSize, CultureInfo.InvariantCulture);
            }
            catch (Exception ee)
            {
                Helps.OutPut(ee.ToString());
                // Both fields are reset because IsUpdate may already be true when ForceUpdate or
                // UpdateSize fails to parse.
                this.IsUpdate = false;
                this.ForceUpdate = false;
            }
        }
    }
}
