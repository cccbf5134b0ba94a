/*
 * Declares btntype, six button identifiers: Q, bang, zhang, cai, zhen and L. They are numbered 0
 * to 5 in declaration order. Reordering or inserting members changes those numbers, and only the
 * enum itself is defined here, with no behaviour attached.
 */
using Client.Core.Themes;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using module;
using module.data;
using module.reactive;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.MarketData;
using module.market;
using System.Windows;
using System.Windows.Controls;
using handler = Client.Core.LoadRequestHandler;
using module.unitrade;
using module.CodeJson;
using Module.Charting;
using module.KeyEvent;
using module.data.serverData2;
using CefSharp.Wpf;
using Weldalio.Sdk.log;
using module.dataCenter.f10.TrendAnalysis;
using Module.Charting.InfoMine;
using module.pushserver;
using Modules.AttractInvestment;
using Modules.LevelTwoExtend.LevelTwo_Extend_View;
using Module.BidAskBoard;
using Module.BidAskDeal;
using module.trade;
using Client.Core.Entities;
using Weldalio.Sdk.Data;
using Modules.HKStockConnect;

namespace Module.Charting
{
    #region sub_method
    public enum btntype
    {
        Q,
        bang,
        zhang,
        cai,
        zhen,
        L
    }
    #endregion
}
