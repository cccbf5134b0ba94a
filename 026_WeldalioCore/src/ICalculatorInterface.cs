namespace Weldalio.Core
{
    /// <summary>
    /// Computes a derived field value for one security; GetCalcField names the field produced.
    /// </summary>
    public interface ICalculatorInterface
    {
        object Calculator(Security security);

        QuoteField GetCalcField();
    }
}
