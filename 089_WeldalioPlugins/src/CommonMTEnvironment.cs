/*
 * Serves as the last fallback for string lookups: EnvironmentBase's indexer asks Instance whenever
 * its own resource dictionary lacks a key. The four constants are lookup keys in this shared
 * table.
 */
using Weldalio.Plugin.Interface;
using System.Windows;

namespace Weldalio.Plugins
{
    public class CommonMTEnvironment : EnvironmentBase
    {
        public override string this[string key]
        {
            get
            {
                if (ResourceStringDictionary != null && ResourceStringDictionary.ContainsKey(key))
                {
                    return ResourceStringDictionary[key];
                }
                // Returning the key itself ends the chain; deferring to the base indexer would
                // call Instance again and recurse without end.
                return key;
            }
        }

        /// <summary>
        /// 静态实例
        /// </summary>
        private static CommonMTEnvironment _instance;
        public static CommonMTEnvironment Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CommonMTEnvironment();
                }
                return _instance;
            }
        }

        public const string PluginGroupset = "PluginGroupset";
        public const string PluginSubGroupset = "PluginSubGroupset";
        public const string PluginRemove = "PluginRemove";
        public const string PluginPopup = "PluginPopup";
    }
}
