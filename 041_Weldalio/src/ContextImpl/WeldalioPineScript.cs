/*
 * A settable Pine Script record. String properties default to empty and Owner to "user", so
 * ScriptSourceCode is the only string that starts null. MetaData starts as an empty dictionary,
 * ready for entries.
 */
using System;
using System.Collections.Generic;
using Weldalio.Context;

namespace Weldalio.ContextImpl
{
    public class WeldalioPineScript : IPineScript
    {
        public string ID { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public string Type { get; set; } = string.Empty;

        public string Owner { get; set; } = "user";

        public string Title { get; set; } = string.Empty;

        public string Model { get; set; } = string.Empty;


        public string ScriptSourceCode { get; set; }

        public Dictionary<string, string> MetaData { get; set; } = new Dictionary<string, string>();
    }
}
