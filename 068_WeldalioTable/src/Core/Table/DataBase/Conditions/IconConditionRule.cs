/*
 * Decides whether a row should show an icon by comparing one cell value against an expected value.
 * IsConditionMet reads the cell from a RowData by property name and hands it to EvaluateCondition,
 * which maps each operator to an equality, substring or ordering check, with ordering going
 * through CompareValues. A null source, any source that is not a RowData, or an exception yields
 * false. Icon size, alignment, spacing and tip text are plain settings held alongside.
 */
using System;
using Weldalio.Table.Core.Table.DataBase.Conditions;
using Weldalio.Table.Core.ViewModels.Data;

namespace Weldalio.Table.Core.Table.DataBase.Conditions;

public class IconConditionRule : IConditionRule
{
    public IconConditionRule(string propertyName, ComparisonOperator operatorType, object expectedValue, string iconKey)
    {
        PropertyName = propertyName ?? throw new ArgumentNullException(nameof(propertyName));
        Operator = operatorType;
        ExpectedValue = expectedValue;
        IconKey = iconKey ?? throw new ArgumentNullException(nameof(iconKey));
        Priority = 0;
    }

    public string PropertyName { get; }

    public ComparisonOperator Operator { get; }

    public object ExpectedValue { get; }

    public string IconKey { get; }

    public int IconWidth { get; set; } = 16;

    public int IconHeight { get; set; } = 16;

    public System.Windows.HorizontalAlignment IconAlignment { get; set; } = System.Windows.HorizontalAlignment.Right;

    public int Spacing { get; set; } = 5;

    public string EmptyKey { get; set; }

    public bool ShowEmptyKey { get; set; }

    public string HoverTipText { get; set; }

    public int Priority { get; set; }

    /// <summary>
    /// Exceptions from reading the cell or comparing are caught and turn into false rather than
    /// propagating.
    /// </summary>
    public bool IsConditionMet(object sourceObject)
    {
        if (sourceObject == null)
            return false;

        try
        {
            if (sourceObject is RowData rowData)
            {
                object actualValue = rowData.GetCellValue(PropertyName);
                return EvaluateCondition(actualValue, ExpectedValue, Operator);
            }
            return false;
        }
        catch
        {
            return false;
        }
    }

    private static bool EvaluateCondition(object actualValue, object expectedValue, ComparisonOperator operatorType)
    {
        return operatorType switch
        {
            ComparisonOperator.Equal => Equals(actualValue, expectedValue),
            ComparisonOperator.NotEqual => !Equals(actualValue, expectedValue),
            ComparisonOperator.GreaterThan => CompareValues(actualValue, expectedValue) > 0,
            ComparisonOperator.LessThan => CompareValues(actualValue, expectedValue) < 0,
            ComparisonOperator.GreaterThanOrEqual => CompareValues(actualValue, expectedValue) >= 0,
            ComparisonOperator.LessThanOrEqual => CompareValues(actualValue, expectedValue) <= 0,
            ComparisonOperator.Contains => actualValue?.ToString()?.Contains(expectedValue?.ToString() ?? "") == true,
            ComparisonOperator.NotContains => actualValue?.ToString()?.Contains(expectedValue?.ToString() ?? "") != true,
            _ => false
        };
    }

    /// <summary>
    /// Nulls sort first: null against a value gives -1, a value against null gives 1, and two nulls
    /// are equal.
    /// </summary>
    private static int CompareValues(object actual, object expected)
    {
        if (actual == null && expected == null)
            return 0;
        if (actual == null)
            return -1;
        if (expected == null)
            return 1;

        if (actual is IComparable comparable && actual.GetType() == expected.GetType())
            return comparable.CompareTo(expected);

        // Mixed types fall back to numeric parsing, e.g. int 5 against string "10" compares 5.0
        // with 10.0 and returns -1.
        if (double.TryParse(actual.ToString(), out double actualNum) &&
            double.TryParse(expected.ToString(), out double expectedNum))
            return actualNum.CompareTo(expectedNum);

        // Ordinal comparison goes by character code and is case-sensitive, so "Z" sorts before
        // "a".
        return string.Compare(actual.ToString(), expected.ToString(), StringComparison.Ordinal);
    }
}
