/*
 * Groups the warning messages of one security with its name, the name's spelling, a touch time and
 * a record DTO; it is a plain container with no logic.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;

namespace Weldalio.Sdk
{
    public class StockWarnMessageSecurityListData
    {  
        public List<StockWarnMessageData> StockWarnMessageDataList { get; set; }
        public Security Security { get; set; }
        public string Name { get; set; }

        public WarnPushRecordDataDto DataDto { get; set; }
        public string TouchTime { get; set; }
        public string NameFirstSpell { get; set; }
    };
}
