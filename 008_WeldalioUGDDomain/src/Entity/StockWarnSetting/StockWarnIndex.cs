namespace Weldalio.UGD.Domain.Entity.StockWarnSetting
{
    /// <summary>
    /// One condition inside an alert setting. CondId points to WarnCond.Id, and IndexValue is kept
    /// as text.
    /// </summary>
    public class StockWarnIndex
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 预警条件编号
        /// </summary>
        public int CondId { get; set; }

        /// <summary>
        /// Alert condition type number, matching WarnCond.CondType.
        /// </summary>
        public int CondType { get; set; }

        /// <summary>
        /// 服务结果
        /// </summary>
        public string IndexText { get; set; }

        /// <summary>
        /// 预警该条件取值
        /// </summary>
        public string IndexValue { get; set; }

        /// <summary>
        /// 预警条件描述
        /// </summary>
        public string CondUnit { get; set; }

        /// <summary>
        /// 响应结果描述
        /// </summary>
        public string CondText { get; set; }
    }
}
