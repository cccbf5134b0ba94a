using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    public class RaiseRankMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        /// <summary>
        /// Created on first access and reused afterwards. FriendlyName reads its text through this
        /// instance.
        /// </summary>
        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                {
                    _environment = new SummaryRankMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID
        {
            get
            {
                return "RaiseRankMT";
            }
        }

        public override string FriendlyName
        {
            get
            {
                // The display name is looked up in the environment by this key; it is separate
                // from PluginID.
                return Environment["RaiseRankName"];
            }
        }

        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon( @"DrawingGroup.SummaryRankMT");
            }
        }

        public override PluginSize DefaultSize { get { return new PluginSize(250, 550); } }

        public override string CopyrightText => PluginHelps.CopyrightText;

        /// <summary>
        /// Without a GUID the args leave PluginGuid null. The rise column uses the same field as
        /// the sort and is added after the code, name and price columns.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new SimpleSummaryRankPlugin( new SimpleSummaryRankArgs()
            {
                Director = director,
                SortField = QuoteFields.rise_percentage,
                SortOrder = SortOrder.Descending,
                SpecialColumn = new RankDataColumn("SecurityRise", typeof(SecurityRankItemDataValue))
                {
                    Name = "涨幅%",
                    Field = QuoteFields.rise_percentage,
                    Width = new DataGridLength(27, DataGridLengthUnitType.Star),
                    HeaderHoizontalAlignment = HorizontalAlignment.Right,
                    TextAlignment = TextAlignment.Right
                }
            });
        }

        /// <summary>
        /// Same configuration as the other overload, except that the given GUID is passed on to the
        /// plugin's base class.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new SimpleSummaryRankPlugin(new SimpleSummaryRankArgs()
            {
                Director = director,
                PluginGuid = pluginGuid,
                SortField = QuoteFields.rise_percentage,
                SortOrder = SortOrder.Descending,
                SpecialColumn = new RankDataColumn("SecurityRise", typeof(SecurityRankItemDataValue))
                {
                    Name = "涨幅%",
                    Field = QuoteFields.rise_percentage,
                    Width = new DataGridLength(27, DataGridLengthUnitType.Star),
                    HeaderHoizontalAlignment = HorizontalAlignment.Right,
                    TextAlignment = TextAlignment.Right
                }
            });
        }
    }
}
