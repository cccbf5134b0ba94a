/*
 * A widget whose constructor and its overrides for market changes and for starting or stopping the
 * data feed all do nothing, so it shows no data and ignores market switches.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Core.DataModel;
using System.Windows.Controls;
using Flight.Sdk.BusinessModel;
using static Weldalio.Base.Log;
using Weldalio.Sdk.Util;
using System.Windows.Threading;
using Flight.API.Util;
using System.Windows;
using static Weldalio.WPF.Control.DataGrid.HeaderUsage;
using Flight.Base.DataModel;
using DisplayUtil = Weldalio.TradeCenter.Core.DisplayUtil;

namespace Weldalio.Widgets
{
    public class DiyArbitrageTradeWidget : Widget
    {
        public override bool isLogicSealMember { get; set; }
        public DiyArbitrageTradeWidget()
        {
        }

        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Both feed methods are empty, so callers may invoke them in any order or repeatedly
        /// without effect.
        /// </summary>
        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }
}
