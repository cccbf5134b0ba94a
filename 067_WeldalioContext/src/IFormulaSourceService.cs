/*
 * Looks up formula summaries by type, or one full definition by type and code.
 */
using System.Collections.Generic;

namespace Weldalio.Context
{
    public interface IFormulaSourceService : IContextService
    {
        IReadOnlyList<FormulaSummary> QueryAll(int formulaType);

        FormulaDefinition QueryOne(int formulaType, string formulaCode);
    }
}
