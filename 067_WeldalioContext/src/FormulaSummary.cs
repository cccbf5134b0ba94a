/*
 * Data contracts for formulas read through System.Text.Json: a short summary for listings, and a
 * full definition with source code and per-period parameter sets. Strings start empty and lists
 * start as empty List instances, so a missing JSON field leaves them non-null.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Context
{
    public sealed class FormulaSummary
    {
        [JsonPropertyName("formula_code")]
        public string FormulaCode { get; set; } = string.Empty;

        [JsonPropertyName("formula_name")]
        public string FormulaName { get; set; } = string.Empty;

        /// <summary>
        /// IsSystem is an integer flag here, unlike the bool flag on ThemeItem.
        /// </summary>
        [JsonPropertyName("is_system")]
        public int IsSystem { get; set; }
    }

    public sealed class FormulaDefinition
    {
        [JsonPropertyName("formula_type")]
        public int FormulaType { get; set; }

        [JsonPropertyName("formula_code")]
        public string FormulaCode { get; set; } = string.Empty;

        [JsonPropertyName("formula_name")]
        public string FormulaName { get; set; } = string.Empty;

        [JsonPropertyName("source_code")]
        public string SourceCode { get; set; } = string.Empty;

        [JsonPropertyName("is_system")]
        public int IsSystem { get; set; }

        [JsonPropertyName("parameter_sets")]
        public System.Collections.Generic.IReadOnlyList<FormulaParameterSet> ParameterSets { get; set; }
            = new System.Collections.Generic.List<FormulaParameterSet>();
    }

    /// <summary>
    /// Groups the parameters that apply to one period, identified by PeriodId.
    /// </summary>
    public sealed class FormulaParameterSet
    {
        [JsonPropertyName("period_id")]
        public int PeriodId { get; set; }

        [JsonPropertyName("parameters")]
        public System.Collections.Generic.IReadOnlyList<FormulaParameter> Parameters { get; set; }
            = new System.Collections.Generic.List<FormulaParameter>();
    }

    public sealed class FormulaParameter
    {
        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Default, Min and Max are independent values, and nothing in this type relates them.
        /// </summary>
        [JsonPropertyName("default")]
        public double Default { get; set; }

        [JsonPropertyName("min")]
        public double Min { get; set; }

        [JsonPropertyName("max")]
        public double Max { get; set; }
    }
}
