/*
 * Serves technical-indicator formulas from IndicatorConfig: each query rebuilds a catalog from the
 * system and user indicator snapshots, keyed by formula code, then skips denied indicators and
 * those whose definition cannot be built. QueryAll returns name-sorted summaries of the usable
 * entries, and QueryOne returns a full definition with source code and at most one parameter set.
 * Parameter text is parsed as JSON and checked record by record, and any bad record makes the
 * whole indicator unusable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Weldalio.Context;
using Weldalio.Core;

namespace Weldalio.Sdk;

public sealed class IndicatorFormulaSourceService : IFormulaSourceService
{
    public const int TechnicalIndicator = 0;

    /// <summary>
    /// Matched case-insensitively against both IndicatorKey and Name in IsDenied.
    /// </summary>
    private static readonly HashSet<string> Level2Keys = new(StringComparer.OrdinalIgnoreCase)
    {
        "CandleCapitalWarehousePack",
        "CandleFundBarginHuntingPack",
        "资金仓位",
        "资金抄底"
    };

    /// <summary>
    /// Lets stored parameter text contain trailing commas and comments and still parse.
    /// </summary>
    private readonly JsonSerializerOptions _jsonOptions = new()
    {
        AllowTrailingCommas = true,
        ReadCommentHandling = JsonCommentHandling.Allow
    };

    public IReadOnlyList<FormulaSummary> QueryAll(int formulaType)
    {
        if (!IsValidType(formulaType))
            throw new ArgumentOutOfRangeException(nameof(formulaType));

        // Indicators whose definitions fail to build are silently dropped here, whereas QueryOne
        // reports the same case as FormulaDefinitionInvalidException.
        return LoadCatalog().Values
            .Where(x => !IsDenied(x.Model) && TryBuildDefinition(x, out _))
            .OrderBy(x => x.Model.Name, StringComparer.Ordinal)
            .Select(x => new FormulaSummary
            {
                FormulaCode = GetFormulaCode(x.Model),
                FormulaName = x.Model.Name,
                IsSystem = x.IsSystem ? 1 : 0
            })
            .ToList();
    }

    public FormulaDefinition? QueryOne(int formulaType, string formulaCode)
    {
        if (!IsValidType(formulaType))
            throw new ArgumentOutOfRangeException(nameof(formulaType));

        if (string.IsNullOrWhiteSpace(formulaCode))
            throw new ArgumentException("Formula code is missing.", nameof(formulaCode));

        var catalog = LoadCatalog();
        // A missing code and a denied indicator both return null, so callers cannot distinguish
        // them.
        if (!catalog.TryGetValue(formulaCode, out var item) || IsDenied(item.Model))
            return null;

        if (!TryBuildDefinition(item, out var definition))
            throw new FormulaDefinitionInvalidException();

        return definition;
    }

    private SortedDictionary<string, CatalogItem> LoadCatalog()
    {
        var catalog = new SortedDictionary<string, CatalogItem>();

        // User indicators are added after system ones, so a user indicator with the same code
        // replaces the system entry and is reported with IsSystem 0.
        foreach (var model in IndicatorConfig.Instance.GetSystemIndicatorModelsSnapshot())
            AddCatalogItem(catalog, model, isSystem: true);

        foreach (var model in IndicatorConfig.Instance.GetUserIndicatorModelsSnapshot())
            AddCatalogItem(catalog, model, isSystem: false);

        return catalog;
    }

    private static void AddCatalogItem(SortedDictionary<string, CatalogItem> catalog, IndicatorModel? model, bool isSystem)
    {
        if (model == null || string.IsNullOrWhiteSpace(model.Name))
            return;

        catalog[GetFormulaCode(model)] = new CatalogItem(model, isSystem);
    }

    private static string GetFormulaCode(IndicatorModel model)
    {
        // The code is IndicatorKey when set, otherwise the name, so an indicator without a key is
        // addressed by its name.
        if (!string.IsNullOrWhiteSpace(model.IndicatorKey))
            return model.IndicatorKey;
        return model.Name;
    }

    private bool TryBuildDefinition(CatalogItem item, out FormulaDefinition? definition)
    {
        definition = null;
        if (string.IsNullOrWhiteSpace(item.Model.Name) || string.IsNullOrWhiteSpace(item.Model.SourceCode))
            return false;

        if (!TryParseParameters(item.Model.Params, out var parameters))
            return false;

        definition = new FormulaDefinition
        {
            FormulaType = TechnicalIndicator,
            FormulaCode = GetFormulaCode(item.Model),
            FormulaName = item.Model.Name,
            IsSystem = item.IsSystem ? 1 : 0,
            SourceCode = item.Model.SourceCode,
            ParameterSets = parameters.Count == 0
                ? Array.Empty<FormulaParameterSet>()
                : new[]
                {
                    new FormulaParameterSet
                    {
                        // The single parameter set is always tagged with the day period; an
                        // indicator without parameters gets an empty ParameterSets array instead.
                        PeriodId = Periods.day.GetRealId(),
                        Parameters = parameters
                    }
                }
        };

        return true;
    }

    private bool TryParseParameters(string? raw, out IReadOnlyList<FormulaParameter> result)
    {
        result = Array.Empty<FormulaParameter>();
        // Blank parameter text counts as success with no parameters; a JSON null likewise yields
        // an empty list.
        if (string.IsNullOrWhiteSpace(raw))
            return true;

        try
        {
            var records = JsonSerializer.Deserialize<List<ParameterRecord>>(raw, _jsonOptions)
                          ?? new List<ParameterRecord>();
            var names = new HashSet<string>(StringComparer.Ordinal);
            var parameters = new List<FormulaParameter>();

            foreach (var record in records)
            {
                // Each record needs a non-blank name unique by ordinal comparison and finite
                // values with Low ≤ Default ≤ High; for example low 1, high 5, default 10 fails,
                // and one failing record rejects the whole list. Fields absent from a record stay
                // 0.
                if (record == null ||
                    string.IsNullOrWhiteSpace(record.Name) ||
                    !names.Add(record.Name) ||
                    !Finite(record.Default) ||
                    !Finite(record.Low) ||
                    !Finite(record.High) ||
                    record.Low > record.High ||
                    record.Default < record.Low ||
                    record.Default > record.High)
                {
                    return false;
                }

                parameters.Add(new FormulaParameter
                {
                    Name = record.Name,
                    Default = record.Default,
                    Min = record.Low,
                    Max = record.High
                });
            }

            result = parameters;
            return true;
        }
        catch (JsonException)
        {
            // Malformed JSON marks the indicator unusable instead of propagating.
            return false;
        }
    }

    private static bool IsDenied(IndicatorModel? model)
    {
        if (model == null)
            return true;

        // Category is matched by substring, so any category containing Level2 or L2 in any letter
        // case is denied.
        var level2 = Level2Keys.Contains(model.IndicatorKey ?? "") ||
                     Level2Keys.Contains(model.Name ?? "") ||
                     (model.Category?.IndexOf("Level2", StringComparison.OrdinalIgnoreCase) ?? -1) >= 0 ||
                     (model.Category?.IndexOf("L2", StringComparison.OrdinalIgnoreCase) ?? -1) >= 0;

        // Indicators whose source code contains either marker text are denied as well.
        var encrypted = (model.SourceCode?.IndexOf("加密指标", StringComparison.OrdinalIgnoreCase) ?? -1) >= 0 ||
                        (model.SourceCode?.IndexOf("encrypted indicator", StringComparison.OrdinalIgnoreCase) ?? -1) >= 0;
        return level2 || encrypted;
    }

    /// <summary>
    /// The only accepted type is TechnicalIndicator, 0; both queries throw
    /// ArgumentOutOfRangeException for anything else.
    /// </summary>
    private static bool IsValidType(int value) => value == TechnicalIndicator;

    /// <summary>
    /// Rejects NaN and both infinities, so unbounded ranges cannot pass validation.
    /// </summary>
    private static bool Finite(double value) => !double.IsNaN(value) && !double.IsInfinity(value);

    private sealed class CatalogItem
    {
        public CatalogItem(IndicatorModel model, bool isSystem)
        {
            Model = model;
            IsSystem = isSystem;
        }

        public IndicatorModel Model { get; }
        public bool IsSystem { get; }
    }

    private sealed class ParameterRecord
    {
        [JsonPropertyName("param_name")]
        public string Name { get; set; } = string.Empty;

        [JsonPropertyName("default")]
        public double Default { get; set; }

        [JsonPropertyName("low")]
        public double Low { get; set; }

        [JsonPropertyName("high")]
        public double High { get; set; }
    }
}
