/*
 * Computes an object value for a security from per-security field dictionaries.
 */
using System.Collections.Generic;

namespace Weldalio.Core
{
    public interface ICalculatorFromDicInterface
    {
        object Calculator(Security security, Dictionary<Security, Dictionary<Field, object>> data);
    }
}
