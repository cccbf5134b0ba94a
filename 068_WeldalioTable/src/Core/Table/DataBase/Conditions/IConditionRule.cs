namespace Weldalio.Table.Core.Table.DataBase.Conditions
{
    /// <summary>
    /// How a condition compares a cell's value with the expected one.
    /// </summary>
    public enum ComparisonOperator
    {
        Equal,
        NotEqual,
        GreaterThan,
        LessThan,
        GreaterThanOrEqual,
        LessThanOrEqual,
        Contains,
        NotContains,
    }

    /// <summary>
    /// A rule that applies to a row when its condition holds; of several that hold, the one of
    /// highest priority applies.
    /// </summary>
    public interface IConditionRule
    {
        int Priority { get; }

        bool IsConditionMet(object sourceObject);
    }
}
