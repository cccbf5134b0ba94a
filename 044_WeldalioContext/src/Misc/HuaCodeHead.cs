/*
 * Reads a header from XML and turns its user name into a display name. Parse fills the public
 * fields from attributes of a root HuaCode element, and isBad reports whether a usable version was
 * read. GetSecuryName looks the user name up in PenNames and masks it if it isn't there.
 */
using System;
using System.Collections.Generic;
using System.Xml;


namespace Weldalio.Context.Misc
{
    public class HuaCodeHead
    {
        public string unique_id = string.Empty;
        /// <summary>
        /// -1 means no valid header and stays until Parse reads a version of 0 or more.
        /// </summary>
        public int Version = -1;
        public string UserName = string.Empty;
        public string Producut = string.Empty;
        public string Fuction = string.Empty;
        public string Compress = string.Empty;
        public string EnCode = string.Empty;

        /// <summary>
        /// Checked before any masking, so a listed user name always shows its mapped name.
        /// </summary>
        public Dictionary<string,string> PenNames = new Dictionary<string, string>()
        {
            {"sample_user01", "笔名甲" }, {"sample_user02", "笔名乙" }, { "sample_user03", "笔名丙" },
            {  "sample_user04", "笔名丁" }, {"sample_user05", "笔名戊" }, { "sample_user06", "笔名己" },
            { "sample_user07", "笔名庚" }, { "sample_user08", "笔名辛" }
        };
        public HuaCodeHead(string id)
        {
            this.unique_id = id;
        }
        public bool isBad { get { return Version < 0; } }
        public string GetSecuryName()
        {
            if (PenNames.ContainsKey(UserName))
                return PenNames[UserName];

            int length = UserName.Length;
            if (length <= 0)
                return "远航版用户";

            // Keeps the first and last characters, so "abc" gives a******c; a one-character name
            // repeats it, so "a" gives a******a.
            string pre = UserName.Substring(0, 1) ;
            string post = length == 1 ? pre : UserName.Substring(UserName.Length - 1, 1);
            return string.Format("{0}******{1}", pre, post);
        }
        public void Parse(string xml)
        {
            // Any exception is swallowed, such as reading Value of a missing attribute; fields set
            // before the failure keep their new values.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xml);
                // Matches only a root element named HuaCode; any other root returns with every
                // field unchanged.
                XmlNode root = xmlDoc.SelectSingleNode("HuaCode");
                if (root == null)
                    return;

                XmlAttribute attribute = root.Attributes["Version"];
                // TryParse writes Version even when it fails; it is then 0, so it is set back to -1.
                if (int.TryParse(attribute.Value, out Version))
                { 
                    // A valid negative number such as -3 is stored and no further attributes are
                    // read, so isBad is true.
                    if (Version >= 0)
                    {
                        attribute = root.Attributes["User"];
                        UserName = attribute.Value;

                        attribute = root.Attributes["Function"];
                        Fuction = attribute.Value;

                        attribute = root.Attributes["Product"];
                        Producut = attribute.Value;

                        attribute = root.Attributes["Compress"];
                        Compress = attribute.Value;

                        attribute = root.Attributes["Encode"];
                        EnCode = attribute.Value;
                    }
                }
                else
                {
                    Version = -1;
                }
            }
            catch { }
        }

    }
}
