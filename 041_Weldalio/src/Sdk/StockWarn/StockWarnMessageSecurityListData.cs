/*
 * Groups a list of warning messages for one Security with its name, a record DTO, a touch time and
 * a NameFirstSpellList of strings. It holds data only.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;

namespace Weldalio.Sdk.StockWarn
{
    internal class StockWarnMessageSecurityListData
    {
        public List<StockWarnMessageData> StockWarnMessageDataList { get; set; }
        public Security Security { get; set; }
        public string Name { get; set; }
        public WarnPushRecordDataDto DataDto { get; set; }
        public string TouchTime { get; set; }
        public List<string> NameFirstSpellList { get; set; }
    }
}
