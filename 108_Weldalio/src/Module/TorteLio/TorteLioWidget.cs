/*
 * Declares delegate types for adding, removing and clearing indicators by string, for a pool
 * selection change carrying a sender and selected index, and for an indicator change message. It
 * also declares SearchControlMode and the internal IRequestable contract.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Weldalio.Sdk;
using module.data;
using module.reactive;
using Client.Core;
using Client.Core.Loading;
using Client.Core.Themes;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using module;
using Module.CommonTreeView;
using module.market;
using module.data.serverData2;
using ShowModule.IWencai;
using Client.Core.Toolkit;
using Weldalio.Sdk.Data;
using Newtonsoft.Json;
using module.auth;
using handler = Client.Core.LoadRequestHandler;
using module.CodeJson;
using Module.SecurityGrid;
using module.dataCenter.f10;
using module.unitrade;
using Client.Core.Toolkit.HttpGet;
using security_list;
using Modules.QuotationData.Export;
using Security_List;
using Client.Core.Workspaces;
using Weldalio.Sdk.infomine;
using Client.Infomine;
using Autofac;
using Modules.Infomine;
using iwencai;
using Client.Core.Modules;
using module.trade.strategy;
using Module.SecurityList;
using Modules.AttractInvestment;

namespace Module.TorteLio
{
    #region 事件
    public delegate void add_indicator_handler(string data);
    public delegate void remove_indicator_handler(string data);
    public delegate void remove_all_indicator_handler();
    public delegate void NegativeStockPoolHandler(object sender, int selectedindex);
    public delegate void indicator_changed(string msg);
    #endregion

    #region SubMethod
    /// <summary>
    /// Normal is first and so is the default. IBlockStrategySettable exposes this type as its mode.
    /// </summary>
    public enum SearchControlMode
    {
        Normal,
        Recommend,
        EditMode,

    }

    /// <summary>
    /// Implementers pair a request_securites action with a read-write isChecked flag. The interface
    /// sets no link between them.
    /// </summary>
    internal interface IRequestable
    {
        void request_securites();

        bool isChecked { get; set; }
    }
    #endregion
}
