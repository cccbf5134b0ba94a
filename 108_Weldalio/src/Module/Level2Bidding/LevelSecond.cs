using Weldalio.Core;
using System.Windows;
using System.Windows.Controls;
using Client.Core.Loading;
using Client.Core.Themes;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Microsoft.Expression.Drawing.Graph;
using module;
using module.data;
using module.data.serverData2;
using module.market;
using module.reactive;
using Client.Core;
using Weldalio.Sdk.Controls;
using System.Windows.Threading;
using module.trade;
using module.auth;
using Player.Core.Loading;
using Player.Core.Modules.Trade;
using module.KeyEvent;
using ShowModule.IWencai;
using Modules.QuotationData.Export;
using module.trade.strategy;
using Modules.QuotationData.Extend.Base;
using Client.Core.Modules.QuotationData.common;
using module.unitrade;
using Modules.Trade.Extend;

namespace Module.Level2Bidding
{
    /// <summary>
    /// Filters by volume or by money amount. Common means no filter.
    /// </summary>
    public enum BidMode
    {
        FilterVolume,
        FilterMoney,
        Common
    }
    /// <summary>
    /// Order shows orders. CheDan is the other display mode.
    /// </summary>
    public enum WrapModes{
        Order,
        CheDan
    }
}
