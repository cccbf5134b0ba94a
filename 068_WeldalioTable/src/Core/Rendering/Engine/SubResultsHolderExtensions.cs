/*
 * Returns a render result's child results when it implements ISubResultsHolder. Any other result,
 * or a null one, gives null.
 */
using Weldalio.Table.Core.Rendering.Cell;
using System.Collections.Generic;

namespace Weldalio.Table.Core.Rendering.Engine
{

    internal static class SubResultsHolderExtensions
    {
        public static List<CellRenderResult> GetSubRenders(this IRenderResult result)
        {
            return (result as ISubResultsHolder)?.CellRenderResults;
        }
    }
}
