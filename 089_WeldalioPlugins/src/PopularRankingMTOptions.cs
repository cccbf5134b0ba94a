/*
 * Pairs the general and secure settings types in the base settings object, built either from
 * serialized settings or from two separate settings instances.
 */
using Weldalio.Common;
using Weldalio.Core.Common;
using Weldalio.Plugin.Settings;
using System.Drawing.Design;

namespace Weldalio.Plugins
{
    public class PopularRankingMTOptions : PluginSettingsObject<PopularRankingMTGeneralSettings, PopularRankingMTSecureSettings>
    {
        /// <summary>
        /// Both constructors only forward to the base class and keep no state of their own.
        /// </summary>
        public PopularRankingMTOptions(PluginSettings serializedSettings) : base(serializedSettings) { }


        public PopularRankingMTOptions(PopularRankingMTGeneralSettings generalSettings, PopularRankingMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings) { }
    }
}
