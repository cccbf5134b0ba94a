/*
 * Keeps a mini chart bar's title in step with what the chart is showing. When the security or
 * chart type changes, index, industry and bond charts get a fixed localized string. A fixed chart
 * looks up its security's name through the cached real-time quote request. A stock chart fills a
 * shared name map for a preset list of securities once, then shows the matching name.
 * CreateMiniBar must run first, because every later title write goes through the stored title bar
 * and does nothing while it is null.
 */
using Weldalio.Api.Quotes.Cache;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Table.BaseModel;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using PrefabComponent.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static Weldalio.Sdk.Helpers;
using static Weldalio.Sdk.Loader;
using static Weldalio.Sdk.NewProtocol;

namespace Weldalio.Plugins
{
    public class CustomMiniChartBarWithMenu : ChartBarBase
    {
        /// <summary>
        /// Security-to-name cache that SetTitleTextAsync fills. It is requested only while empty,
        /// so a failed request leaves it empty and the next call tries again.
        /// </summary>
        public Dictionary<Security, string> MapViewContext { get; set; } = new();
        /// <summary>
        /// Preset securities whose stock charts get a title with a name; any other stock security
        /// gets the generic title. The whole list is requested in one batch to fill MapViewContext.
        /// </summary>
        public List<Security> ListSecurities { get; set; } = new List<Security> { 
                    new(Markets.UsaNyse, "DIA"),
                    new(Markets.UsaNyse, "SPY"),
                    new(Markets.UsaIndex, "DJI"),
                    new(Markets.UsaIndex, "SPX"),
                    new(Markets.UsaIndex, "IXIC"),
                    new(Markets.USHI, "1A0001"),
                    new(Markets.USZI, "399001"),
                    new(Markets.USZI, "399006"),
                    new(Markets.USZI, "399300"),
                    new(Markets.IndexFuture, "IFLX0"),
                    new(Markets.HongkongIndex, "HSI"),
                    new(Markets.HongkongIndex, "HSCEI"),
                    new(Markets.HongkongIndex, "HSAHAX"),
        };
        public CustomMiniChartBarWithMenu()
        {
            Background = Brushes.Transparent;
        }
        private PluginTitleBar _pluginTitleBar;
        /// <summary>
        /// Compared against the lowercased property name, so these values must stay lowercase for
        /// the match to work.
        /// </summary>
        private readonly string _securityProperty = "security";
        private readonly string _chartTypeProperty = "charttype";
        /// <summary>
        /// Stores the title bar that every later title update writes to, adds the period, index and
        /// lock-zoom controls to its tail, and makes it this bar's child.
        /// </summary>
        public override ChartBarBase CreateMiniBar(PluginTitleBar pluginTitleBar)
        {
            _pluginTitleBar = pluginTitleBar;
            (_pluginTitleBar.TitleLabel as Label).SetContentKey("GlobalIndex.AnalyzeChart");
            _pluginTitleBar.AddTailElements(periodsLabel, indexLabel, LockZoomBtn);
            Child = _pluginTitleBar;
            return this;
        }
        public override void StartDataFeed()
        {

            // Whatever text is currently set is passed through the language lookup. Before
            // CreateMiniBar the null-conditional makes this a no-op.
            var raw = _pluginTitleBar?.TitleLabel.GetText();
            _pluginTitleBar?.TitleLabel.SetText(Weldalio.UI.Theme.Languages.GetCurrentLanguageText(raw));
        }
        internal override void ChartBarBase_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A period change only affects the lock-zoom button; the title depends on security and
            // chart type alone.
            if (e.PropertyName == nameof(ViewDataContext.module_period))
            {
                UpdateLockZoomButtonVisibility();
            }
            if (e.PropertyName.ToLower() == _securityProperty || e.PropertyName.ToLower() == _chartTypeProperty)
            {
                if (ViewDataContext.ChartType == DataModel.Business.Foundation.AnalysisChartType.Stock)
                {
                    // Example: a stock chart on SPY gets a title with a name, while a stock not in
                    // ListSecurities falls back to the generic analyze-chart string.
                    if (ListSecurities.Contains(ViewDataContext.Security))
                    {
                        // Not awaited, so the handler returns at once and the title changes when
                        // the lookup completes.
                        SetTitleTextAsync();
                    }
                    else
                    {
                        _pluginTitleBar?.TitleLabel.SetText(UI.Theme.Strings["GlobalIndex.AnalyzeChart"]);
                    }
                }
                else if (ViewDataContext.ChartType == DataModel.Business.Foundation.AnalysisChartType.Index)
                {
                    _pluginTitleBar?.TitleLabel.SetText(UI.Theme.Strings["GlobalIndex.AnalyzeChartIndex"]);
                }
                else if (ViewDataContext.ChartType == DataModel.Business.Foundation.AnalysisChartType.Industry)
                {
                    _pluginTitleBar?.TitleLabel.SetText(UI.Theme.Strings["GlobalIndex.AnalyzeChartIndustry"]);
                }
                else if (ViewDataContext.ChartType == DataModel.Business.Foundation.AnalysisChartType.Bond)
                {
                    _pluginTitleBar?.TitleLabel.SetText(UI.Theme.Strings["GlobalIndex.AnalyzeChartBond"]);
                }
                else if (ViewDataContext.ChartType == DataModel.Business.Foundation.AnalysisChartType.Fixed)
                {
                    // Also not awaited; UpdateCorrespondNameAsync checks the context again after
                    // its reply arrives.
                    UpdateCorrespondNameAsync();
                }
            }

        }

        public async Task UpdateCorrespondNameAsync()
        {
            // The security is captured before the await so the reply can be matched against the
            // context afterwards.
            var security = ViewDataContext.Security;
            if (!Security.IsNullOrBad(security))
            {
                var response = await DataCenter.RequestRealTimeV2WithCache(new List<Security> { security }, new List<QuoteField> { QuoteFields.security_name });
                var reply = new RealtimeReplyDataWithCache(response);
                var dic = reply.Data?.Values?.FirstOrDefault();
                // Drops a stale reply. Example: the user switches from security A to B while A's
                // name is in flight; A's reply then fails the Equals check and leaves B's title
                // alone. Leaving the Fixed chart type has the same effect.
                if (ViewDataContext.ChartType != DataModel.Business.Foundation.AnalysisChartType.Fixed || !Equals(ViewDataContext.Security, security)) return;
                // If the reply has no name field, the previous title stays as it is.
                if (dic is not null && dic.TryGetValue(QuoteFields.security_name, out var value))
                {
                    _pluginTitleBar?.TitleLabel.SetText($"{Weldalio.UI.Theme.Languages.GetCurrentLanguageText($"始终显示：{security.Code} {value}")}");
                }
            }
            else
            {
                // A null or bad security gets the plain always-show string with no code or name.
                _pluginTitleBar?.TitleLabel.SetText($"{Weldalio.UI.Theme.Strings["GlobalIndex.AlwaysShow"]}");
            }
        }

        private async Task SetTitleTextAsync()
        {
            // Any exception from the request is swallowed, and the dispatcher step below still
            // runs, showing "--" when no name was cached.
            try
            {
            // Once any entry is present, no new request is made. Securities missing from a partial
            // reply keep showing "--".
            if (!MapViewContext.Any())
            {
                List<QuoteField> fields = new List<QuoteField> { QuoteFields.security_name };
                var response = await DataCenter.RequestRealTimeV2WithCache(ListSecurities, fields);
                var reply = new RealtimeReplyDataWithCache(response, fields);
                if (reply.Data is not null)
                {
                    foreach (var item in reply.Data.Keys)
                    {
                        if (reply.Data[item].ContainsKey(QuoteFields.security_name))
                        {
                            MapViewContext[item] = reply.Data[item][QuoteFields.security_name].ToString();
                        }
                    }
                }
            }
            }
            catch (Exception)
            {
            }

            // Queued on the dispatcher. Membership is checked again because the security may have
            // changed while the request was running.
            Dispatcher.BeginInvoke(() =>
            {
                if (!ListSecurities.Contains(ViewDataContext.Security)) return;
                // A missing or empty name shows as "--".
                var code = MapViewContext.ContainsKey(ViewDataContext.Security) && MapViewContext[ViewDataContext.Security] != string.Empty ? MapViewContext[ViewDataContext.Security] : "--";
                _pluginTitleBar?.TitleLabel.SetText(Weldalio.UI.Theme.Languages.GetCurrentLanguageText($"分析图（{code}）"));
            });
        }
    }
}
