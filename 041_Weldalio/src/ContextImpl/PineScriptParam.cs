/*
 * A plain settable record for one Pine Script parameter: its name, description, type and related
 * script object text.
 */
using System;
using Weldalio.Context;

namespace Weldalio.ContextImpl
{
   public class PineScriptParam : IPineScriptParam
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }

        public string PineScriptObject { get; set; }
    }
}
