/*
 * One security's warning settings in a settings reply: its market, code and name, plus its
 * WarnInfos list.
 */
using System.Collections.Generic;

namespace Weldalio.UGD.Domain.Entity.StockWarnSetting
{
    public class StockWarnData
    {
        public string MarketCode { get; set; }

        public string StkCode { get; set; }

        public string StkName { get; set; }

        public IList<StockWarnSetting> WarnInfos { get; set; }
    }
}
