using System.Collections.Generic;
using Newtonsoft.Json;
using Weldalio.Widgets.FuturesTradeHistory;

namespace Flight.Base
{
    /// <summary>
    /// The futures trade history's settings (TradeHistorySettingCtl): its column heads, where the
    /// latest trade is listed and whether open and close trades are coloured apart.
    /// </summary>
    public class TradeHistorySettingConfigModel
    {
        /// <summary>
        /// Until the user changes them, the columns that TradeHistoryConfigManger names, in that
        /// order, all shown. A saved list replaces this one (it is not added to it).
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<TradeHistoryGridHeadConfigModel> GridHeadConfigList { get; set; } = DefaultGridHeads();

        public bool LatestAtTop { get; set; }

        public bool OpenCloseDifferentColor { get; set; }

        private static List<TradeHistoryGridHeadConfigModel> DefaultGridHeads()
        {
            var names = new[]
            {
                TradeHistoryConfigManger.DEALTIME, TradeHistoryConfigManger.PRICE, TradeHistoryConfigManger.COUNT,
                TradeHistoryConfigManger.RISE, TradeHistoryConfigManger.PROPERTY, TradeHistoryConfigManger.SUMCOUNT,
                TradeHistoryConfigManger.STOCKCOUNT, TradeHistoryConfigManger.BIDSCOUNT,
            };
            var list = new List<TradeHistoryGridHeadConfigModel>();
            for (int i = 0; i < names.Length; i++)
            {
                list.Add(new TradeHistoryGridHeadConfigModel { Index = i, Name = names[i], Checkable = true, IsSelected = true });
            }
            return list;
        }
    }

    /// <summary>
    /// One column head of the trade history as saved: its place, name, whether it may be hidden,
    /// whether it is shown, whether it is being dragged, and its width.
    /// </summary>
    public class TradeHistoryGridHeadConfigModel
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public bool Checkable { get; set; }
        public bool IsSelected { get; set; }
        public bool IsDrag { get; set; }
        public int Width { get; set; }
    }
}
