/*
 * Exposes the language id, base font size and font weight as string properties backed by the SDK
 * LanguageManager's Current instance. Each get reads the value stored under its LanguageConfigKeys
 * key and each set writes it back, so nothing is cached here.
 */
using Weldalio.Sdk.Internals;
using Weldalio.Util;
namespace Weldalio.Context.Misc
{
    [WeldalioInterface(typeof(ILanguageManager))]
    class LanguageManager : Singleton<LanguageManager>, ILanguageManager
    {
        public string LanguageId { get
            {
                return Sdk.Internals.LanguageManager.Current.GetValue(LanguageConfigKeys.LanguageId);
            }
            set
            {
                Sdk.Internals.LanguageManager.Current.WriteValue(LanguageConfigKeys.LanguageId, value);
            } }

        /// <summary>
        /// Font size is held as a string like the other settings, so any numeric conversion happens
        /// outside this property.
        /// </summary>
        public string BaseFontSize
        {
            get
            {
                return Sdk.Internals.LanguageManager.Current.GetValue(LanguageConfigKeys.BaseFontSize);
            }
            set
            {
                Sdk.Internals.LanguageManager.Current.WriteValue(LanguageConfigKeys.BaseFontSize, value);
            }
        }

        public string FontWeight
        {
            get
            {
                return Sdk.Internals.LanguageManager.Current.GetValue(LanguageConfigKeys.FontWeight);
            }
            set
            {
                Sdk.Internals.LanguageManager.Current.WriteValue(LanguageConfigKeys.FontWeight, value);
            }
        }

    }
}
