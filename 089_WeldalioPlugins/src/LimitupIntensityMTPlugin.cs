/*
 * Runs the limit-up intensity panel: the constructor builds a TwoColumnCardList bound to a
 * LimitUpIntensityViewModel and sets the localized title. StartDataFeed and MarketChanged both
 * push the two filter flags from the general settings into the view model before starting it, so
 * each start uses the saved filters. Context-menu items toggle those flags, which writes them back
 * through SaveSettings, and then apply the new filter and request fresh data on the dispatcher.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Sdk.Biz;
using MainMarket = Weldalio.Sdk.Biz.MainMarket;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using PrefabComponent.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Weldalio.Plugins
{
    public class LimitupIntensityMTPlugin : MTPluginBase<LimitupIntensityMTOptions, LimitupIntensityMTGeneralSettings, LimitupIntensityMTSecureSettings>
    {
        private PrefabComponent.Business.LimitUpIntensityViewModel _limitupIntensityViewModel;
        /// <summary>
        /// Reading comes straight from the options, while every assignment also calls SaveSettings,
        /// so a toggle is stored at once.
        /// </summary>
        public bool StatisticsGme2Str
        {
            get => MTOptions.GeneralSettings.StatisticsGme2Str;
            set
            {
                MTOptions.GeneralSettings.StatisticsGme2Str = value;
                SaveSettings();
            }
        }

        public bool StatisticsST
        {
            get => MTOptions.GeneralSettings.StatisticsST;
            set
            {
                MTOptions.GeneralSettings.StatisticsST = value;
                SaveSettings();
            }
        }

        public override bool isLogicSealMember { get; set; }

        public LimitupIntensityMTPlugin(PluginDirectorBase director) : base(director)
        {
            // InitData must run first, because it creates the view model that every data-feed and
            // menu call uses.
            InitData();

            PrefabComponent.UI.LabelExtension.SetText(MTPluginTitleBar.TitleLabel, Languages.GetCurrentLanguageText("涨停强度"));
        }

        private void InitData()
        {
            TwoColumnCardList mainGrid = new TwoColumnCardList();
            _limitupIntensityViewModel = new PrefabComponent.Business.LimitUpIntensityViewModel();
            mainGrid.DataContext = _limitupIntensityViewModel;
            MTPluginContent = mainGrid;
     
        }

        /// <summary>
        /// Only the Shanghai and ShenZhen main markets restart the feed; any other market value
        /// leaves the view model as it is, neither stopping nor refreshing it.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market == MainMarket.MainMarkets.Shanghai || market == MainMarket.MainMarkets.ShenZhen)
            {
                _limitupIntensityViewModel.FilterGem2Star(StatisticsGme2Str);
                _limitupIntensityViewModel.FilterST(StatisticsST);
                _limitupIntensityViewModel.Start();
            }

        }

        public override void StartDataFeed()
        {
            _limitupIntensityViewModel.FilterGem2Star(StatisticsGme2Str);
            _limitupIntensityViewModel.FilterST(StatisticsST);
            _limitupIntensityViewModel.Start();
        }

        public override void StopDataFeed()
        {
            _limitupIntensityViewModel.Stop();
        }

        public override void CastMessage(Plugin.Interface.PluginMessageArgs args)
        {
        }

        public override void ReceviceMessage(Plugin.Interface.PluginMessageArgs args)
        {
        }

        /// <summary>
        /// Builds two checkable items, one per filter, and each shows the saved state as it stood
        /// when the menu was built.
        /// </summary>
        public override void InitMTPluginContextMenu(ContextMenu contextMenu)
        {
            MenuItem gemFilterItem = new MenuItem();
            gemFilterItem.IsChecked = StatisticsGme2Str;
            gemFilterItem.Header = Director.Environment["FilterGem2Star"];
            gemFilterItem.Click += new RoutedEventHandler((sender, e) =>
            {
                MenuItem selectMenuItem = sender as MenuItem;
                if (selectMenuItem == null)
                    return;

                // The check mark is flipped by hand, and then the property setter stores and saves
                // the new state.
                selectMenuItem.IsChecked = !selectMenuItem.IsChecked;
                StatisticsGme2Str = selectMenuItem.IsChecked;
                // The filter update and refresh are queued at Background priority, so the click
                // handler returns before the view model reloads its data.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _limitupIntensityViewModel.FilterGem2Star(StatisticsGme2Str);
                    _limitupIntensityViewModel.RequestLimitUpperAsync();
                }), DispatcherPriority.Background, new Object[] { });
            });
            MTPluginContextMenu.Items.Add(gemFilterItem);

            MenuItem stFilterItem = new MenuItem();
            stFilterItem.IsChecked = StatisticsST;
            stFilterItem.Header = Director.Environment["FilterST"];
            stFilterItem.Click += new RoutedEventHandler((sender, e) =>
            {
                MenuItem selectMenuItem = sender as MenuItem;
                if (selectMenuItem == null)
                    return;

                selectMenuItem.IsChecked = !selectMenuItem.IsChecked;
                StatisticsST = selectMenuItem.IsChecked;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _limitupIntensityViewModel.FilterST(StatisticsST);
                    _limitupIntensityViewModel.RequestLimitUpperAsync();
                }), DispatcherPriority.Background, new Object[] { });
            });
            MTPluginContextMenu.Items.Add(stFilterItem);
        }
    }
}
