/*
 * Request and response shapes for formula-source queries: FormulaSourceModel carries the requested
 * operation, type and code, and QueryAllFormulaContent wraps the summaries returned for one
 * formula type.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Weldalio.Context;

namespace Weldalio.Sdk;

public sealed class FormulaSourceModel
{
    [JsonPropertyName("opt_formula_type")]
    public FormulaOperationType? OperationType { get; set; }

    /// <summary>
    /// Nullable so that an absent value can be told apart from type 0 and rejected.
    /// </summary>
    [JsonPropertyName("formula_type")]
    public int? FormulaType { get; set; }

    [JsonPropertyName("formula_code")]
    public string FormulaCode { get; set; } = string.Empty;
}

public sealed class QueryAllFormulaContent
{
    [JsonPropertyName("formula_type")]
    public int FormulaType { get; set; }

    [JsonPropertyName("items")]
    public IReadOnlyList<FormulaSummary> Items { get; set; } = new List<FormulaSummary>();
}

/// <summary>The formula-source operations (FormulaSourceGatewayBusiness).</summary>
public enum FormulaOperationType
{
    QueryAll,
    QueryOne,
}
