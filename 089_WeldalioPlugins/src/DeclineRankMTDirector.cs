using Weldalio.Core;
using Weldalio.Plugin.Interface;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    public class DeclineRankMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                // The environment is made once, on first read, and reused afterwards.
                if (_environment == null)
                    _environment = new SummaryRankMTEnvironment();
                return _environment;
            }
        }

        public override string PluginID
        {
            get { return "DeclineRankMT"; }
        }

        public override string FriendlyName
        {
            get { return Environment["DeclineRankName"]; }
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
        /// Ascending rise_percentage puts the biggest fall first, for example -7.5 before -2.0, and
        /// both before any gain. The extra SecurityDecline column shows rise_percentage itself,
        /// right aligned, with a 27 star share of the width.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new SimpleSummaryRankPlugin(new SimpleSummaryRankArgs()
            {
                Director = director,
                SortField = QuoteFields.rise_percentage,
                SortOrder = SortOrder.Asc,
                SpecialColumn =
                    new RankDataColumn("SecurityDecline", typeof(SecurityRankItemDataValue))
                    {
                        Name = "跌幅%",
                        Field = QuoteFields.rise_percentage,
                        TextAlignment = TextAlignment.Right,
                        Width = new DataGridLength(27, DataGridLengthUnitType.Star),
                        HeaderHoizontalAlignment = HorizontalAlignment.Right
                    }

            });

        }

        /// <summary>
        /// Same as the other overload plus the given pluginGuid; both declare the column
        /// separately, so edits to it must be made twice.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new SimpleSummaryRankPlugin(new SimpleSummaryRankArgs()
            {
                Director = director,
                PluginGuid = pluginGuid,
                SortField = QuoteFields.rise_percentage,
                SortOrder = SortOrder.Asc,
                SpecialColumn =
                new RankDataColumn("SecurityDecline", typeof(SecurityRankItemDataValue))
                {
                    Name = "跌幅%",
                    Field = QuoteFields.rise_percentage,
                    TextAlignment = TextAlignment.Right,
                    Width = new DataGridLength(27, DataGridLengthUnitType.Star),
                    HeaderHoizontalAlignment = HorizontalAlignment.Right
                }

            });
        }
    }
}
