/*
 * Three concrete header bars that differ in which shared labels they place in a ModuleBlock.
 * MiniChartBar shows the period and indicator labels, GlobalIndexChartBar shows only the period
 * box, and MiniChartBarWithMenu adds the settings icon and keeps its title in step with the view
 * model's security. In MiniChartBarWithMenu, a security change triggers a batch name lookup over a
 * fixed list of securities. The names are cached in MapViewContext, and the title is then set
 * through the dispatcher.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization
{
    public class MiniChartBar : ChartBarBase
    {
        /// <summary>
        /// Passes an empty text to the block and then sets its text through Set_Ui_Text. It docks
        /// periodsLabel to the right and gives both labels a right margin of 8.
        /// </summary>
        public override ChartBarBase CreateMiniBar()
        {
            var moduleBlock = new ModuleBlock(Languages.GetCurrentLanguageText("", false), periodsLabel, indexLabel);
            moduleBlock.Set_Ui_Text("GlobalIndex.AnalyzeChart");
            this.Child = moduleBlock;
            DockPanel.SetDock(periodsLabel, Dock.Right);
            indexLabel.Margin = new Thickness { Right = 8 };
            periodsLabel.Margin = new Thickness { Right = 8 };
            return this;
        }
    }
    public class GlobalIndexChartBar : ChartBarBase
    {
        public override ChartBarBase CreateMiniBar()
        {
            // Only periodsLabel is placed in this block.
            ModuleBlock moduleBlock = new ModuleBlock(Languages.GetCurrentLanguageText("", false), periodsLabel);
            moduleBlock.Set_Ui_Text("GlobalIndex.RunChart");
            this.Child = moduleBlock;
            DockPanel.SetDock(periodsLabel, Dock.Right);
            indexLabel.Margin = new Thickness { Right = 8 };
            return this;
        }
    }
    public class MiniChartBarWithMenu : ChartBarBase
    {
        public override ChartBarBase CreateMiniBar()
        {
            ModuleBlock moduleBlock = new ModuleBlock(Languages.GetCurrentLanguageText("", false), this.dockLabel, periodsLabel, indexLabel);
            moduleBlock.Set_Ui_Text("GlobalIndex.AnalyzeChart");
            this.Child = moduleBlock;
            DockPanel.SetDock(dockLabel, Dock.Right);
            DockPanel.SetDock(periodsLabel, Dock.Right);
            indexLabel.Margin = new Thickness { Right = 8 };
            periodsLabel.Margin = new Thickness { Right = 8 };
            dockLabel.Margin = new Thickness { Right = 8 };
            return this;
        }
        internal override void ChartBarBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matches the property name case-insensitively and starts the title update without
            // awaiting it; errors from the data request are caught inside.
            if (e.PropertyName.ToLower() == "security")
            {
                this.SetTitleTextAsync();
            }
        }

        /// <summary>
        /// Requests names for every entry in ListSecurities only while MapViewContext is empty.
        /// After a lookup that stores any name, later security changes use the cache, while a
        /// failed or empty lookup is retried on the next change. Failures are traced, and the title
        /// update is queued to the dispatcher either way.
        /// </summary>
        private async Task SetTitleTextAsync()
        {
            if (MapViewContext.Count() <= 0)
            {
                var fields = new List<QuoteField> { QuoteFields.security_name };
                try
                {
                RealtimeReplyDataWithCache dataReplyWithCache = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(ListSecurities, fields), fields);
                if (dataReplyWithCache.Data != null)
                {
                    foreach (Security item in dataReplyWithCache.Data.Keys)
                    {
                        // Only securities whose reply contains a name field are added to the map.
                        if (dataReplyWithCache.Data[item].ContainsKey(QuoteFields.security_name))
                        { MapViewContext[item] = dataReplyWithCache.Data[item][QuoteFields.security_name].ToString(); }
                    }
                }
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.TraceError(ex.ToString());
                }
            }
            Dispatcher.BeginInvoke(
            new System.Action(() =>
            { string securityName = (MapViewContext.ContainsKey(this.ViewDataContext.Security) && MapViewContext[ViewDataContext.Security] != string.Empty) ? MapViewContext[ViewDataContext.Security] : "--";
                (this.Child as ModuleBlock).Title = Weldalio.UI.Theme.Languages.GetCurrentLanguageText($"分析图（{securityName}）", false);
            }));
        }
        /// <summary>
        /// Re-localizes the text currently shown by the first child of dock_header and assigns it
        /// back as the title; this assumes that child is a Label with content.
        /// </summary>
        public override void StartDataFeed()
        {
            string title = ((this.Child as ModuleBlock).dock_header.Children[0] as Label).Content.ToString();
            (this.Child as ModuleBlock).Title = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(title, false);
        }
        /// <summary>
        /// Cache from security to display name, filled by SetTitleTextAsync.
        /// </summary>
        public Dictionary<Security, string> MapViewContext { get; set; } = new Dictionary<Security, string>();
        /// <summary>
        /// Fixed batch whose names are requested together; a security outside it gets no name in
        /// the title.
        /// </summary>
        public List<Security> ListSecurities { get; set; } = new List<Security>
         {
            new Security(Markets.UsaNyse,"DIA"),
            new Security(Markets.UsaNyse,"SPY"),
            new Security(Markets.UsaIndex,"DJI"),
            new Security(Markets.UsaIndex,"SPX"),
            new Security(Markets.UsaIndex,"IXIC"),
            new Security(Markets.USHI,"1A0001"),
            new Security(Markets.USZI, "399001"),
            new Security(Markets.USZI,"399006"),
            new Security(Markets.USZI,"399300"),
            new Security(Markets.IndexFuture,"IFLX0"),
            new Security(Markets.HongkongIndex,"HSI"),
            new Security(Markets.HongkongIndex,"HSCEI"),
            new Security(Markets.HongkongIndex,"HSAHAX"),
        };
    }
}
