using System.Windows;
using System.Windows.Controls;
using Client.Core.Themes;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using module.data;
using module.unitrade;
using module.market;
using module.reactive;
using Client.Core;
using Autofac;
using Client.Infomine;
using HttpLibrary;
using Modules.Infomine;
using System.Net.Http;
using System.Net.Http.Headers;
using Client.Core.Workspaces;
using Module.SecurityGrid;
using security_grid;
using security_list;
using Module.SecurityList;
using ShowModule.IWencai;
using handler = Client.Core.LoadRequestHandler;
using Module.Level2Bidding;
using Module.CommonTreeView;
using module.dataCenter;
using Client.Core.Toolkit;
using Module.TorteLio;
using System.Xaml;
using Weldalio.Core;
using Multilanguage;
using Modules.AttractInvestment;
using Player.Core.Loading;
using module.data.serverData2;
namespace Module.SecurityBrief
{
    /// <summary>
    /// Separate internal copy for this namespace. It cannot be passed where another module's
    /// NotifyMessageCode is expected.
    /// </summary>
    internal enum NotifyMessageCode
    {
        ThemeLanguageChanged,
    }
}
