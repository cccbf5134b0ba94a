using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk.StockNameQuery;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Which list of the popularity ranking the top list asks for (the <c>type</c> of get_rank_hundred).
    /// </summary>
    public enum RankInfoReqType
    {
        /// <summary>All stocks (全部股票热度排名): the only list the plug-in shows.</summary>
        All = 0,
    }

    /// <summary>
    /// 人气排名 plug-in (id PopularRankingMT): the followed security's place in the day's popularity ranking, its
    /// change, and the top of the ranking; a click on a ranked stock casts it to the plug-ins of its group.
    /// It reads the ranking data (<see cref="PopularRankingData"/>).
    /// </summary>
    public class PopularRankingMTPlugin : MTPluginBase<PopularRankingMTOptions, PopularRankingMTGeneralSettings, PopularRankingMTSecureSettings>, ISecuritySettable
    {
        /// <summary>The index the ranking is taken against: the Shanghai composite.</summary>
        private static readonly Security RankIndex = new Security("USHI1A0001");

        private readonly PopularRankingData _data = new PopularRankingData();
        private readonly TextBlock _stockRank = new TextBlock { Margin = new Thickness(8, 4, 8, 4) };
        private readonly StackPanel _topList = new StackPanel();
        private Security _security = Security.BadSecurity;

        public override bool isLogicSealMember { get; set; } = true;

        public PopularRankingMTPlugin(PluginDirectorBase director, string pluginGuid = "")
            : base(director, pluginGuid)
        {
            MTPluginTitleBar.SetTitleKey("Plugin.PopularRanking");
            var panel = new DockPanel();
            DockPanel.SetDock(_stockRank, Dock.Top);
            panel.Children.Add(_stockRank);
            panel.Children.Add(new ScrollViewer { Content = _topList, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            MTPluginContent = panel;
        }

        public Security Security
        {
            get => _security;
            set
            {
                if (_security == value)
                {
                    return;
                }
                _security = value;
                ShowStockRank();
            }
        }

        public override void StartDataFeed()
        {
            ShowStockRank();
            ShowTopList();
        }

        public override void StopDataFeed()
        {
        }

        public override void MarketChanged(string market)
        {
        }

        public override void CastMessage(PluginMessageArgs args)
        {
            if (args is PluginSecurityArgs)
            {
                PluginsManagerCenter.CastToAllBusinesses(args);
            }
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
            if (args is PluginSecurityArgs securityArgs)
            {
                Security = securityArgs.CastSecurity;
            }
        }

        private async void ShowStockRank()
        {
            var security = _security;
            _stockRank.Text = string.Empty;
            if (Security.IsNullOrBad(security))
            {
                return;
            }
            var rank = await _data.GetStockRank(security, RankIndex);
            if (security != _security || rank == null)
            {
                return;
            }
            _stockRank.Text = string.Format("{0}  {1}/{2}  {3}", Name(security), rank.Rank, rank.RankAmount, ChangeText(rank.RankChange));
            _stockRank.SetForegroundKey(ChangeColor(rank.RankChange));
        }

        private async void ShowTopList()
        {
            var top = await _data.GetAllStockRank(RankInfoReqType.All, RankIndex);
            _topList.Children.Clear();
            foreach (var item in top ?? new List<AllRankInfoDataItem>())
            {
                var security = new Security(item.Market, item.Code);
                var row = new TextBlock
                {
                    Margin = new Thickness(8, 2, 8, 2),
                    Text = string.Format("{0}  {1}  {2}", item.Rank, Name(security), ChangeText(item.RankChange ?? 0)),
                    Cursor = Cursors.Hand,
                };
                row.SetForegroundKey(ChangeColor(item.RankChange ?? 0));
                row.MouseLeftButtonUp += (s, e) => CastMessage(new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack) { CastSecurity = security });
                _topList.Children.Add(row);
            }
        }

        private static string Name(Security security)
        {
            var name = StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName);
            return string.IsNullOrEmpty(name) ? security.Code.ToString() : name;
        }

        /// <summary>A rise in the ranking is a smaller place, so a positive change moves up.</summary>
        private static string ChangeText(int change) => change > 0 ? "↑" + change : change < 0 ? "↓" + (-change) : "-";

        private static string ChangeColor(int change) => change > 0 ? BrushKeys.DataRise : change < 0 ? BrushKeys.DataFall : BrushKeys.DataUnchanged;
    }
}
