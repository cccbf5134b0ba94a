using System.Collections.Generic;

namespace Flight.Company
{

    /// <summary>
    /// 公司类型
    /// </summary>
    public enum CompanyType
    {
        /// <summary>
        /// Explicit values keep stored numbers stable, and an unset CompanyType reads as Normal
        /// because an enum defaults to zero.
        /// </summary>
        Normal = 0,
        Crack = 1,     //包解
        Moni   = 2     //模拟通用
    }

    public interface ICompany
    {

        /// <summary>
        /// 类别
        /// </summary>
        string Category { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        string CompanyID { get; set; }

        /// <summary>
        /// 公司名称简称如"U2"
        /// </summary>
        string CompanyName { get; set; }

        /// <summary>
        /// 机场柜台
        /// </summary>
        List<Counter> CounterList { get; set; }

        string AppID { get; set; }

        CompanyType CompanyType { get; set; }

    }
}
