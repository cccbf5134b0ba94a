using System;
using System.Xml;

namespace Weldalio.Sdk.Internals
{
    public static class Qsid
    {
        private static string _current = string.Empty;

        public static string Current
        {
            get
            {
                // The value is loaded once and cached. A missing file or unreadable XML falls back
                // to "800", but an empty result leaves the cache empty so the file is read again
                // next time.
                if (string.IsNullOrEmpty(_current))
                {
                    string filePath = AppDomain.CurrentDomain.BaseDirectory + "channel_info.xml";
                    XmlDocument xmld = new XmlDocument();
                    xmld.XmlResolver = null;
                    try
                    {
                        xmld.Load(filePath);
                        XmlNodeList xmnl = xmld.SelectNodes(@"/weldalio/channel");
                        if (xmnl.Count > 0)
                        {
                            // A first channel node without a qsid attribute throws here and is
                            // caught, which also gives "800".
                            _current = xmnl[0].Attributes["qsid"].Value;
                        }
                    }
                    catch (System.Exception)
                    {
                        _current = "800";
                    }
                }
                return _current;
            }
        }
    }
}
