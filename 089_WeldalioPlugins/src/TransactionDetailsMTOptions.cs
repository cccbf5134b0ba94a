/*
 * Combines the plugin's general and secure settings into one options object. It is built either
 * from serialized plugin settings or from two existing settings instances, and the base type does
 * all the work.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class TransactionDetailsMTOptions : PluginSettingsObject<TransactionDetailsMTGeneralSettings, TransactionDetailsMTSecureSettings>
    {
        public TransactionDetailsMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }

        public TransactionDetailsMTOptions(TransactionDetailsMTGeneralSettings generalSettings, TransactionDetailsMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
