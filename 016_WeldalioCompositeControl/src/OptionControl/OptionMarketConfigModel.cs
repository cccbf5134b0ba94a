using System.Collections.Generic;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 期权市场排序: the order of the option markets that the exchange title popup and the option
    /// board share through the config accessor (empty until one is saved, which the board reads as
    /// "use the default order").
    /// </summary>
    public class OptionMarketConfigModel
    {
        public List<string> MarketSortList { get; set; } = new List<string>();
    }
}
