using System.Collections.Generic;

namespace Weldalio.UGD.Application.Contracts.Dto.WarnPush
{
    /// <summary>
    /// One security with the pushes it triggered, as WarnPushRecordDataProfile maps it from
    /// WarnPushRecordData.
    /// </summary>
    public class WarnPushRecordDataDto
    {
        public string MarketCode { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public IList<WarnPushInfoDto> Infos { get; set; }
    }
}
