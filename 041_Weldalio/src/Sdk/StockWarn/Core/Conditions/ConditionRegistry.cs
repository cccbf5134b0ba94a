/*
 * Keeps the set of warn conditions keyed by condition key, and derives the local picker catalog
 * from whatever is registered instead of a fixed list. WithBuiltins builds a registry holding the
 * built-in conditions. LocalCatalog projects each condition that carries a LocalConditionInfo into
 * a ConditionDescriptor, always marked as local with no value type or multi-options.
 * LocalConditionInfo is the small immutable bundle of display key, unit key, category and input
 * kind that a condition exposes for that projection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Conditions.Builtin;

namespace Weldalio.Sdk.StockWarn.Core.Conditions;

/// <summary>条件目录：按条件键注册的条件集合。</summary>
public sealed class ConditionRegistry
{
    /// <summary>本地条件在选单里统一使用的分类名键。</summary>
    public const string LocalCategoryNameKey = "StockWarn.Warn";

    /// <summary>
    /// Keys are compared with the dictionary's default string comparer, so matching is
    /// case-sensitive.
    /// </summary>
    private readonly Dictionary<string, IWarnCondition> _byKey = new();

    /// <summary>
    /// Registering a second condition with the same key silently replaces the first one.
    /// </summary>
    public void Register(IWarnCondition condition) => _byKey[condition.Key] = condition;

    public bool TryGet(string key, out IWarnCondition? condition) => _byKey.TryGetValue(key, out condition);

    /// <summary>
    /// Returns null for an unknown key instead of throwing.
    /// </summary>
    public IWarnCondition? Get(string key) => _byKey.TryGetValue(key, out var c) ? c : null;

    /// <summary>
    /// The enumeration order is the dictionary's order. Use LocalCatalog when a stable order is
    /// needed.
    /// </summary>
    public IEnumerable<IWarnCondition> All => _byKey.Values;

    /// <summary>本地条件在选单里的描述——从注册的条件自行投影，单一事实源（不做逐 key 硬编码目录）。</summary>
    public IReadOnlyList<ConditionDescriptor> LocalCatalog()
    {
        // Conditions whose CatalogInfo is null are left out. Sorting by key with the ordinal
        // comparer makes the menu order deterministic, for example "a", "b", "c".
        return _byKey.Values
            .Where(c => c.CatalogInfo != null)
            .OrderBy(c => c.Key, StringComparer.Ordinal)
            .Select(c =>
            {
                LocalConditionInfo info = c.CatalogInfo!;
                return new ConditionDescriptor
                {
                    Key = c.Key,
                    DisplayText = info.DisplayTextKey,
                    Category = info.Category,
                    CategoryName = LocalCategoryNameKey,
                    InputKind = info.InputKind,
                    Unit = info.UnitKey,
                    ValueType = null,
                    MultiOptions = null,
                    IsRemote = false,
                };
            })
            .ToList();
    }

    /// <summary>
    /// Seven conditions are registered. Because Register overwrites, a later entry would replace an
    /// earlier one if two shared a key.
    /// </summary>
    public static ConditionRegistry WithBuiltins()
    {
        var r = new ConditionRegistry();
        r.Register(new PriceAboveCondition());
        r.Register(new PriceBelowCondition());
        r.Register(new DayRiseCondition());
        r.Register(new DayFallCondition());
        r.Register(new FastRiseCondition());
        r.Register(new FastFallCondition());
        r.Register(new ReportCondition());
        return r;
    }
}

/// <summary>注册条件自身携带的本地展示与单位语义。</summary>
public sealed class LocalConditionInfo
{
    /// <summary>
    /// If not given, category defaults to 0 and input kind to 1.
    /// </summary>
    public LocalConditionInfo(string displayTextKey, string unitKey, int category = 0, int inputKind = 1)
    {
        DisplayTextKey = displayTextKey;
        UnitKey = unitKey;
        Category = category;
        InputKind = inputKind;
    }

    public string DisplayTextKey { get; }
    public string UnitKey { get; }
    public int Category { get; }
    public int InputKind { get; }
}
