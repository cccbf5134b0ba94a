using System.Collections.Generic;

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

    /// <summary>
    /// Same computation, but reads its inputs from an already fetched field dictionary keyed by
    /// security.
    /// </summary>
    public interface ICalculatorFromDicInterface
    {
        object Calculator(Security security, Dictionary<Security, Dictionary<Field, object>> data);
    }
}
