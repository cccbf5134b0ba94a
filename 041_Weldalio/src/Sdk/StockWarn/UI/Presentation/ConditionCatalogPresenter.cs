using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk.StockWarn.Core.Abstractions;

namespace Weldalio.Sdk.StockWarn.UI.Presentation;

/// <summary>One condition row projected for display: key + category + input shape +
/// display text / unit / option metadata, absorbing the remote-vs-embedded localization
/// branch (remote entries carry their own text; embedded entries are resource keys).</summary>
public sealed class ConditionItemVm
{
    public string Key { get; set; }

    public int Category { get; set; }

    public ConditionInputKind InputKind { get; set; }

    public bool IsRemote { get; set; }

    /// <summary>True when <see cref="DisplayText"/> is a resource key to be localized;
    /// false when it is already presentable (remote content).</summary>
    public bool TextIsResourceKey { get; set; }

    public string DisplayText { get; set; }

    public string Unit { get; set; }

    public string ValueType { get; set; }

    public IReadOnlyList<string> MultiOptions { get; set; }
}

/// <summary>One tabbed category page: raw category code + its catalog-ordered items.</summary>
public sealed class ConditionTabVm
{
    public int Category { get; set; }

    public string CategoryName { get; set; }

    /// <summary>True when <see cref="CategoryName"/> is a resource key to be localized;
    /// false when it is already presentable (remote content).</summary>
    public bool TextIsResourceKey { get; set; }

    public IReadOnlyList<ConditionItemVm> Items { get; set; }
}

/// <summary>Projects <see cref="ConditionDescriptor"/> into presentation-ready view models,
/// either as a flat list or grouped into category tabs.</summary>
public static class ConditionCatalogPresenter
{
    public static IReadOnlyList<ConditionItemVm> Project(IEnumerable<ConditionDescriptor> catalog)
    {
        // Built once into a list, so later changes to the catalog are not reflected.
        return catalog.Select(ToVm).ToList();
    }

    public static IReadOnlyList<ConditionTabVm> GroupIntoTabs(IEnumerable<ConditionDescriptor> catalog)
    {
        // Tabs are sorted by ascending category code, and GroupBy keeps source order, so items
        // stay in catalog order within each tab. The tab name and its text kind come from the
        // first descriptor of the group, so a category mixing remote and embedded entries takes
        // the first entry's kind.
        return catalog
            .GroupBy(d => d.Category)
            .OrderBy(g => g.Key)
            .Select(g => new ConditionTabVm
            {
                Category = g.Key,
                CategoryName = g.First().CategoryName,
                TextIsResourceKey = !g.First().IsRemote,
                Items = g.Select(ToVm).ToList(),
            })
            .ToList();
    }

    private static ConditionItemVm ToVm(ConditionDescriptor d) => new ConditionItemVm
    {
        Key = d.Key,
        Category = d.Category,
        InputKind = ToInputKind(d.InputKind),
        IsRemote = d.IsRemote,
        TextIsResourceKey = !d.IsRemote,
        DisplayText = d.DisplayText,
        Unit = d.Unit,
        ValueType = d.ValueType,
        MultiOptions = d.MultiOptions,
    };

    /// <summary>Maps the Core-layer descriptor's raw input-kind code (1 = single value,
    /// 4 = multi-select) onto the UI-side enum; any other code maps to None.</summary>
    private static ConditionInputKind ToInputKind(int raw)
    {
        switch (raw)
        {
            case 4:
                return ConditionInputKind.MultiSelect;
            case 1:
                return ConditionInputKind.SingleValue;
            default:
                return ConditionInputKind.None;
        }
    }
}
