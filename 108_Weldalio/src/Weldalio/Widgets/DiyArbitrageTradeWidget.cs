using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets.UserControls;
using Weldalio.Interface.Entity;
using Weldalio.UI;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.BusinessModel;
using Weldalio.Base.Base;
using Weldalio.Base.DataModel;
using System.Windows.Controls;
using Weldalio.Browser.Context;
using Weldalio.Sdk.MarketModel;
using Weldalio.Widgets.TradeCenterPages;
using Weldalio.Control.ViewModel;
using Flight.Sdk.BusinessModel;
using static Weldalio.Base.Log;
using Weldalio.Base.Misc;
using Weldalio.Sdk.CalculationModel;
using Weldalio.Sdk.Util;
using Weldalio.Control;
using System.Windows.Threading;
using Weldalio.TradeCenter.Control;
using Weldalio.WPF.Control;
using Weldalio.Defines.Resource;
using Weldalio.WPF.Base;
using Weldalio.WPF.Common;
using Flight.API.Util;
using Weldalio.Defines;
using Weldalio.Core.Base;
using Weldalio.WPF.Control.DataGrid;
using System.Windows;
using static Weldalio.WPF.Control.DataGrid.HeaderUsage;
using Flight.Base.DataModel;
using Weldalio.Control.Adapter;
using Weldalio.Parameters.BusinessType;
using Weldalio.Base.Common;
using Weldalio.Base.Globalization;
using Weldalio.Core.EntityInfo;
using DisplayUtil = Weldalio.TradeCenter.Core.DisplayUtil;
using Weldalio.Base.Dialog;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Placeholder widget with no behaviour. The constructor and every override are empty, so it
    /// shows nothing and never fetches or stops data.
    /// </summary>
    public class DiyArbitrageTradeWidget : Widget
    {
        public override bool isLogicSealMember { get; set; }
        public DiyArbitrageTradeWidget()
        {
        }

        /// <summary>
        /// A market switch is ignored. Nothing here holds market-specific state.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// No data feed is opened, so StopDataFeed has nothing to release.
        /// </summary>
        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }
}
