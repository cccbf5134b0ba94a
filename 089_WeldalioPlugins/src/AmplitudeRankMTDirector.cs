/*
 * Builds the amplitude ranking plugin: a summary-rank list sorted by the amplitude quote field in
 * descending order, with an extra right-aligned amplitude column. The director creates its
 * environment on first use and reads its display name from it. Both CreatePlugin overloads pack
 * identical SimpleSummaryRankArgs and hand them to a new SimpleSummaryRankPlugin.
 */
#region

using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

#endregion

namespace Weldalio.Plugins
{

    /// <summary>
    /// 振幅榜
    /// </summary>
    public class AmplitudeRankMTDirector : PluginDirectorBase
    {
        /// <summary>
        /// Holds the environment once Environment has been read; null until then.
        /// </summary>
        private IEnvironment _environment;

        public override IEnvironment Environment
        {
            get
            {
                // The first read creates the environment. Every later read returns that same
                // instance.
                if (_environment == null)
                {
                    _environment = new SummaryRankMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID
        {
            get { return "AmplitudeRankMT"; }
        }

        public override string FriendlyName
        {
            // Looks the display name up in Environment by key, so reading FriendlyName also
            // creates the environment if needed.
            get { return Environment["AmplitudeRankName"]; }
        }

        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.SummaryRankMT");
            }
        }

        public override PluginSize DefaultSize
        {
            get { return new PluginSize(250, 550); }
        }

        public override string CopyrightText
        {
            get { return PluginHelps.CopyrightText; }
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            // Sorts by QuoteFields.amplitude, largest first, and adds one special column bound to
            // the same field. Its star width of 27 takes 27 shares of the space left for
            // star-sized columns.
            var args = new SimpleSummaryRankArgs
            {
                Director = director,
                SortField = QuoteFields.amplitude,
                SortOrder = Core.SortOrder.Descending,
                SpecialColumn = new RankDataColumn("Amplitude", typeof(SecurityRankItemDataValue))
                {
                    Name = "振幅",
                    Field = QuoteFields.amplitude,
                    TextAlignment = TextAlignment.Right,
                    Width = new DataGridLength(27, DataGridLengthUnitType.Star),
                    HeaderHoizontalAlignment = HorizontalAlignment.Right,
                },
            };
            // The plugin gets its director, sort and extra column only through these args.
            return new SimpleSummaryRankPlugin(args);
        }

        /// <summary>
        /// 创建插件
        /// </summary>
        /// <param name="director"></param>
        /// <param name="pluginGuid"></param>
        /// <returns></returns>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            // Same configuration as the single-argument overload; a change to one must be made to
            // the other to keep both creation paths alike.
            var args = new SimpleSummaryRankArgs
            {
                Director = director,
                SortField = QuoteFields.amplitude,
                SortOrder = Core.SortOrder.Descending,
                SpecialColumn = new RankDataColumn("Amplitude", typeof(SecurityRankItemDataValue))
                {
                    Name = "振幅",
                    Field = QuoteFields.amplitude,
                    TextAlignment = TextAlignment.Right,
                    Width = new DataGridLength(27, DataGridLengthUnitType.Star),
                    HeaderHoizontalAlignment = HorizontalAlignment.Right,
                },
            };
            return new SimpleSummaryRankPlugin(args);
        }
    }
}
