using System.Collections.Generic;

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

        /// <summary>The id the indicator cloud gives it (a temporary one while it is only local).</summary>
        public string IndicatorId { get; set; }

        /// <summary>Kept locally (IsCloudSyncEnum.Local, 0) or in the cloud (IsCloudSyncEnum.Cloud, 1).</summary>
        public long IsCloudSync { get; set; }

        /// <summary>The IndicatorCloudEnum.IndicatorTypeEnum description of its kind (system, custom, square...).</summary>
        public string IndicatorType { get; set; }

        /// <summary>For a main-chart indicator: 1 when it is drawn attached to the candles' own axis.</summary>
        public int AttachedType { get; set; }

        /// <summary>1 for a main-chart indicator, 0 for a deputy one, as the cloud stores it.</summary>
        public int PositionPeriod { get; set; }

        /// <summary>The decimal places its values show.</summary>
        public int Digit { get; set; }

        /// <summary>Its lines' styles, as JSON (IndicatorLineInfoModel by line, or by period).</summary>
        public string LineStyles { get; set; }

        /// <summary>The cloud version the last save was given; an upload of an older one is refused.</summary>
        public int Version { get; set; }

        /// <summary>The source is kept encrypted: the editor shows none of it.</summary>
        public bool SourceCodeEncrypt { get; set; }

        /// <summary>The IndicatorCloudEnum.IndicatorLanguageTypeEnum description of its source language.</summary>
        public string SourceCodeLang { get; set; }

        /// <summary>Its source calls trade functions, so it can be backtested.</summary>
        public bool IsBacktesting { get; set; }

        public bool IsUploadedToSquare { get; set; }

        /// <summary>The notice functions its source calls.</summary>
        public List<NoticeFunctionModel> NoticeFunctions { get; set; }

        /// <summary>A copy with the same member values (lists shared).</summary>
        public IndicatorModel ShallowCopy()
        {
            return (IndicatorModel)MemberwiseClone();
        }
    }
}
