using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrefabComponent.Base;
using PrefabComponent.Interfaces;
using Weldalio.Core;
using Weldalio.Plugins;
using Weldalio.Sdk.Service.WatchAssist;
using Weldalio.Table;

namespace PrefabComponent.Business
{
    /// <summary>
    /// The auction monitor plug-in's model: a quote table (the 最简竞价 board's columns) of the
    /// securities of the blocks the user chose; the choice (the block editor's list) is kept in the
    /// plug-in's settings and read by the watch assistant's block rule.
    /// </summary>
    public class AuctionMonitorViewModel : BaseViewModel, ILanguageChangedInterface
    {
        private readonly AuctionMonitorMTGeneralSettings _settings;

        public AuctionMonitorViewModel(AuctionMonitorMTGeneralSettings settings, TableGridIdentity identity)
        {
            _settings = settings;
            QuotationTableViewModel.ConfigurationProperties.HeaderSchemeIdentity = identity;
            QuotationTableViewModel.ConfigurationProperties.EnableHeaderMenu = true;
            QuotationTableViewModel.ConfigurationProperties.Block = new Block(Weldalio.DataModel.Business.Blocks.local_securities.id, "竞价监控");
            QuotationTableViewModel.ConfigurationProperties.LocalSecurities = new List<Security>();
            QuotationTableViewModel.StyleProperties.BorderThickness = 0;
        }

        public QuotationTableViewModel QuotationTableViewModel { get; } = new QuotationTableViewModel();

        /// <summary>Opens the block editor on the current block setting (the plug-in's window).</summary>
        public Action<string> OnShowBlockSettingWindow { get; set; }

        /// <summary>Called after the UI language changed (the plug-in renames its menu items).</summary>
        public Action OnLanguageChanged { get; set; }

        public void ShowBlockSetting()
        {
            OnShowBlockSettingWindow?.Invoke(_settings.BlockSetting);
        }

        /// <summary>Keeps the edited blocks and, while running, shows their securities.</summary>
        public void UpdateBlockConfig(string blockSetting)
        {
            _settings.BlockSetting = blockSetting;
            if (IsRunning)
            {
                _ = LoadSecuritiesAsync(true);
            }
        }

        public override void Start()
        {
            base.Start();
            _ = LoadSecuritiesAsync(false);
        }

        public override void Stop()
        {
            base.Stop();
            QuotationTableViewModel.StopDataFeed();
        }

        public void LanguageChanged(object sender, EventArgs e)
        {
            OnLanguageChanged?.Invoke();
        }

        /// <summary>The chosen blocks' securities into the table, then its feed (re)started.</summary>
        public async Task LoadSecuritiesAsync(bool restart)
        {
            QuotationTableViewModel.ConfigurationProperties.LocalSecurities = await WatchAssistService.GetBlockSecurity(_settings.BlockSetting);
            if (!IsRunning)
            {
                return;
            }
            if (restart)
            {
                QuotationTableViewModel.RestartDataFeed();
            }
            else
            {
                QuotationTableViewModel.StartDataFeed();
            }
        }
    }
}
