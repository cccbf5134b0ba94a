using System;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.UI.Theming
{
    /// <summary>
    /// Loads each source URI once per process. Later dictionaries with the same Source merge the
    /// first, cached instance instead of parsing it again. Matching uses Uri equality, so different
    /// spellings of one file load separately.
    /// </summary>
    public class SharedResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// Internal cache of loaded dictionaries
        /// </summary>
        public static Dictionary<Uri, ResourceDictionary> SharedDictionaries = new Dictionary<Uri, ResourceDictionary>();

        /// <summary>
        /// Local member of the source uri
        /// </summary>
        private Uri _sourceUri;

        /// <summary>
        /// Gets or sets the uniform resource identifier (URI) to load resources from.
        /// </summary>
        public new Uri Source
        {
            // Hides the base Source, so setting Source through a ResourceDictionary reference
            // bypasses the cache. In design mode the base behaviour is used.
            get { return DesignerHelper.IsInDesignMode ? base.Source : _sourceUri; }
            set
            {
                // Null is ignored and the earlier source is kept.
                if (value == null)
                {
                    return;
                }

                if (DesignerHelper.IsInDesignMode)
                {
                    base.Source = value;
                }
                else
                {
                    _sourceUri = value;

                    if (!SharedDictionaries.ContainsKey(value))
                    {
                        // If it hasn't already been loaded, then load the dictionary
                        // normally and add it to the cache
                        base.Source = value;
                        // The first instance becomes the cache entry, and the static dictionary
                        // keeps it alive for the whole process.
                        SharedDictionaries.Add(value, this);
                    }
                    else
                    {
                        // Otherwise, merge the dictionary into the existing cached one.
                        this.MergedDictionaries.Add(SharedDictionaries[value]);
                    }
                }
            }
        }
    }
}
