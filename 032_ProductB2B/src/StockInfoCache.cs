/*
 * Holds a saved list of securities with a version number, serialized to XML as market/code string
 * pairs plus OrgVersion. The XML-ignored Securities list and Version are derived copies. Set
 * replaces the string pairs, increments OrgVersion and rebuilds the copies. GetStockStamp rebuilds
 * them whenever the two versions differ, as after loading from XML, where only OrgVersion is
 * restored.
 */
using Weldalio.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Product.B2B
{
    /// <summary>
    /// 本地版本记录
    /// </summary>
    [Serializable]
    [XmlRoot("LocalStockInfo")]
    public class StockInfoCache
    {

        [XmlElement("OrgVersion")]
        public long OrgVersion { get; set; }

        [XmlIgnore]
        public long Version { get; set; }

        [XmlArray("OrgSecurities")]
        public List<SecurityItem> OrgSecurities { get; set; } = new List<SecurityItem>();

        [XmlIgnore]
        public List<Security> Securities = new List<Security>();

        private void Update()
        {
            Securities = OrgSecurities.Select(item => new Security(item.Market, item.Code)).ToList();
            Version = OrgVersion;
        }

        public void Set(IEnumerable<Security> list)
        {
            OrgSecurities = list.Select(item => new SecurityItem
            {
                Code = item.Code.ToString(),
                Market = item.Market.ToString()
            }).ToList();
            OrgVersion++;
            Update();
        }

        public SelfStockStamp GetStockStamp()
        {
            if (OrgVersion != Version)
            {
                Update();
            }
            // The stamp receives the Securities list instance itself, not a copy.
            return new SelfStockStamp()
            {
                Securities = Securities,
                Version = Version.ToString()
            };
        }
    }
}
