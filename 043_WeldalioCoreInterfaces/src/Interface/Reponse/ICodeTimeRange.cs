#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// 代码交易时间范围
    /// </summary>
    public interface ICodeTimeRange
    {
        /// <summary>
        /// 交易时间段的起始时间 数字格式: "HHMMSSmmm"
        /// </summary>
        long BeginTime { get; set; }

        /// <summary>
        /// 交易时间段的结束时间 数字格式: "HHMMSSmmm"
        /// </summary>
        long EndTime { get; set; }
    }
}
