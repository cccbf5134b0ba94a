/*
 * Loads an XAML resource dictionary of strings for one UI language and environment name, and
 * serves lookups through an indexer. The dictionary is built lazily on first read and rebuilt
 * whenever UILang changes. A failed load leaves an empty dictionary, so every lookup then falls
 * through to CommonMTEnvironment.Instance.
 */
using Weldalio.Plugin.Interface;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Plugins
{
    public abstract class EnvironmentBase : IEnvironment
    {
        public string ResourcesStringPath
        {
            get
            {
                // Example: with a UILang of xx and the class HotBlockMTEnvironment, the URI ends
                // in Resources/xx/HotBlockMTEnvironment.xaml.
                return $"pack://Application:,,,/Weldalio.Plugins;component/PluginDepends/PluginEnvironment/Resources/{UILang}/{EnvironmentName}.xaml";
            }
        }

        /// <summary>
        /// The class's name unless the factory (Environments) names it after its EnvironmentNames entry.
        /// </summary>
        public string EnvironmentName
        {
            get
            {
                return _environmentName ?? GetType().Name;
            }
            set
            {
                _environmentName = value;
            }
        }

        public string UILang
        {
            get
            {
                return _uiLang;
            }
            set
            {
                // Only a real change reloads; assigning the same language keeps the cached
                // dictionary.
                if (_uiLang != value)
                {
                    _uiLang = value;
                    UpdateResourceString();
                }
            }
        }

        protected Dictionary<string, string> ResourceStringDictionary
        {
            get
            {
                if (_resourceStringDictionary == null)
                {
                    // UpdateResourceString assigns a dictionary on success and on failure, so this
                    // getter never returns null after the first read.
                    UpdateResourceString();
                }
                return _resourceStringDictionary;
            }
            private set
            {
                _resourceStringDictionary = value;
            }
        }

        public virtual string this[string key]
        {
            get
            {
                if (ResourceStringDictionary != null && ResourceStringDictionary.TryGetValue(key, out string value))
                {
                    return value;
                }
                // On a miss the shared table answers, and it returns the key unchanged when it
                // lacks it too.
                return CommonMTEnvironment.Instance[key];
            }
        }

        private void UpdateResourceString()
        {
            try
            {
                var values = new ResourceDictionary() { Source = new System.Uri(ResourcesStringPath) }.Cast<System.Collections.DictionaryEntry>();
                // Keys and values are cast to string, so a non-string entry throws, and the catch
                // below leaves an empty dictionary.
                ResourceStringDictionary = values.ToDictionary(d => (string)d.Key, d => (string)d.Value);
            }
            catch
            {
                ResourceStringDictionary = new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Read once at construction; later global language changes reach this instance only
        /// through the UILang setter.
        /// </summary>
        private string _uiLang = Weldalio.UI.Theme.Languages.CurrentLanguageID;
        private Dictionary<string, string> _resourceStringDictionary;
        private string _environmentName;

    }
}
