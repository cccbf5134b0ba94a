using System.Collections.Generic;

namespace Weldalio.UGD.Domain.Entity.WarnType
{
    /// <summary>
    /// One alert class with the conditions that belong to it; Conds can be null when the API omits
    /// it.
    /// </summary>
    public class WarnType
    {
        /// <summary>
        /// 分类编号
        /// </summary>
        public int Id { get; set; }
  
        /// <summary>
        /// 分类名称
        /// </summary>
        public string ClassName { get; set; }
        
        /// <summary>
        /// 展示或者隐藏标识
        /// </summary>
        public int ShowTag { get; set; }

        /// <summary>
        /// 分类关联条件
        /// </summary>
        public IEnumerable<WarnCond> Conds { get; set; }
    }
}
