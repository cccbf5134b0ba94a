/*
 * One selectable warning condition, returned inside WarnTypeDto.Conds, describing its unit, how
 * its value is entered and limited, and which condition it excludes.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.WarnType
{
    public class WarnCondDto
    {
        public string CondUnit { get; set; } // 条件单位
        public int CondType { get; set; } // 类型
        public string CondText { get; set; } // 名称
        public int HqHeader { get; set; }
        public string CondValueType { get; set; } // 条件值类型
        public string CondKey { get; set; } // 指标类型
        public string CondMultiInput { get; set; } // 输入方式
        /// <summary>
        /// The limit values arrive as one string, not as a parsed collection, so readers must split
        /// it themselves.
        /// </summary>
        public string CondValueLimit { get; set; } // 条件限制值集合
        public string CondMutex { get; set; } // 条件互斥ID
        public string CondDesc { get; set; } // 二级指标描述
        public int ClassId { get; set; } // 一级指标ID
        public int CondIsOld { get; set; } // 历史条件
        public int Id { get; set; } // 二级指标ID
    }
}
