/*
 * Holds a list of latest-price entries, each with a price, selected month, expiry date and
 * main-contract flag, all kept as strings; every field except LatestPrice starts non-null, the
 * flag starts at "0", and the list starts empty.
 */
using Jalsavan.Sdk;
using System.Collections.Generic;

namespace Weldalio.CompositeControl.OptionControl
{
    public class OptionLatestPriceData
    {
        public string LatestPrice { get; set; }
        public string SelectedMonth { get; set; } = string.Empty;
        public string ExpireDate { get; set; } = string.Empty;
        public string IsMainContract { get; set; } = "0";
    }
    public class OptionLatestPriceJsonModel
    {
        public List<OptionLatestPriceData> OptionLatestPriceDatas = new List<OptionLatestPriceData>();
    }
}
