/*
 * Contract for computing one value for a security from per-security field data.
 */
using System.Collections.Generic;

namespace Weldalio.Core
{
    public interface ICalculatorFromDicInterface
    {
        object Calculator(Security security, Dictionary<Security, Dictionary<Field, object>> data);
    }
}
