using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PrefabComponent.Base;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.Plugins.Plugins.HkHot24HMTPlugin
{
    /// <summary>One place of the Hong Kong popularity list.</summary>
    public class HkHotRow
    {
        public int Rank { get; set; }
        public Security Security { get; set; }
        /// <summary>The move in the list since the last count: ↑n (up), ↓n (down) or -.</summary>
        public string ChangeText { get; set; }
        /// <summary>1 moved up, -1 moved down, 0 stayed.</summary>
        public int Direction { get; set; }
    }

    /// <summary>
    /// 港股24H热门: the popularity list (PopularRankingData, the ranking the popularity plug-in asks) taken
    /// against the Hang Seng index (releated_securites.hongkong_index), in its order; asked on start and every
    /// minute while running.
    /// </summary>
    public class HkHot24HViewModel : RefreshingViewModel
    {
        private readonly PopularRankingData _data = new PopularRankingData();

        public HkHot24HViewModel() : base(TimeSpan.FromMinutes(1))
        {
        }

        public ObservableCollection<HkHotRow> Rows { get; } = new ObservableCollection<HkHotRow>();

        public override async Task RefreshAsync()
        {
            if (!IsRunning)
            {
                return;
            }
            var top = await _data.GetAllStockRank(RankInfoReqType.All, releated_securites.hongkong_index);
            if (top != null && IsRunning)
            {
                Show(top);
            }
        }

        /// <summary>The replied places, the first place first; an item without a code is left out.</summary>
        public void Show(IEnumerable<AllRankInfoDataItem> items)
        {
            Rows.Clear();
            foreach (var item in items.Where(item => !string.IsNullOrEmpty(item.Code)).OrderBy(item => item.Rank))
            {
                int change = item.RankChange ?? 0;
                Rows.Add(new HkHotRow
                {
                    Rank = item.Rank,
                    Security = new Security(item.Market, item.Code),
                    ChangeText = change > 0 ? "↑" + change : change < 0 ? "↓" + (-change) : "-",
                    Direction = Math.Sign(change),
                });
            }
        }
    }
}
