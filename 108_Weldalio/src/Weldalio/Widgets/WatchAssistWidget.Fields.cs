/*
 * Builds the list of alert items the watch-assist widget shows and holds the static lookup tables
 * and shared state the widget uses. get_need_item_data_list locks _sync, passes the caller's list
 * to Sort, skips items that EliminateDate rejects, and passes each remaining item to Screen once
 * for every configured watch-assist entry whose Identity matches the current filter's name.
 * _dictIdName maps unusual-move sub-IDs to text keys. Row height is measured once from a single
 * glyph in the theme's smaller font. A mouse handler calls WatchAssistWidget_LostFocus when a
 * press happens outside the main panel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Api.Quotes;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Weldalio.UI;
using System.Net.Http;
using Weldalio.Widgets.WatchAssist;
using Newtonsoft.Json;

namespace Weldalio.Widgets
{
    public partial class WatchAssistWidget : Widget, ISecuritySettable, ISummaryRankAndWatchAssistConfigurable, IMiniAppConfig, IWatchAssittoRank
    {
        /// <summary>
        /// Member names matter here: get_need_item_data_list compares _currentFilter.ToString()
        /// with each configured Identity string, so renaming a member stops it matching existing
        /// config entries.
        /// </summary>
        private enum DisplayFilter
        {
            AllMarket,
            FavourteStock,
            CurrentStcok,
            Index,
            Block
        };

        /// <summary>
        /// Returns a new list on every call. The whole pass runs under _sync, so the sort, the
        /// filtering and the reads of the watch-assist config happen as one step with respect to
        /// other code that takes the same lock. An empty input or no matching config entry gives an
        /// empty list.
        /// </summary>
        private List<WatchAssistItemData> get_need_item_data_list(List<WatchAssistItemData> orginal_ist)
        {
            lock (_sync)
            {
                var dispalyData = new List<WatchAssistItemData>();
                // Sort gets the caller's list before the loop, so whatever order it leaves is the
                // order in which items reach Screen.
                Sort(orginal_ist);

                foreach (var item in orginal_ist)
                {
                    //排除时间解禁
                    if (EliminateDate(item))
                    {
                        continue;
                    }

                    // Screen runs once for each config entry whose Identity matches. If two
                    // entries share the same Identity, the same item is screened twice against the
                    // result list.
                    foreach (var wt in UserConfig.Instance.WatchAssistsConfig.WatchAssistItemes)
                    {
                        //过滤股票池
                        if (wt.Identity == _currentFilter.ToString())
                        {
                            Screen(dispalyData, item, wt);
                        }
                    }
                }
                // dispalyData is filled only through Screen, because this method never adds to it
                // directly.
                return dispalyData;
            }
        }

        /// <summary>
        /// Public and static, so every widget instance shares this one value. It starts as null
        /// until some other code assigns it.
        /// </summary>
        public static WatchAssistsConfig _watchAssistsConfig = null;

        /// <summary>
        /// Several sub-IDs share one key; for example, RiseQuickly1 through RiseQuickly5 all map to
        /// the same key as RiseQuickly, so a lookup treats them as one kind. Every ID must be
        /// distinct, because a duplicate key in this initializer throws when the class is first
        /// initialized.
        /// </summary>
        private static Dictionary<int, string> _dictIdName = new Dictionary<int, string>()
        {
            {UnusualSubIDs.LockTopRise, "WatchAssist.LockTopRise"},
            {UnusualSubIDs.UnlockTopRise, "WatchAssist.UnlockTopRise"},
            {UnusualSubIDs.LockTopFall ,"WatchAssist.LockTopFall" },
            {UnusualSubIDs.UnlockTopFall, "WatchAssist.UnlockTopFall"},
            {UnusualSubIDs.BigBuy, "WatchAssist.BigBuy"},
            {UnusualSubIDs.BigSell, "WatchAssist.BigSell"},
            {UnusualSubIDs.RiseQuickly,"WatchAssist.RiseQuickly" },
            {UnusualSubIDs.RiseQuickly1,"WatchAssist.RiseQuickly"},
            {UnusualSubIDs.RiseQuickly2, "WatchAssist.RiseQuickly"},
            {UnusualSubIDs.RiseQuickly3, "WatchAssist.RiseQuickly"},
            {UnusualSubIDs.RiseQuickly4, "WatchAssist.RiseQuickly"},
            {UnusualSubIDs.RiseQuickly5, "WatchAssist.RiseQuickly"},
            {UnusualSubIDs.FallQuickly,"WatchAssist.FallQuickly" },
            {UnusualSubIDs.FallQuickly1,"WatchAssist.FallQuickly" },
            {UnusualSubIDs.FallQuickly2,"WatchAssist.FallQuickly" },
            {UnusualSubIDs.FallQuickly3,"WatchAssist.FallQuickly" },
            {UnusualSubIDs.FallQuickly4,"WatchAssist.FallQuickly" },
            {UnusualSubIDs.FallQuickly5,"WatchAssist.FallQuickly" },

            {UnusualSubIDs.SuperBigBuyInitiative, "WatchAssist.SuperBigBuyInitiative"},
            {UnusualSubIDs.SuperBigBuyPassive, "WatchAssist.SuperBigBuyPassive"},
            {UnusualSubIDs.SuperBigSellInitiative, "WatchAssist.SuperBigSellInitiative"},
            {UnusualSubIDs.SuperBigSellPassive, "WatchAssist.SuperBigSellPassive"},
            {UnusualSubIDs.SuperBigBidPassive,"WatchAssist.SuperBigBidPassive" },
            {UnusualSubIDs.SuperBigAskInitiative, "WatchAssist.SuperBigAskInitiative"},

            {UnusualSubIDs.TractorBid, "WatchAssist.TractorBid"},
            {UnusualSubIDs.TractorAsk, "WatchAssist.TractorAsk"},

            {UnusualSubIDs.VeryLowBid ,"WatchAssist.VeryLowBid" },
            {UnusualSubIDs.VeryHighAsk, "WatchAssist.VeryHighAsk"},
            {UnusualSubIDs.SingleRushUp,"WatchAssist.SingleRushUp" },
            {UnusualSubIDs.SingleRushDown, "WatchAssist.SingleRushDown"},

            {UnusualSubIDs.IntervarAmountUp,"WatchAssist.IntervarAmountUp" },
            {UnusualSubIDs.IntervarAmountDown,"WatchAssist.IntervarAmountDown" },
            {UnusualSubIDs.IntervarAmountFlat,"WatchAssist.IntervarAmountFlat" },

            {UnusualSubIDs.UpMinus,"WatchAssist.UpMinus" },
            {UnusualSubIDs.DownMinus, "WatchAssist.DownMinus"},
            {UnusualSubIDs.CloseUp,"WatchAssist.CloseUp" },
            {UnusualSubIDs.CloseDown, "WatchAssist.CloseDown"},
            {UnusualSubIDs.UpPriceBuy,"WatchAssist.UpPriceBuy" },
            {UnusualSubIDs.UpPriceSell, "WatchAssist.UpPriceSell"},
            {UnusualSubIDs.StrengthLockUp, "WatchAssist.StrengthLockUp"},
            {UnusualSubIDs.StrengthLockDown, "WatchAssist.StrengthLockDown"},

            {UnusualSubIDs.WithdrawSuperBigBuy, "WatchAssist.WithdrawSuperBigBuy"},
            {UnusualSubIDs.WithdrawSuperBigSell, "WatchAssist.WithdrawSuperBigSell"},
            {UnusualSubIDs.WithdrawUpBuy, "WatchAssist.WithdrawUpBuy"},
            {UnusualSubIDs.WithdrawDownSell ,"WatchAssist.WithdrawDownSell" },

            {UnusualSubIDs.StocksUp, "WatchAssist.StocksUp"},
            {UnusualSubIDs.StocksDown, "WatchAssist.StocksDown"},
            {UnusualSubIDs.RapidUp, "WatchAssist.RapidUp"},
            {UnusualSubIDs.RapidDown, "WatchAssist.RapidDown"},

            {UnusualSubIDs.MainIn, "WatchAssist.MainIn"},
            {UnusualSubIDs.MainOut, "WatchAssist.MainOut"},

        };

        /// <summary>
        /// Static, so the list is shared across all widget instances rather than kept per widget.
        /// </summary>
        public static List<Security> newStockSecurity = new List<Security>();

        /// <summary>
        /// Measured once, when the type is first used, with the theme's smaller font; a wide single
        /// glyph gives a height that fits any row text.
        /// </summary>
        private static FormattedText _maxSize = Weldalio.UI.Theme.Fonts.MakeFormattedText("国", Brushes.White, Weldalio.UI.Theme.Fonts.Smaller);
        /// <summary>
        /// Adds 2 to the measured height; for example, a glyph height of 14 gives 16. Because the
        /// field is static, a later change to the theme font does not update it.
        /// </summary>
        private static double _rowHeight = _maxSize.Height + 2;

        /// <summary>
        /// Runs on a mouse button event. The widget loses focus only when the pointer is outside
        /// _wrapMainPanel, so clicks inside the panel keep it open.
        /// </summary>
        private void cse(object s, MouseButtonEventArgs e)
        {
            if (!_wrapMainPanel.IsMouseOver)
            {
                WatchAssistWidget_LostFocus();
            }
        }

    }

    public class WatchAssistAmoutOrHand
    {
        /// <summary>
        /// A single flag that other code reads to choose between the two display modes named in its
        /// name.
        /// </summary>
        public bool IsShowAmoutOrHand { get; set; }
        public WatchAssistAmoutOrHand()
        {

        }
    }
}
