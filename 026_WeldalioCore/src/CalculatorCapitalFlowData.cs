using Weldalio.Core.Data;
using Weldalio.Core.Data.Model;
using System.Linq.Expressions;

namespace Weldalio.Core
{
    /// <summary>
    /// 根据Key计算资金流
    /// </summary>
    public enum CalculatorCapitalFlowDataType
    {
        /// <summary>
        /// 流入
        /// </summary>
        InFlow,
        /// <summary>
        /// 流出
        /// </summary>
        OutFlow,
        /// <summary>
        /// 净额
        /// </summary>
        JingE,
        /// <summary>
        /// 净额占比
        /// </summary>
        JingEZhanbi,
        /// <summary>
        /// 总额
        /// </summary>
        ZongE,
        /// <summary>
        /// 总额占比
        /// </summary>
        ZongEZhanbi,
    }

    /// <summary>
    /// 计算器的资金流大小规模
    /// </summary>
    public enum CalculatorCapitalFlowMoneySize
    {
        /// <summary>
        /// 全部
        /// </summary>
        ALL,
        /// <summary>
        /// 大单
        /// </summary>
        Big,
        /// <summary>
        /// 中单
        /// </summary>
        Medium,
        /// <summary>
        /// 小单
        /// </summary>
        Small
    }
}
