using PrefabComponent.Business;
using PrefabComponent.ViewModel;
using Weldalio.Core;
using Weldalio.Plugins;

namespace GgtNetBuy.ViewModels
{
    /// <summary>
    /// 港股通净买入: the southbound connect's daily net buying over the month up to the server time, one bar a day,
    /// asked as the southbound fund chart asks its ggt indexes (index ggt_net_buy of the connect code 48:883957).
    /// </summary>
    public class GgtNetBuyViewModel : FinanceNetBarChartViewModel
    {
        /// <param name="settings">The plug-in's group settings (the board follows no security).</param>
        public GgtNetBuyViewModel(GgtNetBuyMTGeneralSettings settings)
        {
            RZRQ_INDEXID = "ggt_net_buy";
            TrackerTitle = "港股通净买入";
            PluginBarModel.BaseBarModel.PluginName = TrackerTitle;
        }

        /// <summary>The title bar's model (the plug-in binds its title bar to it).</summary>
        public PluginTitleBarViewModel PluginBarModel { get; } = new PluginTitleBarViewModel();

        protected override string RequestCode => "48:883957";

        public override void Start()
        {
            DateTime = DataCenter.Current.ServerTimeV2;
            base.Start();
        }
    }
}
