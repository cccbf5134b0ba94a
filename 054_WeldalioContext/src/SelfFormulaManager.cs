/*
 * Implements ISelfFormulaManager with an empty body, declaring no members of its own.
 */
using Weldalio.Api.QuotesCenter.SelfFormula.Types;

namespace Weldalio.Context
{
    public class SelfFormulaManager : ISelfFormulaManager
    {
    }
}
