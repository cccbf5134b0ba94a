/*
 * Event data for a script change: the change type, the script and the names of the changed
 * properties, all set once in the constructor. The list is stored as passed and may be null.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Context
{
    public class PineScriptChangedEventArgs : EventArgs
    {
        public PineScriptChangeType ChangeType { get; }
        public IPineScript PineScript { get; }
        public List<string> ChangedProperties { get; }
        public PineScriptChangedEventArgs(
            PineScriptChangeType changeType,
            IPineScript script,
            List<string> changedProperties)
        {
            this.ChangeType = changeType;
            this.PineScript = script;
            this.ChangedProperties = changedProperties;
        }
    }
}
