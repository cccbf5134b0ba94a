using Weldalio.Core;
using Weldalio.Plugin.Interface;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    public class DeclineCommissionRatioMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                // Built on first use and kept for later lookups.
                if (_environment == null)
                    _environment = new SummaryRankMTEnvironment();
                return _environment;
            }
        }

        public override string PluginID
        {
            get { return "DeclineCommissionRatioMT"; }
        }

        public override string FriendlyName
        {
            get { return Environment["DeclineCommissionRatioName"]; }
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
        /// Ascending order puts the smallest ratio on top, for example -80 before -10 and before
        /// any positive ratio. The extra CommissionRatio column shows that same field, right
        /// aligned, with a 27 star share of the width.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {

            return new SimpleSummaryRankPlugin(new SimpleSummaryRankArgs()
            {
                Director = director,
                SortField = QuoteFields.commission_ratio,
                SortOrder = SortOrder.Asc,
                SpecialColumn =
                new RankDataColumn("CommissionRatio", typeof(SecurityRankItemDataValue))
                {
                    Name = "委比",
                    Field = QuoteFields.commission_ratio,
                TextAlignment = TextAlignment.Right,
                Width = new DataGridLength(27, DataGridLengthUnitType.Star),
                HeaderHoizontalAlignment = HorizontalAlignment.Right
                }
            });
        }

        /// <summary>
        /// Differs from the other overload only by passing pluginGuid; the sort and column settings
        /// are repeated here and must be kept the same as there.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new SimpleSummaryRankPlugin(new SimpleSummaryRankArgs()
            {
                Director = director,
                PluginGuid = pluginGuid,
                SortField = QuoteFields.commission_ratio,
                SortOrder = SortOrder.Asc,
                SpecialColumn =
                new RankDataColumn("CommissionRatio", typeof(SecurityRankItemDataValue))
                {
                    Name = "委比",
                    Field = QuoteFields.commission_ratio,
                TextAlignment = TextAlignment.Right,
                Width = new DataGridLength(27, DataGridLengthUnitType.Star),
                HeaderHoizontalAlignment = HorizontalAlignment.Right
                }
            });
        }
    }
}
