/*
 * XmlEnum makes XmlSerializer write and read the digits 1 to 7 instead of member names.
 * RecentQuarter, RecentHalfYear and RecentYear take 2, 3 and 4 implicitly, which matches their
 * attributes.
 */
using System.Xml.Serialization;

namespace Product.B2B
{
    #region 查询时间类型
    /// <summary>
    /// 查询时间类型
    /// </summary>
    public enum QryTimeTypeMode
    {
        [XmlEnum("1")]
        RecentMonth = 1,

        [XmlEnum("2")]
        RecentQuarter,

        [XmlEnum("3")]
        RecentHalfYear,

        [XmlEnum("4")]
        RecentYear,

        [XmlEnum("5")]
        ThisYear = 5,

        [XmlEnum("6")]
        SoFar = 6,

        [XmlEnum("7")]
        Custom = 7
    }
    #endregion

}
