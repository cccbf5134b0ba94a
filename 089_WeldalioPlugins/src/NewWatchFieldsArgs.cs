/*
 * Plugin message carrying a market key and a collection of KeyStaticsItem fields; the constructor
 * stores the given predicate as the base class's Condition.
 */
using Weldalio.Plugin.Interface;

using System;
using System.Collections.Generic;

namespace Weldalio.Plugins
{
    public class NewWatchFieldsArgs : PluginMessageArgs
    {
        public string MarketKey { get; set; }

        public ICollection<KeyStaticsItem> Fields { get; set; }

        public NewWatchFieldsArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition)
            : base(sourceBusiness)
        {
            Condition = condition;
        }
    }
}
