using Weldalio.Core;
using Weldalio.Plugin.Interface;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Plugins
{
    public class DdeMoneyRankMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                // Created on first access and then reused for every lookup.
                if (_environment == null)
                    _environment = new SummaryRankMTEnvironment();
                return _environment;
            }
        }

        public override string PluginID
        {
            get { return "DdeMoneyRankMT"; }
        }

        public override string FriendlyName
        {
            get { return Environment["DdeMoneyRankName"]; }
        }

        public override object DisplayIcon
        {
            get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.SummaryRankMT"); }
        }

        public override PluginSize DefaultSize
        {
            get { return new PluginSize(250, 550); }
        }

        public override string CopyrightText
        {
            get { return PluginHelps.CopyrightText; }
        }

        /// <summary>
        /// Sorting and the extra column both use DDE_MONEY, so the column shows the value the list
        /// is ranked by; for example, values 3.2 and 1.5 list 3.2 first. The column is right
        /// aligned and takes a 27 star share of the width left for star-sized columns.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new SimpleSummaryRankPlugin(new SimpleSummaryRankArgs()
            {
                Director = director,
                SortField = QuoteFields.DDE_MONEY,
                SortOrder = SortOrder.Desc,
                SpecialColumn =
                new RankDataColumn("DdeMoney", typeof(SecurityRankItemDataValue))
                {
                    Name = "主力净额",
                    Field = QuoteFields.DDE_MONEY,
                    TextAlignment = TextAlignment.Right,
                    Width = new DataGridLength(27, DataGridLengthUnitType.Star),
                    HeaderHoizontalAlignment = HorizontalAlignment.Right
                }
            });
        }

        /// <summary>
        /// Builds the same plugin with the given PluginGuid; the column is declared again here, so
        /// any change to it has to be made in both overloads.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new SimpleSummaryRankPlugin(new SimpleSummaryRankArgs()
            {
                Director = director,
                PluginGuid = pluginGuid,
                SortField = QuoteFields.DDE_MONEY,
                SortOrder = SortOrder.Desc,
                SpecialColumn =
                new RankDataColumn("DdeMoney", typeof(SecurityRankItemDataValue))
                {
                    Name = "主力净额",
                    Field = QuoteFields.DDE_MONEY,
                    TextAlignment = TextAlignment.Right,
                    Width = new DataGridLength(27, DataGridLengthUnitType.Star),
                    HeaderHoizontalAlignment = HorizontalAlignment.Right
                }
            });
        }
    }
}
