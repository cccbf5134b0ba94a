/*
 * Declares panmian_type and TradingType. panmian_type has explicit values, bad at -1 and the
 * others at 1 to 4, so no member equals 0 and an unset panmian_type field holds a value outside
 * the named members.
 */
using Weldalio.Core;
using Weldalio.Core.Net;
using Weldalio.Sdk;
using Weldalio.Sdk.Command;
using Weldalio.Sdk.ModuleModel;
using module;
using module.auth;
using module.data;
using module.reactive;
using module.unitrade;
using handler = Client.Core.LoadRequestHandler;
using module.data.serverData2;
using module.trade;
using Weldalio.Sdk.Controls;
using module.ToChaXing;
using module.ToVeldaFenr;
using module.ZhuanZhang;
using System.Windows.Forms;
using Client.Core.Entities;
using Client.Core.Themes;
using Client.Core.ResourceManager;
using iwencai;
using System.Windows.Media.Animation;
using module.src.@internal.security;
using Player.Core.Loading;

namespace module
{
    #region submethod
    public enum panmian_type
    {
        bad = -1,
        strength = 1,
        invest = 2,
        money_effect = 3,
        offshore_funds = 4,
    }
    
    public enum TradingType {  
        Buy,Sell
    }
    #endregion
}
