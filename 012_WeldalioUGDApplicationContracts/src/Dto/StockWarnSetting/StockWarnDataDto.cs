using System.Collections.Generic;

namespace Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting
{
    /// <summary>
    /// One security with its alert settings, as StockWarnDataProfile maps it from StockWarnData.
    /// </summary>
    public class StockWarnDataDto
    {
        public string MarketCode { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public IList<StockWarnSettingDto> WarnInfos { get; set; }
    }
}
