/*
 * One warning category and its conditions; GetAll returns a sequence of these.
 */
using System.Collections.Generic;

namespace Weldalio.UGD.Application.Contracts.Dto.WarnType
{
    public class WarnTypeDto
    {
        public int Id { get; set; } // 大类型ID
        public string ClassName { get; set; } // 大类型名称
        public int ShowTag { get; set; }
        public IEnumerable<WarnCondDto> Conds { get; set; } // 提醒条件
    }
}
