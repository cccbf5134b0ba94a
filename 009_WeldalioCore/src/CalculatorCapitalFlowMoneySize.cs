/*
 * Enumerates money-size buckets ALL, Big, Medium and Small, valued zero to three.
 */
namespace Weldalio.Core
{
    public enum CalculatorCapitalFlowMoneySize
    {
        ALL = 0,
        Big = 1,
        Medium = 2,
        Small = 3
    }
}
