namespace Weldalio.UGD.Domain.Entity.WarnType
{
    /// <summary>
    /// One alert condition as described by the type catalogue. Flags such as CondMultiInput and
    /// CondMutex are strings, while CondIsOld is an int.
    /// </summary>
    public class WarnCond
    {
        /// <summary>
        /// 条件说明单位
        /// </summary>
        public string CondUnit { get; set; }

        /// <summary>
        /// 预警条件类型编号
        /// </summary>
        public int CondType { get; set; }

        /// <summary>
        /// 预警条件名称
        /// </summary>
        public string CondText { get; set; }

        /// <summary>
        /// 条件类型ID
        /// </summary>
        public int HqHeader { get; set; }

        /// <summary>
        /// 预警条件取值类型
        /// </summary>
        public string CondValueType { get; set; }

        /// <summary>
        /// 响应字段名
        /// </summary>
        public string CondKey { get; set; }

        /// <summary>
        /// 条件是否支持预警组合
        /// </summary>
        public string CondMultiInput { get; set; }

        /// <summary>
        /// 条件预警值取值范围
        /// </summary>
        public string CondValueLimit { get; set; }

        /// <summary>
        /// 该条件与其它条件（服务预警）是否可以组合
        /// </summary>
        public string CondMutex { get; set; }

        /// <summary>
        /// 条件预警描述
        /// </summary>
        public string CondDesc { get; set; }

        /// <summary>
        /// 预警分类ID
        /// </summary>
        public int ClassId { get; set; }

        /// <summary>
        /// 该条件是否不可用
        /// </summary>
        public int CondIsOld { get; set; }

        /// <summary>
        /// 预警条件编号
        /// </summary>
        public int Id { get; set; }
    }
}
