namespace Weldalio.Sdk
{
    /// <summary>
    /// A custom (my-language or Pine Script) indicator as the indicator registry holds it and
    /// IndicatorFileHelper saves it, one JSON file per indicator: only the members its callers read.
    /// </summary>
    public class IndicatorModel
    {
        /// <summary>The pack name the indicator is registered and saved under.</summary>
        public string Name { get; set; }

        /// <summary>The user group (category) the indicator is listed in.</summary>
        public string Category { get; set; }

        /// <summary>Drawn on the main (candle) chart rather than in a deputy pane.</summary>
        public bool IsMain { get; set; }

        public string SourceCode { get; set; }

        /// <summary>The indicator's parameters as the script engine takes them.</summary>
        public string Params { get; set; }

        /// <summary>The four extra y-axis lines, comma-separated ("1,,3," gives lines 1 and 3).</summary>
        public string ExtraYLines { get; set; }

        /// <summary>Saved from the editor but not yet published: offered in no indicator list.</summary>
        public bool IsDraft { get; set; }

        /// <summary>The script kind: "MyLanguage", "Strategy", "Pattern" or "PineScript" (the indicator manager lists each kind by it).</summary>
        public string Type { get; set; }

        /// <summary>What the indicator is, as its list shows it.</summary>
        public string Description { get; set; }

        /// <summary>The user may not edit it.</summary>
        public bool IsReadonly { get; set; }

        /// <summary>The key the charts load it by (for a Pine Script: its prefixed id).</summary>
        public string IndicatorKey { get; set; }
    }
}
