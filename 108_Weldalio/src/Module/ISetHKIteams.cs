using Weldalio.Core;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using module.data;
using module.market;
using module.reactive;
using System.Collections.ObjectModel;
using Module.CommonTreeView;
using Client.Core.Themes;
using Client.Core.Loading;
using module;
using module.data.serverData2;
using module.Cwg__json_;
using module.SecurityP3;
using module.auth;
using System.Windows.Threading;
using module.dataCenter.f10;
using handler = Client.Core.LoadRequestHandler;
using Debug;
using Windows10Notification;
using NotificationsExtensions;
using module.unitrade;
using Module.HKStock;
using Modules.HKStock.R_Class;
using Modules.HKStockConnect.StockConnectIndication;
using Modules.QuotationData.Extend.Application;

namespace module
{
    #region submethod
    /// <summary>
    /// The MR and MC collections hold the two seat lists. IndexList holds the related index codes.
    /// </summary>
    public interface ISetHKIteams
    {
        ObservableCollection<HKSeatsItem> MRIteams { get; set; }
        ObservableCollection<HKSeatsItem> MCIteams { get; set; }
        List<string> IndexList { get; set; }
    }
    #endregion

   
}
