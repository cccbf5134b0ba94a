/*
 * Toolbar variant that adds a context menu and a title naming the current security when that
 * security is in a fixed list. CreateMiniBar must run first, because the property-change handler
 * and StartDataFeed write to the title bar it stores. When the view model's security changes to a
 * listed one, names for the whole list are fetched into MapViewContext while it is empty, and the
 * title is set on the UI thread. Any other property change resets the title to the plain localized
 * caption.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using PrefabComponent.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 迷你K线图工具条
    /// </summary>
    public class MiniChartBarWithMenu : ChartBarBase
    {
        public ContextMenu MenuContextMenu { get; set; } = new ContextMenu();
        /// <summary>
        /// Display names keyed by security; refilled only while empty.
        /// </summary>
        public Dictionary<Security, string> MapViewContext { get; set; } = new Dictionary<Security, string>();
        /// <summary>
        /// Only securities in this list get a named title, and all of them are requested together.
        /// </summary>
        public List<Security> ListSecurities { get; set; } = new List<Security>()
        {
             new Security(Markets.UsaNyse, "DIA"),
             new Security(Markets.UsaNyse, "SPY"),
             new Security(Markets.UsaIndex, "DJI"),
             new Security(Markets.UsaIndex, "SPX"),
             new Security(Markets.UsaIndex, "IXIC"),
             new Security(Markets.USHI, "1A0001"),
             new Security(Markets.USZI, "399001"),
             new Security(Markets.USZI, "399006"),
             new Security(Markets.USZI, "399300"),
             new Security(Markets.IndexFuture, "IFLX0"),
             new Security(Markets.HongkongIndex, "HSI"),
             new Security(Markets.HongkongIndex, "HSCEI"),
             new Security(Markets.HongkongIndex, "HSAHAX")
         };

        public MiniChartBarWithMenu()
        {
        }


        PluginTitleBar _pluginTitleBar;
        public override ChartBarBase CreateMiniBar(PluginTitleBar pluginTitleBar)
        {
            _pluginTitleBar=pluginTitleBar;
            pluginTitleBar.PluginMenu = this.MenuContextMenu;
            pluginTitleBar.AddTailElements(this.periodsLabel, this.indexLabel, this.LockZoomBtn);
            // Opened is forwarded to the base's contextMenuEventHandler when one is set.
            MenuContextMenu.Opened += MenuContextMenu_Opened;
            Child = pluginTitleBar;
            return this;
        }

        private void MenuContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            contextMenuEventHandler?.Invoke(sender, e);
        }
        internal override void ChartBarBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is compared case-insensitively; the else branch covers every other
            // property and also a security outside the list.
            if (e.PropertyName.ToLower() == "security" && ListSecurities.Contains(ViewDataContext.Security))
            {
                // Not awaited, so the handler returns at once and the title updates later.
                SetTitleTextAsync();
            }
            else
            {
                _pluginTitleBar.TitleLabel.SetText(Languages.GetCurrentLanguageText("分析图",false,false));
            }
        }

        private async Task SetTitleTextAsync()
        {

            try
            {
            // Names are requested only while the cache is empty; a failed or empty reply leaves it
            // empty, so the next call requests again.
            if (MapViewContext.Count <= 0)
            {
                var fields = new List<QuoteField>() { QuoteFields.security_name };
                var replyData = new RealtimeReplyDataWithCache(await DataCenterExtension.RequestRealTimeV2WithCache(Sdk.NewProtocol.DataCenter, ListSecurities, fields), fields);
                if (replyData.Data != null)
                {
                    foreach (var indexSecurity in replyData.Data.Keys)
                    {
                        if (replyData.Data[indexSecurity].ContainsKey(QuoteFields.security_name))
                        {
                            MapViewContext[indexSecurity] = replyData.Data[indexSecurity][QuoteFields.security_name].ToString();
                        }
                    }
                }
            }
            }
            catch (Exception)
            {
            }

            // Still runs after an exception is swallowed, so the title falls back to the
            // placeholder instead of staying unchanged.
            this.Dispatcher.BeginInvoke(new Action(()=> 
            {
                // Rechecks the security, because it may have changed while the request was
                // pending.
                if (!ListSecurities.Contains(this.ViewDataContext.Security))
                {
                    return;
                }
                // For example, if the cache lacks the security or holds an empty name, the title
                // becomes the caption with "--" inside the full-width parentheses.
                var intradayTitle = this.MapViewContext.ContainsKey(this.ViewDataContext.Security) && this.MapViewContext[this.ViewDataContext.Security] != string.Empty ? this.MapViewContext[this.ViewDataContext.Security] : "--";
                _pluginTitleBar.TitleLabel.SetText(Languages.GetCurrentLanguageText("分析图（"+ intradayTitle + "）", false, false));
            })) ;
        }
        /// <summary>
        /// Passes the current title through the language lookup again; CreateMiniBar must already
        /// have set _pluginTitleBar.
        /// </summary>
        public override void StartDataFeed()
        {
            var originText = _pluginTitleBar.TitleLabel.GetText();
            _pluginTitleBar.TitleLabel.SetText(Languages.GetCurrentLanguageText(originText, false, false));
        }
    }
}
