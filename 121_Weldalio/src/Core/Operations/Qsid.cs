using System;
using System.IO;
using System.Xml;

namespace Weldalio.Core.Operations
{
    /// <summary>
    /// 渠道安装包打标。
    ///
    /// 短连接注册时传入qsid。未定义qsid时使用800。
    /// </summary>
    public static class Qsid
    {
        /// <summary>
        /// An empty value means not resolved yet, so the file is read again on each get until a
        /// value is stored.
        /// </summary>
        static string _current = string.Empty;
        public static string Current
        {
            get
            {
                if (string.IsNullOrEmpty(_current))
                {
                    string xmlPath = AppDomain.CurrentDomain.BaseDirectory + @"channel_info.xml";
                    XmlDocument doc = new XmlDocument();
                    try
                    {
                        if (!File.Exists(xmlPath))
                        {
                            // A missing file returns "800" without caching it, so the file is
                            // checked again on each later read.
                            return "800";
                        }

                        doc.Load(xmlPath);
                        var list = doc.SelectNodes("/weldalio/channel");
                        // If there is no channel node, _current stays empty and an empty string is
                        // returned.
                        if (list.Count != 0)
                        {
                            _current = list[0].Attributes["qsid"].Value;
                        }
                    }
                    catch (Exception)
                    {
                        _current = "800";
                        //ignore
                    }
                }

                return _current;
            }
        }
    }
}
