using System;
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Company
{
    /// <summary>
    /// 证券公司
    /// </summary>
    public interface ICompany
    {
        /// <summary>
        /// 分类
        /// </summary>
        String Category { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        String CompanyID {get;set;}

        /// <summary>
        /// 名称
        /// </summary>
        String CompanyName { get; set; }

        /// <summary>
        /// 交易柜台列表
        /// </summary>
        List<Counter> CounterList { get; set; }

        /// <summary>
        /// 掌证宝账号
        /// </summary>
        String AppID { get; set; }

        /// <summary>
        /// 公司类型
        /// </summary>
        CompanyType CompanyType { get; set; }
    }
}
